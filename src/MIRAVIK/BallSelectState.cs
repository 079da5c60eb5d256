/*
 * Runs the ball-select menu state. On initialization, and only when an ApplicationManager exists,
 * it finds the ball-select controller, the title coin controller and the character master
 * controller. Entering the state shows the coin UI, resets the select canvas, places the master
 * controller's ball at the configured pose and hides the figure; leaving shows the figure again
 * and finalizes. Each update reacts to a Decide move on the canvas and refreshes the coin count.
 * The return and decide paths both save and switch to stage select.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class BallSelectState : MenuSceneState
    {
        private ContentBallSelectController ballSelectController_;

        [SerializeField]
        private GameObject contentTitleCoin_;
        private ContentTitleCoinController titleCoinController_;

        private MasterController masterController_;

        /// <summary>
        /// Pose handed to InitializedBallSelect on every entry; values set in the inspector replace
        /// these defaults.
        /// </summary>
        [SerializeField]
        private Vector3 ballPosition = new Vector3(0.0f, 1.0f, -6.0f);
        [SerializeField]
        private Vector3 ballRotation = new Vector3(344.0f, 0.0f, 0.0f);

        public override int GetId()
        {
            return (int)MenuController.StateId.BallSelect;
        }

        protected override void InitializeState()
        {
            base.InitializeState();

            // Without an ApplicationManager the controller fields stay null, and the null checks
            // in the enable, disable and button handlers then skip their work.
            if (SingletonMonoBehaviour<ApplicationManager>.ExistInstance())
            {
                ballSelectController_ = content_.GetComponent<ContentBallSelectController>();
                titleCoinController_ = contentTitleCoin_.GetComponent<ContentTitleCoinController>();

                var masterControllerObject = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject;
                masterController_ = masterControllerObject.GetComponent<MasterController>();
            }
        }

        protected override void OnEnableState()
        {
            base.OnEnableState();

            contentTitleCoin_.SetActive(true);

            if (ballSelectController_ != null)
            {
                ballSelectController_.BallSelectCanvas.Initialize();
            }

            if (titleCoinController_ != null)
            {
                titleCoinController_.ContentStart();
                titleCoinController_.FadeIn();
                titleCoinController_.ArrivalUI();
            }
            if(masterController_ != null)
            {
                masterController_.InitializedBallSelect(ballPosition, ballRotation);
                masterController_.SetVisibleFigure(false);
            }
        }

        protected override void OnBackKey()
        {
            OnReturnButton();
        }

        protected override void OnUpdate()
        {
            // A Decide move on the canvas takes the same path as the decide button, but not on a
            // frame where ApplicationManager.TrgBackKey is set, which leaves that frame to the
            // back-key handling.
            if (ballSelectController_.BallSelectCanvas.SelectCanvasMoveState == SelectCanvas.MoveState.Decide)
            {
                if (!ApplicationManager.TrgBackKey) { OnDecideButton(); }
            }

            UpdateUI();
        }

        protected override void OnDisableState()
        {
            base.OnDisableState();

            if(masterController_ != null)
            {
                masterController_.SetVisibleFigure(true);
                masterController_.FinalizedBallSelect();
            }
        }

        public void SetStageSelectState()
        {
            // セーブ.
            SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.Save();

            titleCoinController_.FadeOut();

            AudioManager.PlaySe(AudioIndex.Se.Back);

            SetNextMenuState(MenuController.StateId.StageSelect, true);
        }

        public void OnReturnButton()
        {
            // ReturnDefaultBallId runs before SetStageSelectState saves, so whatever it sets is
            // what ends up in the saved data.
            if (ballSelectController_ != null && ballSelectController_.BallSelectCanvas.EnableReturnButton())
            {
                ballSelectController_.BallSelectCanvas.ReturnDefaultBallId();

                SetStageSelectState();
            }
        }

        public void OnDecideButton()
        {
            // Refused while the canvas is in its SkinChange move; otherwise DecideBallId runs
            // before the save, so the decided id is the one stored.
            if (ballSelectController_ != null && ballSelectController_.BallSelectCanvas.SelectCanvasMoveState != SelectCanvas.MoveState.SkinChange)
            {
                // ボール設定.
                ballSelectController_.BallSelectCanvas.DecideBallId();

                SetStageSelectState();
            }
        }

        private void UpdateUI()
        {
            titleCoinController_.CoinValue = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.CoinNum;
        }
    }
}
