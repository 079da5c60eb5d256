/*
 * Shows the name and description of the ball selected on the select canvas. Each frame it compares
 * the canvas's ball id with the last one shown. Only when the id has changed does it look the ball
 * up in the master ball table, and it rewrites both texts only if the app data marks that ball as
 * unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
    public class ContentBallSelectController : ContentController
    {
        private const string NO_NAME = "なまえがありません";
        private const string NO_DESCRIPTION = "せつめいがありません";

        [SerializeField]
        private Text nameText_;

        [SerializeField]
        private Text descriptionText_;

        [SerializeField]
        private SelectCanvas selectCanvas_;

        /// <summary>
        /// -1 forces a refresh on the first Update whenever the canvas reports any other id.
        /// </summary>
        private int currentBallId_ = -1;

        public SelectCanvas BallSelectCanvas
        {
            get { return selectCanvas_; }
        }

        protected void OnEnable()
        {
        }

        protected override void Update()
        {
            base.Update();

            if (currentBallId_ != selectCanvas_.CurrentBallId)
            {
                currentBallId_ = selectCanvas_.CurrentBallId;
                UpdateUI();
            }
        }

        protected void OnDisable()
        {
        }

        private void UpdateUI()
        {
            var ballTableData = GetBallTableData(currentBallId_);
            // For a locked ball the texts are left untouched, so they keep showing the last
            // unlocked ball that was displayed.
            if (SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.GetBall(currentBallId_).Unlocked)
            {
                UpdateNameText(ballTableData.BallName);
                UpdateDescriptionText(ballTableData.Description);
            }
        }

        private BallTableData GetBallTableData(int id)
        {
            BallTableData data = null;

            // Linear search through the ball table that stops at the first element whose Id
            // matches, and returns null when none does.
            for (int i = 0; i < SingletonMonoBehaviour<MasterTableObject>.Instance.Ball.Elements.Length; ++i)
            {
                if (currentBallId_ == SingletonMonoBehaviour<MasterTableObject>.Instance.Ball.Elements[i].Id)
                {
                    data = SingletonMonoBehaviour<MasterTableObject>.Instance.Ball.Elements[i].Data;
                    break;
                }
            }

            return data;
        }

        private void UpdateNameText(string name)
        {
            // Null and empty names both fall back to NO_NAME.
            if (name == null || name == string.Empty)
            {
                nameText_.text = NO_NAME;
            }
            else
            {
                nameText_.text = name;
            }
        }

        private void UpdateDescriptionText(string[] description)
        {
            // An empty array shows NO_DESCRIPTION instead of a blank text.
            if (description.Length <= 0)
            {
                descriptionText_.text = NO_DESCRIPTION;
                return;
            }

            string text = string.Empty;
            // Every line gets a trailing newline, the last one included: {"a","b"} becomes
            // "a\nb\n".
            for (int i = 0; i < description.Length; ++i)
            {
                text = text + description[i] + "\n";
            }

            descriptionText_.text = text;
        }
    }
}
