/*
 * Writes the level into the child SpriteNumber, then plays the InOut animation.
 */
using UnityEngine;

namespace DRATERIA
{
  public class LevelUpController : ToastControllerBase
  {
    public override void Play(int value)
    {
      GetComponentInChildren<SpriteNumber>().Value = value;
      animator_.Play("InOut");
    }
  }
}
