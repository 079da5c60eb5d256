/*
 * Trigger receiver whose OnTriggerEnter is empty, so contact does nothing.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickClearPerformance : MonoBehaviour 
	{
		public void OnTriggerEnter(Collider other)
		{
		}
	}
}
