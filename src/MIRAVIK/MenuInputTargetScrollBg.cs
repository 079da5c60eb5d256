/*
 * Turns horizontal drags on the background button into scroll movement. While the button is
 * pressed it is the MenuInput target. Each update converts the horizontal finger movement since
 * the previous frame into a fraction of the screen width. That value goes to the ScrollBG found on
 * this object or its children.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MIRAVIK
{
	/// <summary>
	/// メニューシーン用の背景スクロール入力を行うクラス.
	/// </summary>
	public class MenuInputTargetScrollBg : Button, MenuInputTarget
	{
		//------------------------------------------------------------------------------.
		private Vector2 oldPosition_ = Vector2.zero;

		//------------------------------------------------------------------------------.
		private MenuInput menuInput_ = null;
		//------------------------------------------------------------------------------.
		private ScrollBG scrollBg_ = null;

		//------------------------------------------------------------------------------.
		/// <summary>
		/// 起動時.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();

			menuInput_ = GameObject.Find ("MenuInput").GetComponent<MenuInput> ();
			scrollBg_ = this.transform.GetComponentInChildren<ScrollBG> ();
		}

		public void BeginInput(TouchInterfaceBase.InputInfo inputInfo, Vector2 screenSize, float inputScale){
		}

		public void UpdateInput(TouchInterfaceBase.InputInfo inputInfo, Vector2 screenSize, float inputScale){
			// Example: a 50-pixel move right on a 1000-pixel-wide screen with scale 1 sets
			// Movement to (0.05, 0, 0); only X is ever written.
			float dragX = ((inputInfo.position.x - oldPosition_.x) / screenSize.x) * inputScale;
			scrollBg_.Movement = new Vector3 (dragX,0,0);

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
