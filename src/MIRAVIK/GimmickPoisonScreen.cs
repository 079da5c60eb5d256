/*
 * Screen overlay for the poison effect. FadeIn shows it and plays its start animation unless it is
 * already running, then sets the remaining time. Update counts that time down, faster by
 * dashSpeed_ while dashing, and then calls FadeOut to play the end animation. Clear hides the
 * object once that animation ends. The loop sound starts in FadeIn and stops in FadeOut.
 */
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickPoisonScreen : MonoBehaviour 
	{
		private enum PoisonScreenState
		{
			Normal,
			Execute,
			FadeOut
		}
		private PoisonScreenState state_;
		private float effectTime_;
		private float dashSpeed_;

		private MasterController masterController;
		private Animator animator_;

		void Awake()
		{
			masterController = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject.GetComponent<MasterController>();
			animator_ = GetComponent<Animator>();
		}

		public bool IsPlaying()
		{
			return state_ == PoisonScreenState.Execute;
		}

		public void Clear()
		{
			state_ = PoisonScreenState.Normal;
			effectTime_ = 0f;
			dashSpeed_ = 0f;
			if(animator_ != null)
			{
				animator_.Stop();
			}
			gameObject.SetActive(false);
		}
		public void FadeIn(float effectTime, float dashSpeed)
		{
			// A call during Execute only replaces the time and speed without restarting the
			// animation. For example, 2 units left followed by FadeIn(5, 2) gives 5. The loop
			// sound is still requested again.
			if(state_ != PoisonScreenState.Execute)
			{
				gameObject.SetActive(true);
				animator_.Play("Start");
			}
			effectTime_ = effectTime;
			dashSpeed_ = dashSpeed;
			state_ = PoisonScreenState.Execute;

			//SE再生
			AudioManager.PlaySe(AudioIndex.Se.PoisonMistReleaseLoop, 0f, true);
		}
	
		//効果終了
		public void FadeOut()
		{
			//SE再生
			AudioManager.StopSe(AudioIndex.Se.PoisonMistReleaseLoop);
			animator_.Play("End");
			state_ = PoisonScreenState.FadeOut;
		}
	
		void Update()
		{
			switch(state_)
			{
				case PoisonScreenState.Normal:
					break;
				case PoisonScreenState.Execute:
					// With dashSpeed_ 2 while dashing, 5 units of effect time last 2.5.
					float speed = masterController.IsDash() ? dashSpeed_ : 1f;		//ダッシュ状態であるか調べる場所。
					effectTime_ -= TimeManager.DeltaTime * speed;
					if(effectTime_ <= 0f)
					{
						FadeOut();
					}
					break;
				case PoisonScreenState.FadeOut:
					if(animator_.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
					{
						// Clear deactivates the object, so Update stops running until FadeIn
						// reactivates it.
						Clear();
					}
					break;
			}
		}
	}
}
