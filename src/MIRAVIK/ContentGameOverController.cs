using DRATERIA;
using UnityEngine;

namespace MIRAVIK
{
	public class ContentGameOverController : ContentController
	{
		/// <summary>
		/// ブラックアウトしたか.
		/// </summary>
		private bool blackOut_ = false;
		
		/// <summary>
		/// ブラックアウトしたか.
		/// </summary>
		public bool BlackOut
		{
			get { return blackOut_; }
			set { blackOut_ = value; }
		}
		
		/// <summary>
		/// ゲームオーバー演出終了フラグ.
		/// </summary>
		private bool finishGameOver_ = false;
		
		/// <summary>
		/// ゲームオーバー演出終了フラグ.
		/// </summary>
		public bool FinishGameOver
		{
			get { return finishGameOver_; }
			set { finishGameOver_ = value; }
		}
		
		/// <summary>
		/// コンテンツ開始時処理.
		/// </summary>
		public override void ContentStart()
		{
			base.ContentStart();
			
			BlackOut = false;
			FinishGameOver = false;
		}
		
		/// <summary>
		/// ブラックアウト時処理.
		/// </summary>
		public void ContentBlackOut()
		{
			AudioManager.PlaySe(AudioIndex.Se.Change);
			blackOut_ = true;
		}
		
		/// <summary>
		/// ゲームオーバー演出終了時処理.
		/// </summary>
		public void ContentFinishGameOver()
		{
			finishGameOver_ = true;
		}
	}
}
