/*
 * Tree obstacle that falls once the ball comes within length_ of it, playing the left or right
 * fall on both the tree and its shadow. It uses the inherited state_ mode as a one-shot flag: mode
 * 0 waits for the distance check, and mode 1 does nothing more. Knock-back removes the shadow.
 * CreateEffectHitGround spawns landing particles on the ground under the collider and plays a
 * sound.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickFallenTree : GimmickStop
	{
		private MasterController masterController;

		private enum MoveType
		{
			Left,
			Right,
		}
		[SerializeField]
		private MoveType moveType_;

		[SerializeField]
		private GameObject effectHitGround;

		[SerializeField]
		private GameObject shadow;
		private Animator shadowAnimator_;

		[SerializeField]
		private float length_ = 60f;

		public void Awake()
		{
			// Runs the base Awake, which this method would otherwise replace.
			base.Awake();
			shadowAnimator_ = shadow.GetComponent<Animator>();
		}

		protected override void StateNormal()
		{
			if(masterController == null)
			{
				// Fetched on the first StateNormal call rather than in Awake.
				masterController = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject.GetComponent<MasterController>();
			}
			
			switch(state_.GetStateMode())
			{
				case 0:
					if((transform.position - masterController.BallPosition).magnitude < length_)
					{
						shadowAnimator_.enabled = true;
						if(moveType_ == MoveType.Left)
						{
							animator_.Play("left_down");
							shadowAnimator_.Play("left_down");
						}
						else
						{
							animator_.Play("right_down");
							shadowAnimator_.Play("right_down");
						}
						state_.SetStateMode(1);
					}
					break;
				case 1:
					break;
			}
			
			return;
		}

		protected override void ChangeStateKnockBack()
		{
			Destroy(shadow.gameObject);
		}

		public void CreateEffectHitGround()
		{
			GameObject hit = Instantiate(effectHitGround);
			BoxCollider boxCollider = GetComponent<BoxCollider>();
			Vector3 effectCenter = boxCollider.bounds.center;
			// y is forced to 0, so the effect appears on the ground plane below the collider's
			// center.
			hit.transform.position = new Vector3(effectCenter.x, 0f, effectCenter.z);
			hit.GetComponentInChildren<ParticleSystem>().Play();
			AudioManager.PlaySe(AudioIndex.Se.FallenTreeLanding, 0f, false);
		}
	}
}
