using UnityEngine;
using UnityEngine.Experimental.Director;

namespace MIRAVIK
{
	/// <summary>
	/// Trigger handler with no behaviour.
	/// </summary>
	public class GimmickClearPerformance : MonoBehaviour 
	{
		public void OnTriggerEnter(Collider other)
		{
		}
	}
}
