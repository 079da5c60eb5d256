/*
 * Wind gimmick. Any collider entering interrupts the master controller's wind, and the ball also
 * sets the animator's hit trigger. ExecuteEffect sends OnGimmickCrossWind with the direction,
 * strength and durations in Param.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickCrossWind : MonoBehaviour 
	{
		[SerializeField]
		private Animator animator_;

		[System.Serializable]
		public class Param
		{
			public WindDirection windDir;
			public float windValue = 1f;
			public float effectTime = 5f;
			public float dashEffectSpeed = 2f;
		}

		public enum WindDirection
		{
			Left,
			Right,
		}
	
		[SerializeField]
		private Param param_ = new Param();

		public void PlaySeBloomUp()
		{
			AudioManager.PlaySe(AudioIndex.Se.BloomUp, 0f, false);
		}

		public void OnTriggerEnter(Collider other)
		{
			// Runs for every collider, not only the ball, and only when a RaceController exists.
			if(RaceController.Instance)
			{
				RaceController.Instance.MasterController.InterruptGimmickWind();
			}

			if(MasterController.IsBallCollider(other))
			{
				animator_.SetTrigger("hit");
			}
		}

		public void ExecuteEffect()
		{
			SendMessageManager.Instance.SendMessage(this, "OnGimmickCrossWind", param_);
			return;
		}
	}
}
