/*
 * Keeps a shadow-receiving object under the ball after each frame's movement, copying the ball's
 * local position and pinning its world height just above the ground.
 */
using UnityEngine;

namespace MIRAVIK
{
/// <summary>
/// 影受け用.Ball.
/// </summary>
public class BallShadowReceiver : MonoBehaviour {
	#region field
    // Ball
	[SerializeField]
    private Transform ballTransform_;
    // キャッシュ
	private Transform transformCache_;

	void Awake() {
		transformCache_ = transform;
	}

	void LateUpdate() {
		if (ballTransform_ != null) {
            Vector3 ballPos = ballTransform_.localPosition;
			transformCache_.localPosition = ballPos;

			Vector3 shadowPos = transformCache_.position;
			shadowPos.y = 0.01f;

			transformCache_.position = shadowPos;
		}
	}
	#endregion
}
}
