/*
 * Holds sound effect and music entries set in the inspector. Once StreamingAssetsCopy reports
 * Finished, it loads each sound effect into its own SePool and waits for every pool and every
 * music clip to load. It then swaps each entry's clip for the clip from its pool and registers the
 * entries with AudioManager. Dispose, run from OnDestroy, unregisters the entries and disposes the
 * pools, and application pause events are forwarded to every pool.
 */
using System.Collections;
using UnityEngine;

namespace MIRAVIK
{
	public class AudioResources : MonoBehaviour
	{
		[System.Serializable]
		public class SeData
		{
			public AudioIndex.Se SeIndex;
			public SePoolClip Clip;
		}

		[System.Serializable]
		public class BgmData
		{
			public AudioIndex.Bgm BgmIndex;
			public AudioClip Clip;
		}

		[SerializeField]
		private SeData[] seDatas_;
		public SeData[] SeDatas { get { return seDatas_; } }

		[SerializeField]
		private BgmData[] bgmDatas_;
		public BgmData[] BgmDatas { get { return bgmDatas_; } }

		private bool loaded_;
		private bool startLoad_;

		private SePool[] sePools_;

		/// <summary>
		/// Creates the pool array and each pool on first request, so pool i always exists for any
		/// index below the count of SE entries.
		/// </summary>
		private SePool GetSePool(int i)
		{
			if (sePools_ == null)
			{
				sePools_ = new SePool[seDatas_.Length];
			}

			if (sePools_[i] == null)
			{
				sePools_[i] = new SePool();
			}

			return sePools_[i];
		}

		// Use this for initialization
		IEnumerator Start()
		{
			// At each wait the coroutine polls once per frame: first for the streaming assets
			// copy, then for each SE pool in turn, then for each BGM clip.
			if (!startLoad_)
			{
				while (!(SingletonMonoBehaviour<StreamingAssetsCopy>.ExistInstance() && SingletonMonoBehaviour<StreamingAssetsCopy>.Instance.Finished))
				{
					yield return null;
				}

				// プールを準備する
				for (int i = 0; i < seDatas_.Length; ++i)
				{
					GetSePool(i).Initialize();
				}

				if (seDatas_ != null)
				{
					for (int i = 0; i < seDatas_.Length; ++i)
					{
						GetSePool(i).Load(seDatas_[i].SeIndex);
					}
				}

				startLoad_ = true;

				// SE 読み込みが終わるまで待機
				if (seDatas_ != null)
				{
					for (int i = 0; i < seDatas_.Length; ++i)
					{
						SePool pool = GetSePool(i);
						while (!pool.IsLoaded())
						{
							yield return 0;
						}
					}
				}

				// BGM 読み込みが終わるまで待機
				if (bgmDatas_ != null)
				{
					for (int i = 0; i < bgmDatas_.Length; ++i)
					{
						var data = bgmDatas_[i];
						while (data.Clip.loadState != AudioDataLoadState.Loaded)
						{
							yield return 0;
						}
					}
				}

				// 読み込みが終わったので、セットアップ
				Setup();
			}

			yield return null;
		}

		private void OnDestroy()
		{
			Dispose();
		}

		/// <summary>
		/// True only when every clip is loaded and Setup has run.
		/// </summary>
		public bool IsLoaded()
		{
			if (!IsLoadedClip())
			{
				return false;
			}

			return loaded_;
		}

		public bool IsLoadedClip()
		{
			// SEのクリップがロードされていない
			for (int i = 0; i < seDatas_.Length; ++i)
			{
				SePool pool = GetSePool(i);
				if (!pool.IsLoaded())
				{
					return false;
				}
			}

			// BGMのクリップがロードされていない
			if (bgmDatas_ != null)
			{
				for (int i = 0; i < bgmDatas_.Length; ++i)
				{
					var data = bgmDatas_[i];
					if (data.Clip.loadState != AudioDataLoadState.Loaded)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Runs only once, and later calls return at once. When the manager instance is null the
		/// entries are not registered, yet the resource is still marked as loaded.
		/// </summary>
		public void Setup()
		{
			if (loaded_)
			{
				return;
			}

			// SEのクリップ情報をセット
			for (int i = 0; i < seDatas_.Length; ++i)
			{
				// SEのクリップ情報をセット
				seDatas_[i].Clip = GetSePool(i).GetClip(seDatas_[i].SeIndex);
			}

			AudioManager am = AudioManager.Instance;
			if (am != null)
			{
				am.AddResource(this);
			}

			loaded_ = true;
		}

		public void Dispose()
		{
			// Only a resource that finished Setup is removed from the manager; its pools are
			// disposed also when Start was stopped while it waited for them to load.
			if (loaded_)
			{
				if (AudioManager.ExistInstance())
				{
					AudioManager am = AudioManager.Instance;
					if (am != null)
					{
						am.RemoveResource(this);
					}
				}

				loaded_ = false;
			}

			for (int i = 0; i < seDatas_.Length; ++i)
			{
				GetSePool(i).Dispose();
			}
		}

		private void OnApplicationPause(bool pause)
		{
			for (int i = 0; i < seDatas_.Length; ++i)
			{
				GetSePool(i).OnApplicationPause(pause);
			}
		}
	}
}
