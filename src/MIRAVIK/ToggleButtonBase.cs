using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
	/// <summary>
	/// An on/off button: hooks the Button on its object, and shows the ToggleSprite sprite of its
	/// state.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public abstract class ToggleButtonBase : MonoBehaviour
	{
		private Button button_ = null;

		void Start()
		{
			button_ = GetComponent<Button>();
			button_.onClick.AddListener(OnClick);
			OnInit();
		}

		protected abstract void OnInit();

		protected abstract void OnClick();

		protected void ChangeSprite(bool enable)
		{
			var toggle = GetComponent<ToggleSprite>();
			if (button_ != null && toggle != null)
			{
				button_.image.sprite = toggle.GetSprite(enable);
			}
		}
	}
}
