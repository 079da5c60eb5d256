/*
 * Uses the Animator's enabled flag as the busy marker. Show and Hide enable the Animator and set a
 * trigger, EventCompleteShow and EventCompleteHide disable it again, and Animating reports the
 * flag.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class Transition : MonoBehaviour
    {
        Animator animator_ = null;
        Canvas canvas_ = null;

        public bool Animating
        {
            get
            {
                return animator_.enabled;
            }
        }

        void Awake()
        {
            animator_ = GetComponent<Animator>();
            canvas_ = GetComponent<Canvas>();
        }

        public void Setup()
        {
            canvas_.enabled = true;
        }

        public void Show()
        {
            // A Show or Hide that arrives while a transition is running is ignored, not queued.
            if (animator_.enabled == true)
            {
                return;
            }
            animator_.enabled = true;
            animator_.SetTrigger("Show");
        }

        public void Hide()
        {
            if (animator_.enabled == true)
            {
                return;
            }

            animator_.enabled = true;
            animator_.SetTrigger("Hide");
        }

        /// <summary>
        /// Disabling the Animator ends the transition. Until this runs, Animating stays true and
        /// both Show and Hide return early.
        /// </summary>
        void EventCompleteShow()
        {
            animator_.enabled = false;
        }

        void EventCompleteHide()
        {
            animator_.enabled = false;
        }
    }
}
