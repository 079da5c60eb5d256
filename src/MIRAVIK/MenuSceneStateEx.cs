/*
 * Adds a static callback event shared by every derived state, raised with no arguments by
 * FinishCallback.
 */
using UnityEngine;


namespace MIRAVIK
{
	/// <summary>
	/// メニューシーンの派生された状態.
	/// </summary>
	public abstract class MenuSceneStateEx : MenuSceneState
	{
		public delegate void FinishCallbackDelegate();
		public static event FinishCallbackDelegate finishCallback_;

		//--------------------------------------------------------------
		public void FinishCallback()
		{
			finishCallback_();
		}
	}
}
