/*
 * Every frame, makes the button interactable only while the ball selected in the SelectCanvas is
 * unlocked and no gacha is performing, and plays OnEnable or OnDisable animator triggers to match.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
    public class BallDisideButton : MonoBehaviour
    {
        private Animator animator_;

        [SerializeField]
        private SelectCanvas selectCanvas_;

        [SerializeField]
        private Button enableButton_;

        void Start()
        {
            animator_ = this.gameObject.GetComponent<Animator>();
        }


        // Update is called once per frame
        void Update()
        {
            ButtonUpdate();
        }

        void ButtonUpdate()
        {
            if (ApplicationManager.Instance.AppData.
                    GetBall(selectCanvas_.SelectedBallId).Unlocked &&
                    true != selectCanvas_.IsGachaPerforming())
            {
                ButtonVisible(true);
            }
            else
            {
                ButtonVisible(false);
            }
        }

        void ButtonVisible(bool visible)
        {
            // Comparing with the button's current interactable flag means the triggers fire only
            // when the state changes, not on every frame.
            if (enableButton_.interactable == visible)
            {
                return;
            }
            enableButton_.interactable = visible;
            if (visible == true)
            {
                // Resetting the opposite trigger keeps a leftover trigger from firing after a
                // quick toggle.
                animator_.SetTrigger("OnEnable");
                animator_.ResetTrigger("OnDisable");
            }
            else
            {
                animator_.SetTrigger("OnDisable");
                animator_.ResetTrigger("OnEnable");
            }
        }
    }
}
