/*
 * Singleton that spawns popup prefabs by index under one canvas and tracks the latest one, so
 * callers can poll its Yes or No result.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class PopupManager : SingletonMonoBehaviour<PopupManager>
    {
        private PopupControllerBase popupObject_ = null;

        [SerializeField]
        private PopupControllerBase[] popupPrefab_;

        [SerializeField]
        private Canvas canvas_;

        /// <summary>
        /// ポップアップの生成
        /// </summary>
        /// <param name="type">生成したいポップアップの番号。prefabの配列番号を指定</param>
        public GameObject CreatePopup(int type)
        {
            // Out-of-range indices and empty prefab slots return null and leave any tracked popup
            // untouched.
            if (type < 0 || type >= popupPrefab_.Length)
            {
                return null;
            }

            var selectedPopup = popupPrefab_[type];
            if (selectedPopup == null)
            {
                return null;
            }

            GameObject go = Instantiate(selectedPopup.gameObject);
            go.transform.SetParent(canvas_.transform, false);

            // Only the newest popup is tracked; creating another replaces the reference to the
            // earlier one.
            popupObject_ = go.GetComponent<PopupControllerBase>();

            return go;
        }

        /// <summary>
        /// ポップアップの結果
        /// </summary>
        public PopupControllerBase.ResultType Result
        {
            get
            {
                // Also No once a result was taken or the popup destroyed itself, since Unity's ==
                // null is true for destroyed objects.
                if (popupObject_ == null)
                {
                    return PopupControllerBase.ResultType.No;
                }

                var result = popupObject_.Result;
                if (result == PopupControllerBase.ResultType.None)
                {
                    return PopupControllerBase.ResultType.None;
                }

                // Clearing the reference hands out each Yes or No only once.
                popupObject_ = null;
                return result;
            }
        }
    }
}
