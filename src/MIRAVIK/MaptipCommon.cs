using System;
using System.Collections.Generic;
using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// What every road piece has: its ID, its routes (the points the ball follows and the node where
	/// the next piece joins), and where it is joined to the piece before it.
	/// </summary>
	public class MaptipCommon : MonoBehaviour
	{
		[Serializable]
		public class RouteInfo
		{
			public List<GameObject> Route = new List<GameObject>();
			public GameObject ConnectNode;
		}

		[SerializeField]
		private int id_;

		[SerializeField]
		private RouteInfo[] route_;

		public int ID
		{
			get { return id_; }
		}

		public RouteInfo[] Route
		{
			get { return route_; }
		}

		/// <summary>
		/// The exit node of the piece before; setting it places this piece there.
		/// </summary>
		public Transform ConnectedNode
		{
			set
			{
				if (value != null)
				{
					transform.position = value.position;
					transform.rotation = value.rotation;
				}
			}
		}

		/// <summary>
		/// The ball is on this piece: its entry has done its work.
		/// </summary>
		public void EnterMaptip()
		{
			SetCollidersEnabled<MaptipCollisionStart>(false);
		}

		/// <summary>
		/// The ball has left this piece: its level-up is not passed again.
		/// </summary>
		public void ExitMaptip()
		{
			SetCollidersEnabled<MaptipCollisionLevelUp>(false);
		}

		private void SetCollidersEnabled<T>(bool enable) where T : Component
		{
			foreach (var component in GetComponentsInChildren<T>(true))
			{
				var collider = component.GetComponent<Collider>();
				if (collider != null)
				{
					collider.enabled = enable;
				}
			}
		}
	}
}
