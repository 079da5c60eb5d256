/*
 * Title menu state that keeps its content shown across a trip to the finish screen. The using_
 * flag is true while the title is active and is cleared only when leaving for stage select or
 * settings. While it is set, leaving does not hide the content and re-entering skips the fade-in.
 * So going to the exit screen and back returns straight to normal updates, while the other exits
 * hide the content and the next visit fades in afresh.
 */
using UnityEngine;


namespace MIRAVIK
{
	/// <summary>
	/// タイトル状態.
	/// </summary>
	public class TitleState : MenuSceneState
	{
		//--------------------------------------------------------------.
		private bool using_ = false;

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態IDを返す.
		/// </summary>
		/// <returns>IDを返却.</returns>
		public override int GetId() { return (int)MenuController.StateId.Title; }

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の初期化.
		/// </summary>
		protected override void InitializeState()
		{
			base.InitializeState();

			// The character model is set up with the saved ball only when an ApplicationManager
			// exists.
			if (SingletonMonoBehaviour<ApplicationManager>.ExistInstance() == true)
			{
				//----------.
				// Master.
				MasterController master = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject.GetComponent<MasterController>();
				master.InitializedTitle(SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.SelectedBallId);
			}
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の開始.
		/// </summary>
		protected override void OnEnableState()
		{

			if (using_ == true)
			{
				// Fast path when the content is still shown: restart it, enable it and go directly
				// to normal updates.
				contentController_.ContentStart();
				contentController_.EnableContent();
				SetSubStateUpdate();
			}
			else
			{
				base.OnEnableState();
				using_ = true;
			}

		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// Androidの戻るボタン.
		/// </summary>
		protected override void OnBackKey()
		{
			SetBackKey();
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の終了.
		/// </summary>
		protected override void OnDisableState()
		{
			if (using_ == true)
			{
			}
			else
			{
				base.OnDisableState();
			}
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の破棄.
		/// </summary>
		protected override void OnDestroyState()
		{
		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// ステージセレクトに移動する.
		/// </summary>
		public void SetStageSelectState()
		{
			// Clearing using_ first makes OnDisableState hide the content and the next entry fade
			// in from scratch.
			using_ = false;
			AudioManager.PlaySe(AudioIndex.Se.TitleStart);
			SetNextMenuState(MenuController.StateId.StageSelect, true);
		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// 設定に移動するボタン.
		/// </summary>
		public void SetSettingState()
		{
			using_ = false;
			AudioManager.PlaySe(AudioIndex.Se.Decision);
			SetNextMenuState(MenuController.StateId.Setting, true);
		}

		/// <summary>
		/// 戻るボタンをクリックしたときに呼ばれる.
		/// </summary>
		public void SetBackKey()
		{
			AudioManager.PlaySe(AudioIndex.Se.Back);
			// No fade-out is started and using_ stays true, so the content remains shown under the
			// finish screen; instead the content is disabled and told to finish directly.
			SetNextMenuState(MenuController.StateId.Finish, false);
			contentController_.DisableContent();
			contentController_.ContentFinish();
		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// 実績ボタンクリックコールバック.
		/// </summary>
		public void OnAchievementButton()
		{
			AudioManager.PlaySe (AudioIndex.Se.Decision);
			SocialManager socialMgr = SingletonMonoBehaviour<SocialManager>.Instance;
			socialMgr.ShowAchievements (null);
		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// ランキングボタンクリックコールバック.
		/// </summary>
		public void OnRankingButton()
		{
			AudioManager.PlaySe(AudioIndex.Se.Decision);
			SocialManager socialMgr = SingletonMonoBehaviour<SocialManager>.Instance;
			socialMgr.ShowLeaderboard (null);
		}
	}
}
