/*
 * Writes the value into an optional text through a configurable format, then plays InOut. The base
 * Update destroys the object once that animation completes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRATERIA
{
  public class ToastController : ToastControllerBase
  {
    /// <summary>
    /// 値を表示するテキスト。
    /// </summary>
    [SerializeField]
    private Text text_;

    /// <summary>
    /// 値を表示するテキストの書式。
    /// </summary>
    [SerializeField]
    private string stringFormat_ = "{0}";

    public override void Play(int value)
    {
      // The text is optional; without it only the animation plays.
      if(text_ != null)
      {
        text_.text = string.Format(stringFormat_, value);
      }
      animator_.Play("InOut");
    }
  }
}
