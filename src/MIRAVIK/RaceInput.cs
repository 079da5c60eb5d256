using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// The race scene's touch input. While a finger is down, its horizontal drag from where it went
	/// down is the turn, handed on every frame; lifting it ends the turn. RaceController switches
	/// this object on for play.
	/// </summary>
	public class RaceInput : TouchInterfaceBase
	{
		// A drag across the whole screen width at scale 1 turns this far off the route.
		[SerializeField]
		private float turnRate_ = 24f;

		private Vector2 beganPosition_ = Vector2.zero;

		//------------------------------------------------------------------------------.
		/// <summary>
		/// Hands the touch of this frame on as the turn.
		/// </summary>
		protected override void UpdateInput()
		{
			if (!inputInfo_.isValid || RaceController.Instance == null)
			{
				return;
			}

			RaceController.RaceEventReceiver receiver = RaceController.Instance.RaceEventRaceiver;
			switch (inputInfo_.phase)
			{
			case TouchPhase.Began:
				beganPosition_ = inputInfo_.position;
				receiver.InputTurn(0f, false);
				break;

			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				float drag = (inputInfo_.position.x - beganPosition_.x) / screenSize_.x;
				receiver.InputTurn(drag * inputScale_ * turnRate_, false);
				break;

			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				receiver.InputTurn(0f, true);
				break;
			}
		}
	}
}
