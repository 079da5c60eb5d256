using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// Marks where a boss is hit.
	/// </summary>
	public class GimmickAttackPoint : MonoBehaviour
	{
		public Vector3 offset;
	}
}
