/*
 * Generic singleton whose instance exists only between CreateInstance and DestroyInstance, and
 * Instance returns null outside that span. Both calls run under one lock, and repeat calls do
 * nothing, so OnCreate and OnDestroy each run once per instance.
 */
namespace DRATERIA
{
	public class Singleton<T> where T : Singleton<T>, new()
	{
		protected Singleton()
		{
		}

		private static object s_sync_ = new object();
		private static volatile T s_instance_ = null;

		public static T Instance
		{
			get { return s_instance_; }
		}

		public static void CreateInstance()
		{
			lock (s_sync_)
			{
				if (s_instance_ == null)
				{
					s_instance_ = new T();
					s_instance_.OnCreate();
				}
			}
		}

		public static void DestroyInstance()
		{
			lock (s_sync_)
			{
				if (s_instance_ != null)
				{
					s_instance_.OnDestroy();
					s_instance_ = null;
				}
			}
		}

		protected virtual void OnCreate()
		{
		}

		protected virtual void OnDestroy()
		{
		}
	}
}
