/*
 * Turns drags on the ball button into rotation of the preview ball. Pressing the button makes it
 * the MenuInput target, so each moved or stationary frame arrives here. The movement since the
 * last frame becomes a rotation passed to the master controller, and releasing the button clears
 * the target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MIRAVIK
{
	/// <summary>
	/// メニューシーン用のボール入力を行うクラス.
	/// </summary>
	public class MenuInputTargetBall : Button, MenuInputTarget 
	{
		//------------------------------------------------------------------------------.
		private Vector2 oldPosition_ = Vector2.zero;

		[SerializeField]
		private float RollingAngleRate = 360f;

		//------------------------------------------------------------------------------.
		private MenuInput menuInput_ = null;
		//------------------------------------------------------------------------------.
		private MasterController master_ = null;
		//------------------------------------------------------------------------------.
		/// <summary>
		/// 起動時.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();

			//----------.
			// Master.
			if (SingletonMonoBehaviour<ApplicationManager>.ExistInstance () && SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject != null) {
				master_ = SingletonMonoBehaviour<ApplicationManager> .Instance.CharacterMasterObject.GetComponent<MasterController> ();
			}

			// Relies on a scene object named exactly MenuInput.
			menuInput_ = GameObject.Find ("MenuInput").GetComponent<MenuInput> ();
		}

		public void BeginInput(TouchInterfaceBase.InputInfo inputInfo, Vector2 screenSize, float inputScale){
		}

		public void UpdateInput(TouchInterfaceBase.InputInfo inputInfo, Vector2 screenSize, float inputScale){
			if (master_ == null) {
				return;
			}

			// Both axes are divided by the screen width, so equal distances in either direction
			// give equal rotation.
			float dragX = ((oldPosition_.x - inputInfo.position.x) / screenSize.x) * inputScale;
			float dragY = ((inputInfo.position.y - oldPosition_.y) / screenSize.x) * inputScale;

			// Horizontal movement turns about Y and vertical about X; e.g. on a 1000-pixel-wide
			// screen with scale 1, a 100-pixel move right gives -0.1, times 360 is -36 degrees
			// about Y.
			Vector3 angle = new Vector3 (dragY * RollingAngleRate, dragX * RollingAngleRate, 0f);

			// ボールだけ回転.
			master_.BallPreviewRoll (angle);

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
