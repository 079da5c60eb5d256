/*
 * Base behaviour for a menu content panel. Each Update copies the Animator's base-layer state into
 * a fade sub-state. The class also fires fade and tutorial triggers, switches input on a
 * CanvasGroup and keeps a Finish flag that ContentStart clears and ContentFinish sets. Subclasses
 * override Update, FadeOut and the start/finish pair. The animator is looked up in Awake, so an
 * override of Awake must call the base one, or every trigger call does nothing.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class ContentController : MonoBehaviour
    {
        public enum SubState
        {
            IsFadeIn = 0,
            IsIdle,
            IsFadeOut
        };

        [SerializeField]
        private CanvasGroup canvasGroup_;
        protected Animator animator_;
        private SubState subState_ = SubState.IsFadeIn;
        /// <summary>
        /// Starts true, so a content counts as finished until ContentStart is called.
        /// </summary>
        private bool finish_ = true;

        public bool Finish
        {
            get { return finish_; }
            set { finish_ = value; }
        }

        public SubState ContentSubState
        {
            get
            {
                return this.subState_;
            }
            set
            {
                this.subState_ = value;
            }
        }

        /// <summary>
        /// True in both fade states, since only IsIdle counts as not fading; a new content starts
        /// in IsFadeIn, so this is true before any animation has run.
        /// </summary>
        public bool IsFade 
        {
            get
            {
                return !(this.subState_ == SubState.IsIdle);
            }
        }

        public Animator ContentAnimator
        {
            get
            {
                return this.animator_;
            }
            set
            {
                this.animator_ = value;
            }
        }

        public CanvasGroup ContentCanvasGroup { private set; get; }

        protected virtual void Awake()
        {
            this.animator_ = GetComponent<Animator>();
        }

        protected virtual void Update()
        {
            SubStateSetting();
        }

        protected virtual void SubStateSetting()
        {
            // With no Animator the sub-state keeps whatever value it last had.
            if (this.animator_ != null)
            {
                AnimatorStateInfo animatorInfo = this.animator_.GetCurrentAnimatorStateInfo(0);

                // Any other layer-0 state leaves subState_ unchanged, so states outside these
                // three keep the previous value.
                if (animatorInfo.IsName("Base Layer.FadeIn"))
                {
                    this.subState_ = SubState.IsFadeIn;
                }
                else if (animatorInfo.IsName("Base Layer.Idle"))
                {
                    this.subState_ = SubState.IsIdle;
                }
                else if (animatorInfo.IsName("Base Layer.FadeOut"))
                {
                    this.subState_ = SubState.IsFadeOut;
                }
            }
        }

        public void FadeIn()
        {
            if (this.animator_ != null)
            {
                // Only sets the trigger; the sub-state follows on a later SubStateSetting once the
                // Animator has entered the FadeIn state.
                this.animator_.SetTrigger("OnFadeIn");
            }
        }

        public virtual void FadeOut()
        {
            if (this.animator_ != null)
            {
                this.animator_.SetTrigger("OnFadeOut");
            }
        }

        public void StartTutorial()
        {
            if (this.animator_ != null)
            {
                this.animator_.SetTrigger("OnTutorial");
            }
        }

        public void EnableContent()
        {
            // interactable controls whether the group's controls respond, and blocksRaycasts
            // whether the group catches pointer raycasts at all; the two are switched together.
            if (canvasGroup_ != null)
            {
                canvasGroup_.interactable = true;
                canvasGroup_.blocksRaycasts = true;
            }
        }

        public void DisableContent()
        {
            if (canvasGroup_ != null)
            {
                canvasGroup_.interactable = false;
                canvasGroup_.blocksRaycasts = false;
            }
        }

        public virtual void ContentStart()
        {
            Finish = false;
        }

        public virtual void ContentFinish()
        {
            Finish = true;
        }
    }
}
