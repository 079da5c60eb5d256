using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
    /// <summary>
    /// Per-glyph state holder. Unused objects can be taken from the pool. Process and Reserve are
    /// set elsewhere to delay release.
    /// </summary>
    public class BitmapNumber : MonoBehaviour
    {
        public enum SubState
        {
            Unused,
            Used,
            Process,
            Reserve,
        }

        private SubState numberState_;

        private Image image_;

        /// <summary>
        /// Starts hidden; the image shows only after Enable. The pool can call Enable before Start,
        /// in the frame it is made, so a number already in use is left shown.
        /// </summary>
        protected virtual void Start()
        {
            image_ = GetComponent<Image>();
            if (image_)
            {
                image_.enabled = numberState_ == SubState.Used;
            }
        }

        public virtual void Enable()
        {
            numberState_ = SubState.Used;
            if (image_)
            {
                image_.enabled = true;
            }
        }

        public virtual void Disable()
        {
            numberState_ = SubState.Unused;
            if (image_)
            {
                image_.enabled = false;
            }
        }

        public SubState NumberState { get { return numberState_; } set { numberState_ = value; } }
    }
}
