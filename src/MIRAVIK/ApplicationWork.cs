/*
 * Holds values that scenes share through the ApplicationWork singleton: the selected stage type,
 * and the menu state to open on, which starts as None. ApplicationManager creates this singleton
 * in Awake and destroys it in OnDestroy.
 */
namespace MIRAVIK
{
    //! Application work memory
    public class ApplicationWork : Singleton<ApplicationWork>
    {
        // 選択したステージのタイプ
        private StageType    selectedStageType_;

        // 開始メニューステート
        private MenuController.StateId    menuStartState_ = MenuController.StateId.None;

        public StageType    SelectedStageType
        {
            set { selectedStageType_ = value; }
            get { return selectedStageType_; }
        }

        public MenuController.StateId MenuStartState
        {
            set { menuStartState_ = value; }
            get { return menuStartState_; }
        }
    }
}
