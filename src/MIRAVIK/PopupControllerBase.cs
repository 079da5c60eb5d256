/*
 * Base popup run by a per-frame state machine. Awake starts it at ShowInit, which plays FadeIn and
 * enables input only when the clip ends. A Yes or No click records the result, calls the subclass
 * hook, disables input and plays FadeOut. When that clip ends the popup reaches Finish and
 * destroys itself, and Result reports the choice only in that state.
 */
using UnityEngine;

namespace MIRAVIK {
    public class PopupControllerBase : MonoBehaviour {

        public enum ResultType {
            None,
            Yes,
            No,
        }

        enum PopupState {
            ShowInit,
            Show,
            Loop,
            HideInit,
            Hide,
            Finish
        }

        private PopupState state_;

        private ResultType result_;

        /// <summary>
        /// Returns None until the fade-out ends, so callers poll it rather than reading it right
        /// after a click.
        /// </summary>
        public ResultType Result
        {
            get
            {
                if (state_ == PopupState.Finish)
                {
                    return result_;
                }
                return ResultType.None;
            }
        }

        protected CanvasGroup canvasGroup_ = null;

        protected Animator animator_ = null;

        protected void Awake()
        {
            canvasGroup_ = GetComponent<CanvasGroup>();
            animator_ = GetComponent<Animator>();

            // Raycasts stay blocked for the popup's whole life, so clicks cannot reach UI behind
            // it, even during fades when interactable is off.
            canvasGroup_.blocksRaycasts = true;

            PopupShow();
        }

        protected void Update()
        {
            switch (state_)
            {
                case PopupState.ShowInit:
                    animator_.Play("FadeIn");
                    state_ = PopupState.Show;
                    break;
                case PopupState.Show:
                    // A normalizedTime of 1 or more means the first pass of the clip on layer 0
                    // has finished.
                    if (animator_.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                    {
                        canvasGroup_.interactable = true;
                        state_ = PopupState.Loop;
                    }
                    break;
                case PopupState.Loop:
                    break;
                case PopupState.HideInit:
                    animator_.Play("FadeOut");
                    state_ = PopupState.Hide;
                    break;
                case PopupState.Hide:
                    if (animator_.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                    {
                        state_ = PopupState.Finish;
                    }
                    break;
                case PopupState.Finish:
                    // Unity carries out Destroy at the end of the frame, so other scripts can
                    // still read Result in this frame.
                    Destroy(gameObject);
                    break;
            }
        }

        private void PopupShow()
        {
            canvasGroup_.interactable = false;
            state_ = PopupState.ShowInit;
        }

        private void PopupHide()
        {
            canvasGroup_.interactable = false;
            state_ = PopupState.HideInit;
        }

        /// <summary>
        /// 「はい」ボタンイベント
        /// </summary>
        public void ClickEventYes()
        {
            result_ = ResultType.Yes;
            AudioManager.PlaySe(AudioIndex.Se.Decision, 0);
            OnClickYes();
            PopupHide();
        }

        /// <summary>
        /// 「いいえ」ボタンイベント
        /// </summary>
        public void ClickEventNo()
        {
            result_ = ResultType.No;
            AudioManager.PlaySe(AudioIndex.Se.Back, 0);
            OnClickNo();
            PopupHide();
        }

        protected virtual void OnClickYes()
        {

        }

        protected virtual void OnClickNo()
        {

        }
    }
}
