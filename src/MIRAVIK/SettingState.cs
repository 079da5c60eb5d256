/*
 * Settings menu state whose only transition is back to the title. The back key or a call to
 * SetTitleState takes it, with the back sound and a fade-out.
 */
using UnityEngine;


namespace MIRAVIK
{
	/// <summary>
	/// 設定状態.
	/// </summary>
	public class SettingState : MenuSceneState
	{
		//--------------------------------------------------------------.
		/// <summary>
		/// 状態IDを返す.
		/// </summary>
		/// <returns>IDを返却.</returns>
		public override int GetId() { return (int)MenuController.StateId.Setting; }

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
			AudioManager.PlaySe(AudioIndex.Se.Back);
			SetNextMenuState(MenuController.StateId.Title, true);
		}
	} // SettingState.
} // MIRAVIK.
