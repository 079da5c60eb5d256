/*
 * Extends GimmickStop so the gimmick stays idle until the ball comes within length_, then enables
 * the animator, plays "rise" and moves to sub-mode 1, where StateNormal does nothing further.
 */
using UnityEngine;

namespace MIRAVIK {
	/// <summary>
	/// ギミック矢
	/// </summary>
	public class GimmickSideTrump : GimmickStop {
		private MasterController masterController;

		[SerializeField]
		private bool isPlaySeStandup = false;

		/// <summary>
		/// 起動始める距離
		/// </summary>
		[SerializeField]
		float length_ = 100;

		#region ステート
		/// <summary>
		/// 通常
		/// </summary>
		protected override void StateNormal() {
			if(masterController == null) {
				// Looked up on the first Normal-state frame and reused afterwards.
				masterController = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject.GetComponent<MasterController>();
			}

			switch( state_.GetStateMode() ) {
				case 0:
					var dist = (transform.position - masterController.BallPosition).magnitude;
					if(dist <= length_) {
						if(isPlaySeStandup) {
						}
						animator_.enabled = true;
						animator_.Play( "rise" );
						state_.SetStateMode( 1 );
					}
					break;
			}
		}
		#endregion
	}
}
