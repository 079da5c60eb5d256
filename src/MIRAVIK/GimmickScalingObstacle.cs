/*
 * GimmickStop obstacle that adds two empty sound hooks and no behavior of its own.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickScalingObstacle : GimmickStop 
	{
		public void PlaySeElasticity()
		{
		}
		public void PlaySeExpansion()
		{
		}
	}
}
