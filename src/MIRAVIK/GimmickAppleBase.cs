using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// Base of the apples. An apple dropped by GimmickSwingApple falls from the tree to the ground
	/// (y 0) once FallStart is called; the apple is the parent object, which the apples destroy
	/// when taken.
	/// </summary>
	public class GimmickAppleBase : MonoBehaviour
	{
		[SerializeField]
		private float fallSpeed_ = 60f;

		private bool falling_ = false;

		public void FallStart()
		{
			falling_ = true;
		}

		private void Update()
		{
			if (!falling_)
			{
				return;
			}
			var apple = transform.parent;
			var position = apple.position;
			position.y -= fallSpeed_ * TimeManager.DeltaTime;
			if (position.y <= 0f)
			{
				position.y = 0f;
				falling_ = false;
			}
			apple.position = position;
		}
	}
}
