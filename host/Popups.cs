// The popup prefabs PopupManager creates: the review prompts for Alice's and Hansel and Gretel's
// stages (slots 0 and 1).
using MIRAVIK;
using UnityEngine;

namespace Host
{
	public static class Popups
	{
		public static PopupControllerBase[] Prefabs()
		{
			return new PopupControllerBase[] { Review("PopupReviewAlice"), Review("PopupReviewHanselAndGretel") };
		}

		private static PopupControllerBase Review(string name)
		{
			PopupControllerBase popup = null;
			Engine.Prefab(name, go =>
			{
				go.AddComponent<CanvasGroup>();
				Make.Animator(go, new AnimatorController()
					.State("FadeIn", Controllers.Fade)
					.State("FadeOut", Controllers.Fade));
				popup = go.AddComponent<PopupControllerReview>();
				Make.Text("Message", go, "Do you enjoy the game? Please write a review.");
				Make.Button("Yes", go, popup, "ClickEventYes");
				Make.Button("No", go, popup, "ClickEventNo");
			});
			return popup;
		}
	}
}
