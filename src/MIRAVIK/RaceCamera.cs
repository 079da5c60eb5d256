/*
 * Follows a target transform in LateUpdate, using SmoothDamp for both position and facing. It
 * offsets the follow point by a look rotation, caps the distance from the target and runs an
 * optional field-of-view animation. The look rotation and the extra delay arrive through
 * OnLookDirection messages registered in Start. Normal follows the target, Gameover snaps onto it
 * and Stable holds the camera still; the FOV animation advances only in Normal.
 */
using UnityEngine;

namespace MIRAVIK
{
    public class RaceCamera : MonoBehaviour
    {
        enum CameraState
        {
            Normal,
            Gameover,
            Stable,
        }

        [SerializeField]
        private Transform target_ = null;

        [SerializeField]
        private float PositionSmooth = 0.22f;

        [SerializeField]
        private float ForwardSmooth = 0.22f;

        /// <summary>
        /// Base for the maximum distance from the target; cameraDelayCorrect is added to it every
        /// frame.
        /// </summary>
        [SerializeField]
        private float DelayMax = 2.0f;

        // カメラの位置補正用.
        private float cameraDelayCorrect = 0.0f;

        private Vector3 posVelocity_ = Vector3.zero;
        private Vector3 forVelocity_ = Vector3.zero;

        private Quaternion lookRotation_ = Quaternion.identity;

        private State<CameraState> state_ = new State<CameraState>();

        private float originalFov_ = 0.0f;

        private float startFov_ = 0.0f;
        private float targetFov_ = 0.0f;

        /// <summary>
        /// endTimeFov_ above zero marks an animation in progress, and zero turns the update off.
        /// </summary>
        private float endTimeFov_ = 0.0f;
        private float timerFov_ = 0.0f;

        public void ClearAnimationFov()
        {
            startFov_ = 0.0f;
            targetFov_ = 0.0f;
            endTimeFov_ = 0.0f;
            timerFov_ = 0.0f;
        }

        /// <summary>
        /// A time of zero or less sets the FOV at once and cancels any running animation; otherwise
        /// the animation starts from the current FOV.
        /// </summary>
        public void StartAnimationFov(float targetFov, float time)
        {
            if(time<=0f)
            {
                GetComponent<Camera>().fieldOfView = targetFov;
                startFov_ = 0.0f;
                targetFov_ = 0.0f;
                endTimeFov_ = 0.0f;
                timerFov_ = 0.0f;
            }
            else
            {
                startFov_ = GetComponent<Camera>().fieldOfView;
                targetFov_ = targetFov;
                endTimeFov_ = time;
                timerFov_ = 0.0f;
            }
        }

        /// <summary>
        /// originalFov_ is captured in Start and stays zero until then.
        /// </summary>
        public void ResetAnimationFov(float time)
        {
            StartAnimationFov(originalFov_, time);
        }

        public void ResetTransform()
        {
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;

            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public void SetTargetTransform(Transform target)
        {
            target_ = target;
        }

        public void StartRun()
        {
            state_.SetState(CameraState.Normal);
        }

        /// <summary>
        /// Restores the start FOV at once, then holds the camera still.
        /// </summary>
        public void OnGameClear()
        {
            ResetAnimationFov(0f);
            state_.SetState(CameraState.Stable);
        }

        public void OnGameover()
        {
            ResetAnimationFov(0f);
            state_.SetState(CameraState.Gameover);
        }

        public void StartContinue()
        {
            state_.SetState(CameraState.Stable);
        }

        public void FinishContinue()
        {
            state_.SetState(CameraState.Normal);
        }

        /// <summary>
        /// Called together with the character's CorrectOrigin, so the camera and its target move by
        /// the same offset.
        /// </summary>
        public void CorrectOrigin(ref Vector3 diff)
        {
            transform.position += diff;
        }

        private void Start()
        {
            // Registers for OnLookDirection, which supplies lookRotation_ and cameraDelayCorrect.
            SendMessageManager.Instance.AddReceiver(this, "OnLookDirection");

            originalFov_ = GetComponent<Camera>().fieldOfView;
        }

        private void LateUpdate()
        {
            switch( state_.GetState() )
            {
            case CameraState.Normal:
                StateNormal();
                break;
            case CameraState.Gameover:
                StateGameover();
                break;
            case CameraState.Stable:
                break;
            default:
                break;
            }
        }

        private void StateNormal()
        {
            if( target_ == null )
            {
                return;
            }

            // 回転の補正量.
            Vector3 delayCorrect = target_.rotation * (lookRotation_ * target_.localPosition - target_.localPosition);

            // 回転の補正量には俯瞰の縦の回転が含まれている.
            // ここで縦方向の回転を取り除くことでカメラがターゲットに追随した際の回転量を少なくする.
            delayCorrect.y = 0.0f;

            // 位置補正.
            Vector3 nextPos = Vector3.SmoothDamp(transform.position, target_.position + delayCorrect, ref posVelocity_, PositionSmooth);

            // 距離が離れ過ぎた時の補正.
            Vector3 diff = nextPos - target_.position;
            // Example: DelayMax 2 and a correction of 0.5 give a cap of 2.5. A position 3 away is
            // pulled back by 0.5 along the same direction.
            float delay = DelayMax + cameraDelayCorrect;
            if( diff.sqrMagnitude > delay * delay )
            {
                diff -= Vector3.ClampMagnitude(diff, delay);
                nextPos -= diff;
            }

            transform.position = nextPos;


            // 回転補正.
            transform.forward = Vector3.SmoothDamp(transform.forward, lookRotation_ * target_.forward, ref forVelocity_, ForwardSmooth);

            // FOVアニメーションの更新.
            if(endTimeFov_ > 0f)
            {
                // The lerp uses the timer from before this frame's delta, so the first frame shows
                // startFov_. The animation is cleared once the timer reaches endTimeFov_.
                GetComponent<Camera>().fieldOfView = Mathf.Lerp(startFov_,targetFov_,timerFov_/endTimeFov_);
                timerFov_ += TimeManager.DeltaTime;

                if(timerFov_ >= endTimeFov_)
                {
                    ClearAnimationFov();
                }
            }
        }

        private void StateGameover()
        {
            if( target_ == null )
            {
                return;
            }

            // No smoothing here: the camera takes the target's position and facing directly.
            transform.position = target_.position;
            transform.forward = target_.forward;
        }

        private void OnLookDirection(SendMessageManager.Param param)
        {
            // Both keys are cast straight from the message data to the types these fields need.
            lookRotation_ = (Quaternion)param.Data["LookRotation"];
            cameraDelayCorrect = (float)param.Data["CameraDelay"];
        }
    }
}
