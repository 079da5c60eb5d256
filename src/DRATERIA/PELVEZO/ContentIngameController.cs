/*
 * Drives the in-race HUD: digit displays for mileage, score, high score, coin, combo and level,
 * two sliders, an alert overlay, a coin-dash button and gimmick screen effects. ContentStart
 * resets per-race state and, when the application manager holds a character master object, points
 * that object's MasterController gimmick callbacks at this class's handlers; ContentFinish sets
 * them back to null. Animation events call the paired start/finish methods that flip the opening,
 * start and tutorial flags exposed as properties. The dash button works only after
 * EnableDashButton; OnCoinDash then starts a countdown that each UpdateCoinDashGauge call ticks
 * down until the button's out motion is triggered.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using Hash = System.Collections.Hashtable;






namespace DRATERIA
{
  namespace PELVEZO
  {
    /// <summary>
    /// （インゲーム）内容コントローラ.
    /// </summary>
    public class ContentIngameController : ContentController
    {
      [SerializeField]
      private BitmapDigit mileage_;
      public BitmapDigit Mileage {
        get { return mileage_; }
        private set { mileage_ = value; }
      }

      [SerializeField]
      private BitmapDigit score_;
      public BitmapDigit Score {
        get { return score_; }
      }

      [SerializeField]
      private BitmapDigit highScore_;
      public BitmapDigit HighScore {
        get { return highScore_; }
      }

      [SerializeField]
      private BitmapDigit coin_;
      public BitmapDigit Coin {
        get { return coin_; }
        private set { coin_ = value; }
      }

      [SerializeField]
      private BitmapDigit combo_;
      public BitmapDigit Combo {
        get { return combo_; }
      }
      /// <summary>
      /// Combo count from the previous UpdateCoinCombo call; a rise above it is what fades the
      /// combo display in.
      /// </summary>
      private int oldComboNum_ = 0;
      /// <summary>
      /// Fetched in ContentStart; until then UpdateCoinCombo returns without doing anything.
      /// </summary>
      private Animator comboAnim_;
      /// <summary>
      /// True while the combo display is held on screen; a later call with isKeepCombo false uses
      /// it to decide on fading out.
      /// </summary>
      private bool isComboIdle = false;
      [SerializeField]
      private BitmapDigit nowLevel_;
      [SerializeField]
      private BitmapDigit nowLevelMax_;
      [SerializeField]
      private BitmapDigit maxLevel_;
      [SerializeField]
      private BitmapDigit maxLevelMax_;
      [SerializeField]
      private Slider gauge_;
      public float Gauge {
        set {
          // Writes only when the new value differs by at least Mathf.Epsilon, so an equal value
          // does not reassign the slider.
          if ( Mathf.Epsilon <= Mathf.Abs( gauge_.value - value ) )
          {
            gauge_.value = value;
          }
        }
      }

      [SerializeField]
      private Slider darkGauge_;
      public float DarkGauge {
        set {
          if ( Mathf.Epsilon <= Mathf.Abs( darkGauge_.value - value ) )
          {
            darkGauge_.value = value;
          }
        }
      }
      [SerializeField]
      private CanvasGroup alertCanvas_;
      /// <summary>
      /// Unlike the two gauges, the alpha is written with no change check.
      /// </summary>
      public float AlertCanvas {
        set { alertCanvas_.alpha = value; }
      }
      /// <summary>
      /// AnimationUpdate copies this and animatorAlert_ into the gauge slider and alert alpha, so
      /// their values come from whatever writes these public fields.
      /// </summary>
      [HideInInspector]
      public float animatorGauge_;
      [HideInInspector]
      public float animatorAlert_;

      /// <summary>
      /// Set false by the matching Start method and true by the Finish method below; the start and
      /// tutorial flags work the same way.
      /// </summary>
      private bool openingAnimeFinish_ = false;
      public bool OpeningAnimeFinish {
        get { return openingAnimeFinish_; }
        set { openingAnimeFinish_ = value; }
      }

      private bool startAnimeFinish_ = false;
      public bool StartAnimeFinish {
        get { return startAnimeFinish_; }
        set { startAnimeFinish_ = value; }
      }

      private bool tutorialAnimeFinish_ = false;
      public bool TutorialAnimeFinish {
        get { return tutorialAnimeFinish_; }
        set { tutorialAnimeFinish_ = value; }
      }
      [SerializeField]
      private Animator ribbonL_;
      [SerializeField]
      private Animator ribbonR_;
      [SerializeField]
      [Tooltip("おばあちゃん画像")]
      private GameObject bbaImage_;

      [Tooltip("おばあちゃん画像移動開始位置")]
      [SerializeField]
      private RectTransform startPosition_;

      [SerializeField]
      [Tooltip("おばあちゃん画像移動終了位置")]
      private RectTransform endPosition_;
      [SerializeField]
      private Button coinDashButton_;
      [SerializeField]
      private GameObject coinGaugeEffect_;

      private MasterController masterController_;
      /// <summary>
      /// Stays false from ContentStart until EnableDashButton; OnCoinDash checks it as well as the
      /// button's interactable state.
      /// </summary>
      private bool isEnableDashButton;
      /// <summary>
      /// A nonzero dashTime_ means a dash is running, and dashCount_ holds its remaining time,
      /// counted down by UpdateCoinDashGauge.
      /// </summary>
      private float dashTime_;
      private float dashCount_;
      /// <summary>
      /// These strings must match the trigger parameter names on the combo and dash button
      /// Animators.
      /// </summary>
      private static readonly string comboAnimeKeyFadein = "FadeIn";
      private static readonly string comboAnimeKeyFadeout = "FadeOut";
      private static readonly string comboAnimeKeyIdle = "Idle";
      private static readonly string dashButtonOutMotionKey = "ButtonOut";

      [SerializeField]
      private GameObject newImage_;
      public bool NewImage {
        get { return newImage_.activeSelf; }
        set { newImage_.SetActive( value ); }
      }
      [SerializeField]
      private GameObject gimmickPoisonScreen_;

      [SerializeField]
      private GameObject[] gimmickSplash_;

      [SerializeField]
      private Animator broomAnim_;
      private bool isBroom_;

      /// <summary>
      /// スタートする。
      /// </summary>
      /// <remarks>Triggerを直接書き換えないためにMethodを使っている。</remarks>
      public void StartAnimation()
      {
        if (ContentAnimator != null)
        {
          ContentAnimator.SetTrigger("OnStart");
        }
      }

      /// <summary>
      /// コンテニューする。
      /// </summary>
      /// <remarks>Triggerを直接書き換えないためにMethodを使っている。</remarks>
      public void ContinueAnimation()
      {
        if (ContentAnimator != null)
        {
          ContentAnimator.SetTrigger("OnContinue");
        }
      }

      /// <summary>
      /// タッチした。
      /// </summary>
      public void OnTouch()
      {
        if (ContentAnimator != null)
        {
          ContentAnimator.SetTrigger("OnTouch");
          // The sound is played only inside the null check, so a touch with no ContentAnimator is
          // silent.
          AudioManager.PlaySe(AudioIndex.Se.Decision, 0, false);
        }
      }

      public override void ContentStart()
      {
        base.ContentStart();

        // Both finish flags are cleared first so a true value left from an earlier run is not
        // reported before the new animations end.
        ContentOpeningAnimeStart();
        ContentStartAnimeStart();

        if (SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject != null)
        {
          masterController_ = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject.GetComponent<MasterController>();
          // Plain assignment replaces any handler set before, so only this controller receives the
          // gimmick callbacks.
          masterController_.OnGimmickPoisonScreenStart = GimmickPoisonScreenStart;
          masterController_.OnGimmickPoisonScreenClear = GimmickPoisonScreenClear;
          masterController_.OnGimmickSplashStart = GimmickSplashStart;
          masterController_.OnGimmickSplashClear = GimmickSplashClear;
          masterController_.OnGimmickWindStart = GimmickWindStart;
          masterController_.OnGimmickWindClear = GimmickWindClear;
          masterController_.OnGimmickWindProcessing = GimmickWindProcessing;
        }

        // ダッシュ
        isEnableDashButton = false;
        // Dash state starts disabled each run; EnableDashButton is needed before OnCoinDash can do
        // anything.
        coinDashButton_.interactable = false;
        dashTime_ = 0;
        dashCount_ = 0;
        coinGaugeEffect_.SetActive(false);
        UpdateCoinDashGauge(0);

        // The combo Animator lives on the combo digit's own GameObject.
        comboAnim_ = combo_.gameObject.GetComponent<Animator>();
        oldComboNum_ = 0;
        isComboIdle = false;

        NewImage = false;

        isBroom_ = false;
        if (gimmickSplash_ != null)
        {
          for(int i=0; i<gimmickSplash_.Length; i++)
          {
            // Every splash element must carry a GimmickSplash; each is cleared so no effect
            // carries over into the new run.
            gimmickSplash_[i].GetComponent<GimmickSplash>().Clear();
          }
        }
      }

      /// <summary>
      /// 終了。
      /// </summary>
      public override void ContentFinish()
      {
        base.ContentFinish();

        // Unhooks only when ContentStart found a MasterController to hook.
        if (masterController_ != null)
        {
          masterController_.OnGimmickPoisonScreenStart = null;
          masterController_.OnGimmickPoisonScreenClear = null;
          masterController_.OnGimmickSplashStart = null;
          masterController_.OnGimmickSplashClear = null;
          masterController_.OnGimmickWindStart = null;
          masterController_.OnGimmickWindClear = null;
          masterController_.OnGimmickWindProcessing = null;
        }
      }

      /// <summary>
      /// オープニングのアニメーションを開始した。
      /// </summary>
      /// <remarks>アニメーションイベントで使うのでpublic.</remarks>
      public void ContentOpeningAnimeStart()
      {
        OpeningAnimeFinish = false;
      }

      /// <summary>
      /// オープニングのアニメーションが終了した。
      /// </summary>
      /// <remarks>アニメーションイベントで使うのでpublic.</remarks>
      public void ContentOpeningAnimeFinish()
      {
        OpeningAnimeFinish = true;
      }

      /// <summary>
      /// スタートのアニメーションを開始した。
      /// </summary>
      /// <remarks>アニメーションイベントで使うのでpublic.</remarks>
      public void ContentStartAnimeStart()
      {
        StartAnimeFinish = false;
      }

      /// <summary>
      /// スタートのアニメーションが終了した。
      /// </summary>
      /// <remarks>アニメーションイベントで使うのでpublic.</remarks>
      public void ContentStartAnimeFinish()
      {
        StartAnimeFinish = true;
      }

      public void ContentStartTutorial()
      {
        tutorialAnimeFinish_ = false;
      }

      public void ContentTutorialAnimeFinish()
      {
        tutorialAnimeFinish_ = true;
      }

      /// <summary>
      /// アラート初期化
      /// </summary>
      public void AlertInitialize()
      {
        // Resets the alert to fully transparent and the gauge to full.
        alertCanvas_.alpha = 0.0f;
        gauge_.value = 1.0f;
      }

      /// <summary>  
      /// アラートアニメーション更新 
      /// </summary> 
      public void AnimationUpdate()
      {
        alertCanvas_.alpha = animatorAlert_;
        // Runs on each call, so any value set through Gauge is overwritten by animatorGauge_ while
        // this is being called.
        gauge_.value = animatorGauge_;
      }
      /// <summary>
      /// バアちゃん座标位置更新
      /// </summary>
      /// <param name="rate"></param>
      public void UpdateBbaPosition(float rate)
      {
        if (bbaImage_ != null && endPosition_ != null && startPosition_ != null)
        {
          //更新位置
          Vector3 span = endPosition_.localPosition - startPosition_.localPosition;
          bbaImage_.transform.localPosition = startPosition_.localPosition + span * rate;
        }
      }

      public void UpdateCoinDashGauge(int coinNum)
      {
        // Each call with a dash running subtracts TimeManager.DeltaTime; for example a dashTime_
        // of 3 with steps of 0.5 reaches zero on the sixth call, which resets both values and
        // plays the button's out motion.
        if (dashTime_ != 0)
        {
          dashCount_ -= TimeManager.DeltaTime;
          if (dashCount_ <= 0)
          {
            dashTime_ = 0;
            dashCount_ = 0;
            Animator anim = coinDashButton_.GetComponent<Animator>();
            if (anim != null)
            {
              anim.SetTrigger(dashButtonOutMotionKey);
            }
          }
        }
      }

      public void OnCoinDash()
      {
        // Short-circuit order means OnSelfDash is only asked once the controller exists and the
        // button is enabled, and the dash starts only when it returns true.
        if (masterController_ != null && isEnableDashButton && masterController_.OnSelfDash())
        {
          dashTime_ = masterController_.DashParam.dashTime_;
          dashCount_ = dashTime_;
          // The button stays non-interactable after a dash until EnableDashButton is called again.
          coinDashButton_.interactable = false;
          AudioManager.PlaySe(AudioIndex.Se.CoinDash, 0, false);
          coinGaugeEffect_.SetActive(true);
        }
      }

      private void OnDisable()
      {
        // Terminates the five score-related digits; the level digits are left as they are.
        mileage_.Terminate();
        score_.Terminate();
        highScore_.Terminate();
        coin_.Terminate();
        combo_.Terminate();
      }

      public void ReadySePlay()
      {
        AudioManager.PlaySe(AudioIndex.Se.Ready, 0, false);
      }

      public void StartSePlay()
      {
        AudioManager.PlaySe(AudioIndex.Se.Start, 0, false);
      }

      public void StartRibbonAnimation()
      {
        if (ribbonL_ != null)
        {
          ribbonL_.SetTrigger("OnRibbon");
        }
        if (ribbonR_ != null)
        {
          ribbonR_.SetTrigger("OnRibbon");
        }
      }

      /// <summary>
      /// combo表示更新
      /// </summary>
      /// <param name="comboNum"></param>
      public void UpdateCoinCombo(int comboNum, bool isKeepCombo)
      {
        if (comboAnim_ == null)
        {
          return;
        }

        if (comboNum > oldComboNum_)
        {
          // The shown value is capped at Limit.COIN_COMBO_NUM_MAX, though oldComboNum_ still
          // stores the uncapped count.
          combo_.Value = comboNum > Limit.COIN_COMBO_NUM_MAX ? Limit.COIN_COMBO_NUM_MAX : comboNum;
          comboAnim_.SetTrigger(comboAnimeKeyFadein);
          // Example: old 3, new 5 with isKeepCombo true fades in and holds; with isKeepCombo
          // false, FadeIn and FadeOut are both triggered in the same call so the number flashes
          // and leaves.
          if (isKeepCombo)
          {
            isComboIdle = true;
          }
          else
          {
            comboAnim_.SetTrigger(comboAnimeKeyFadeout);
          }
        }
        else
        {
          // No rise, combo kept and above zero, and not yet held: switches the display to Idle
          // once, without a fade-in.
          if (isComboIdle == false && isKeepCombo && (comboNum > 0))
          {
            isComboIdle = true;
            comboAnim_.SetTrigger(comboAnimeKeyIdle);
          }
          // A held display fades out as soon as a call arrives with isKeepCombo false.
          if (isComboIdle && !isKeepCombo)
          {
            isComboIdle = false;
            comboAnim_.SetTrigger(comboAnimeKeyFadeout);
          }
        }
        // Stored on every call, including drops, so a fall to 0 followed by 1 counts as a rise.
        oldComboNum_ = comboNum;
      }

      public void GimmickPoisonScreenStart(float effectTime, float dashSpeed)
      {
        if (gimmickPoisonScreen_)
        {
          GimmickPoisonScreen poisonScreen = gimmickPoisonScreen_.GetComponent<GimmickPoisonScreen>();
          poisonScreen.FadeIn(effectTime, dashSpeed);
        }
      }

      public void GimmickPoisonScreenClear()
      {
        if (gimmickPoisonScreen_)
        {
          GimmickPoisonScreen poisonScreen = gimmickPoisonScreen_.GetComponent<GimmickPoisonScreen>();
          poisonScreen.Clear();
        }
      }

      public void GimmickSplashStart(float effectTime, float dashSpeed, int count)
      {
        if (gimmickSplash_ == null || gimmickSplash_.Length == 0)
        {
          return;
        }

        // r picks the one splash to fade in; every other splash still playing is faded out so only
        // the chosen one runs.
        int r = ApplicationManager.Random.Range(0, gimmickSplash_.Length - 1);

        for(int i=0; i<gimmickSplash_.Length; i++)
        {
          if (gimmickSplash_[i] != null)
          {
            GimmickSplash splash = gimmickSplash_[i].GetComponent<GimmickSplash>();
            if(r != i)
            {
              // 前回のエフェクトが再生中なら停止する。
              if (splash.IsPlaying())
              {
                splash.FadeOut();
              }
            }
            else
            {
              splash.FadeIn(effectTime, dashSpeed);
            }
          }
        }

      }
      public void GimmickSplashClear()
      {
        for (int i = 0; i < gimmickSplash_.Length; i++)
        {
          if (gimmickSplash_[i] != null)
          {
            GimmickSplash splash = gimmickSplash_[i].GetComponent<GimmickSplash>();
            splash.Clear();
          }
        }
      }

      public void GimmickWindStart(GimmickCrossWind.WindDirection dir, float effectTime, float dashSpeed)
      {
        if (broomAnim_ != null)
        {
          // Any direction other than Left triggers the right-side animation.
          if (dir == GimmickCrossWind.WindDirection.Left)
          {
            broomAnim_.SetTrigger("left");
          }
          else
          {
            broomAnim_.SetTrigger("right");
          }
          // Set only when a broom Animator exists, so GimmickWindProcessing reports false without
          // one.
          isBroom_ = true;
        }
      }
      public void GimmickWindClear()
      {
        // The finish trigger fires only while a wind is active, so repeated clears do not replay
        // it.
        if (broomAnim_ != null && isBroom_ == true)
        {
          broomAnim_.SetTrigger("finish");
          isBroom_ = false;
        }
      }
      public bool GimmickWindProcessing()
      {
        return isBroom_;
      }

      public void EnableRaceInput()
      {
        RaceController raceController = RaceController.Instance;
        if (raceController != null)
        {
          raceController.RaceEventRaceiver.EnableRaceInput(true);
        }
      }

      public void SetNowLevel(int level, bool force = false)
      {
        // force rewrites an equal value; the normal and MAX-style digits always get the same
        // number so switching between them shows the right level.
        if (force || nowLevel_.Value != level)
        {
          nowLevel_.Value = level;
          nowLevelMax_.Value = level;
        }
      }

      public void SetMaxLevel(int level, bool force = false)
      {
        if (force || maxLevel_.Value != level)
        {
          maxLevel_.Value = level;
          maxLevelMax_.Value = level;
        }
      }

      public void SetLevelNumberKind(int level)
      {
        // Switches to the MAX display only when level reaches the shown max level; this method
        // never switches back to the normal display.
        if (maxLevel_.Value <= level)
        {
          SetLevelNumberKind(true);
        }
        return;
      }

      /// <summary>
      /// 種類を更新する。
      /// </summary>
      /// <param name="max">trueならMAX表示にする。falseなら通常の表示。</param>
      private void SetLevelNumberKind(bool max)
      {
        if (max)
        {
          nowLevel_.gameObject.SetActive(false);
          nowLevelMax_.gameObject.SetActive(true);
          maxLevel_.gameObject.SetActive(false);
          maxLevelMax_.gameObject.SetActive(true);
        }
        else {
          nowLevel_.gameObject.SetActive(true);
          nowLevelMax_.gameObject.SetActive(false);
          maxLevel_.gameObject.SetActive(true);
          maxLevelMax_.gameObject.SetActive(false);
        }
      }

      public void HideBitmapDigit(bool resetValue)
      {
        // true calls Hide on each digit, false only turns visibility off; the combo digit is not
        // touched in either case.
        if (resetValue)
        {
          mileage_.Hide();
          score_.Hide();
          highScore_.Hide();
          coin_.Hide();
        }
        else
        {
          mileage_.SetVisible(false);
          score_.SetVisible(false);
          highScore_.SetVisible(false);
          coin_.SetVisible(false);
        }
      }

      /// <summary>
      /// coinのダッシュボタンを有効化
      /// </summary>
      public void EnableDashButton()
      {
        // Both the flag and interactable are set, since OnCoinDash checks the flag and the
        // button's state gates taps.
        isEnableDashButton = true;
        coinDashButton_.interactable = true;
      }
    }
  }
}
