/*
 * Stage-select menu state that leads back to the title, on to ball selection, or into the race
 * scene for one of three stages. Returning to the title and going to ball selection fade the
 * content and switch menu state. A stage button records the chosen stage in the shared
 * ApplicationWork, then asks for the race scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
	/// <summary>
	/// ステージセレクト状態.
	/// </summary>
	public class StageSelectState : MenuSceneState
	{
		/// <summary>
		/// 状態IDを返す.
		/// </summary>
		/// <returns>IDを返却.</returns>
		public override int GetId() { return (int)MenuController.StateId.StageSelect; }

		//------------------------------------------------------------------------------.
		/// <summary>
		/// Androidの戻るボタン.
		/// </summary>
		protected override void OnBackKey()
		{
			SetTitleState();
		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// 一つ前のシーンに戻す.
		/// </summary>
		public void SetTitleState()
		{
			SetNextMenuState(MenuController.StateId.Title, true);
			AudioManager.PlaySe(AudioIndex.Se.Back);
		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// ボールセレクターに移動する.
		/// </summary>
		public void SetBallSelectState()
		{
			SetNextMenuState(MenuController.StateId.BallSelect, true);
			AudioManager.PlaySe(AudioIndex.Se.Wolf);
		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// 赤ずきんステージのシーンに移動する.
		/// </summary>
		/// <param name="button">デバイスのボタン情報.</param>
		public void ToLittleRedRaceScene(Button button)
		{
			ChangeRaceScene(button, StageType.LittleRed);
		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// アリスステージのシーンに移動する.
		/// </summary>
		/// <param name="button">デバイスのボタン情報.</param>
		public void ToAliceRaceScene(Button button)
		{
			ChangeRaceScene(button, StageType.Alice);
		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// ヘンゼルとグレーテルステージのシーンに移動する.
		/// </summary>
		/// <param name="button">デバイスのボタン情報.</param>
		public void ToHanselAndGretelRaceScene(Button button)
		{
			ChangeRaceScene(button, StageType.HanselAndGretel);
		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// レースシーンに移動する.
		/// </summary>
		/// <param name="button">デバイスのボタン情報.</param>
		public void ChangeRaceScene(Button button, StageType stageType)
		{
			// ContentStageSelect makes the buttons of locked stages non-interactable, so this
			// check gives them the close sound and keeps the player on this screen.
			if (button.interactable)
			{
				// The stage is stored before SetNextScene, so it is already set when the scene
				// change starts.
				Singleton<ApplicationWork>.Instance.SelectedStageType = stageType;
				AudioManager.PlaySe(AudioIndex.Se.Open);
				SetNextScene(SceneIndex.Race);
			}
			else
			{
				AudioManager.PlaySe(AudioIndex.Se.Close);
			}
		}
	} // StageSelectState.
} // MIRAVIK.
