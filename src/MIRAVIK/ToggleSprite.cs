using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// The two sprites of an on/off button.
	/// </summary>
	public class ToggleSprite : MonoBehaviour
	{
		[SerializeField]
		private Sprite onSprite_ = null;
		[SerializeField]
		private Sprite offSprite_ = null;

		public Sprite GetSprite(bool on)
		{
			return on ? onSprite_ : offSprite_;
		}
	}
}
