/*
 * Plays the cracker effect. For each direct child of the assigned transform, it starts the first
 * particle system found on that child or beneath it; children with none are skipped.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class MenuEffect : MonoBehaviour
	{
		[SerializeField]
		private Transform cracker_;

		public void PlayCracker()
		{
			if (cracker_ == null)
			{
				return;
			}

			int childCount = cracker_.childCount;

			for (int i = 0; i < childCount; i++)
			{
				Transform child = cracker_.GetChild(i);
				ParticleSystem ps = child.GetComponentInChildren<ParticleSystem>();
				if (ps)
				{
					ps.Play();
				}
			}
		}
	}
}
