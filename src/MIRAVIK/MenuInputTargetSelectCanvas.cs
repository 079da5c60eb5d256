/*
 * Feeds touch input on the selection canvas button to the SelectCanvas on the same object.
 * Pressing the button makes it the MenuInput target. The touch start records the starting point,
 * zeroes movement and sets the normalized position. Each later frame sets both the per-frame
 * movement and the position as fractions of the screen size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MIRAVIK
{
	/// <summary>
	/// メニューシーン用の選択キャンバス入力を行うクラス.
	/// </summary>
	public class MenuInputTargetSelectCanvas : Button, MenuInputTarget
	{
		//------------------------------------------------------------------------------.
		private Vector2 oldPosition_ = Vector2.zero;

		//------------------------------------------------------------------------------.
		private MenuInput menuInput_ = null;
		//------------------------------------------------------------------------------.
		private SelectCanvas selectCanvas_ = null;

		//------------------------------------------------------------------------------.
		/// <summary>
		/// 起動時.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();

			menuInput_ = GameObject.Find ("MenuInput").GetComponent<MenuInput> ();
			selectCanvas_ = this.gameObject.GetComponent<SelectCanvas> ();
		}

		public void BeginInput(TouchInterfaceBase.InputInfo inputInfo, Vector2 screenSize, float inputScale){
			// Resetting the previous position here makes the first drag frame measure from where
			// this touch began.
			oldPosition_ = inputInfo.position;
			selectCanvas_.InputMovement = new Vector2 (0, 0);
			// Position is normalized per axis, e.g. a touch at (540, 960) on a 1080 by 1920 screen
			// gives (0.5, 0.5).
			selectCanvas_.InputPosition = new Vector2 (inputInfo.position.x / screenSize.x, inputInfo.position.y / screenSize.y);
		}

		public void UpdateInput(TouchInterfaceBase.InputInfo inputInfo, Vector2 screenSize, float inputScale){
			// Unlike the position, movement is also multiplied by the input scale.
			float dragX = ((inputInfo.position.x - oldPosition_.x) / screenSize.x) * inputScale;
			float dragY = ((inputInfo.position.y - oldPosition_.y) / screenSize.y) * inputScale;
			selectCanvas_.InputMovement = new Vector2 (dragX, dragY);
			selectCanvas_.InputPosition = new Vector2 (inputInfo.position.x / screenSize.x, inputInfo.position.y / screenSize.y);

			oldPosition_ = inputInfo.position;
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown (eventData);
			if (menuInput_ != null) {
				menuInput_.SetInputTarget (this);
			}
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp (eventData);
			if (menuInput_ != null) {
				menuInput_.SetInputTarget (null);
			}
		}
	}
}
