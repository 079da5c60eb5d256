// The Race scene (build index 2): RaceController with its stage, boss and toast managers, its eight
// states and their panels on the object named Canvas, the race camera, the race input, the pursuer
// under a pause target, and the update aggregators. The stage itself comes from Stages.
using DRATERIA;
using DRATERIA.PELVEZO;
using MIRAVIK;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Build is the only entry point; every object it makes is created fresh, and Make.Add and
	/// Make.Set take alternating field-name strings and values, so each name must match a field on
	/// the component it is given to.
	/// </summary>
	public static class RaceScene
	{
		/// <summary>The countdown before play and the one after a continue.</summary>
		public const float Countdown = 1.5f;
		/// <summary>
		/// Seconds the HUD's Tutorial state runs before it raises ContentTutorialAnimeFinish and
		/// returns to Idle.
		/// </summary>
		public const float Tutorial = 3f;
		/// <summary>
		/// Seconds the game-over panel holds its GameOver state before raising
		/// ContentFinishGameOver and settling in Idle.
		/// </summary>
		public const float GameOverShow = 1.5f;

		/// <summary>
		/// Order matters: the camera, input and pursuer are made before RaceController because they
		/// are passed in as its field values, and the panels come last because Hud needs the
		/// finished RaceController for its Pause button.
		/// </summary>
		public static void Build()
		{
			// One object carries the audio, stage, boss and toast managers, all eight state
			// components and RaceController.
			var controllerObject = Make.Object("RaceController");
			var canvas = Make.Object("Canvas");
			var canvasComponent = canvas.AddComponent<Canvas>();

			// The race camera is a separate object with a plain Camera next to the RaceCamera
			// component that RaceController receives.
			var cameraObject = Make.Object("RaceCamera");
			cameraObject.AddComponent<Camera>();
			var raceCamera = cameraObject.AddComponent<RaceCamera>();
			// Switched on by RaceController while the race runs.
			var input = Make.Object("RaceInput", null, false);
			input.AddComponent<RaceInput>();
			// The pursuer's PauseTarget is tagged Pause.Ingame, and BBA sits under it as a child;
			// RaceController gets the BBA object, not the Pursuer.
			var pursuer = Make.Object("Pursuer");
			Make.Add<PauseTarget>(pursuer, "attribute_", Pause.Ingame);
			var bba = Make.Object("BBA", pursuer);
			bba.AddComponent<BBAController>();
			// The three update aggregators share one object of their own.
			var aggregators = Make.Object("UpdateAggregators");
			aggregators.AddComponent<GimmickCoinUpdateAggregator>();
			aggregators.AddComponent<GimmickRotationUpdateAggregator>();
			aggregators.AddComponent<AnimationBitmapNumberUpdateAggregator>();

			// The stage's music comes with its setting table.
			Make.Add<AudioResources>(controllerObject, "seDatas_", new AudioResources.SeData[0], "bgmDatas_", new AudioResources.BgmData[0]);
			// StageRoot is a new empty object at the scene's top level that StageManager gets as
			// its root.
			Make.Add<StageManager>(controllerObject, "stageRoot_", Make.Object("StageRoot"));
			// BossManager gets the boss-bonus number toast as a prefab and the Canvas transform as
			// the parent to show it under.
			Make.Add<BossManager>(controllerObject, "bossBonusToastPrefab_", BossBonusToast(), "bossBonusToastParent_", canvas.transform);
			// The toast array has four slots, the last one null.
			Make.Add<ToastManager>(controllerObject, "toastPrefab_", Toasts(), "canvas_", canvasComponent);
			// Each state is a component on controllerObject, so RaceController and the states
			// share one GameObject.
			var opening = controllerObject.AddComponent<OpeningState>();
			var ready = controllerObject.AddComponent<ReadyState>();
			var ingame = controllerObject.AddComponent<IngameState>();
			var pause = controllerObject.AddComponent<PauseState>();
			var gameOver = controllerObject.AddComponent<GameOverState>();
			var continueState = controllerObject.AddComponent<ContinueState>();
			var result = controllerObject.AddComponent<ResultState>();
			var analysis = controllerObject.AddComponent<ResultAnalysisState>();
			// RaceController gets the input as its GameObject, which starts inactive, rather than
			// the RaceInput component.
			var race = Make.Add<RaceController>(controllerObject, "raceCamera_", raceCamera, "raceInput_", input, "bbaObject_", bba);

			// One HUD serves several states: content_ for opening, ready and ingame, and
			// contentIngame_ for game over and result.
			var hud = Hud(canvas, race);
			// The total-coin panel, with seven digits, is shared by the continue, result and
			// analysis states.
			var totalCoin = Make.Panel<ContentTotalCoinController>("ContentTotalCoin", canvas);
			Make.Set(totalCoin, "coinValue_", Make.Digits("TotalCoins", totalCoin.gameObject, 7));
			Make.Set(opening, "content_", hud);
			Make.Set(ready, "content_", hud);
			// ingame also gets 0.2 as its mileage update interval.
			Make.Set(ingame, "content_", hud, "mileageUpdateInterval_", 0.2f);
			Make.Set(pause, "content_", PausePanel(canvas, pause));
			Make.Set(gameOver, "content_", GameOverPanel(canvas), "contentIngame_", hud);
			Make.Set(continueState, "content_", ContinuePanel(canvas, continueState), "totalCoinContent_", totalCoin.gameObject);
			// Two result panels are made, ContentResult and ContentResult_clear; ResultPanel adds
			// the high-score message only to the second.
			Make.Set(result,
				"normalContent", ResultPanel("ContentResult", canvas, result),
				"highScoreContent", ResultPanel("ContentResult_clear", canvas, result),
				"contentStory_", Story(canvas),
				"totalCoinContent_", totalCoin.gameObject,
				"contentIngame_", hud);
			Make.Set(analysis, "content_", PlayCheck(canvas, analysis), "contentTotalCoin_", totalCoin.gameObject);
		}

		/// <summary>The race HUD: the opening, tutorial, countdown and continue animations end in the
		/// events the states wait on.</summary>
		private static GameObject Hud(GameObject canvas, RaceController race)
		{
			// Make.Panel returns the controller component, and its GameObject already has an
			// Animator, whose controller is replaced here.
			var hud = Make.Panel<ContentIngameController>("ContentIngame", canvas);
			var go = hud.gameObject;
			// For example, OnStart enters Start, which runs Countdown (1.5 s), raises
			// ContentStartAnimeFinish and goes back to Idle; OnContinue takes the same path and
			// raises the same event.
			go.GetComponent<Animator>().controller = new AnimatorController()
				.State("FadeIn", Controllers.Fade, next: "Idle")
				.State("Idle", 1f)
				.State("Tutorial", Tutorial, evt: "ContentTutorialAnimeFinish", next: "Idle")
				.State("Start", Countdown, evt: "ContentStartAnimeFinish", next: "Idle")
				.State("Continue", Countdown, evt: "ContentStartAnimeFinish", next: "Idle")
				.State("FadeOut", Controllers.Fade, evt: "ContentFinish")
				.Trigger("OnFadeIn", "FadeIn")
				.Trigger("OnTutorial", "Tutorial")
				.Trigger("OnStart", "Start")
				.Trigger("OnContinue", "Continue")
				.Trigger("OnFadeOut", "FadeOut");
			// The combo count shows only through its Animator, faded out until a coin.
			var combo = Make.Digits("Combo", go, 3);
			// Each trigger on the combo digits has the same name as the state it enters.
			Make.Animator(combo.gameObject, new AnimatorController()
				.State("FadeOut", Controllers.Fade)
				.State("FadeIn", Controllers.Fade, next: "Idle")
				.State("Idle", 1f)
				.Trigger("FadeIn", "FadeIn")
				.Trigger("Idle", "Idle")
				.Trigger("FadeOut", "FadeOut"));
			// The level shows "at max" only once it reaches the stage's last level.
			var levelAtMax = Make.Digits("LevelAtMax", go, 2);
			// Both "at max" digit sets start inactive, so the plain Level and MaxLevel digits are
			// the ones shown at first.
			var maxLevelAtMax = Make.Digits("MaxLevelAtMax", go, 2);
			levelAtMax.gameObject.SetActive(false);
			maxLevelAtMax.gameObject.SetActive(false);
			// Every HUD element is created inline as a child of the HUD and handed straight to its
			// field; splash is given as a one-element array.
			Make.Set(hud,
				"mileage_", Make.Digits("Mileage", go, 6),
				"score_", Make.Digits("Score", go, 7),
				"highScore_", Make.Digits("HighScore", go, 7),
				"coin_", Make.Digits("Coins", go, 5),
				"combo_", combo,
				"nowLevel_", Make.Digits("Level", go, 2),
				"nowLevelMax_", levelAtMax,
				"maxLevel_", Make.Digits("MaxLevel", go, 2),
				"maxLevelMax_", maxLevelAtMax,
				"gauge_", Gauge("PursuerGap", go),
				"darkGauge_", Gauge("PursuerLimit", go),
				"alertCanvas_", Make.Object("Alert", go).AddComponent<CanvasGroup>(),
				"coinDashButton_", Make.Button("Dash", go, hud, "OnCoinDash"),
				"coinGaugeEffect_", Make.Object("DashEffect", go),
				"newImage_", Make.Text("NewHighScore", go, "NEW").gameObject,
				"gimmickPoisonScreen_", GimmickScreen<GimmickPoisonScreen>("PoisonScreen", go, "Poison mist!"),
				"gimmickSplash_", new[] { GimmickScreen<GimmickSplash>("SplashScreen", go, "Splash!") });
			// The Pause button calls OnPauseButton on RaceController, not on the HUD controller.
			Make.Button("Pause", go, race, "OnPauseButton");
			return go;
		}

		/// <summary>
		/// A gauge is a bare Slider on a new child object, with nothing set on it.
		/// </summary>
		private static Slider Gauge(string name, GameObject parent)
		{
			return Make.Add<Slider>(Make.Object(name, parent));
		}

		/// <summary>The pause panel leaves its CanvasGroup unset: PauseState disables "the content" on
		/// entry, which must not take its own buttons away.</summary>
		private static GameObject PausePanel(GameObject canvas, PauseState state)
		{
			var panel = Make.Panel<ContentController>("ContentPause", canvas);
			// The field is set to null explicitly instead of being left at whatever Make.Panel
			// gave it.
			Make.Set(panel, "canvasGroup_", null);
			var go = panel.gameObject;
			Make.Text("Message", go, "Paused");
			Make.Button("Resume", go, state, "PressIngameButton");
			Make.Button("Menu", go, state, "PressMenuSceneButton");
			return go;
		}

		private static GameObject GameOverPanel(GameObject canvas)
		{
			var panel = Make.Panel<ContentGameOverController>("ContentGameOver", canvas);
			var go = panel.gameObject;
			// OnFadeIn fades in and raises ContentBlackOut, then GameOver holds 1.5 s and raises
			// ContentFinishGameOver before Idle; OnFadeOut fades and raises ContentFinish.
			go.GetComponent<Animator>().controller = new AnimatorController()
				.State("FadeIn", Controllers.Fade, evt: "ContentBlackOut", next: "GameOver")
				.State("GameOver", GameOverShow, evt: "ContentFinishGameOver", next: "Idle")
				.State("Idle", 1f)
				.State("FadeOut", Controllers.Fade, evt: "ContentFinish")
				.Trigger("OnFadeIn", "FadeIn")
				.Trigger("OnFadeOut", "FadeOut");
			Make.Text("Message", go, "Caught!");
			return go;
		}

		private static GameObject ContinuePanel(GameObject canvas, ContinueState state)
		{
			var panel = Make.Panel<ContentContinueController>("ContentContinue", canvas);
			var go = panel.gameObject;
			// The price is read once at build time, so MasterTableObject.Instance must already
			// exist when this runs.
			Make.Text("Price", go, MasterTableObject.Instance.Race.ContinueCoin + " coins to go on");
			// The two "[Replace]" strings are passed as plain strings beside the Text objects they
			// belong to.
			Make.Set(panel,
				"scoreTextObject", Make.Text("ContinueScore", go),
				"scoreText", "Score [Replace]",
				"continueText_", Make.Text("ContinueMessage", go),
				"morePlayText_", "[Replace] more for a new record",
				"newRecordText_", "A new record!",
				"ingameCoinNum_", Make.Digits("RaceCoins", go, 5),
				"continueButton_", Make.Button("Continue", go, state, "PressContinueButton"),
				"adsButton_", Make.Button("Ads", go, state, "PressUnityAdsButton").gameObject);
			// The Results button is only wired to the state and stored in no field.
			Make.Button("Results", go, state, "PressResultButton");
			return go;
		}

		/// <summary>The result, plain or after a new high score (ResultAnalysisState finds them by
		/// these names under Canvas).</summary>
		private static GameObject ResultPanel(string name, GameObject canvas, ResultState state)
		{
			var panel = Make.Panel<ContentResultController>(name, canvas);
			var go = panel.gameObject;
			// The shared content controller gets one more trigger, OnFadeInHighScore, that enters
			// the same FadeIn state as the normal fade-in.
			go.GetComponent<Animator>().controller = Controllers.Content().Trigger("OnFadeInHighScore", "FadeIn");
			// Only the name decides the variant: the panel whose name ends in "_clear" gets the
			// extra message.
			if (name.EndsWith("_clear"))
			{
				Make.Text("Message", go, "New high score!");
			}
			Make.Set(panel,
				"bitmapNowScore_", Make.Digits("Score", go, 7),
				"bitmapHighScore_", Make.Digits("HighScore", go, 7),
				"bitmapGetCoin_", Make.Digits("Coins", go, 5),
				"bitmapCurrentMileage_", Make.Digits("Mileage", go, 6),
				"bitmapBestMileage_", Make.Digits("BestMileage", go, 6),
				"mileageNewRecordIcon_", Make.Text("MileageNew", go, "NEW").gameObject,
				"bitmapComboBonus_", Make.Digits("ComboBonus", go, 6),
				"bitmapBestComboBonus_", Make.Digits("BestComboBonus", go, 6),
				"comboBonusNewRecordIcon_", Make.Text("ComboBonusNew", go, "NEW").gameObject,
				"bitmapCurrentMaxCombo_", Make.Digits("MaxCombo", go, 3),
				"bitmapBestMaxCombo_", Make.Digits("BestMaxCombo", go, 3),
				"maxComboNewRecordIcon_", Make.Text("MaxComboNew", go, "NEW").gameObject,
				"bitmapNowLevel_", Make.Digits("Level", go, 2),
				"bitmapMaxLevel_", Make.Digits("BestLevel", go, 2),
				"bitmapRankBonus_", Make.Digits("RankBonus", go, 6),
				"textLittleRedBonusRate_", Make.Text("RankBonusRate", go),
				"bitmapRank_", Make.Digits("Rank", go, 3),
				"rankMaxImage_", Make.Text("RankMax", go, "MAX").gameObject,
				"rankSlider_", Gauge("RankGauge", go),
				"rankUpIcon_", Make.Text("RankUp", go, "RANK UP!").gameObject,
				"rankUpBonusIcon_", Make.Text("RankUpBonus", go, "BONUS UP!").gameObject,
				"retryBtn_", Make.Button("Retry", go, state, "PressRetryButton").gameObject,
				"backMenuBtn_", Make.Button("Menu", go, state, "PressMenuSceneButton").gameObject,
				"playCheckBtn_", Make.Button("Analysis", go, state, "PressResultAnalysisButton").gameObject,
				"adsBtn_", Make.Button("Ads", go, state, "PressUnityAdsButton").gameObject);
			return go;
		}

		/// <summary>The story after a result: each text fades in to idle; a tap changes the text or,
		/// after the last, fades the story out.</summary>
		private static GameObject Story(GameObject canvas)
		{
			var story = Make.Panel<ContentResultStoryController>("ContentStory", canvas);
			var go = story.gameObject;
			// A tap's ChangeText fades and raises OnChangeTextEvent, then ChangeTextIn fades back
			// and raises OnIdleStartEvent on its way to Idle.
			go.GetComponent<Animator>().controller = new AnimatorController()
				.State("FadeIn", Controllers.Fade, evt: "OnIdleStartEvent", next: "Idle")
				.State("Idle", 1f)
				.State("ChangeText", Controllers.Fade, evt: "OnChangeTextEvent", next: "ChangeTextIn")
				.State("ChangeTextIn", Controllers.Fade, evt: "OnIdleStartEvent", next: "Idle")
				.State("FadeOut", Controllers.Fade, evt: "OnFinishEvent")
				.Trigger("FadeIn", "FadeIn")
				.Trigger("ChangeText", "ChangeText")
				.Trigger("FadeOut", "FadeOut");
			Make.Set(story, "text_", Make.Text("StoryText", go));
			// The Next button calls OnTouchEvent on the story controller itself.
			Make.Button("Next", go, story, "OnTouchEvent");
			return go;
		}

		private static GameObject PlayCheck(GameObject canvas, ResultAnalysisState state)
		{
			// Three status name and rank pairs are laid out for the analysis, plus a title and a
			// score line.
			var panel = Make.Panel<ContentPlayCheckController>("ContentPlayCheck", canvas);
			var go = panel.gameObject;
			Make.Set(panel,
				"scoreText_", Make.Text("AnalysisScore", go),
				"titleText_", Make.Text("Title", go),
				"statusNameText1_", Make.Text("Status1", go),
				"statusRankText1_", Make.Text("Rank1", go),
				"statusNameText2_", Make.Text("Status2", go),
				"statusRankText2_", Make.Text("Rank2", go),
				"statusNameText3_", Make.Text("Status3", go),
				"statusRankText3_", Make.Text("Rank3", go),
				"shareButton_", Make.Button("Share", go, state, "PressExternalContentButton").gameObject);
			// Back returns to the result through the analysis state's PressResultButton.
			Make.Button("Back", go, state, "PressResultButton");
			return go;
		}

		/// <summary>A screen over the race that a gimmick shows and hides, playing Start and then End.</summary>
		private static GameObject GimmickScreen<T>(string name, GameObject hud, string text) where T : Component
		{
			// The screen object is created inactive.
			var go = Make.Object(name, hud, false);
			// The gimmick screen's Animator has only the Start and End states, with no triggers.
			Make.Animator(go, new AnimatorController().State("Start", Controllers.Fade).State("End", Controllers.Fade));
			Make.Text("Message", go, text);
			go.AddComponent<T>();
			return go;
		}

		/// <summary>ToastManager's slots: the target mileage, the beaten high score and the level-up. The
		/// boss-opening slot is filled by the stage's boss.</summary>
		private static GameObject[] Toasts()
		{
			// Slot 3 stays null here, and the level-up toast is the one that uses sprite digits.
			return new[] { Toast("ToastRaceTarget", "{0} m reached!"), Toast("ToastHighScore", "High score {0} beaten!"), NumberToast<LevelUpController>("ToastLevelUp", "Level up!"), null };
		}

		/// <summary>
		/// The length of every toast's single InOut state, including the boss-opening toast Stages
		/// makes through Toast.
		/// </summary>
		public const float ToastTime = 2f;

		/// <summary>
		/// Public because Stages builds its boss-opening toast with it.
		/// </summary>
		public static GameObject Toast(string name, string format)
		{
			return Engine.Prefab(name, go =>
			{
				Make.Animator(go, new AnimatorController().State("InOut", ToastTime));
				Make.Add<ToastController>(go, "text_", Make.Text("Toast", go), "stringFormat_", format);
			});
		}

		/// <summary>A toast whose number a SpriteNumber shows, digit by digit.</summary>
		private static GameObject NumberToast<T>(string name, string text) where T : ToastControllerBase
		{
			return Engine.Prefab(name, go =>
			{
				Make.Animator(go, new AnimatorController().State("InOut", ToastTime));
				// The name must start with "Toast": "ToastLevelUp" gives a text named LevelUp and
				// a number object named LevelUpNumber, and "ToastBossBonus" gives BossBonus.
				Make.Text(name.Substring("Toast".Length), go, text);
				// Ten sprites, toast_number_0 to toast_number_9, so each sprite's index is the
				// digit it shows.
				var sprites = new Sprite[10];
				for (int i = 0; i < sprites.Length; i++)
				{
					sprites[i] = Make.Sprite("toast_number_" + i);
				}
				var number = Make.Object(name.Substring("Toast".Length) + "Number", go);
				// Four Image children named Digit go under the number object before SpriteNumber
				// is added.
				for (int i = 0; i < 4; i++)
				{
					Make.Object("Digit", number).AddComponent<Image>();
				}
				Make.Add<SpriteNumber>(number, "sprite_", sprites);
				go.AddComponent<T>();
			});
		}

		/// <summary>The bonus of a finished boss, shown under the canvas by BossManager.</summary>
		private static GameObject BossBonusToast()
		{
			// The boss bonus uses the same sprite-digit toast, with BossBonusController as its
			// controller.
			return NumberToast<BossBonusController>("ToastBossBonus", "Boss bonus!");
		}
	}
}
