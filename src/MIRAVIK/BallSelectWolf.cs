/*
 * Exposes the skin image and the "new" marker object of a ball selection entry, and turns pointer
 * raycast hits on or off for the entry's child images together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
    public class BallSelectWolf : MonoBehaviour
    {
        [SerializeField]
        private Image skin_;

        [SerializeField]
        private GameObject new_;

        public Image SkinImage
        {
            get
            {
                return skin_;
            }
        }

        public GameObject New
        {
            get
            {
                return new_;
            }
        }

        /// <summary>
        /// すべてのImageのレイキャストをfalseにする
        /// </summary>
        public void AllRaycastDisable()
        {
            // Only direct children are visited. An Image on this object itself or on deeper
            // descendants keeps its current raycastTarget setting.
            foreach (Transform child in this.transform)
            {
                Image child_image = child.GetComponent<Image>();
                if (child_image != null)
                {
                    child_image.raycastTarget = false;
                }
            }

        }

        /// <summary>
        /// すべてのImageのレイキャストをtrueにする
        /// </summary>
        public void AllRaycastEnable()
        {
            foreach (Transform child in this.transform)
            {
                Image child_image = child.GetComponent<Image>();
                if (child_image != null)
                {
                    child_image.raycastTarget = true;
                }
            }

        }
    }
}
