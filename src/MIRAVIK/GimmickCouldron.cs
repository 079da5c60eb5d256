/*
 * GimmickStop variant with an empty knock-back hook and empty Start and OnDestroy methods.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickCouldron : GimmickStop 
	{
		public void Start()
		{
		}
		public void OnDestroy()
		{
		}
		
		protected override void ChangeStateKnockBack()
		{
		}
	}
}
