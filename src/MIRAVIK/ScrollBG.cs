/*
 * Scrolls a Canvas background endlessly using three clones of one template laid side by side.
 * Callers set Movement on every frame of a drag, and Update moves the copies by it. On the first
 * frame without a set it switches to decaying inertia, and it returns to waiting once the inertia
 * drops under stopInterval_. Each move shifts a shared origin and wraps any copy that drifts too
 * far by three widths.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
    /// <summary>
    /// Canvas上の背景スクロール用
    /// </summary>
    public class ScrollBG : MonoBehaviour
    {
        private const int ARRAY_SIZE = 3;

        /// <summary>
        /// 状態
        /// </summary>
        private enum SubState
        {
            Wait,
            Move,
            Inertia,
        }
        /// <summary>
        /// One clone of the template and its fixed horizontal distance from the shared origin.
        /// </summary>
        private class Part
        {
            public GameObject Bg = null;
            public int OffsetX;
        }

        [SerializeField]
        private GameObject scrollBg_;

        [SerializeField]
        private Vector3 movement_ = Vector3.zero;

        [SerializeField]
        private float movementScale_;

        [SerializeField, Tooltip("慣性")]
        private Vector3 inertia_ = Vector3.zero;

        /// <summary>
        /// Set by the Movement setter and cleared at the end of every Update, so it is true only if
        /// Movement was assigned since the last frame.
        /// </summary>
        private bool previewTouch_ = false;

        private SubState subState_ = SubState.Wait;

        [SerializeField, Tooltip("慣性の減衰率")]
        private float inertiaDecrement_;

        [SerializeField, Tooltip("停止する速度")]
        private float stopInterval_;

        /// <summary>
        /// Replaced by the template's width in Initialize.
        /// </summary>
        private int width_ = 10;
        private RectTransform rect;
        /// <summary>
        /// Shared scroll position; each copy is placed at its x plus the copy's offset, with y and
        /// z taken from the template.
        /// </summary>
        private Vector3 origin_ = Vector3.zero;

        private Part[] parts_ = new Part[ARRAY_SIZE];

        /// <summary>
        /// 背景の移動
        /// </summary>
        public Vector3 Movement
        {
            get
            {
                return movement_;
            }
            set
            {
                movement_ = value;
                previewTouch_ = true;
            }
        }

        /// <summary>
        /// 慣性
        /// </summary>
        public Vector3 Inertia
        {
            get
            {
                return inertia_;
            }
            set
            {
                inertia_ = value;
            }
        }

        private void Start()
        {
            if (scrollBg_ != null)
            {
                rect = scrollBg_.GetComponent<RectTransform>();
                Initialize();
            }
        }

        private void Update()
        {
            switch (subState_)
            {
                case SubState.Wait:
                    if (previewTouch_)
                    {
                        subState_ = SubState.Move;
                        inertia_ = Vector3.zero;
                    }
                    break;
                case SubState.Move:
                    MoveBackground(movement_);
                    if (!previewTouch_)
                    {
                        // The last drag step becomes the starting inertia, so a fast swipe keeps
                        // gliding.
                        inertia_ = movement_;
                        subState_ = SubState.Inertia;
                    }
                    break;
                case SubState.Inertia:
                    MoveBackground(inertia_);
                    // Decay is per frame, not per second: with a factor of 0.9, an inertia of 10
                    // becomes 9, then 8.1, until its length drops below stopInterval_.
                    inertia_ = inertia_ * inertiaDecrement_;
                    if (inertia_.sqrMagnitude < (stopInterval_ * stopInterval_))
                    {
                        inertia_ = Vector3.zero;
                        subState_ = SubState.Wait;
                    }
                    // A new touch during inertia cancels it at once, even on the frame it would
                    // have stopped.
                    if (previewTouch_)
                    {
                        subState_ = SubState.Move;
                        inertia_ = Vector3.zero;
                    }
                    break;
            }
            previewTouch_ = false;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {
            int initIndex = 1;
            width_ = (int)rect.sizeDelta.x;

            origin_ = scrollBg_.transform.localPosition;
            origin_.x = 0;

            for (int i = 0; i < parts_.Length; i++)
            {
                parts_[i] = new Part();
                parts_[i].Bg = Instantiate(scrollBg_);
                parts_[i].Bg.transform.SetParent(this.transform);
                parts_[i].Bg.transform.localScale = scrollBg_.transform.localScale;
                // With initIndex 1 the offsets are -width, 0 and +width, e.g. -1080, 0 and 1080
                // for a 1080-wide template.
                parts_[i].OffsetX = width_ * (-initIndex + i);
            }

            MoveBackground(Vector3.zero);
        }

        /// <summary>
        /// 背景を動かす
        /// </summary>
        /// <param name="movement">動かす値</param>
        private void MoveBackground(Vector3 movement)
        {
            origin_ = origin_ + movement * movementScale_;

            for (int i = 0; i < parts_.Length; i++)
            {
                Part part = parts_[i];
                Vector3 pos = origin_;
                // Positions are truncated to whole units.
                pos.x = (int)(pos.x + part.OffsetX);

                int pageMoveCount = CheckBgRangeOut(pos);
                if (pageMoveCount != 0)
                {
                    // Wrapping moves a copy by three widths: with width 1080, a copy at x 1100
                    // goes to -2140, which keeps the three copies contiguous.
                    part.OffsetX += width_ * pageMoveCount * parts_.Length;
                    pos.x = (int)(origin_.x + part.OffsetX);
                }

                part.Bg.transform.localPosition = pos;
            }
        }

        /// <summary>
        /// 背景のはみ出しチェック
        /// </summary>
        private int CheckBgRangeOut(Vector3 pos)
        {
            // A copy wraps left when its x exceeds one width and wraps right when its x is below
            // minus two widths.
            float halfWidth = rect.sizeDelta.x / 2;
            float borderLine = rect.sizeDelta.x * 1.5f;
            if (pos.x + halfWidth > borderLine)
            {
                return -1;
            }
            else if (pos.x + halfWidth < -borderLine)
            {
                return 1;
            }

            return 0;
        }
    }
}
