/*
 * Draws a non-negative integer as a row of pooled digit sprites, with a comma slot after every
 * three places counted from the ones digit. Initialize lays out one empty anchor per place from
 * right to left, index 0 being the ones digit, and instantiates a fixed pool of number objects.
 * The Value setter clamps and flags a change, and the next Update redraws by moving pooled objects
 * under the anchors whose digit changed, shifting the anchors for the chosen alignment first when
 * the digit count changes. Optional surrounding objects then ease each frame toward targets taken
 * from the outermost shown places.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
    public class BitmapDigit : MonoBehaviour
    {
        /// <summary>
        /// Template for the pool. Its RectTransform width and its BitmapNumberController comma
        /// width set the gap between places, and its local position and scale are copied onto
        /// pooled objects.
        /// </summary>
        [SerializeField]
        [Tooltip("使用する数字オブジェクト")]
        private GameObject number_;

        /// <summary>
        /// Number of places. It also fixes the largest value as that many nines, e.g. 4 gives 9999,
        /// and the comma slot count as digit_ / 3.
        /// </summary>
        [Tooltip("最大表示桁数")]
        [SerializeField]
        private int digit_;

        /// <summary>
        /// Multiplies the template width for a plain step between places, and the template width
        /// plus comma width for a step across a comma.
        /// </summary>
        [Tooltip("数字間の間隔(1.0で一文字分)")]
        [SerializeField]
        private float spacing_;

        [Tooltip("整列方法")]
        [SerializeField]
        private AlignmentType alignment_ = AlignmentType.Left;

        /// <summary>
        /// Size of the pool. Each shown digit and each shown comma holds one object, so six places
        /// at full need 6 + 1 = 7; once no object is Unused, further places stay empty.
        /// </summary>
        [SerializeField]
        [Tooltip("用意しておく数字オブジェクトの数")]
        private int stock_;

        /// <summary>
        /// Colour given to digits and commas drawn below the maximum; NormalColorChange replaces it
        /// at run time.
        /// </summary>
        [ColorUsage(false)]
        [SerializeField]
        private Color normalColor_ = Color.white;

        /// <summary>
        /// Colour for every slot while the value sits at the clamped maximum.
        /// </summary>
        [SerializeField]
        [ColorUsage(false)]
        private Color maxColor_ = Color.white;

        /// <summary>
        /// Empty anchors, one per place, index 0 for the ones digit; the pooled object showing a
        /// place is the anchor's first child.
        /// </summary>
        private GameObject[] generatePoints_;
        /// <summary>
        /// The pool; objects not under an anchor are parented to this transform.
        /// </summary>
        private GameObject[] numberObjects_;
        /// <summary>
        /// Digit shown at each place, or -1 when empty. Shown places run from index 0 upward
        /// without gaps, which CheckCarryOver relies on when it counts them.
        /// </summary>
        private int[] digitNumber_;
        /// <summary>
        /// Comma anchor k sits halfway across the gap between places 3k + 2 and 3k + 3, and is
        /// filled or cleared together with place 3k + 3.
        /// </summary>
        private GameObject[] commaGeneratePoints_;
        /// <summary>
        /// Set by the Value setter and consumed by the next Update, so several writes in one frame
        /// draw only the last.
        /// </summary>
        private bool isValueChange_;
        private int value_;

        /// <summary>
        /// Optional surrounding objects. Each one assigned gets a GirthObject in Awake, and its
        /// local position at that point becomes its offset from the place it follows.
        /// </summary>
        [SerializeField]
        private GameObject leftObject_;

        [SerializeField]
        private GameObject rightObject_;

        [SerializeField]
        private GameObject topObject_;

        [SerializeField]
        private GameObject bottomObject_;

        private GirthObject leftGirthObject_;
        private GirthObject rightGirthObject_;
        private GirthObject topGirthObject_;
        private GirthObject bottomGirthObject_;

        /// <summary>
        /// Share of the remaining distance each surrounding object covers per Update, e.g. 0.2
        /// moves 2 of 10 units, then 1.6 of the remaining 8.
        /// </summary>
        [SerializeField]
        [Tooltip("周辺オブジェクトの減衰率")]
        private float girthMoveDecrement_;

        /// <summary>
        /// True while every place shows 9 in maxColor_; SetMaxValue uses it to draw only once, and
        /// ArrivalValue clears it when the value drops.
        /// </summary>
        private bool isMax_;
        /// <summary>
        /// Unused until Initialize has built the anchors, pool and digit array; Value, Awake and
        /// ArrivalAgainValue check it to build on first use.
        /// </summary>
        private SubState subState_;

        /// <summary>
        /// Right puts the ones place at the local origin; Left puts the highest shown place there
        /// so the number grows rightward; Center puts the midpoint between those two places there.
        /// </summary>
        public enum AlignmentType
        {
            Right,
            Center,
            Left,
        }

        public enum SubState
        {
            Unused,
            Using,
        }

        /// <summary>
        /// Tracks one surrounding object: its starting local position, read once in Initialize, is
        /// kept as an offset, and newGirthPos_ is the target it eases toward.
        /// </summary>
        private class GirthObject
        {
            public const float CALCULATE_LIMIT = 0.01f;
            public GameObject girthObject_;
            public Vector3 defaultLocalPosition_ = Vector3.zero;
            public Vector3 newGirthPos_ = Vector3.zero;
            public Vector2 HalfRect { get { return girthObject_.GetComponent<RectTransform>().sizeDelta / 2; } }

            public void Initialize(GameObject obj)
            {
                girthObject_ = obj;
                defaultLocalPosition_ = girthObject_.GetComponent<RectTransform>().localPosition;
                newGirthPos_ = defaultLocalPosition_;
            }

            /// <summary>
            /// The target is the anchor position plus the stored offset; the object itself moves
            /// only in UpdatePosition.
            /// </summary>
            public void SetNewTransform(Vector3 pos, Vector3 space)
            {
                newGirthPos_ = pos + space;
            }

            /// <summary>
            /// Moves a fixed fraction of the remaining distance, so the approach slows on each
            /// call. Once within CALCULATE_LIMIT (0.01) it snaps to the target, and a Decrement of
            /// 1 lands there at once.
            /// </summary>
            public void UpdatePosition(float Decrement)
            {
                var distance = newGirthPos_ - girthObject_.transform.localPosition;

                if (distance != Vector3.zero && distance.sqrMagnitude > CALCULATE_LIMIT * CALCULATE_LIMIT)
                {
                    girthObject_.transform.localPosition += distance * Decrement;
                }
                else
                {
                    girthObject_.transform.localPosition = newGirthPos_;
                }
            }
        }

        /// <summary>
        /// Setting Value before Awake builds the display first. The value is clamped from 0 up to
        /// all nines, e.g. with three places -5 becomes 0 and 1500 becomes 999, and nothing is
        /// drawn until the next Update.
        /// </summary>
        public int Value { get { return value_; } set
            {
                if (subState_ == SubState.Unused)
                {
                    Initialize();
                }

                int value_max = CalculateMaxValue();
                int new_value = Mathf.Clamp(value, 0, value_max);

                // A first write of zero still draws, as Initialize leaves value_ at zero with
                // nothing shown.
                if (value_ != new_value || digitNumber_[0] < 0)
                {
                    value_ = new_value;
                    isValueChange_ = true;
                }
            }
        }

        public SubState ValueSubState { get { return subState_; } private set { subState_ = value; } }

        /// <summary>
        /// Initialize may already have run from the Value setter or ArrivalAgainValue, so it is
        /// skipped then; the surrounding objects are read only here.
        /// </summary>
        protected void Awake()
        {
            if (subState_ == SubState.Unused)
            {
                Initialize();
            }
            InitializeGirthObject();
        }

        // Update is called once per frame
        public void Update()
        {
            // Redraws before the surrounding objects move, so they ease toward targets set from
            // this frame's value.
            if (isValueChange_)
            {
                UpdateValue();
                isValueChange_ = false;
            }

            if (leftGirthObject_ != null)
            {
                leftGirthObject_.UpdatePosition(girthMoveDecrement_);
            }

            if (rightGirthObject_ != null)
            {
                rightGirthObject_.UpdatePosition(girthMoveDecrement_);
            }

            if (topGirthObject_ != null)
            {
                topGirthObject_.UpdatePosition(girthMoveDecrement_);
            }

            if (bottomGirthObject_ != null)
            {
                bottomGirthObject_.UpdatePosition(girthMoveDecrement_);
            }
        }

        /// <summary>
        /// Shows again whatever pooled objects are still under the anchors, which SetVisible(false)
        /// leaves in place.
        /// </summary>
        void OnEnable()
        {
            SetVisible(true);
        }

        void OnDisable()
        {
            SetVisible(false);
        }

        /// <summary>
        /// Order matters: the anchors move when the digit count changes, then digits are drawn into
        /// them, then the surrounding targets are read from the moved anchors.
        /// </summary>
        private void UpdateValue()
        {
            if (CheckCarryOver(value_))
            {
                AlignmentReset();
            }

            ArrivalValue();
            ResetGirthObjectPosition();
        }

        public void Initialize()
        {
            CreateGeneratePoints();
            CreateNumberObjects();
            CreateDigitNumber();

            AlignmentReset();
            value_ = 0;
            subState_ = SubState.Using;
        }

        public void Terminate()
        {

        }

        /// <summary>
        /// Does nothing until Initialize has built all four arrays. Showing calls ArrivalAgain on
        /// each anchor's child, which marks it Used whatever state it was in. Hiding erases each
        /// child and then forces it to Unused, even one that Erase only moved to Reserve, while
        /// leaving it parented under its anchor.
        /// </summary>
        public void SetVisible(bool visible)
        {
            if (generatePoints_ == null || digitNumber_ == null || commaGeneratePoints_ == null || numberObjects_ == null)
            {
                return;
            }

            if (visible)
            {
                for (int i = 0; i < generatePoints_.Length; i++)
                {
                    if (generatePoints_[i].transform.childCount > 0)
                    {
                        GameObject child = generatePoints_[i].transform.GetChild(0).gameObject;
                        BitmapNumberController nc = child.GetComponent<BitmapNumberController>();
                        if (nc)
                        {
                            nc.ArrivalAgain();
                        }
                    }

                    // Comma anchor i / 3 - 1 belongs with place i, e.g. place 3 uses comma 0 and
                    // place 6 uses comma 1.
                    if (i > 0 && i % 3 == 0)
                    {
                        if (commaGeneratePoints_[i / 3 - 1].transform.childCount > 0)
                        {
                            GameObject child = commaGeneratePoints_[i / 3 - 1].transform.GetChild(0).gameObject;
                            BitmapNumberController nc = child.GetComponent<BitmapNumberController>();
                            if (nc)
                            {
                                nc.ArrivalAgain();
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < generatePoints_.Length; i++)
                {
                    if (generatePoints_[i].transform.childCount > 0)
                    {
                        GameObject child = generatePoints_[i].transform.GetChild(0).gameObject;
                        BitmapNumberController nc = child.GetComponent<BitmapNumberController>();
                        if (nc)
                        {
                            nc.Erase();
                            nc.BitmapNumber.NumberState = BitmapNumber.SubState.Unused;
                        }
                    }

                    if (i > 0 && i % 3 == 0)
                    {
                        if (commaGeneratePoints_[i / 3 - 1].transform.childCount > 0)
                        {
                            GameObject child = commaGeneratePoints_[i / 3 - 1].transform.GetChild(0).gameObject;
                            BitmapNumberController nc = child.GetComponent<BitmapNumberController>();
                            if (nc)
                            {
                                nc.Erase();
                                nc.BitmapNumber.NumberState = BitmapNumber.SubState.Unused;
                            }
                        }
                    }
                }
            }
        }

        private void AlignmentReset()
        {
            switch (alignment_)
            {
                case AlignmentType.Left:
                    AlignmentLeft();
                    break;
                case AlignmentType.Center:
                    AlignmentCenter();
                    break;
                case AlignmentType.Right:
                    AlignmentRight();
                    break;
            }
        }

        /// <summary>
        /// Places step leftward by num_offset, and a place that starts a new group of three steps
        /// by comma_offset instead, with its comma anchor halfway across that gap. With width 40,
        /// comma width 10 and spacing 1, places 0 to 3 sit at x 0, -40, -80 and -130, and comma 0
        /// at -105. Anchors copy this object's local scale.
        /// </summary>
        private void CreateGeneratePoints()
        {
            generatePoints_ = new GameObject[digit_];
            commaGeneratePoints_ = new GameObject[digit_ / 3];
            Vector3 num_offset = new Vector3(-number_.GetComponent<RectTransform>().sizeDelta.x * spacing_, 0.0f, 0.0f);
            Vector3 comma_offset = new Vector3(-(number_.GetComponent<BitmapNumberController>().CommaRect.width + number_.GetComponent<RectTransform>().sizeDelta.x) * spacing_, 0.0f, 0.0f);
            int comma_generate_index = 0;
            for (int i = 0; i < digit_; i++)
            {
                generatePoints_[i] = new GameObject();
                generatePoints_[i].AddComponent<RectTransform>();
                generatePoints_[i].transform.SetParent(this.transform);
                if (i == 0)
                {
                    generatePoints_[i].transform.localPosition = Vector3.zero;
                }
                else if (i % 3 == 0)
                {
                    generatePoints_[i].transform.localPosition = generatePoints_[i - 1].transform.localPosition + comma_offset;
                    commaGeneratePoints_[comma_generate_index] = new GameObject();
                    commaGeneratePoints_[comma_generate_index].AddComponent<RectTransform>();
                    commaGeneratePoints_[comma_generate_index].transform.SetParent(this.transform);
                    commaGeneratePoints_[comma_generate_index].transform.localPosition = generatePoints_[i - 1].transform.localPosition + comma_offset / 2;
                    commaGeneratePoints_[comma_generate_index].transform.localScale = this.transform.localScale;
                    comma_generate_index++;
                }
                else
                {
                    generatePoints_[i].transform.localPosition = generatePoints_[i - 1].transform.localPosition + num_offset;
                }
                generatePoints_[i].transform.localScale = this.transform.localScale;
            }
        }

        private void DestroyGeneratePoints()
        {
            foreach (GameObject gp in generatePoints_)
            {
                Destroy(gp);
            }

            foreach (GameObject gp in commaGeneratePoints_)
            {
                Destroy(gp);
            }
            generatePoints_ = null;
        }

        /// <summary>
        /// Pooled copies start under this transform at the template's local position and scale;
        /// each is marked Unused when its controller first starts.
        /// </summary>
        private void CreateNumberObjects()
        {
            numberObjects_ = new GameObject[stock_];
            for (int i = 0; i < stock_; i++)
            {
                numberObjects_[i] = Instantiate(number_);
                numberObjects_[i].transform.SetParent(this.transform);
                numberObjects_[i].transform.localPosition = number_.transform.localPosition;
                numberObjects_[i].transform.localScale = number_.transform.localScale;
            }
        }

        private void DestroyNumberObjects()
        {
            foreach (GameObject no in numberObjects_)
            {
                Destroy(no);
            }

            numberObjects_ = null;
        }

        /// <summary>
        /// All places start empty, so the first draw fills every place the value needs.
        /// </summary>
        private void CreateDigitNumber()
        {
            digitNumber_ = new int[digit_];
            for (int i = 0; i < digit_; i++)
            {
                digitNumber_[i] = -1;
            }
        }

        /// <summary>
        /// Only assigned objects get a tracker; Update and ResetGirthObjectPosition skip the null
        /// ones.
        /// </summary>
        private void InitializeGirthObject()
        {
            if (leftObject_ != null)
            {
                leftGirthObject_ = new GirthObject();
                leftGirthObject_.Initialize(leftObject_);
            }

            if (rightObject_ != null)
            {
                rightGirthObject_ = new GirthObject();
                rightGirthObject_.Initialize(rightObject_);
            }

            if (topObject_ != null)
            {
                topGirthObject_ = new GirthObject();
                topGirthObject_.Initialize(topObject_);
            }

            if (bottomObject_ != null)
            {
                bottomGirthObject_ = new GirthObject();
                bottomGirthObject_.Initialize(bottomObject_);
            }
        }

        /// <summary>
        /// The left target follows the highest shown place and the right target the ones place,
        /// each plus its starting offset; top and bottom take the x halfway between them at the
        /// ones place's y. E.g. shown places at x 0 and -130 with a left offset of -20 give a left
        /// target of -150. The guard returns when the shown count exceeds the anchors, as with zero
        /// places.
        /// </summary>
        private void ResetGirthObjectPosition()
        {
            int digit = CalculateDigit();
            if(generatePoints_.Length <= digit - 1)
            {
                return;
            }
            RectTransform minGeneratePoint = generatePoints_[digit - 1].GetComponent<RectTransform>();
            RectTransform maxGeneratePoint = generatePoints_[0].GetComponent<RectTransform>();

            if (leftGirthObject_ != null)
            {
                leftGirthObject_.SetNewTransform(minGeneratePoint.localPosition, leftGirthObject_.defaultLocalPosition_);
            }

            if (rightGirthObject_ != null)
            {
                rightGirthObject_.SetNewTransform(maxGeneratePoint.localPosition, rightGirthObject_.defaultLocalPosition_);
            }

            if (topGirthObject_ != null)
            {
                Vector3 middle_pos = new Vector3(maxGeneratePoint.localPosition.x + (minGeneratePoint.localPosition.x - maxGeneratePoint.localPosition.x) / 2, maxGeneratePoint.localPosition.y, maxGeneratePoint.localPosition.z);
                topGirthObject_.SetNewTransform(middle_pos, topGirthObject_.defaultLocalPosition_);
            }

            if (bottomGirthObject_ != null)
            {
                Vector3 middle_pos = new Vector3(maxGeneratePoint.localPosition.x + (minGeneratePoint.localPosition.x - maxGeneratePoint.localPosition.x) / 2, maxGeneratePoint.localPosition.y, maxGeneratePoint.localPosition.z);
                bottomGirthObject_.SetNewTransform(middle_pos, bottomGirthObject_.defaultLocalPosition_);
            }
        }

        /// <summary>
        /// Same layout as CreateGeneratePoints, with the ones place at the origin, applied to the
        /// existing anchors.
        /// </summary>
        private void AlignmentRight()
        {
            Vector3 num_offset = new Vector3(-number_.GetComponent<RectTransform>().sizeDelta.x * spacing_, 0.0f, 0.0f);
            Vector3 comma_offset = new Vector3(-(number_.GetComponent<BitmapNumberController>().CommaRect.width + number_.GetComponent<RectTransform>().sizeDelta.x) * spacing_, 0.0f, 0.0f);
            int comma_generate_index = 0;
            for (int i = 0; i < digit_; i++)
            {
                if (i == 0)
                {
                    generatePoints_[i].transform.localPosition = Vector3.zero;
                }
                else if (i % 3 == 0)
                {
                    generatePoints_[i].transform.localPosition = generatePoints_[i - 1].transform.localPosition + comma_offset;
                    commaGeneratePoints_[comma_generate_index].transform.localPosition = generatePoints_[i - 1].transform.localPosition + comma_offset / 2;
                    comma_generate_index++;
                }
                else
                {
                    generatePoints_[i].transform.localPosition = generatePoints_[i - 1].transform.localPosition + num_offset;
                }
            }
        }

        /// <summary>
        /// Shifts the row right by half the width of the shown places, so the ones place and the
        /// highest shown place straddle the origin. For four shown digits with the sizes above,
        /// value_num_digit is 2, value_comma_digit is 1, start_pos is 65 and place 3 lands at -65.
        /// </summary>
        private void AlignmentCenter()
        {
            Vector3 num_offset = new Vector3(-number_.GetComponent<RectTransform>().sizeDelta.x * spacing_, 0.0f, 0.0f);
            Vector3 comma_offset = new Vector3(-(number_.GetComponent<BitmapNumberController>().CommaRect.width + number_.GetComponent<RectTransform>().sizeDelta.x) * spacing_, 0.0f, 0.0f);
            int value_digit = CalculateDigit();
            // Of the d - 1 steps between the ones place and the highest shown place, (d - 1) / 3
            // cross a comma and the rest are plain.
            float value_num_digit = value_digit - 1 - (value_digit - 1) / 3;
            float value_comma_digit = (value_digit - 1) / 3;

            Vector3 start_pos = -num_offset * value_num_digit / 2 + -comma_offset * value_comma_digit / 2;

            int comma_generate_index = 0;
            for (int i = 0; i < digit_; i++)
            {
                if (i == 0)
                {
                    generatePoints_[i].transform.localPosition = start_pos;
                }
                else if (i % 3 == 0)
                {
                    generatePoints_[i].transform.localPosition = generatePoints_[i - 1].transform.localPosition + comma_offset;
                    commaGeneratePoints_[comma_generate_index].transform.localPosition = generatePoints_[i - 1].transform.localPosition + comma_offset / 2;
                    comma_generate_index++;
                }
                else
                {
                    generatePoints_[i].transform.localPosition = generatePoints_[i - 1].transform.localPosition + num_offset;
                }
            }
        }

        /// <summary>
        /// Shifts the row right by the full width of the shown places, so the highest shown place
        /// lands at the origin; with four digits start_pos is 130 and place 3 sits at 0. Left and
        /// Center both read value_, so it must already hold the new value when AlignmentReset runs.
        /// </summary>
        private void AlignmentLeft()
        {
            Vector3 num_offset = new Vector3(-number_.GetComponent<RectTransform>().sizeDelta.x * spacing_, 0.0f, 0.0f);
            Vector3 comma_offset = new Vector3(-(number_.GetComponent<BitmapNumberController>().CommaRect.width + number_.GetComponent<RectTransform>().sizeDelta.x) * spacing_, 0.0f, 0.0f);

            int value_digit = CalculateDigit();
            float value_num_digit = value_digit - 1 - (value_digit - 1) / 3;
            float value_comma_digit = (value_digit - 1) / 3;

            Vector3 start_pos = -num_offset * value_num_digit + -comma_offset * value_comma_digit;

            int comma_generate_index = 0;
            for (int i = 0; i < digit_; i++)
            {
                if (i == 0)
                {
                    generatePoints_[i].transform.localPosition = start_pos;
                }
                else if (i % 3 == 0)
                {
                    generatePoints_[i].transform.localPosition = generatePoints_[i - 1].transform.localPosition + comma_offset;
                    commaGeneratePoints_[comma_generate_index].transform.localPosition = generatePoints_[i - 1].transform.localPosition + comma_offset / 2;
                    comma_generate_index++;
                }
                else
                {
                    generatePoints_[i].transform.localPosition = generatePoints_[i - 1].transform.localPosition + num_offset;
                }
            }
        }

        /// <summary>
        /// value_array holds the digits ones first, e.g. 1204 gives 4, 0, 2, 1. At the maximum
        /// every place is drawn by SetMaxValue and the rest is skipped. Leaving the maximum clears
        /// isMax_ before ResetMaxValue so the nines come back in normalColor_; the loops then
        /// replace the nines that differ and clear the places above.
        /// </summary>
        private void ArrivalValue()
        {
            int[] value_array = CalculateDigitNumber(value_);
            int i = 0;

            if (CheckMaxValue())
            {
                SetMaxValue();
                return;
            }
            else if(isMax_)
            {
                isMax_ = false;
                ResetMaxValue();
            }

            // Only places whose digit differs are redrawn, each by releasing its current child and
            // taking a free pooled object; digitNumber_ records the digit even when no object was
            // free.
            for (i = 0; i < value_array.Length; i++)
            {
                if (digitNumber_[i] != value_array[i])
                {
                    CheckGeneratePointChild(generatePoints_[i].transform);
                    ArrivalNumber(value_array[i], generatePoints_[i].transform);
                    digitNumber_[i] = value_array[i];

                    // A comma is added only when its anchor is empty, so a comma already shown is
                    // kept.
                    if (i > 0 && i % 3 == 0 && commaGeneratePoints_[i / 3 - 1].transform.childCount <= 0)
                    {
                        ArrivalComma(commaGeneratePoints_[i / 3 - 1].transform);
                    }
                }
            }

            // Places beyond the value's length that still show a digit are released together with
            // the comma that starts their group, e.g. going from 1204 to 99 clears places 2 and 3
            // and comma 0.
            for (; i < digit_; i++)
            {
                if (digitNumber_[i] != -1)
                {
                    CheckGeneratePointChild(generatePoints_[i].transform);
                    digitNumber_[i] = -1;
                    if (i > 0 && i % 3 == 0)
                    {
                        CheckGeneratePointChild(commaGeneratePoints_[i / 3 - 1].transform);
                    }
                }
            }
        }

        /// <summary>
        /// Releases an anchor's first child back to this transform. Erase hides it or, for a number
        /// in Process, only marks it Reserve; either way Arrival will not pick it until it is
        /// Unused again.
        /// </summary>
        private void CheckGeneratePointChild(Transform parent)
        {
            if (parent.childCount > 0)
            {
                GameObject child = parent.GetChild(0).gameObject;
                BitmapNumberController nc = child.GetComponent<BitmapNumberController>();
                if (nc)
                {
                    nc.Erase();
                }
                child.transform.SetParent(this.transform);
            }
        }

        /// <summary>
        /// Takes the first pooled object, in pool order, whose Arrival accepts it, meaning its
        /// state was Unused; it gets maxColor_ while isMax_ is set, is moved under the anchor and
        /// placed at the template's local position. Returns null when none is free.
        /// </summary>
        private GameObject ArrivalNumber(int number, Transform parent)
        {
            GameObject arrived = null;
            foreach (GameObject no in numberObjects_)
            {
                BitmapNumberController nc = no.GetComponent<BitmapNumberController>();
                if (nc)
                {
                    if (nc.Arrival(number))
                    {
                        if (isMax_)
                        {
                            nc.ImageColor = maxColor_;
                        }
                        else if (nc.ImageColor != normalColor_)
                        {
                            nc.ImageColor = normalColor_;
                        }

                        arrived = no;
                        no.transform.SetParent(parent);
                        no.transform.localPosition = number_.transform.localPosition;
                        break;
                    }
                }
            }

            return arrived;
        }

        /// <summary>
        /// Counts the shown places up to the first -1 and compares that with the new digit count,
        /// e.g. 999 shown then 1000 gives 3 against 4 and triggers a re-layout; on the first draw
        /// every place is -1, giving 0. The array length comes from CalculateDigit, which reads
        /// value_, and the caller passes value_.
        /// </summary>
        private bool CheckCarryOver(int value)
        {
            int[] value_array = CalculateDigitNumber(value);
            int i = 0;
            
            for (i = 0; i < digitNumber_.Length; i++)
            {
                if (digitNumber_[i] < 0)
                {
                    break;
                }
            }

            return value_array.Length != i;
        }

        /// <summary>
        /// Same pool search as ArrivalNumber, but the taken object shows the comma sprite.
        /// </summary>
        private GameObject ArrivalComma(Transform parent)
        {
            GameObject arrived = null;
            foreach (GameObject no in numberObjects_)
            {
                BitmapNumberController nc = no.GetComponent<BitmapNumberController>();
                if (nc)
                {
                    if (nc.ArrivalComma())
                    {
                        if (isMax_)
                        {
                            nc.ImageColor = maxColor_;
                        }
                        else if (nc.ImageColor != normalColor_)
                        {
                            nc.ImageColor = normalColor_;
                        }

                        arrived = no;
                        no.transform.SetParent(parent);
                        no.transform.localPosition = number_.transform.localPosition;
                        break;
                    }
                }
            }

            return arrived;
        }

        /// <summary>
        /// Counts the decimal digits of value_ by repeated division, e.g. 1204 gives 4; zero counts
        /// as one digit so that a single 0 is shown.
        /// </summary>
        private int CalculateDigit()
        {
            int digit = 0;
            int work_value = value_;

            if (work_value < 0)
            {
                work_value *= -1;
            }
            else if (work_value == 0)
            {
                return 1;
            }

            while (work_value > 0)
            {
                work_value = work_value / 10;
                digit++;
            }
            return digit;
        }

        /// <summary>
        /// Digits come out least significant first, so index i matches place i.
        /// </summary>
        private int[] CalculateDigitNumber(int value)
        {
            int digit = CalculateDigit();
            int[] value_array = new int[digit];
            int work_value = value;

            if (work_value < 0)
            {
                work_value *= -1;
            }

            for (int i = 0; i < digit; i++)
            {
                value_array[i] = work_value % 10;
                work_value /= 10;
            }

            return value_array;
        }


        /// <summary>
        /// Returns false as soon as any anchor's child is in a state other than Used; empty anchors
        /// and comma anchors are not checked, so an empty display returns true.
        /// </summary>
        public bool CheckAnimated()
        {
            foreach (GameObject gp in generatePoints_)
            {
                if (gp.transform.childCount > 0)
                {
                    GameObject child = gp.transform.GetChild(0).gameObject;
                    BitmapNumberController nc = child.GetComponent<BitmapNumberController>();
                    if (nc && nc.BitmapNumber.NumberState != BitmapNumber.SubState.Used)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads Value, which returns value_; since the setter clamps, this holds only at exactly
        /// all nines.
        /// </summary>
        private bool CheckMaxValue()
        {
            int value_max = CalculateMaxValue();
            if (Value >= value_max)
            {
                return true;
            }
            return false;
        }

        private int CalculateMaxValue()
        {
            int value_max = 0;
            for (int i = 0; i < digit_; i++)
            {
                value_max = (value_max * 10) + 9;
            }
            return value_max;
        }

        /// <summary>
        /// Releases and redraws every place as 9 with isMax_ already set, so each takes maxColor_;
        /// later calls return at once until ArrivalValue clears isMax_.
        /// </summary>
        private void SetMaxValue()
        {
            if (isMax_)
            {
                return;
            }
            isMax_ = true;
            for (int i = 0; i < digit_; i++)
            {
                CheckGeneratePointChild(generatePoints_[i].transform);
                ArrivalNumber(9, generatePoints_[i].transform);
                digitNumber_[i] = 9;

                // Commas already shown are drawn again too, so they take the max colour.
                if (i > 0 && i % 3 == 0)
                {
                    CheckGeneratePointChild(commaGeneratePoints_[i / 3 - 1].transform);
                    ArrivalComma(commaGeneratePoints_[i / 3 - 1].transform);
                }
            }
        }

        /// <summary>
        /// Recolours every slot and comma, because all of them were drawn in the max colour.
        /// </summary>
        private void ResetMaxValue()
        {
            // Relies on ArrivalValue clearing isMax_ first so ArrivalNumber picks normalColor_;
            // the nines left in digitNumber_ are then compared against the new value and replaced
            // or cleared.
            for (int i = 0; i < digit_; i++)
            {
                CheckGeneratePointChild(generatePoints_[i].transform);
                ArrivalNumber(9, generatePoints_[i].transform);
                digitNumber_[i] = 9;

                if (i > 0 && i % 3 == 0)
                {
                    CheckGeneratePointChild(commaGeneratePoints_[i / 3 - 1].transform);
                    ArrivalComma(commaGeneratePoints_[i / 3 - 1].transform);
                }
            }
        }

        /// <summary>
        /// Redraws the stored digits and their commas without changing value_, which is useful
        /// after the pooled objects were released by hiding.
        /// </summary>
        public void ArrivalAgainValue()
        {
            if (subState_ == SubState.Unused)
            {
                Initialize();
            }

            // Each shown place is released and drawn again with its stored digit, together with
            // its group comma; places at -1 are skipped, so nothing is drawn before the first
            // value. Colour follows isMax_ as in ArrivalNumber.
            for (int i = 0; i < digit_; i++)
            {
                if (digitNumber_[i] < 0)
                {
                    continue;
                }

                CheckGeneratePointChild(generatePoints_[i].transform);
                ArrivalNumber(digitNumber_[i], generatePoints_[i].transform);

                if (i > 0 && i % 3 == 0)
                {
                    CheckGeneratePointChild(commaGeneratePoints_[i / 3 - 1].transform);
                    ArrivalComma(commaGeneratePoints_[i / 3 - 1].transform);
                }
            }
        }

        /// <summary>
        /// Recolours every object now under an anchor, digits and commas alike, even nines drawn in
        /// maxColor_; later draws pick up the new normalColor_.
        /// </summary>
        public void NormalColorChange(Color color)
        {
            normalColor_ = color;

            for (int i = 0; i < generatePoints_.Length; i++)
            {
                if (generatePoints_[i].transform.childCount > 0)
                {
                    GameObject child = generatePoints_[i].transform.GetChild(0).gameObject;
                    BitmapNumberController nc = child.GetComponent<BitmapNumberController>();
                    if (nc)
                    {
                        nc.ImageColor = color;
                    }
                }

                if (i > 0 && i % 3 == 0)
                {
                    if (commaGeneratePoints_[i / 3 - 1].transform.childCount > 0)
                    {
                        GameObject child = commaGeneratePoints_[i / 3 - 1].transform.GetChild(0).gameObject;
                        BitmapNumberController nc = child.GetComponent<BitmapNumberController>();
                        if (nc)
                        {
                            nc.ImageColor = color;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the stored digits first, so ArrivalAgainValue will not bring the old number back,
        /// and lays the places out for the one digit left.
        /// </summary>
        public void Hide()
        {
            value_ = 0;
            AlignmentReset();
            // With value_ at 0 the ones place is drawn as 0 and higher places and commas are
            // released; SetVisible(false) then erases that 0 as well. This bypasses the Value
            // setter, so isValueChange_ and the surrounding targets are left untouched.
            ArrivalValue();
            SetVisible(false);
        }
    }
}
