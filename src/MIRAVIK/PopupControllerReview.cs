/*
 * Review prompt: Yes saves IsReviewSelect as true and then opens a store listing, while No only
 * plays the back sound.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class PopupControllerReview : PopupControllerBase
    {

        protected override void OnClickYes()
        {
            var appMgr = SingletonMonoBehaviour<ApplicationManager>.Instance;

            ApplicationData appData = appMgr.AppData;
            appData.IsReviewSelect = true;
            appData.Save();

            //レビューを書くページへ
            Application.OpenURL("market://details?id=com.example.pelvezo");
            AudioManager.PlaySe(AudioIndex.Se.Decision, 0);
        }

        protected override void OnClickNo()
        {
            AudioManager.PlaySe(AudioIndex.Se.Back, 0);
        }
    }
}
