/*
 * When the ball enters, plays the liquid sound and sends OnGimmickCouldron with the inspector-set
 * Param. The inspector limits its count to 0 through 3.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickCouldronSwamp : MonoBehaviour 
	{
		[SerializeField]
		private Param param = new Param();

		[System.Serializable]
		public class Param
		{
			public float poisonTime = 5f;
			public float dashSpeed = 2f;
			[Range(0, 3)]
			public int count = 3;
		}

		public void OnTriggerEnter(Collider other)
		{
			if(MasterController.IsBallCollider(other))
			{
				AudioManager.PlaySe(AudioIndex.Se.ColdronLiquid, 0f, false);
				SendMessageManager.Instance.SendMessage(this, "OnGimmickCouldron", param);
			}
		}
	}
}
