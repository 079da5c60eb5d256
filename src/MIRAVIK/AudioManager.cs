/*
 * Keeps one table of sound effect clips and one of background music clips, each with a slot per
 * index of AudioIndex, plus one player component per slot, all built in Awake. AudioResources
 * components fill and clear the slots through AddResource and RemoveResource. The static Play,
 * Stop, Pause and Resume calls reach the singleton instance, pick the player at the same index,
 * and do nothing when no instance exists. Volumes, mutes and BGM pitch are written to exposed
 * parameters on the audio mixer, and SE volume is also passed to the pool of each loaded clip.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace MIRAVIK
{
	/// <summary>
	/// オーディオマネージャ＆ユーティリティ
	/// </summary>
	public class AudioManager : SingletonMonoBehaviour<AudioManager>, ISystem
	{
		/// <summary>
		/// Awake replaces these four arrays with new ones that have one entry per index, so values
		/// set in the inspector for them are not kept once the game is playing.
		/// </summary>
		[SerializeField]
		private AudioResources.SeData[] seDatas_;
		[SerializeField]
		private AudioResources.BgmData[] bgmDatas_;
		[SerializeField]
		private BgmPlayer[] bgmPlayers_;
		[SerializeField]
		private Se2DPlayer[] sePlayers_;

		[SerializeField]
		private AudioMixer mixer_;

		/// <summary>
		/// Names of the parameters exposed on mixer_; SetFloat and GetFloat must use these exact
		/// strings.
		/// </summary>
		private const string EXPOSEDPARAM_BGMVOLUME = "BGMVolume";
		private const string EXPOSEDPARAM_BGMPITCH = "BGMPitch";
		private const string EXPOSEDPARAM_SEVOLUME = "SEVolume";

		/// <summary>
		/// Mixer dB value saved when BGM is muted and written back on unmute; it holds a meaningful
		/// value only after a mute.
		/// </summary>
		private float defaultBGMVolumeDB_;
		private bool muteBGM_;

		/// <summary>
		/// Mixer dB value saved when SE is muted; on unmute it is written back to the mixer and
		/// also turned back into a rate for the pools.
		/// </summary>
		private float defaultSEVolumeDB_;
		private bool muteSE_;

		/// <summary>
		/// Fade time that BGM players use whenever a call passes a fade of zero.
		/// </summary>
		[SerializeField]
		private float defaultBgmFadeTimeSec_ = 1.0f;

		public AudioMixer Mixer { get { return mixer_; } }

		/// <summary>
		/// Every table is sized to the count of its index enum, so casting an index to int gives
		/// its array position in every lookup below. The players are added as components on this
		/// object, and the BGM players start with the default fade.
		/// </summary>
		private void Awake()
		{
			base.Awake();

			// SEとBGMの最大数で配列を確保
			seDatas_ = new AudioResources.SeData[AudioIndex.SeNum];
			for (int i = 0; i < seDatas_.Length; ++i)
			{
				seDatas_[i] = new AudioResources.SeData();
				seDatas_[i].SeIndex = (AudioIndex.Se)i;
				seDatas_[i].Clip = null;
			}

			bgmDatas_ = new AudioResources.BgmData[AudioIndex.BgmNum];
			for (int i = 0; i < bgmDatas_.Length; ++i)
			{
				bgmDatas_[i] = new AudioResources.BgmData();
				bgmDatas_[i].BgmIndex = (AudioIndex.Bgm)i;
				bgmDatas_[i].Clip = null;
			}

			bgmPlayers_ = new BgmPlayer[AudioIndex.BgmNum];
			for (int i = 0; i < bgmPlayers_.Length; ++i)
			{
				bgmPlayers_[i] = gameObject.AddComponent<BgmPlayer>();
				bgmPlayers_[i].SetFadeSec(defaultBgmFadeTimeSec_);
			}

			sePlayers_ = new Se2DPlayer[AudioIndex.SeNum];
			for (int i = 0; i < sePlayers_.Length; ++i)
			{
				sePlayers_[i] = gameObject.AddComponent<Se2DPlayer>();
			}
		}

		/// <summary>
		/// Stops each player and clears its clip before the base singleton teardown runs.
		/// </summary>
		private void OnDestroy()
		{
			ReleaseClip();

			base.OnDestroy();
		}

		public bool IsInitialized()
		{
			return CheckInstance();
		}

		/// <summary>
		/// Copies each clip reference into the slot named by its index, so a later resource with
		/// the same index overwrites the earlier clip. An index outside the enum range throws.
		/// </summary>
		public void AddResource(AudioResources resource)
		{
			AudioResources.SeData[] seData = resource.SeDatas;
			if (seData != null)
			{
				for (int i = 0; i < seData.Length; ++i)
				{
					var data = seData[i];
					var index = (int)data.SeIndex;
					seDatas_[index].Clip = seData[i].Clip;
				}
			}

			AudioResources.BgmData[] bgmData = resource.BgmDatas;
			if (bgmData != null)
			{
				for (int i = 0; i < bgmData.Length; ++i)
				{
					var data = bgmData[i];
					var index = (int)data.BgmIndex;
					bgmDatas_[index].Clip = bgmData[i].Clip;
				}
			}
		}

		/// <summary>
		/// Clears slots by index alone, so a slot that another resource filled with the same index
		/// is emptied as well.
		/// </summary>
		public void RemoveResource(AudioResources resource)
		{
			AudioResources.SeData[] seData = resource.SeDatas;
			if (seData != null)
			{
				for (int i = 0; i < seData.Length; ++i)
				{
					var data = seData[i];
					var index = (int)data.SeIndex;
					seDatas_[index].Clip = null;
				}
			}

			AudioResources.BgmData[] bgmData = resource.BgmDatas;
			if (bgmData != null)
			{
				for (int i = 0; i < bgmData.Length; ++i)
				{
					var data = bgmData[i];
					var index = (int)data.BgmIndex;
					bgmDatas_[index].Clip = null;
				}
			}
		}

		/// <summary>
		/// Returns null while no registered resource has supplied this index.
		/// </summary>
		public SePoolClip GetSeClip(AudioIndex.Se seIndex)
		{
			int index = (int)seIndex;
			return seDatas_[index].Clip;
		}

		public AudioClip GetBgmClip(AudioIndex.Bgm bgmIndex)
		{
			int index = (int)bgmIndex;
			return bgmDatas_[index].Clip;
		}

		/// <summary>
		/// Returns the first group whose path matches, or null when none match.
		/// </summary>
		private AudioMixerGroup GetMixerGroup(string path)
		{
			AudioMixerGroup[] groups = mixer_.FindMatchingGroups(path);
			// @note １つしかヒットしない場合だけを想定
			if (groups != null && 0 < groups.Length)
			{
				return groups[0];
			}

			return null;
		}

		public AudioMixerGroup GetSeMixerGroup()
		{
			return GetMixerGroup("SE");
		}

		public AudioMixerGroup GetBgmMixerGroup()
		{
			return GetMixerGroup("BGM");
		}

		/// <summary>
		/// リソース解放
		/// </summary>
		public void ReleaseClip()
		{
			for (int i = 0; i < bgmPlayers_.Length; ++i)
			{
				bgmPlayers_[i].ReleaseClip();
			}

			for (int i = 0; i < sePlayers_.Length; ++i)
			{
				sePlayers_[i].ReleaseClip();
			}
		}

		/// <summary>
		/// Converts a linear rate to decibels with 20·log10 and writes the result to the mixer. The
		/// rate is clamped to 0..1 and then raised to at least 0.0001 so the log stays finite. For
		/// example, 0.5 gives about -6.02 dB and 1.0 gives 0 dB, while 0 becomes 0.0001, which
		/// gives exactly -80 dB, the floor of the final clamp.
		/// </summary>
		private void SetVolume(string paramName, float rate)
		{
			rate = Mathf.Clamp01(rate);

			float rateClamped = Mathf.Clamp(rate, 0.0001f, 1.0f);
			float vol = 20.0f * Mathf.Log10(rateClamped);
			mixer_.SetFloat(paramName, Mathf.Clamp(vol, -80.0f, 0.0f));
		}

		public void SetBGMVolume(float rate)
		{
			SetVolume(EXPOSEDPARAM_BGMVOLUME, rate);
		}

		/// <summary>
		/// Besides setting the mixer, passes the unclamped rate to the pool of each loaded clip,
		/// together with the SE player at the same index; the two tables line up because both are
		/// sized by the SE count.
		/// </summary>
		public void SetSEVolume(float rate)
		{
			SetVolume(EXPOSEDPARAM_SEVOLUME, rate);

			// パーセンテージ単位で取ればよかったものを、SourceClipの設定で事前に行ってしまったため
			// 同時再生の際にパーセンテージではなく、ボリューム値を渡している。
			for (int i = 0; i < seDatas_.Length; ++i)
			{
				if (seDatas_[i] != null && seDatas_[i].Clip != null)
				{
					seDatas_[i].Clip.SePool.SetVolume(sePlayers_[i], seDatas_[i].Clip, rate);
				}
			}
		}

		/// <summary>
		/// BGMをミュートするか設定
		/// </summary>
		/// <param name="flag"></param>
		public void SetBGMMute(bool flag)
		{
			// Acts only when the state changes, so a second mute call does not overwrite the saved
			// dB with the -80 dB mute level.
			if (muteBGM_ != flag)
			{
				if (flag)
				{
					// ミュートにする前の値を取得
					mixer_.GetFloat(EXPOSEDPARAM_BGMVOLUME, out defaultBGMVolumeDB_);
					// 無音設定
					SetBGMVolume(0.0f);
				}
				else
				{
					// 元の値に戻す
					mixer_.SetFloat(EXPOSEDPARAM_BGMVOLUME, defaultBGMVolumeDB_);
				}

				muteBGM_ = flag;
			}
		}

		/// <summary>
		/// SEをミュートするか設定
		/// </summary>
		/// <param name="flag"></param>
		public void SetSEMute(bool flag)
		{
			// Same change-of-state guard as the BGM mute, which keeps the saved dB from being
			// replaced by the mute level.
			if (muteSE_ != flag)
			{
				if (flag)
				{
					// ミュートにする前の値を取得
					mixer_.GetFloat(EXPOSEDPARAM_SEVOLUME, out defaultSEVolumeDB_);
					// 無音設定
					SetSEVolume(0.0f);
				}
				else
				{
					// Gives the pools back the rate of the saved mixer dB before restoring it, since
					// muting set them to zero.
					SetSEVolume((float)System.Math.Pow(10.0, defaultSEVolumeDB_ / 20.0));

					// 元の値に戻す
					mixer_.SetFloat(EXPOSEDPARAM_SEVOLUME, defaultSEVolumeDB_);
				}

				muteSE_ = flag;
			}
		}

		/// <summary>
		/// BGMのピッチを設定
		/// </summary>
		public void SetBGMPitch(float percent)
		{
			// The value goes to the mixer as given, with no clamping or unit conversion.
			mixer_.SetFloat(EXPOSEDPARAM_BGMPITCH, percent);
		}

		/// <summary>
		/// BGM再生
		/// </summary>
		/// <param name="bgmIndex"></param>
		public static void PlayBgm(AudioIndex.Bgm bgmIndex, float fadeSec = 0.0f)
		{
			// 最初にInstanceの存在確認
			if (SingletonMonoBehaviour<AudioManager>.Instance)
			{
				// Each BGM index has its own player, so starting one track does not stop another.
				// A fade of zero is replaced by the default fade time.
				var bgmPlayer = SingletonMonoBehaviour<AudioManager>.Instance.bgmPlayers_[(int)bgmIndex];
				if (bgmPlayer)
				{
					bgmPlayer.SetFadeSec(fadeSec == 0.0f ? SingletonMonoBehaviour<AudioManager>.Instance.defaultBgmFadeTimeSec_ : fadeSec);

					// 再生の再実行はBgmPlayerクラス側で判定
					bgmPlayer.SetBgmIndex(bgmIndex);
					bgmPlayer.Play();
				}
			}
		}

		/// <summary>
		/// BGM停止
		/// </summary>
		public static void StopBgm(float fadeSec = 0.0f)
		{
			// 最初にInstanceの存在確認
			if (SingletonMonoBehaviour<AudioManager>.Instance)
			{
				// Here too, zero means the default fade rather than an immediate stop.
				if (fadeSec == 0.0f)
				{
					fadeSec = SingletonMonoBehaviour<AudioManager>.Instance.defaultBgmFadeTimeSec_;
				}

				// 全部のBGMを止める
				for (int i = 0; i < SingletonMonoBehaviour<AudioManager>.Instance.bgmPlayers_.Length; ++i)
				{
					var bgmPlayer = SingletonMonoBehaviour<AudioManager>.Instance.bgmPlayers_[i];
					if (bgmPlayer)
					{
						bgmPlayer.SetFadeSec(fadeSec);
						bgmPlayer.Stop();
					}
				}
			}
		}

		/// <summary>
		/// BGM停止
		/// </summary>
		/// <param name="bgmIndex"></param>
		public static void StopBgm(AudioIndex.Bgm bgmIndex, float fadeSec = 0.0f)
		{
			// 最初にInstanceの存在確認
			if (SingletonMonoBehaviour<AudioManager>.Instance)
			{
				var bgmPlayer = SingletonMonoBehaviour<AudioManager>.Instance.bgmPlayers_[(int)bgmIndex];
				if (bgmPlayer)
				{
					bgmPlayer.SetFadeSec(fadeSec == 0.0f ? SingletonMonoBehaviour<AudioManager>.Instance.defaultBgmFadeTimeSec_ : fadeSec);
					bgmPlayer.Stop();
				}
			}
		}

		/// <summary>
		/// SE再生
		/// </summary>
		/// <param name="seIndex"></param>
		public static void PlaySe(AudioIndex.Se seIndex, float fadeSec = 0.0f, bool loop = false)
		{
			// 最初にInstanceの存在確認
			if (SingletonMonoBehaviour<AudioManager>.Instance)
			{
				// Unlike BGM, the fade is passed on as given, so zero plays at once with no
				// fade-in. Index, loop and fade are all set before Play is called.
				var sePlayer = SingletonMonoBehaviour<AudioManager>.Instance.sePlayers_[(int)seIndex];
				if (sePlayer)
				{
					sePlayer.SetSeIndex(seIndex);
					sePlayer.SetLoop(loop);
					sePlayer.SetFadeSec(fadeSec);
					sePlayer.Play();
				}
			}
		}

		/// <summary>
		/// SE停止
		/// </summary>
		/// <param name="seIndex"></param>
		public static void StopSe(AudioIndex.Se seIndex)
		{
			// 最初にInstanceの存在確認
			if (SingletonMonoBehaviour<AudioManager>.Instance)
			{
				var sePlayer = SingletonMonoBehaviour<AudioManager>.Instance.sePlayers_[(int)seIndex];
				if (sePlayer)
				{
					// Loop is cleared here, so the player stays non-looping for its next use
					// unless PlaySe sets loop again.
					sePlayer.SetLoop(false);
					sePlayer.SetSeIndex(seIndex);
					sePlayer.Stop();
				}
			}
		}

		/// <summary>
		/// SE一時停止
		/// </summary>
		/// <param name="seIndex"></param>
		public static void PauseSe(AudioIndex.Se seIndex)
		{
			// 最初にInstanceの存在確認
			if (SingletonMonoBehaviour<AudioManager>.Instance)
			{
				var sePlayer = SingletonMonoBehaviour<AudioManager>.Instance.sePlayers_[(int)seIndex];
				if (sePlayer)
				{
					sePlayer.Pause();
				}
			}
		}

		/// <summary>
		/// SE再開
		/// </summary>
		/// <param name="seIndex"></param>
		public static void ResumeSe(AudioIndex.Se seIndex)
		{
			// 最初にInstanceの存在確認
			if (SingletonMonoBehaviour<AudioManager>.Instance)
			{
				var sePlayer = SingletonMonoBehaviour<AudioManager>.Instance.sePlayers_[(int)seIndex];
				if (sePlayer)
				{
					sePlayer.Resume();
				}
			}
		}

		/// <summary>
		/// 全SEを停止
		/// </summary>
		public static void StopSeAll()
		{
			// 最初にInstanceの存在確認
			if (SingletonMonoBehaviour<AudioManager>.Instance)
			{
				// 全部のSEを止める
				for (int i = 0; i < SingletonMonoBehaviour<AudioManager>.Instance.sePlayers_.Length; ++i)
				{
					// @memo 内部で判定しているので、ここでは判定して無くても問題ないと思われるが、とりあえず同様に判定をいれる。。
					StopSe((AudioIndex.Se)i);
				}
			}
		}

		/// <summary>
		/// Returns the SE player for this index, or null when no manager instance exists.
		/// </summary>
		public static AudioPlayer GetPlayer(AudioIndex.Se seIndex)
		{
			// 最初にInstanceの存在確認
			if (SingletonMonoBehaviour<AudioManager>.Instance)
			{
				return SingletonMonoBehaviour<AudioManager>.Instance.sePlayers_[(int)seIndex];
			}
			return null;
		}
	}
}
