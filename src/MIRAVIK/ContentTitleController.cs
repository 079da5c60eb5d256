/*
 * Drives the title screen's version label and shows the ranking and achievements buttons only
 * while the player is signed in. Awake hides both buttons, and Update then polls the sign-in state
 * every frame. The buttons change only when that state differs from what is currently shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
	public class ContentTitleController : ContentController
	{
		[SerializeField]
		private Text versionText_;

		[SerializeField]
		private Button rankingButton_;

		[SerializeField]
		private Button achievementsButton_;

		private bool isSocialButtonActive_;

		protected override void Awake()
		{
			base.Awake();
			VersionTextEdit();
			SetActiveSocialButton(isSocialButtonActive_);
		}

		protected override void Update()
		{
			base.Update();
			UpdateSocialButton();
		}

		private void UpdateSocialButton()
		{
			SocialManager socialManager = SingletonMonoBehaviour<SocialManager>.Instance;
			if (isSocialButtonActive_)
			{
				if (!socialManager.IsSignin)
				{
					SetActiveSocialButton(false);
				}
			}
			else if (socialManager.IsSignin)
			{
				SetActiveSocialButton(true);
			}
		}

		private void SetActiveSocialButton(bool active)
		{
			if (rankingButton_ != null)
			{
				rankingButton_.gameObject.SetActive(active);
			}
			if (achievementsButton_ != null)
			{
				achievementsButton_.gameObject.SetActive(active);
			}
			isSocialButtonActive_ = active;
		}

		private void VersionTextEdit()
		{
			// A positive revision is appended as an extra component, e.g. version 1.2 with
			// revision 3 shows ver 1.2.3.
			if (ApplicationRevision.Revision > 0)
			{
				versionText_.text = "ver " + GetAppVersion() + "." + ApplicationRevision.Revision;
			}
			else
			{
				versionText_.text = "ver " + GetAppVersion();
			}
		}

		private string GetAppVersion()
		{
			return Application.version;
		}
	}
}
