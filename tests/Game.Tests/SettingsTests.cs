/*
 * Checks the settings screen opened from the title: its statistics labels, the BGM and SE toggles
 * with their sprites, mixer volumes, SePool volumes and saved flags, and leaving by the Back
 * button or the back key.
 */
using System.Linq;
using MIRAVIK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SettingsTests : World
	{
		private static string Shown(string name)
		{
			return Host.Game.Find(name).GetComponent<Text>().text;
		}

		private static string Sprite(string name)
		{
			return Host.Game.Find(name).GetComponent<Button>().image.sprite.name;
		}

		[Fact]
		public void TheSettingsScreenShowsTheStatisticsAndTheBackButtonReturns()
		{
			Boot();
			ApplicationManager.Instance.AppData.AddMileage(1234);

			Tap("Settings");

			Assert.Equal("Setting", State);
			// 1234 of mileage is shown with a comma as 1,234m.
			Assert.Equal("1,234m", Shown("TotalMileage"));
			Assert.Equal("1匹", Shown("TotalWolf"));
			Tap("Back");
			Assert.Equal("Title", State);
		}

		[Fact]
		public void TheTogglesMuteSaveAndSwapTheirSprites()
		{
			Boot();
			Tap("Settings");
			Assert.Equal("bgm_on", Sprite("Bgm"));

			Tap("Bgm");
			Tap("Se");

			AudioManager.Instance.Mixer.GetFloat("BGMVolume", out var bgm);
			AudioManager.Instance.Mixer.GetFloat("SEVolume", out var se);
			// -80 is the muted level, and every SePool not yet disposed is set to volume 0 as
			// well.
			Assert.Equal(-80f, bgm, 3);
			Assert.Equal(-80f, se, 3);
			Assert.Equal("bgm_off", Sprite("Bgm"));
			Assert.Equal("se_off", Sprite("Se"));
			Assert.All(UnityEngine.Android.SePool.Created.Where(p => !p.Disposed), p => Assert.Equal(0f, p.Volume));
			// Load confirms the toggles saved themselves, since the test never calls Save.
			var saved = (ApplicationData)ApplicationData.Load();
			Assert.True(saved.Config.DisableBgm);
			Assert.True(saved.Config.DisableSe);
		}

		[Fact]
		public void TheBackKeyLeavesTheSettingsForTheTitle()
		{
			Boot();
			Tap("Settings");

			Host.Game.Back();
			Host.Game.Wait(1f);

			Assert.Equal("Title", State);
		}
	}
}
