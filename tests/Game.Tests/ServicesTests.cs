using GooglePlayGames;
using MIRAVIK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ServicesTests : World
	{
		private static string SignInSprite
		{
			get { return Host.Game.Find("SignIn").GetComponent<Button>().image.sprite.name; }
		}

		[Fact]
		public void TheSettingsButtonSignsOutAndInAndTheTitleShowsTheServiceButtonsOnlyWhileSignedIn()
		{
			Boot();
			Assert.True(SocialManager.Instance.IsSignin);
			Assert.NotNull(Host.Game.Find("Ranking"));
			Tap("Settings");
			Assert.Equal("signed_in", SignInSprite);

			Tap("SignIn");
			Assert.False(SocialManager.Instance.IsSignin);
			Assert.Equal("signed_out", SignInSprite);
			Tap("Back");
			Assert.Null(Host.Game.Find("Ranking"));
			Assert.Null(Host.Game.Find("Achievements"));

			Tap("Settings");
			Tap("SignIn");
			Assert.Equal("signed_in", SignInSprite);
			Tap("Back");
			Assert.NotNull(Host.Game.Find("Ranking"));
		}

		[Fact]
		public void TheTitleButtonsOpenThePlatformScreens()
		{
			string log = "";
			Boot();
			UnityEngine.Debug.Sink = line => log += line + "\n";

			Tap("Ranking");
			Tap("Achievements");

			Assert.Contains("leaderboard UI", log);
			Assert.Contains("achievements UI", log);
		}
	}
}
