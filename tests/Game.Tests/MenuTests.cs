/*
 * Exercises the menu scene: the title, the quit dialog the back key opens, and stage select with
 * its rank, locked stages and review prompt. Tests act through taps and the back key, then read
 * the menu state, text labels, sounds recorded in SePool.Played, and what the platform layer
 * records, such as QuitRequested and LastOpenedUrl.
 */
using System.Linq;
using DRATERIA;
using MIRAVIK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Plugin = UnityEngine.Android.SePool;

namespace Game.Tests
{
	public class MenuTests : World
	{
		private static string Shown(string name)
		{
			return Host.Game.Find(name).GetComponent<Text>().text;
		}

		private static void Back()
		{
			// The one-second wait lets the transition the back key starts finish before the state
			// is read.
			Host.Game.Back();
			Host.Game.Wait(1f);
		}

		/// <summary>Boots with the experience saved, then opens stage select.</summary>
		private void StageSelectWith(int experience)
		{
			Boot();
			// Experience is added before Start so stage select works out the rank and the locks
			// from it.
			ApplicationManager.Instance.AppData.AddExperiencePoint(experience);
			Tap("Start");
		}

		[Fact]
		public void TheTitleShowsTheVersionAndStartGoesToStageSelect()
		{
			Boot();
			Assert.Equal("ver " + Application.version, Shown("Version"));

			Assert.True(Host.Game.Tap("Start"));
			// One frame after Start the state is still Title; StageSelect comes only after the
			// wait, and the start sound has been played by then.
			Host.Game.Frame();
			Assert.Equal("Title", State);
			Host.Game.Wait(1f);

			Assert.Equal("StageSelect", State);
			Assert.Contains((int)AudioIndex.Se.TitleStart, Plugin.Played);
		}

		[Fact]
		public void ASecondMenuControllerRemovesItselfAndTheFirstStaysTheInstance()
		{
			Boot();
			var menu = MenuController.GetInstance();

			// A second MenuController on a new object must, after its first frame, leave the
			// existing instance in place.
			new GameObject("Menu2").AddComponent<MenuController>();
			Host.Game.Frame();

			Assert.Same(menu, MenuController.GetInstance());
		}

		[Fact]
		public void TheBackKeyOpensTheQuitDialogWhoseButtonsReturnOrQuit()
		{
			Boot();
			Back();
			Assert.Equal("Finish", State);
			// Return closes the dialog back to the title; Quit only sets QuitRequested, which is
			// checked afterwards.
			Tap("Return");
			Assert.Equal("Title", State);

			Back();
			Tap("Quit");

			Assert.True(Application.QuitRequested);
		}

		[Fact]
		public void TheBackKeyLeavesStageSelectForTheTitle()
		{
			StageSelectWith(0);
			Back();
			Assert.Equal("Title", State);
		}

		[Fact]
		public void AnOpenStageStartsItsRaceAndALockedOneStays()
		{
			StageSelectWith(0);
			Assert.Equal("1", Shown("Rank"));
			Assert.Equal("ランク2で解放", Shown("OpenRankAlice"));

			// Alice is locked at rank 1: tapping it keeps stage select and plays the close sound,
			// while LittleRed records its stage type and leaves the menu scene.
			Tap("Alice");
			Assert.Equal("StageSelect", State);
			Assert.Contains((int)AudioIndex.Se.Close, Plugin.Played);

			Tap("LittleRed");
			Assert.Equal(StageType.LittleRed, Singleton<ApplicationWork>.Instance.SelectedStageType);
			Assert.NotEqual("Menu", Engine.ActiveSceneName);
		}

		/// <summary>
		/// Rank thresholds: 999 is rank 1 with 1 to go; 1000 is rank 2 with 2,000 to go to 3000 and
		/// opens Alice; 3000 is the top rank, shown as dashes, and also opens Hansel and Gretel and
		/// removes its rank label.
		/// </summary>
		[Theory]
		[InlineData(999, "1", "1m", false, false)]
		[InlineData(1000, "2", "2,000m", true, false)]
		[InlineData(3000, "MAX", "---------m", true, true)]
		public void StagesOpenAtTheirRankAndTheRankShowsTheExperienceToTheNext(int experience, string rank, string next, bool alice, bool handG)
		{
			StageSelectWith(experience);

			Assert.Equal(rank, Shown("Rank"));
			Assert.Equal(next, Shown("NextExp"));
			Assert.Equal(alice, Host.Game.Find("AliceStage").GetComponent<Button>().interactable);
			Assert.Equal(alice ? "stage_open" : "stage_locked", Host.Game.Find("AliceStage").GetComponent<Button>().image.sprite.name);
			Assert.Equal(handG, Host.Game.Find("HanselAndGretelStage").GetComponent<Button>().interactable);
			Assert.Equal(!handG, Host.Game.Find("OpenRankHanselAndGretel") != null);
		}

		[Fact]
		public void TheReviewPromptOpensOnceAndYesOpensTheStore()
		{
			// Reaching 1000 experience opens Alice, and the review popup appears on entering stage
			// select.
			StageSelectWith(1000);
			Assert.NotNull(Host.Game.Find("PopupReviewAlice(Clone)"));

			Tap("Yes");

			Assert.Null(Host.Game.Find("PopupReviewAlice(Clone)"));
			Assert.StartsWith("market://", Application.LastOpenedUrl);
			// Load reads the file on disk, so these checks confirm Yes stored the choice and
			// marked review 0 read.
			var saved = (ApplicationData)ApplicationData.Load();
			Assert.True(saved.IsReviewSelect);
			Assert.True(saved.IsReviewAlreadyRead(0));
		}

		[Fact]
		public void NoClosesTheReviewPromptAndItIsNotShownAgain()
		{
			StageSelectWith(1000);
			Tap("No");
			Assert.Null(Host.Game.Find("PopupReviewAlice(Clone)"));

			// Back to the title and Start again: the popup stays closed and no URL was ever
			// opened.
			Tap("Back");
			Tap("Start");

			Assert.Equal("StageSelect", State);
			Assert.Null(Host.Game.Find("PopupReviewAlice(Clone)"));
			Assert.Null(Application.LastOpenedUrl);
		}
	}
}
