/*
 * First menu state, which only shows its content. Entering activates the content object and
 * enables it at once with no fade; leaving hides it and disables it. Its update does nothing, so
 * this state never moves on by itself, and the next state must be set from elsewhere.
 */
using UnityEngine;


namespace MIRAVIK
{
	/// <summary>
	/// スタートアップ状態.
	/// </summary>
	public class StartUpState : SceneState
	{
		//--------------------------------------------------------------.
		[SerializeField]
		private GameObject content_;

		//--------------------------------------------------------------
		/// <summary>
		/// 状態IDを返す.
		/// </summary>
		/// <returns>IDを返却.</returns>
		public override int GetId() { return (int)MenuController.StateId.StartUp; }

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の初期化.
		/// </summary>
		protected override void InitializeState()
		{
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
				// The content is enabled right away, unlike the menu states that keep it disabled
				// until a fade-in ends.
				content_.GetComponent<ContentController>().EnableContent();
			}

		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の更新.
		/// </summary>
		protected override void UpdateState()
		{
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
				// The object is deactivated before DisableContent is called on it.
				content_.GetComponent<ContentController>().DisableContent();
			}
		}

		//--------------------------------------------------------------.
		/// <summary>
		/// 状態の破棄.
		/// </summary>
		protected override void OnDestroyState()
		{
		}
	}
}
