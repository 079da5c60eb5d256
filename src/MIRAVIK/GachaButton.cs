/*
 * Drives the gacha button. Each frame it prices the next spin from the play count and blocks
 * clicks on itself and every child Image while a spin is animating or coins fall short. It also
 * swaps the sprite and digit color, and locks into a complete state once no rate row has a locked
 * ball left. A click spends coins, draws a weighted rate row, picks one of that row's locked
 * balls, and unlocks and saves it. It then builds a random chain of stop ids and leg durations for
 * the select canvas to animate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace MIRAVIK
{
    /// <summary>
    /// ガチャ用のボタンクラス
    /// </summary>
    public class GachaButton : MonoBehaviour
    {

        [SerializeField]
        private SelectCanvas selectCanvas_;

        [SerializeField]
        private Image image_;

        [SerializeField]
        private Sprite gachaTexture_;

        [SerializeField]
        private Sprite disableTexture_;

        [SerializeField]
        private Sprite completeTexture_;

        [SerializeField, ColorUsage(false)]
        private Color enableNumberColor_ = Color.white;

        [SerializeField, ColorUsage(false)]
        private Color disableNumberColor_ = Color.white;

        [SerializeField]
        private GameObject gachaCoin_;
        /// <summary>
        /// Cached in Start; it stays null until then, which OnEnable and OnDisable check because
        /// Unity runs the first OnEnable before Start.
        /// </summary>
        private BitmapDigit gachaCoinDigit_;
        /// <summary>
        /// Set once Update finds no drawable row; after that Update only hides the coin display and
        /// never re-enables the button.
        /// </summary>
        private bool isComplete_ = false;
        /// <summary>
        /// Stop ids for the latest spin: the first is the ball shown before it, the last is the won
        /// ball, and the rest are random.
        /// </summary>
        private float[] gachaStops_;

        /// <summary>
        /// Indices of rate rows whose balls are all unlocked, filled by GetRateData; both the
        /// weighted draw and the weight total skip them.
        /// </summary>
        private List<int> unlockedList = new List<int>();

        [SerializeField, Tooltip("停止回数")]
        private int gachaMoveCount_ = 3;

        [SerializeField, Tooltip("最大で移送する変位")]
        private int gachaMaxDisplace_ = 16;

        /// <summary>
        /// Together with gachaMaxDisplace_ this sets the distance budget for the intermediate legs:
        /// with 39 and 16 it is 23, and the final leg is not charged.
        /// </summary>
        [SerializeField, Tooltip("合計の変位")]
        private int gachaTotalDisplace_ = 39;

        /// <summary>
        /// Seconds per id of distance: a leg from id 5 to id 12 lasts 7 × 0.12 = 0.84 s.
        /// </summary>
        [SerializeField, Tooltip("一つ先に移動するまでの時間")]
        private float gachaMoveTime_ = .12f;

        private void Start()
        {
            gachaCoinDigit_ = gachaCoin_.GetComponent<BitmapDigit>();
        }

        private void OnEnable()
        {
            // Skipped on the very first enable, because the digit is only cached in Start.
            if (gachaCoinDigit_ != null)
            {
                gachaCoinDigit_.ArrivalAgainValue();
            }
        }

        private void Update()
        {
            if (isComplete_)
            {
                gachaCoin_.SetActive(false);
                return;
            }

            int requireCoin = SingletonMonoBehaviour<MasterTableObject>.Instance.Gacha.GetRequiredCoin(
                SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.PlayedGachaNum
            );

            // Clicks are blocked while the select canvas is still animating a spin or when the
            // player cannot afford the next one.
            if (selectCanvas_.IsGachaPerforming() ||
				requireCoin > SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.CoinNum)
            {
                image_.raycastTarget = false;
                AllDisableRaycastTarget(this.transform);
            }
            else
            {
                // image_.raycastTarget acts as a flag, so the child walk that re-enables raycasts
                // runs once per unblock rather than every frame.
                if (!image_.raycastTarget)
                {
                    image_.raycastTarget = true;
                    AllEnableRaycastTarget(this.transform);
                }
            }

            if (requireCoin > SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.CoinNum)
            {
                image_.sprite = disableTexture_;
                gachaCoin_.GetComponent<BitmapDigit>().NormalColorChange(disableNumberColor_);
            }
            else
            {
                image_.sprite = gachaTexture_;
                gachaCoin_.GetComponent<BitmapDigit>().NormalColorChange(enableNumberColor_);
            }

            if (gachaCoinDigit_ != null)
            {
                gachaCoinDigit_.Value = requireCoin;
            }

            // GetRateData draws random rows and may add fully unlocked rows to unlockedList; a
            // negative result means every row is exhausted.
            if (GetRateData() < 0)
            {
                image_.sprite = completeTexture_;
                image_.raycastTarget = false;
                gachaCoin_.SetActive(false);
                isComplete_ = true;
            }
        }

        private void OnDisable()
        {
            if (gachaCoinDigit_ != null)
            {
                gachaCoinDigit_.Terminate();
            }
        }

        /// <summary>
        /// Recursively sets raycastTarget on the Image of this transform and of every descendant;
        /// objects without an Image are passed through.
        /// </summary>
        private void AllEnableRaycastTarget(Transform targetTransform)
        {
            Image image = targetTransform.GetComponent<Image>();
            if (image != null)
            {
                image.raycastTarget = true;
            }

            if (targetTransform.childCount > 0)
            {
                foreach (Transform t in targetTransform)
                {
                    AllEnableRaycastTarget(t);
                }
            }
        }

        private void AllDisableRaycastTarget(Transform targetTransform)
        {
            Image image = targetTransform.GetComponent<Image>();
            if (image != null)
            {
                image.raycastTarget = false;
            }

            if (targetTransform.childCount > 0)
            {
                foreach (Transform t in targetTransform)
                {
                    AllDisableRaycastTarget(t);
                }
            }
        }

        /// <summary>
        /// ガチャ回す
        /// </summary>
        public void Gacha()
        {
            // During a skin change the click only plays the cancel sound and no coins are spent.
            if(selectCanvas_.SelectCanvasMoveState == SelectCanvas.MoveState.SkinChange)
            {
                GachaCancel();
                return;
            }

            //ガチャ回す
            GachaRun();

            //確率データ選出
            int rateDataIndex = GetRateData();

            // A negative index means every row is fully unlocked, so no ball is awarded and
            // nothing is saved.
            if (rateDataIndex < 0)
            {
                return;
            }

            //ボール選出
            int gachaBallId = LotteryBallId(rateDataIndex);

            //ボール解放
            SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.UnlockBall(gachaBallId);

            // The play count rises after the unlock, so Update's next price lookup uses the new
            // count.
            SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.PlayGacha();
            SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.Save();

            //実績の更新
            SingletonMonoBehaviour<SocialManager>.Instance.UpdateAchievement();

            //停止位置の配列を作る
            gachaStops_ = new float[gachaMoveCount_ + 1];

            gachaStops_[0] = selectCanvas_.SelectedBallId;

            gachaStops_[gachaMoveCount_] = gachaBallId;

            //最終的な変位
            int lastDisplace = gachaTotalDisplace_ - gachaMaxDisplace_;

            // Fills only the intermediate stops, each drawn from a [min, max] window chosen by how
            // far the previous stop lies from the target.
            for (int i = 1; i < gachaStops_.Length - 1; i++)
            {
                bool doOverlap = false;

                int min = 0;

                int max = 0;

                int lastOffset = (int)gachaStops_[i - 1] - gachaBallId;

                // Distance the remaining legs can still cover at full step: with 3 moves and 16
                // per step it is 32 for i = 1 and 16 for i = 2.
                int currentMaxDistance = gachaMaxDisplace_ * (gachaMoveCount_ - i);

                // Previous stop too far above: the window goes at most one step down and stays
                // reachable, e.g. prev 50 and target 10 give min 34 and max 42.
                if (lastOffset >= currentMaxDistance)
                {
                    min = (int)gachaStops_[i - 1] - gachaMaxDisplace_;

                    max = (int)gachaStops_[i - 1] + (currentMaxDistance - lastOffset);
                }
                else if (lastOffset <= -currentMaxDistance)
                {
                    // Mirror case for a previous stop too far below the target: the window can
                    // only move upward.
                    min = (int)gachaStops_[i - 1] - (currentMaxDistance + lastOffset);

                    max = (int)gachaStops_[i - 1] + gachaMaxDisplace_;
                }
                else if (lastOffset < 0)
                {
                    // Previous stop below the target: the window runs from one step below the
                    // target to one step above the previous stop, clamped to the first ball id and
                    // GetBallMax() - 1.
                    min = Mathf.Clamp(
                        gachaBallId - gachaMaxDisplace_,
                        SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.Balls[0].Id,
                        SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.GetBallMax() - 1
                    );

                    max = Mathf.Clamp(
                        (int)gachaStops_[i - 1] + gachaMaxDisplace_,
                        SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.Balls[0].Id,
                        SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.GetBallMax() - 1
                    );
                }
                else
                {
                    // Previous stop at or above the target: the window runs from one step below
                    // the previous stop to one step above the target, clamped the same way.
                    min = Mathf.Clamp(
                        (int)gachaStops_[i - 1] - gachaMaxDisplace_,
                        SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.Balls[0].Id,
                        SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.GetBallMax() - 1
                    );

                    max = Mathf.Clamp(
                        gachaBallId + gachaMaxDisplace_,
                        SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.Balls[0].Id,
                        SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.GetBallMax() - 1
                    );
                }

                // Redraws until a candidate passes; the checks reject the target id itself, any
                // earlier stop, and any step longer than the remaining budget.
                do
                {
                    doOverlap = false;

                    // The integer overload includes max.
                    int candidate = ApplicationManager.Random.Range(min, max);

                    int stepDisplace = Mathf.Abs(candidate - (int)gachaStops_[i - 1]);

                    // j starts at 0 and i is at least 1, so the target and budget tests run on
                    // every candidate.
                    for (int j = 0; j < i; j++)
                    {
                        if (candidate == gachaBallId || gachaStops_[j] == candidate || lastDisplace < stepDisplace)
                        {
                            doOverlap = true;
                            break;
                        }
                    }
                    
                    if (doOverlap == false)
                    {
                        gachaStops_[i] = candidate;
                        // Each accepted step spends the budget, e.g. 23 minus a 10-id step leaves
                        // 13 for the next intermediate leg.
                        lastDisplace -= stepDisplace;
                    }

                } while (doOverlap);
            }

            float[] gachaMoveTimes = new float[gachaMoveCount_];

            for (int i = 0; i < gachaMoveCount_; i++)
            {
                gachaMoveTimes[i] = Mathf.Abs(gachaStops_[i + 1] - gachaStops_[i]) * gachaMoveTime_;
            }

            // Hands the stops, leg times and won id to the select canvas; Update separately polls
            // IsGachaPerforming on the same canvas to block clicks.
            selectCanvas_.Gacha(gachaStops_, gachaMoveTimes, gachaBallId);
        }

        /// <summary>
        /// キャンセル音を鳴らす
        /// </summary>
        private void GachaCancel()
        {
            AudioManager.PlaySe(AudioIndex.Se.Cancel, 0);
        }

        /// <summary>
        /// コインを消費してガチャの音を鳴らす
        /// </summary>
        private void GachaRun()
        {
            int requireCoin = SingletonMonoBehaviour<MasterTableObject>.Instance.Gacha.GetRequiredCoin(
                SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.PlayedGachaNum
            );

            SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.ConsumeCoin(requireCoin);

            AudioManager.PlaySe(AudioIndex.Se.Gacha, 0);
        }

        /// <summary>
        /// 確率表から対象のボールIDを取得する
        /// </summary>
        /// <param name="rateDataIndex"></param>
        /// <returns></returns>
        private int LotteryBallId(int rateDataIndex)
        {
            List<int> idList = SingletonMonoBehaviour<MasterTableObject>.Instance.Gacha.LotteryBallIdList[rateDataIndex].IdList;

            List<int> lockedIdList = new List<int>();

            for (int i = 0; i < idList.Count; i++)
            {
                if (!SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.Balls[CalculateIndex(idList[i])].Unlocked)
                {
                    lockedIdList.Add(idList[i]);
                }
            }

            // Integer Range includes the upper bound, so Count - 1 lets every locked id be drawn.
            int randomIndex = ApplicationManager.Random.Range(0, lockedIdList.Count - 1);

            return lockedIdList[randomIndex];
        }

        /// <summary>
        /// 確率データの取得
        /// </summary>
        /// <returns></returns>
        private int GetRateData()
        {
            int index = 0;
            bool allUnlocked = false;

            // Keeps drawing until it lands on a row with a locked ball. Each fully unlocked row it
            // finds is cached and left out of later draws, so the loop ends once a row qualifies
            // or none remain.
            while (true)
            {
                index = LotteryRateData();

                if (index < 0)
                {
                    return -1;
                }

                allUnlocked = CheckRateDataUnlock(index);
                if (allUnlocked)
                {
                    unlockedList.Add(index);
                }
                else
                {
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// 確率データの解放確認
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool CheckRateDataUnlock(int index)
        {
            // Returns true when every ball of the row is unlocked; an empty row counts as fully
            // unlocked.
            bool allUnlocked = true;

            List<int> idList = SingletonMonoBehaviour<MasterTableObject>.Instance.Gacha.LotteryBallIdList[index].IdList;
            for (int i = 0; i < idList.Count; i++)
            {
                if (!SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.Balls[CalculateIndex(idList[i])].Unlocked)
                {
                    allUnlocked = false;
                    break;
                }
            }

            return allUnlocked;
        }

        /// <summary>
        /// 確率のどの行か決める
        /// </summary>
        /// <returns>どの行の確率表かのインデックス</returns>
        private int LotteryRateData()
        {
            // Weighted draw: randVal (Range includes its upper bound) is compared against running
            // totals, e.g. weights 50,30,20 give row 0 for 0..49.
            int randVal = ApplicationManager.Random.Range(0, GetLockedProbability() - 1);

            // index stays -1 if randVal never falls below a running total, which is how an
            // exhausted table is reported.
            int index = -1, probability = 0;
            for (int i = 0; i < SingletonMonoBehaviour<MasterTableObject>.Instance.Gacha.LotteryRateDatas.Length; i++)
            {
                // Rows skipped here are also left out of GetLockedProbability, so the running
                // total and the draw range cover the same rows.
                if (unlockedList.Contains(i))
                {
                    continue;
                }

                probability += SingletonMonoBehaviour<MasterTableObject>.Instance.Gacha.LotteryRateDatas[i];
                if (randVal < probability)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// タマゴが完成してない状態の全体の合計確率を取得
        /// </summary>
        /// <returns></returns>
        private int GetLockedProbability()
        {
            int probability = 0;
            for (int i = 0; i < SingletonMonoBehaviour<MasterTableObject>.Instance.Gacha.LotteryRateDatas.Length; i++)
            {
                if (unlockedList.Contains(i))
                {
                    continue;
                }

                probability += SingletonMonoBehaviour<MasterTableObject>.Instance.Gacha.LotteryRateDatas[i];
            }

            return probability;
        }

        /// <summary>
        /// Idからボールデータのインデックスを取得
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private int CalculateIndex(int id)
        {
            var balls = SingletonMonoBehaviour<ApplicationManager>.Instance.AppData.Balls;

            // Defaults to 0, so an id with no match resolves to the first ball.
            int index = 0;
            for (int i = 0; i < balls.Count; i++)
            {
                if (balls[i].Id == id)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }
    }
}
