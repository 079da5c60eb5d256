/*
 * Drives the ball select screen end to end. Each test seeds the save through ApplicationData
 * (coins, draws already played, unlocked balls), saves it, and taps from the title through stage
 * select into ball select. It then checks what the screen, the character master object and the
 * save show. Small helpers read the scene back: text labels, the selected model clone, the gacha
 * button's sprite, and the glyphs a BitmapDigit lays out, which are read from its private fields
 * through Host.Make. Swipes and gacha taps are followed by fixed waits so the scroll or animation
 * settles before anything is asserted.
 */
using System.Linq;
using MIRAVIK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Every static property below is evaluated again on each access, so it follows the objects a
	/// second Boot creates.
	/// </summary>
	public class BallSelectTests : World
	{
		private static ApplicationData AppData
		{
			get { return ApplicationManager.Instance.AppData; }
		}

		private static SelectCanvas Canvas
		{
			get { return Host.Game.Find("SelectCanvas").GetComponent<SelectCanvas>(); }
		}

		private static Transform Master
		{
			get { return ApplicationManager.Instance.CharacterMasterObject.transform; }
		}

		/// <summary>The ball model the rider sits on.</summary>
		private static string Model
		{
			// Single throws unless exactly one child of Ball is a clone, so a leftover model from
			// an earlier selection fails here instead of passing with a stale name.
			get { return Master.FindChild("Ball").Cast<Transform>().Single(t => t.name.EndsWith("(Clone)")).name; }
		}

		private static string Shown(string name)
		{
			return Host.Game.Find(name).GetComponent<Text>().text;
		}

		private static BitmapDigit Coins
		{
			get { return Host.Game.Find("Coins").GetComponent<BitmapDigit>(); }
		}

		/// <summary>The glyphs a number display shows, highest first, with its commas ("1,234").</summary>
		private static string Drawn(BitmapDigit digits)
		{
			// generatePoints_ holds one slot per digit place, ones place at index 0;
			// commaGeneratePoints_ holds one slot per comma.
			var places = (GameObject[])Host.Make.Get(digits, "generatePoints_");
			var commas = (GameObject[])Host.Make.Get(digits, "commaGeneratePoints_");
			var drawn = "";
			for (int i = 0; i < places.Length; i++)
			{
				// Each glyph is prepended, so index 0 ends up rightmost, and past every third
				// place a comma glyph goes between it and the lower places; for 1234, i=0..2 build
				// "234" and i=3 adds "1" and comma 0, giving "1,234".
				drawn = Glyph(places[i]) + (i > 0 && i % 3 == 0 ? Glyph(commas[i / 3 - 1]) : "") + drawn;
			}
			return drawn;
		}

		private static string Glyph(GameObject place)
		{
			var image = place.GetComponentInChildren<Image>();
			// A place with no image or a disabled one adds nothing, so unused high places drop
			// out; sprite names lose the number_ prefix and comma becomes ",", so number_7 reads
			// 7.
			return image != null && image.enabled ? image.sprite.name.Replace("number_", "").Replace("comma", ",") : "";
		}

		private static string GachaSprite
		{
			get { return Host.Game.Find("Gacha").GetComponent<Image>().sprite.name; }
		}

		/// <summary>Boots with coins, draws played and unlocked balls saved, then goes from stage select
		/// to ball select.</summary>
		private void BallSelectWith(int coins, int played, params int[] unlocked)
		{
			// Save runs before the taps so the screen opens on the seeded values; with five played
			// draws the gacha price reaches 300, as the last test uses.
			Boot();
			AppData.AddCoin(coins);
			for (int i = 0; i < played; i++)
			{
				AppData.PlayGacha();
			}
			foreach (var id in unlocked)
			{
				AppData.UnlockBall(id);
			}
			AppData.Save();
			Tap("Start");
			Tap("BallSelect");
		}

		private static void Swipe(string name, float dx)
		{
			// The assert fails when nothing named name takes the swipe; the two-second wait lets
			// the scroll settle on a ball.
			Assert.True(Host.Game.Swipe(name, dx, 0f));
			Host.Game.Wait(2f);
		}

		private static void Gacha()
		{
			Tap("Gacha");
			Host.Game.Wait(4f);
		}

		[Fact]
		public void EnteringShowsCoinsSkinsAndTheBallWithoutTheRider()
		{
			BallSelectWith(250, 0);

			Assert.Equal("BallSelect", State);
			Assert.Equal(250, Host.Game.Find("Coins").GetComponent<BitmapDigit>().Value);
			// Active skin clones sorted left to right: the owned gray skin first, then the two
			// locked slots beside it.
			var skins = Engine.SceneObjects().Where(go => go.name == "Skin(Clone)" && go.activeInHierarchy)
				.OrderBy(go => go.transform.localPosition.x)
				.Select(go => go.GetComponent<BallSelectWolf>().SkinImage.sprite.name);
			Assert.Equal(new[] { "skin_gray", "lock_normal", "lock_normal" }, skins);
			Assert.Equal("Gray wolf", Shown("Name"));
			// While a ball is previewed the rider's mesh is hidden and the master object sits at
			// the preview position.
			Assert.False(Master.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
			Assert.Equal(new Vector3(0f, 1f, -6f), Master.localPosition);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void NoCoinsAreDrawnAsZero()
		{
			BallSelectWith(0, 0);

			// Even with zero coins the ones place keeps its glyph, so the display reads 0 rather
			// than nothing.
			Assert.Equal("0", Drawn(Coins));
		}

		[Fact]
		public void HiddenAndDrawnAgainTheCoinsKeepTheirComma()
		{
			BallSelectWith(1234, 0);
			Assert.Equal("1,234", Drawn(Coins));

			// Hiding and then redrawing the same value must bring the comma glyph back along with
			// the digits.
			Coins.SetVisible(false);
			Coins.ArrivalAgainValue();

			Assert.Equal("1,234", Drawn(Coins));
		}

		[Fact]
		public void AfterAHideOneDigitIsPlacedForOneDigit()
		{
			BallSelectWith(0, 0);
			// Glyphs 40 wide, one glyph apart, as a scene lays them out (the host's are blank).
			Host.Make.Set(Coins, "spacing_", 1f);
			((GameObject)Host.Make.Get(Coins, "number_")).GetComponent<RectTransform>().sizeDelta = new Vector2(40f, 60f);
			// Place 0 is the ones digit; with glyphs 40 wide, 123 puts the highest digit at 0 and
			// the ones place two steps right, at 80.
			var ones = ((GameObject[])Host.Make.Get(Coins, "generatePoints_"))[0].transform;
			AppData.AddCoin(123);
			Host.Game.Frame();
			Assert.Equal(80f, ones.localPosition.x);

			// After Hide and a drop from 123 to 5, the layout is worked out again for one digit,
			// so the ones place moves back to 0.
			Coins.Hide();
			AppData.ConsumeCoin(118);
			Host.Game.Frame();

			Assert.Equal("5", Drawn(Coins));
			Assert.Equal(0f, ones.localPosition.x);
		}

		[Fact]
		public void ASwipeOrATapOnASkinSettlesOnABallAndLoadsItsModel()
		{
			BallSelectWith(0, 0, 2, 3);

			// A leftward swipe of 300 moves from the gray ball, id 1, to id 2; the name label and
			// the loaded model follow the settled id.
			Swipe("SelectCanvas", -300f);
			Assert.Equal(2, Canvas.CurrentBallId);
			Assert.Equal("Brown wolf", Shown("Name"));
			Assert.Equal("ball_brown(Clone)", Model);

			// A zero-length swipe on Slot3 acts as a tap on that skin and selects ball 3.
			Swipe("Slot3", 0f);
			Assert.Equal(3, Canvas.CurrentBallId);
			Assert.Equal("ball_white(Clone)", Model);
		}

		[Fact]
		public void DraggingTurnsThePreviewBallAndScrollsTheBackground()
		{
			BallSelectWith(0, 0);
			var ball = Master.FindChild("Ball");
			var page = Host.Game.Find("Bg").transform.GetChild(1);
			var x = page.localPosition.x;
			var y = ball.localRotation.eulerAngles.y;

			Assert.True(Host.Game.Swipe("PreviewBall", 100f, 0f));
			// Sampled right after the drag and wrapped into 0 to 360 so a turn across zero still
			// reads positive: 10 before and 330 after gives (10 - 330 + 360) % 360 = 40.
			var turn = (y - ball.localRotation.eulerAngles.y + 360f) % 360f;
			Host.Game.Wait(1f);
			Assert.True(Host.Game.Swipe("ScrollBg", 100f, 0f));

			Assert.InRange(turn, 20f, 90f);
			// A NaN component would mean the rotation became invalid.
			Assert.False(float.IsNaN(ball.localRotation.w));
			Assert.True(page.localPosition.x > x);
		}

		[Fact]
		public void DecideKeepsTheBallAndReturnRestoresIt()
		{
			BallSelectWith(0, 0, 2);
			Swipe("SelectCanvas", -300f);
			// Decide stores id 2 in the save and returns to stage select with the rider's mesh
			// shown again.
			Tap("Decide");

			Assert.Equal("StageSelect", State);
			Assert.Equal(2, AppData.SelectedBallId);
			Assert.True(Master.GetComponentInChildren<SkinnedMeshRenderer>().enabled);

			// After a fresh boot, browsing back to the gray ball changes only the preview; Return
			// drops it and restores the model of the saved ball 2.
			Boot();
			Tap("Start");
			Tap("BallSelect");
			Swipe("SelectCanvas", 300f);
			Assert.Equal("ball_gray(Clone)", Model);
			Tap("Return");

			Assert.Equal("StageSelect", State);
			Assert.Equal(2, AppData.SelectedBallId);
			Assert.Equal("ball_brown(Clone)", Model);
		}

		[Fact]
		public void TheGachaSpendsThePriceAndRevealsANewBall()
		{
			BallSelectWith(150, 0);
			// The first draw costs 100, so 150 coins leave 50, and afterwards the price shown is
			// 200.
			Assert.Equal(100, Host.Game.Find("GachaPrice").GetComponent<BitmapDigit>().Value);

			Assert.True(Host.Game.Tap("Gacha"));
			Host.Game.Frame();
			// One frame after the tap the draw is animating and Decide is disabled until the
			// four-second wait ends.
			Assert.True(Canvas.IsGachaPerforming());
			Assert.False(Host.Game.Find("Decide").GetComponent<Button>().interactable);
			Host.Game.Wait(4f);

			var id = Canvas.CurrentBallId;
			Assert.Equal(50, AppData.CoinNum);
			Assert.Equal(2, AppData.GetUnlockedBallNum());
			Assert.True(AppData.GetBall(id).Unlocked);
			// BallNames is indexed from 0 while ball ids start at 1.
			Assert.Equal(Host.Tables.BallNames[id - 1] + " wolf", Shown("Name"));
			Assert.Equal("ball_" + Host.Tables.BallNames[id - 1].ToLowerInvariant() + "(Clone)", Model);
			// Confetti plays only when the drawn id is above 4.
			Assert.Equal(id > 4, Host.Game.Find("ConfettiLeft").GetComponent<ParticleSystem>().isPlaying);
			// With 50 coins below the next price of 200, the button shows its disabled sprite.
			Assert.Equal("gacha_disabled", GachaSprite);
			Assert.Equal(200, Host.Game.Find("GachaPrice").GetComponent<BitmapDigit>().Value);

			// The draw was never saved by the test, yet its coins and unlock survive a reboot, so
			// the gacha saves its own result.
			Boot();
			Assert.Equal(50, AppData.CoinNum);
			Assert.True(AppData.GetBall(id).Unlocked);
		}

		[Fact]
		public void TheGachaDrawsOnlyFromRowsWithLockedBallsUntilComplete()
		{
			// With balls 1 to 4 owned, two draws can only unlock 5 and 6, at 100 then 200, leaving
			// 1000 - 300 = 700.
			BallSelectWith(1000, 0, 2, 3, 4);

			Gacha();
			Gacha();

			Assert.True(AppData.GetBall(5).Unlocked && AppData.GetBall(6).Unlocked);
			Assert.Equal(700, AppData.CoinNum);
			Assert.Equal("gacha_complete", GachaSprite);
			// Once every ball is owned the sprite reads gacha_complete, and another tap spends
			// nothing and logs no error.
			Gacha();
			Assert.Equal(700, AppData.CoinNum);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void PastTheTableTheLastPriceHoldsAndFewerCoinsDrawNothing()
		{
			// Five earlier draws put the price at 300, the last price the table gives; 299 coins
			// draw nothing and the button stays disabled.
			BallSelectWith(299, 5);

			Gacha();
			Assert.Equal(299, AppData.CoinNum);
			Assert.Equal(1, AppData.GetUnlockedBallNum());
			Assert.Equal("gacha_disabled", GachaSprite);

			// One more coin makes exactly 300, so the draw spends it all and unlocks a second
			// ball.
			AppData.AddCoin(1);
			Host.Game.Frame();
			Gacha();
			Assert.Equal(0, AppData.CoinNum);
			Assert.Equal(2, AppData.GetUnlockedBallNum());
		}
	}
}
