using UnityEngine;

namespace MIRAVIK {
	/// <summary>
	/// ギミック 木
	/// </summary>
	public class GimmickSwingTree : GimmickStop {
		#region インスペクター
		/// <summary>
		/// 実るりんご
		/// </summary>
		[SerializeField]
		private GameObject apple_;
		#endregion

		#region 関数
		/// <summary>
		/// 起動時
		/// </summary>
		public void Start() {
			// 実るりんご生成
			var layout = this.GetComponentInParent<GimmickSwingAppleLayout>();
			// GetComponentInParent also searches this object, but a layout must exist somewhere
			// above or Start throws.
			foreach( var param in layout.param ) {
				var apple = Instantiate( param.apple );
				// Local transform values are kept under apple_, and the offset then shifts the
				// apple in world space.
				apple.transform.SetParent( apple_.transform, false );
				apple.transform.position += param.offset;
			}
		}

		/// <summary>
		/// ノックバック状態へ遷移
		/// </summary>
		protected override void ChangeStateKnockBack() {
			// All grown apples sit under apple_, so hiding it removes them together on knockback.
			apple_.SetActive( false );
		}
		#endregion
	}
}
