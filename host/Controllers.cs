// The host's animator controllers: the states, lengths and animation events the game's code waits
// on (no clips).
using UnityEngine;

namespace Host
{
	public static class Controllers
	{
		public const float Fade = 0.3f;

		/// <summary>Menu and race panels: FadeIn, Idle, FadeOut ending with ContentFinish.</summary>
		public static AnimatorController Content()
		{
			return new AnimatorController()
				.State("FadeIn", Fade, next: "Idle")
				.State("Idle", 1f)
				.State("FadeOut", Fade, evt: "ContentFinish")
				.Trigger("OnFadeIn", "FadeIn")
				.Trigger("OnFadeOut", "FadeOut");
		}

		/// <summary>The curtain between scenes.</summary>
		public static AnimatorController Transition()
		{
			return new AnimatorController()
				.State("Hidden", 1f)
				.State("Show", Fade, evt: "EventCompleteShow")
				.State("Hide", Fade, evt: "EventCompleteHide", next: "Hidden")
				.Trigger("Show", "Show")
				.Trigger("Hide", "Hide");
		}
	}
}
