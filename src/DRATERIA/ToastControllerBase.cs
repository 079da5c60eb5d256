using UnityEngine;

namespace DRATERIA
{
  public class ToastControllerBase : MonoBehaviour
  {
    protected Animator animator_;

    // Use this for initialization
    protected void Awake()
    {
      // An Animator is required on the same object. Update and Play use it without null checks.
      animator_ = GetComponent<Animator>();
    }

    // Update is called once per frame
    protected void Update()
    {
      // A normalized time of 1 or more on layer 0 means the state has played through once. The
      // toast then destroys itself, so each instance is single-use.
      if (animator_.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
      {
        Destroy(gameObject);
      }
    }

    public virtual void Play(int value)
    {
      animator_.Play("InOut");
    }
  }
}
