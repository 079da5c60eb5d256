/*
 * Poison mist volume. While its collider is enabled, the ball entering sends OnGimmickPoisonMist
 * with the poison time and dash speed. FadeOut disables the box collider so no more contacts
 * register, then lowers every child particle system's start alpha to zero.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickPoisonMist : MonoBehaviour 
	{
		private enum MistState
		{
			Normal,
			FadeOut
		}

		private MistState state_;
		private ParticleSystem[] particleSystems_;
		private float alpha_;
	
		[SerializeField]
		private Param param = new Param();

		[System.Serializable]
		public class Param
		{
			public float poisonTime = 5f;
			public float dashSpeed = 2f;
		}

		[SerializeField]
		private float fadeOutTime_ = 1f;

		public void Awake()
		{
			state_ = MistState.Normal;
			particleSystems_ = GetComponentsInChildren<ParticleSystem>();
			alpha_ = 1f;
		}

		public void OnTriggerEnter(Collider other)
		{
			if(MasterController.IsBallCollider(other))
			{
				SendMessageManager.Instance.SendMessage(this, "OnGimmickPoisonMist", param);
			}
		}

		public void FadeOut()
		{
			GetComponent<BoxCollider>().enabled = false;
			state_ = MistState.FadeOut;
		}
	
		public void Update()
		{
			switch(state_)
			{
				case MistState.Normal:
					break;
				case MistState.FadeOut:
					// fadeOutTime_ is a rate, not a duration: at 1 the alpha falls from 1 to 0
					// over one time unit, and at 2 over half a unit. Only the start color changes,
					// which affects newly emitted particles.
					alpha_ -= fadeOutTime_ * TimeManager.DeltaTime;
					if(alpha_ <= 0f)
					{
						alpha_ = 0f;
						// Back in Normal the mist stops updating but keeps alpha 0 and its
						// collider disabled.
						state_ = MistState.Normal;
					}
					
					foreach(ParticleSystem p in particleSystems_)
					{
						Color c = p.startColor;
						c.a = alpha_;
						p.startColor = c;
					}
					break;
			}
		}	
	}
}
