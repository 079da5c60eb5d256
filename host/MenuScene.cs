// The Menu scene (build index 1): MenuController with its six states and their content panels,
// and the object named MenuInput.
using DRATERIA;
using MIRAVIK;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Builds the Menu scene. Each of MenuController's six states holds its own content panel, set
	/// by a field name in a string, so renaming a field breaks the link without a compile error.
	/// </summary>
	public static class MenuScene
	{
		public static void Build()
		{
			var controllerObject = Make.Object("MenuController");
			var canvas = Make.Object("MenuCanvas");
			canvas.AddComponent<Canvas>();
			Make.Object("MenuInput").AddComponent<MenuInput>();

			Make.Add<AudioResources>(controllerObject, "bgmDatas_", new[]
			{
				new AudioResources.BgmData { BgmIndex = AudioIndex.Bgm.Menu, Clip = Make.Clip("bgm_menu") },
			});
			var startUp = controllerObject.AddComponent<StartUpState>();
			var title = controllerObject.AddComponent<TitleState>();
			var setting = controllerObject.AddComponent<SettingState>();
			var stageSelect = controllerObject.AddComponent<StageSelectState>();
			var ballSelect = controllerObject.AddComponent<BallSelectState>();
			var finish = controllerObject.AddComponent<FinishState>();
			// The scene enters at Title, not StartUp, though StartUp still gets its panel below.
			Make.Add<MenuController>(controllerObject, "startStateId_", (int)MenuController.StateId.Title);

			Make.Set(startUp, "content_", Make.Panel<ContentController>("StartUp", canvas).gameObject);
			Make.Set(title, "content_", Title(canvas, title));
			Make.Set(setting, "content_", Setting(canvas, setting));
			Make.Set(stageSelect, "content_", StageSelect(canvas, stageSelect));
			// The coin counter is a panel of its own, given only to the ball-select state as
			// contentTitleCoin_, with seven digit places.
			var titleCoin = Make.Panel<ContentTitleCoinController>("TitleCoin", canvas);
			Make.Set(titleCoin, "coinValue_", Make.Digits("Coins", titleCoin.gameObject, 7));
			Make.Set(ballSelect, "content_", BallSelectPanel.Build(canvas, ballSelect), "contentTitleCoin_", titleCoin.gameObject);
			Make.Set(finish, "content_", Finish(canvas, finish));
		}

		private static GameObject Title(GameObject canvas, TitleState state)
		{
			var panel = Make.Panel<ContentTitleController>("Title", canvas);
			var go = panel.gameObject;
			Make.Button("Start", go, state, "SetStageSelectState");
			Make.Button("Settings", go, state, "SetSettingState");
			Make.Set(panel,
				"versionText_", Make.Text("Version", go),
				"rankingButton_", Make.Button("Ranking", go, state, "OnRankingButton"),
				"achievementsButton_", Make.Button("Achievements", go, state, "OnAchievementButton"));
			return go;
		}

		private static GameObject Setting(GameObject canvas, SettingState state)
		{
			var panel = Make.Panel<ContentSettingController>("Setting", canvas);
			var go = panel.gameObject;
			// Each name is the panel's field, and without its "Text" prefix it is also the
			// object's name: "TextTotalScore" fills the field TextTotalScore with an object named
			// TotalScore.
			foreach (var name in new[] { "TextTotalScore", "TextTotalGameOver", "TextTotalWolf", "TextTotalAppleNum",
				"TextTotalMeatNum", "TextTotalMileage", "TextTotalCoin", "TextMaxCombo" })
			{
				Make.Set(panel, name, Make.Text(name.Substring("Text".Length), go));
			}
			// Shows "signed_in" when on and "signed_out" when off. The click goes to the panel,
			// not to the state.
			var signIn = Toggle("SignIn", go, "signed_in", "signed_out");
			signIn.onClick.AddPersistentListener(panel, "OnClickSignInOut");
			Make.Set(panel, "ButtonSignInOut", signIn);
			// These two get no listener here; the components added to them take the toggle.
			Toggle("Bgm", go, "bgm_on", "bgm_off").gameObject.AddComponent<SettingButtonBgm>();
			Toggle("Se", go, "se_on", "se_off").gameObject.AddComponent<SettingButtonSe>();
			Make.Button("Back", go, state, "SetTitleState");
			return go;
		}

		/// <summary>A button showing one of two sprites.</summary>
		public static Button Toggle(string name, GameObject parent, string on, string off)
		{
			var button = Make.Button(name, parent);
			Make.Add<ToggleSprite>(button.gameObject, "onSprite_", Make.Sprite(on), "offSprite_", Make.Sprite(off));
			return button;
		}

		private static GameObject StageSelect(GameObject canvas, StageSelectState state)
		{
			var panel = Make.Panel<ContentStageSelect>("StageSelect", canvas);
			var go = panel.gameObject;
			var littleRed = Stage("LittleRed", go, state, "ToLittleRedRaceScene");
			var alice = Stage("Alice", go, state, "ToAliceRaceScene");
			var handG = Stage("HanselAndGretel", go, state, "ToHanselAndGretelRaceScene");
			Make.Button("BallSelect", go, state, "SetBallSelectState");
			Make.Button("Back", go, state, "SetTitleState");
			Make.Set(panel,
				"toLittleRedRaceSceneButton_", littleRed,
				"toAliceRaceSceneButton_", alice,
				"toHanselAndGretelRaceSceneButton_", handG,
				"textRankNum_", Make.Text("Rank", go),
				"textRankEffect_", Make.Text("RankEffect", go),
				"textNextExp_", Make.Text("NextExp", go),
				"textOpenRankLittleRed_", Make.Text("OpenRankLittleRed", go),
				"textOpenRankAlice_", Make.Text("OpenRankAlice", go),
				"textOpenRankHandG_", Make.Text("OpenRankHanselAndGretel", go),
				"highScoreLittleRed_", Make.Text("HighScoreLittleRed", go),
				"highScoreAlice_", Make.Text("HighScoreAlice", go),
				"highScoreHanselAndGratel_", Make.Text("HighScoreHanselAndGretel", go));
			return go;
		}

		/// <summary>A stage's tap area, over the stage button that shows it open or locked: a tap on a
		/// locked stage still reaches the state, which plays the close sound.</summary>
		private static Button Stage(string name, GameObject parent, StageSelectState state, string method)
		{
			// The area takes the tap and calls the state with the inner stage button as argument.
			var area = Make.Button(name, parent);
			var stage = Toggle(name + "Stage", area.gameObject, "stage_open", "stage_locked");
			area.onClick.AddPersistentListener(state, method, stage);
			// The panel's fields get the inner stage button, not the area.
			return stage;
		}

		private static GameObject Finish(GameObject canvas, FinishState state)
		{
			// Finish has no panel type of its own, so a plain ContentController serves.
			var go = Make.Panel<ContentController>("Finish", canvas).gameObject;
			Make.Text("Message", go, "Quit the game?");
			Make.Button("Return", go, state, "OnReturnButton");
			Make.Button("Quit", go, state, "OnFinishButton");
			return go;
		}
	}
}
