/*
 * Tests that sound effects reach the plugin sound pool, which records the pools created, the ids
 * played and each sound's play count and looping flag. They also check that menu music plays
 * through the audio manager's sources. Every test boots first, then drives sound with a tap, an
 * audio manager call or a pool it builds itself.
 */
using System.Linq;
using MIRAVIK;
using UnityEngine;
using Xunit;
using Plugin = UnityEngine.Android.SePool;

namespace Game.Tests
{
	public class SoundTests : World
	{
		private static Plugin.Sound Sound(AudioIndex.Se se)
		{
			// Takes the first undisposed pool that has loaded the effect; First throws if no pool
			// has.
			return Plugin.Created.Where(p => !p.Disposed && p.Sounds.ContainsKey((int)se)).Select(p => p.Sounds[(int)se]).First();
		}

		[Fact]
		public void TheMenuPlaysItsMusicAndATapPlaysItsSound()
		{
			Boot();
			Assert.Contains(AudioManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip.name == "bgm_menu");

			Tap("Settings");

			Assert.Contains((int)AudioIndex.Se.Decision, Plugin.Played);
			Assert.Equal(1, Sound(AudioIndex.Se.Decision).PlayCount);
		}

		[Fact]
		public void ALoopingEffectLoopsFromItsFirstPlay()
		{
			Boot();

			AudioManager.PlaySe(AudioIndex.Se.Roulette, 0f, true);

			Assert.True(Sound(AudioIndex.Se.Roulette).Looping);
			Assert.False(Sound(AudioIndex.Se.Decision).Looping);
		}

		[Fact]
		public void APoolDisposedAndInitializedAgainLoadsAndPlaysItsEffectsAgain()
		{
			Boot();
			var pool = new SePool();
			pool.Initialize();
			pool.Load(AudioIndex.Se.Coin);
			pool.Dispose();

			pool.Initialize();
			pool.Load(AudioIndex.Se.Coin);
			pool.Play(null, pool.GetClip(AudioIndex.Se.Coin));

			Assert.Equal(1, Plugin.Created.Last().Sounds[(int)AudioIndex.Se.Coin].PlayCount);
		}

		[Fact]
		public void MusicPlayedAgainWithNoFadeWhileItFadesOutKeepsPlayingAtFullVolume()
		{
			Boot();
			var player = AudioManager.Instance.GetComponentsInChildren<BgmPlayer>()[(int)AudioIndex.Bgm.Menu];
			AudioManager.StopBgm(AudioIndex.Bgm.Menu, 1f);
			// This is 0.3 s into the 1 s fade-out, so the 1 s wait below outlasts the fade; full
			// volume then means the new play stopped the fade.
			Host.Game.Wait(0.3f);

			player.SetFadeSec(0f);
			player.Play();
			Host.Game.Wait(1f);

			Assert.Contains(AudioManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip.name == "bgm_menu" && s.volume == 1f);
		}
	}
}
