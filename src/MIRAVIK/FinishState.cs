/*
 * Runs the menu's exit screen as a three-step machine: fade the content in, wait for input, then
 * wait for the fade-out to finish before switching state. Entering activates the content, resets
 * it and fades it in; only after the fade completes is the content enabled. The return button or
 * the back key fades out and heads back to the title. The finish button quits the application at
 * once with no state change.
 */
using UnityEngine;


namespace MIRAVIK
{
	/// <summary>
	/// フィニッシュ.
	/// </summary>
	public class FinishState : SceneState
	{

		/// <summary>
		/// 進行度.
		/// </summary>
		private enum SubState
		{
			FadeIn,             //!< フェードイン.
			WaitTouch,          //!< タッチ待ち.
			SceneChange,        //!< シーンチェンジ.
		}

		[SerializeField]
		protected GameObject content_;

		protected MenuController.StateId nextState_;
		protected ContentController contentController_;

		private SubState state_ = SubState.FadeIn;

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態IDを返す.
		/// </summary>
		/// <returns>IDを返却.</returns>
		public override int GetId() { return (int)MenuController.StateId.Finish; }

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の初期化.
		/// </summary>
		protected override void InitializeState()
		{
			contentController_ = content_.GetComponent<ContentController>();
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の開始.
		/// </summary>
		protected override void OnEnableState()
		{
			if (content_ != null)
			{
				content_.SetActive(true);
				// The content is kept disabled until the fade-in ends, when UpdateState enables
				// it.
				contentController_.DisableContent();
				contentController_.ContentStart();
				contentController_.FadeIn();
				state_ = SubState.FadeIn;
			}
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の更新.
		/// </summary>
		protected override void UpdateState()
		{
			switch (state_)
			{
				case SubState.FadeIn:       //!< フェードイン中.
					if (contentController_.IsFade == false)
					{
						contentController_.EnableContent();
						state_ = SubState.WaitTouch;
					}
					break;
				case SubState.WaitTouch:
					// The back key acts the same as the return button.
					if (ApplicationManager.TrgBackKey == true)
					{
						OnReturnButton();
					}
					break;
				case SubState.SceneChange:  //!< シーンチェンジ中.
					// The switch waits until the content reports Finish, which follows the
					// fade-out started in OnReturnButton.
					if (content_ != null && contentController_.Finish == true)
					{
						SetNextState(nextState_);
					}
					break;
			}
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の終了.
		/// </summary>
		protected override void OnDisableState()
		{
			if (content_ != null)
			{
				content_.SetActive(false);
			}
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の破棄.
		/// </summary>
		protected override void OnDestroyState()
		{
		}

		/// <summary>
		/// タイトル画面に移動するボタン.
		/// </summary>
		public void OnReturnButton()
		{
			AudioManager.PlaySe(AudioIndex.Se.Decision);
			contentController_.FadeOut();
			// The title is only recorded here; UpdateState enters it once the content's Finish
			// flag is set.
			nextState_ = MenuController.StateId.Title;
			state_ = SubState.SceneChange;
		}

		/// <summary>
		/// アプリケーションを終了するボタン.
		/// </summary>
		public void OnFinishButton()
		{
			AudioManager.PlaySe(AudioIndex.Se.Cancel);
			Application.Quit();
		}
	}
}
