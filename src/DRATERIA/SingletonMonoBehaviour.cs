/*
 * MonoBehaviour singleton base where Awake registers the first instance and destroys later
 * duplicate components, not their GameObjects. Instance falls back to a scene search when nothing
 * is registered, and OnDestroy clears the slot only for the registered one.
 */
using UnityEngine;

namespace DRATERIA
{
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
	{
		private static T instance_;

		public static T Instance
		{
			get
			{
				if (instance_ == null)
				{
					instance_ = (T)FindObjectOfType(typeof(T));
				}

				return instance_;
			}
		}

		protected bool CheckInstance()
		{
			if (instance_ == null)
			{
				instance_ = (T) this;
				return true;
			}
			else if (Instance == this)
			{
				return true;
			}

			Destroy(this);

			return false;
		}

		public static bool ExistInstance()
		{
			return (instance_ != null);
		}

		protected virtual void Awake()
		{
			CheckInstance();
		}

		protected void OnDestroy()
		{
			if (instance_ == this)
				instance_ = null;
		}
	}
}
