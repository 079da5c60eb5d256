/*
 * Drives one pooled sprite object that shows either a digit or a comma, using the BitmapNumber
 * found in its children as the claim flag. Arrival and ArrivalComma set the sprite, enable the
 * BitmapNumber and resize the RectTransform to the sprite's rect, but only when its state is
 * Unused; Erase hands the object back. Arrival, ArrivalAgain and ArrivalComma run Start themselves
 * if it has not run yet.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
    public class BitmapNumberController : MonoBehaviour
    {
        private RectTransform rect_;
        private int number_;

        /// <summary>
        /// Indexed by digit, 0 to 9.
        /// </summary>
        [SerializeField]
        private Sprite[] spriteNumber_ = new Sprite[10];

        [SerializeField]
        private Sprite comma_;

        private Image image_;
        private BitmapNumber bitmapNumber_;

        public int Number
        {
            get
            {
                return number_;
            }

            set
            {
                // Out-of-range digits are clamped, e.g. 12 shows 9 and -1 shows 0.
                number_ = Mathf.Clamp(value, 0, 9);
                image_.sprite = spriteNumber_[number_];
            }
        }

        /// <summary>
        /// BitmapDigit uses this width to size the gap between groups, so comma_ must be assigned.
        /// </summary>
        public Rect CommaRect
        {
            get
            {
                return comma_.rect;
            }
        }

        public Color ImageColor {
            get
            {
                return image_.color;
            }

            set
            {
                image_.color = value;
            }
        }

        public BitmapNumber BitmapNumber { get { return bitmapNumber_; } }

        // Start is called before the first frame update
        void Start()
        {
            rect_ = gameObject.transform.GetComponent<RectTransform>();
            image_ = gameObject.transform.GetComponentInChildren<Image>();
            // The lookup runs once. When Unity calls Start after an earlier lazy call,
            // bitmapNumber_ is already set, so a number claimed in between keeps its Used state
            // instead of being reset to Unused.
            if (bitmapNumber_ == null)
            {
                bitmapNumber_ = gameObject.transform.GetComponentInChildren<BitmapNumber>();
                bitmapNumber_.NumberState = BitmapNumber.SubState.Unused;
            }
        }

        public bool Arrival(int number)
        {
            if(bitmapNumber_ == null)
            {
                Start();
            }

            if (bitmapNumber_.NumberState != BitmapNumber.SubState.Unused)
            {
                return false;
            }

            Number = number;
            bitmapNumber_.Enable();
            Vector2 size = new Vector2(spriteNumber_[number_].rect.width, spriteNumber_[number_].rect.height);
            if (rect_.sizeDelta != size)
            {
                rect_.sizeDelta = size;
            }

            return true;
        }

        public void ArrivalAgain()
        {
            if (bitmapNumber_ == null)
            {
                Start();
            }
            // Enables regardless of state, so a number in Process or Reserve becomes Used.
            bitmapNumber_.Enable();
        }

        public bool ArrivalComma()
        {
            if (bitmapNumber_ == null)
            {
                Start();
            }

            if (bitmapNumber_.NumberState != BitmapNumber.SubState.Unused)
            {
                return false;
            }

            image_.sprite = comma_;
            bitmapNumber_.Enable();
            Vector2 size = new Vector2(comma_.rect.width, comma_.rect.height);
            if (rect_.sizeDelta != size)
            {
                rect_.sizeDelta = size;
            }

            return true;
        }

        /// <summary>
        /// A number in Process is only marked Reserve and stays visible; any other non-Unused state
        /// is disabled. Unlike the Arrival methods it does not run Start, so it expects a number
        /// that was already claimed.
        /// </summary>
        public void Erase()
        {
            if (bitmapNumber_.NumberState == BitmapNumber.SubState.Unused)
            {
                return;
            }

            if (bitmapNumber_.NumberState == BitmapNumber.SubState.Process)
            {
                bitmapNumber_.NumberState = BitmapNumber.SubState.Reserve;
                return;
            }

            bitmapNumber_.Disable();
        }
    }
}
