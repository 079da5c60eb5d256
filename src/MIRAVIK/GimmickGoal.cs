/*
 * Trigger receiver whose OnTriggerEnter is empty, so entering it does nothing.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickGoal : MonoBehaviour 
	{
		public void OnTriggerEnter(Collider other)
		{
		}
	}
}
