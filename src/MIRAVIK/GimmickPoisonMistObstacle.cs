/*
 * GimmickStop obstacle whose knock-back fades out the linked mist object, which must carry a
 * GimmickPoisonMist. Its sound hook is empty.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickPoisonMistObstacle : GimmickStop 
	{
		[SerializeField]
		private GameObject poisonMistCol_;

		protected override void ChangeStateKnockBack()
		{
			poisonMistCol_.GetComponent<GimmickPoisonMist>().FadeOut();
		}

		public void PlaySeChangePoisonMist()
		{
		}
	}
}
