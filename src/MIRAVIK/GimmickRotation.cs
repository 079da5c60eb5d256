/*
 * Spins all registered objects in sync. One static rotation turns about Y at 180 degrees per time
 * unit and advances once per aggregated pass, and each instance copies it to its local rotation.
 * Objects register in Awake only if the list already exists.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickRotation : MonoBehaviour, UpdateAggregator.IUpdater 
	{
		private Transform transformCache_;

		private static Quaternion gimmickRotation_ = Quaternion.identity;
		public static void Advance()
		{
			Vector3 to = gimmickRotation_.eulerAngles;
			to.y += 180f * TimeManager.DeltaTime;
			// Wraps y back into 0 to 360. For example, 350 plus 20 becomes 10.
			while(360f <= to.y)
			{
				to.y -= 360f;
			}
			gimmickRotation_.eulerAngles = to;
		}

		private void Awake()
		{
			if(UpdateAggregator.GenericUpdateList<GimmickRotation>.ExistInstance())
			{
				UpdateAggregator.GenericUpdateList<GimmickRotation>.Instance.Add(this);
			}

			transformCache_ = transform;
		}
		private void OnDestroy()
		{
			if(UpdateAggregator.GenericUpdateList<GimmickRotation>.ExistInstance())
			{
				UpdateAggregator.GenericUpdateList<GimmickRotation>.Instance.Remove(this);
			}
		}

		public void AggregatedUpdate()
		{
			transformCache_.localRotation = gimmickRotation_;
		}
	}
}
