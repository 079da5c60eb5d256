/*
 * Writes the boss bonus total into a child SpriteNumber, if one exists, then plays the InOut
 * animation.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class BossBonusController : ToastControllerBase
	{
		public override void Play(int value)
		{
			//ボスボーナス合計値数字
			var spriteNumber = GetComponentInChildren<SpriteNumber>();
			if (spriteNumber)
			{
				spriteNumber.Value = value;
			}
			animator_.Play ("InOut");
		}

	}
}
