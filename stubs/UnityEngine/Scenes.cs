// Stand-in for the Unity engine (SceneManager, AsyncOperation, Resources, WWW, WaitForSeconds): the
// scenes and assets the host registered, loaded over frames.
using System;
using System.IO;

namespace UnityEngine
{
	public class AsyncOperation
	{
		internal Action update_;
		internal float progress_;
		internal bool isDone_;

		public bool allowSceneActivation { get; set; } = true;

		public bool isDone
		{
			get { return isDone_; }
		}

		public float progress
		{
			get { return progress_; }
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>What the host registered under the path, or null, as Unity gives for a missing asset.</summary>
		public static ResourceRequest LoadAsync(string path)
		{
			Engine.resources_.TryGetValue(path, out var asset);
			if (asset == null)
			{
				Debug.LogWarningFormat("Resources.LoadAsync: nothing at {0}", path);
			}
			return new ResourceRequest { asset = asset, progress_ = 1f, isDone_ = true };
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { progress_ = 1f, isDone_ = true };
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds_;

		public WaitForSeconds(float seconds)
		{
			seconds_ = seconds;
		}
	}

	/// <summary>Reads a local file (a path or a file:// or jar:file:// address); done on the next frame.</summary>
	public sealed class WWW : IDisposable
	{
		private readonly string url_;
		private byte[] bytes_;
		private readonly int frame_;

		public WWW(string url)
		{
			url_ = url;
			frame_ = Engine.FrameCount;
		}

		public bool isDone
		{
			get { return Engine.FrameCount > frame_; }
		}

		public byte[] bytes
		{
			get
			{
				if (bytes_ == null)
				{
					var path = url_;
					int scheme = path.IndexOf("file://", StringComparison.Ordinal);
					if (scheme >= 0)
					{
						path = path.Substring(scheme + "file://".Length);
					}
					try
					{
						bytes_ = File.ReadAllBytes(path);
					}
					catch (IOException)
					{
						bytes_ = new byte[0];
					}
				}
				return bytes_;
			}
		}

		public void Dispose()
		{
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive,
	}

	public struct Scene
	{
		internal Engine.SceneData data_;

		public string name
		{
			get { return data_ != null ? data_.name : null; }
		}
	}

	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			return Engine.LoadSceneAsync(sceneBuildIndex);
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene { data_ = Engine.SceneByName(name) };
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (scene.data_ == null || !scene.data_.loaded)
			{
				return false;
			}
			Engine.SetActiveScene(scene.data_);
			return true;
		}

		/// <summary>Destroys the scene's objects at once.</summary>
		public static bool UnloadScene(int sceneBuildIndex)
		{
			return Engine.UnloadScene(sceneBuildIndex);
		}
	}
}
