/*
 * Fills the settings screen with the player's saved totals and keeps the sign-in button's sprite
 * in step with the social sign-in state. Each time the object is enabled it reads the shared
 * ApplicationData once, formats each count into its label, and picks the button sprite. A click
 * plays a sound, then calls sign-out or sign-in on the shared SocialManager. The sprite is
 * refreshed from that call's callback, so it shows the state after the call rather than before it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
	public class ContentSettingController : ContentController
	{
		[SerializeField]
		private Text TextTotalScore;

		/// <summary>
		/// Each format string takes one argument, and "#,0" groups thousands: 1234567 shows as
		/// 1,234,567 under a culture that groups with commas, and 0 shows as 0.
		/// </summary>
		[SerializeField]
		private string FormatTotalScore = "{0:#,0}";

		[SerializeField]
		private Text TextTotalGameOver;

		[SerializeField]
		private string FormatTotalGameOver = "{0:#,0}回";

		[SerializeField]
		private Text TextTotalWolf;

		[SerializeField]
		private string FormatTotalWolf = "{0:#,0}匹";

		[SerializeField]
		private Text TextTotalAppleNum;

		[SerializeField]
		private string FormatTotalAppleNum = "{0:#,0}個";

		[SerializeField]
		private Text TextTotalMeatNum;

		[SerializeField]
		private string FormatTotalMeatNum = "{0:#,0}個";

		[SerializeField]
		private Text TextTotalMileage;

		[SerializeField]
		private string FormatTotalMileage = "{0:#,0}m";

		[SerializeField]
		private Text TextTotalCoin;

		[SerializeField]
		private string FormatTotalCoin = "{0:#,0}枚";

		[SerializeField]
		private Text TextMaxCombo;

		[SerializeField]
		private string FormatMaxCombo = "{0:#,0}";

		[SerializeField]
		private Button ButtonSignInOut;

		public void OnEnable()
		{
			UpdateText();
			UpdateButtonSignInOut();
		}

		private void UpdateText()
		{
			ApplicationData appData = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData;
			SetText(TextTotalScore, appData.TotalScore, FormatTotalScore);
			SetText(TextTotalGameOver, appData.TotalGameOverNum, FormatTotalGameOver);
			// The wolf count shown is the number of unlocked balls, not a running total like the
			// other figures.
			SetText(TextTotalWolf, appData.GetUnlockedBallNum(), FormatTotalWolf);
			SetText(TextTotalAppleNum, appData.TotalAppleNum, FormatTotalAppleNum);
			SetText(TextTotalMeatNum, appData.TotalMeatNum, FormatTotalMeatNum);
			SetText(TextTotalMileage, appData.TotalMileageMeter, FormatTotalMileage);
			SetText(TextTotalCoin, appData.TotalCoinNum, FormatTotalCoin);
			SetText(TextMaxCombo, appData.CoinComboMax, FormatMaxCombo);
		}

		private void SetText(Text text, int value, string format)
		{
			// Unassigned labels are skipped, so any of the eight label fields may be left empty.
			if (text)
			{
				text.text = string.Format(format, value);
			}
		}

		private void UpdateButtonSignInOut()
		{
			ToggleSprite toggleSprite = ButtonSignInOut.GetComponent<ToggleSprite>();
			SocialManager socialManager = SingletonMonoBehaviour<SocialManager>.Instance;
			if (socialManager.IsSignin)
			{
				ButtonSignInOut.image.sprite = toggleSprite.GetSprite(true);
			}
			else
			{
				ButtonSignInOut.image.sprite = toggleSprite.GetSprite(false);
			}
		}

		public void OnClickSignInOut()
		{
			AudioManager.PlaySe(AudioIndex.Se.Decision);
			SocialManager socialManager = SingletonMonoBehaviour<SocialManager>.Instance;
			if (socialManager.IsSignin)
			{
				socialManager.SignOut(UpdateButtonSignInOut);
			}
			else
			{
				// The sign-in result is ignored; the sprite is refreshed whether or not sign-in
				// succeeded.
				socialManager.SignIn(delegate(bool success)
				{
					UpdateButtonSignInOut();
				});
			}
		}
	}
}
