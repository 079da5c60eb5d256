/*
 * Acts as a slowing zone: the ball's collider entering the trigger broadcasts OnSlowEnter carrying
 * bushData_, and leaving broadcasts OnSlowExit with no payload.
 */
using UnityEngine;
using System.Collections;

namespace MIRAVIK {
	/// <summary>
	/// ギミック沼
	/// </summary>
	public class GimmickSlow : MonoBehaviour {
		[SerializeField]
		private BushDataObject bushData_ = null;

		private Hashtable postData_ = new Hashtable();

		public BushDataObject BushData { get { return bushData_; } }
		
		public void Awake() {
			// Built once in Awake, so every enter message carries this same table with bushData_
			// as it was then.
			postData_.Add( "bushData", bushData_ );
		}

		public void OnTriggerEnter( Collider other ) {
			if( MasterController.IsBallCollider( other ) ) {
				SendMessageManager.Instance.SendMessage( this, "OnSlowEnter", postData_ );
			}
		}
		public void OnTriggerExit( Collider other ) {
			if( MasterController.IsBallCollider( other ) ) {
				SendMessageManager.Instance.SendMessage( this, "OnSlowExit", null );
			}
		}
	}
}
