using UnityEngine;

namespace MIRAVIK {
	/// <summary>
	/// ギミック 揺れるりんごレイアウト
	/// </summary>
	public class GimmickSwingAppleLayout : MonoBehaviour {
		#region ParamList
		/// <summary>
		/// ParamList
		/// </summary>
		[System.Serializable]
		public class Param {
			/// <summary>
			/// apple is the prefab that GimmickSwingTree.Start instantiates. offset is added in
			/// world space after parenting.
			/// </summary>
			public GameObject apple;
			public Vector3 offset;
		}
		[SerializeField]
		public Param[] param;
		#endregion
	}
}
