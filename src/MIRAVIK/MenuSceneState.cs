/*
 * Base for the menu states that show a content panel, moving through fade-in, normal update, state
 * change and scene change. Entering activates the content, resets it and fades it in. Only when
 * the fade ends is the content enabled and the derived hooks called each frame. Derived states
 * leave by SetNextMenuState, which waits for the content's Finish before switching, or by
 * SetNextScene, which hands over to the scene controller. Leaving hides the content.
 */
using UnityEngine;


namespace MIRAVIK
{
	/// <summary>
	/// メニューシーンの基本状態.
	/// </summary>
	public abstract class MenuSceneState : SceneState
	{
		/// <summary>
		/// 進行度.
		/// </summary>
		private enum SubState
		{
			FadeIn,         //!< フェードイン.
			Update,         //!< 更新.
			StateChange,    //!< 状態切り替え.
			SceneChange,    //!< シーンチェンジ.
		}

		//--------------------------------------------------------------.
		[SerializeField]
		protected GameObject content_;

		//--------------------------------------------------------------.
		protected MenuController.StateId nextState_;

		//--------------------------------------------------------------.
		protected ContentController contentController_;

		//--------------------------------------------------------------.
		protected CanvasGroup canvasGroup_;

		//--------------------------------------------------------------.
		private SubState subState_ = SubState.FadeIn;

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の初期化.
		/// </summary>
		protected override void InitializeState()
		{
			// canvasGroup_ is only looked up here, for derived states to use.
			contentController_ = content_.GetComponent<ContentController>();
			canvasGroup_ = content_.GetComponent<CanvasGroup>();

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
				contentController_.DisableContent ();
				contentController_.ContentStart();
				contentController_.FadeIn ();
				subState_ = SubState.FadeIn;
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
		/// 次の状態を設定する.
		/// </summary>
		/// <param name="nextState">次の状態.</param>
		/// <param name="isFadeOut">フェードアウトするかどうかのフラグ.</param>
		public void SetNextMenuState(MenuController.StateId nextState, bool isFadeOut = true)
		{
			// Passing false skips the fade-out, so the caller must make the content report Finish
			// some other way, or the StateChange wait never ends.
			if (isFadeOut)
			{
				contentController_.FadeOut();
			}
			nextState_ = nextState;
			subState_ = SubState.StateChange;
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 次の状態に遷移する.
		/// </summary>
		public void ToNextState()
		{
			SetNextState(nextState_);
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 次のシーンを設定する.
		/// </summary>
		/// <param name="sceneIndex">次のシーンインデックス.</param>
		public void SetNextScene(int sceneIndex)
		{
			// Scene changes always fade out, and the SceneChange sub-state does nothing, so no
			// further hooks run while the scene controller takes over.
			contentController_.FadeOut();
			Controller.SetNextScene(sceneIndex);
			subState_ = SubState.SceneChange;
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 表示UIの終了確認	.
		/// </summary>
		/// <returns>表示UIが終了したかどうか.</returns>
		public bool ContentFinish()
		{
			// False whenever no content is assigned, which keeps a StateChange waiting.
			return	content_ != null && contentController_.Finish;
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態を Update に設定.
		/// </summary>
		public void SetSubStateUpdate ()
		{
			// Lets a derived state go straight to normal updates without a fade-in, as TitleState
			// does when its content is still shown.
			subState_ = SubState.Update;
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の更新.
		/// </summary>
		protected override void UpdateState()
		{
			switch (subState_)
			{
				case SubState.FadeIn:           //!< フェードイン中.

					if (contentController_.IsFade == false)
					{
						contentController_.EnableContent();
						subState_ = SubState.Update;
					}
					break;

				case SubState.Update:
					// The back key is handled before OnUpdate, and OnUpdate still runs in the same
					// frame even if the back key has just started a transition.
					if (ApplicationManager.TrgBackKey == true)
					{
						OnBackKey();
					}
					OnUpdate();
					break;

				case SubState.StateChange:      //!< 状態の切り替え.

					if (ContentFinish())
					{
						ToNextState();
					}
					break;

				case SubState.SceneChange:      //!< シーンの切り替え中.
					break;
			}
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 派生先の更新処理.
		/// </summary>
		protected virtual void OnUpdate()
		{
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// Androidの戻るボタン.
		/// </summary>
		protected virtual void OnBackKey()  
		{
		}
	}
}
