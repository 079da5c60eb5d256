/*
 * Relays the menu's touch input to whichever target last claimed it. Targets register themselves
 * on pointer down and clear themselves on pointer up. A touch begin goes to BeginInput, and moved
 * or stationary frames go to UpdateInput, each with the screen size and input scale from the base
 * class.
 */
using UnityEngine;


namespace MIRAVIK
{
	/// <summary>
	/// メニューシーン用のマルチタッチ入力を行うクラス.
	/// </summary>
	public class MenuInput : TouchInterfaceBase
	{
		private MenuInputTarget currentTarget_ = null;
		//------------------------------------------------------------------------------.
		/// <summary>
		/// 起動時.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			currentTarget_ = null;
		}

		//------------------------------------------------------------------------------.
		/// <summary>
		/// 入力の取得.
		/// </summary>
		protected override void UpdateInput()
		{
			if (!inputInfo_.isValid) {
				return;
			}

			switch (inputInfo_.phase) {
			case TouchPhase.Began:
				if (currentTarget_ != null)
                {
					currentTarget_.BeginInput (this.inputInfo_, this.screenSize_, this.inputScale_);
				}
                break;

            case TouchPhase.Moved:
			case TouchPhase.Stationary:
				if (currentTarget_ != null)
                {
					currentTarget_.UpdateInput (this.inputInfo_, this.screenSize_, this.inputScale_);
                }
                break;
			// End and cancel are not forwarded; releasing the target is left to the target's own
			// pointer-up handler.
			case TouchPhase.Ended:
				break;
			case TouchPhase.Canceled:
				break;
			}
		}

		public void SetInputTarget(MenuInputTarget target){
			currentTarget_ = target;
		}
	}
}
