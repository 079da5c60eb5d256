// The host's animator controllers: the states, lengths and animation events the game's code waits
// on (no clips).
using UnityEngine;

namespace Host
{
	public static class Controllers
	{
		public const float Fade = 0.3f;

		/// <summary>Menu and race panels: FadeIn, Idle, FadeOut ending with ContentFinish; with hide, a
		/// panel left active after its fade-out rests Hidden (the screen shows nothing of it).</summary>
		public static AnimatorController Content(bool hide = false)
		{
			var controller = new AnimatorController()
				.State("FadeIn", Fade, next: "Idle")
				.State("Idle", 1f)
				.State("FadeOut", Fade, evt: "ContentFinish", next: hide ? "Hidden" : null)
				.Trigger("OnFadeIn", "FadeIn")
				.Trigger("OnFadeOut", "FadeOut");
			return hide ? controller.State("Hidden", 1f) : controller;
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
