/*
 * Shows queued story texts one page at a time, with the animator's events driving the flow.
 * SetTexts appends to the queue, and Show pops the first text and fades in, or sets Finished at
 * once when the queue is empty. OnIdleStartEvent allows a tap. OnTouchEvent then triggers either
 * ChangeText, whose OnChangeTextEvent pops the next text, or FadeOut, whose OnFinishEvent sets
 * Finished. Each accepted tap clears Touchable, so further taps are ignored until the next idle
 * event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DRATERIA
{
  namespace PELVEZO
  {
    /// <summary>
    /// リザルトのストーリー。
    /// </summary>
    public class ContentResultStoryController : ContentController
    {
      /// <summary>
      /// タップできるか。
      /// </summary>
      public bool Touchable { get; private set; }
      /// <summary>
      /// ストーリーの表示が終了しているか。
      /// </summary>
      public bool Finished { get; private set; }

      /// <summary>
      /// テキストを表示するコントローラ。
      /// </summary>
      [SerializeField]
      Text text_;

      /// <summary>
      /// 表示するテキスト。
      /// </summary>
      List<string> texts_ = new List<string>();

      /// <summary>
      /// 初期化する。
      /// </summary>
      public void Reset()
      {
        // Finished is left as it is here; only Show and OnFinishEvent change it.
        texts_.Clear();
        Touchable = false;
      }

      /// <summary>
      /// リザルトのストーリーのテキストを設定する。
      /// </summary>
      /// <param name="texts">テキスト。</param>
      public void SetTexts(string[] texts)
      {
        // Appends to the queue without replacing it, so leftovers from an earlier run stay unless
        // Reset is called first.
        foreach (string text in texts)
        {
          texts_.Add(text);
        }
      }

      /// <summary>
      /// テキストを持っているかどうかを返す。
      /// </summary>
      /// <returns>持っているならtrue、持っていないならfalse。</returns>
      private bool HasText()
      {
        return 0 < texts_.Count;
      }

      /// <summary>
      /// テキストを設定する。
      /// </summary>
      private void ApplyText()
      {
        // Texts are consumed from the front of the queue. On an empty queue the displayed text
        // stays unchanged.
        if (0 < texts_.Count)
        {
          string text = texts_[0];
          texts_.RemoveAt(0);
          text_.text = text;
        }
      }

      /// <summary>
      /// 表示を開始する。
      /// </summary>
      public void Show()
      {
        // With an empty queue the object is not activated, and Finished becomes true at once so
        // the caller can move on.
        if (HasText())
        {
          Finished = false;
          gameObject.SetActive(true);
          ApplyText();
          StartFadeIn();
        }
        else
        {
          Finished = true;
        }
      }

      /// <summary>
      /// 表示を終了にする。
      /// </summary>
      public void Hide()
      {
        // Only deactivates the object; Finished and Touchable keep their values.
        gameObject.SetActive(false);
      }

      /// <summary>
      /// 表示のフェードインアニメーション、フェードアウトアニメーション、テキストが変わるアニメーションを開始する。
      /// </summary>

      private void StartFadeIn()
      {
        animator_.SetTrigger("FadeIn");
      }

      private void StartFadeOut()
      {
        animator_.SetTrigger("FadeOut");
      }

      private void StartChangeText()
      {
        animator_.SetTrigger("ChangeText");
      }

      // アニメーションイベント

      /// <summary>
      /// タップできる状態になった。
      /// </summary>
      public void OnIdleStartEvent()
      {
        Touchable = true;
      }

      /// <summary>
      /// タップした。
      /// </summary>
      public void OnTouchEvent()
      {
        // Taps are ignored until the animator reports idle through OnIdleStartEvent.
        if(!Touchable)
        {
          return;
        }

        AudioManager.PlaySe(AudioIndex.Se.StoryTouch, 0.0f, false);
        Touchable = false;

        // The current text was already popped, so this checks for a next page. With two texts,
        // Show displays the first, the first tap finds one left and changes text, and the next tap
        // finds none and fades out.
        if (HasText())
        {
          StartChangeText();
        }
        else
        {
          StartFadeOut();
        }

      }
      /// <summary>
      /// テキストを変更した。
      /// </summary>
      public void OnChangeTextEvent()
      {
        ApplyText();
      }

      /// <summary>
      /// 終了した。
      /// </summary>
      public void OnFinishEvent()
      {
        Finished = true;
      }
    }
  }
}
