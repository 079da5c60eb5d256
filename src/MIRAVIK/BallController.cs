/*
 * Moves a ball along a route line with a state machine: Update dispatches on BallState, and in
 * Normal, Dash and Big, UpdateMove projects the ball onto a lane shifted sideways by input and
 * wind, sweeps for walls and eases the transform toward the result. Stop hands the ball to physics
 * in FixedUpdate for a knockback jump, then returns to Normal. Gimmick and item callbacks change
 * speed, timers and state and report them to the MasterController given by SetMaster. StartRun
 * needs the ball parameters set first, and Normal movement needs a route line.
 */
using UnityEngine;


namespace MIRAVIK
{
public class BallController : MonoBehaviour
{

	/// <summary>
	/// Caches the body and the first child mesh renderer; InitBallModel later replaces the renderer
	/// with the model's own.
	/// </summary>
	void Awake()
	{
		ballBody_ = GetComponent<Rigidbody>();
		meshRenderer = GetComponentInChildren<MeshRenderer>();
	}

    /// <summary>
    /// Writes go straight into the gimmickParam_ field, so they change the height multiplier used
    /// by UpdateMove on the next frame.
    /// </summary>
    public float DashBallOffsetScale
    {
        get { return gimmickParam_.DashBallOffsetScale; }
        set { gimmickParam_.DashBallOffsetScale = value; }
    }

    enum BallState
    {
        Wait,
        Normal,
        Stop,
        Dash,
        Big,
        Pause,
        GameClear,
    }

    private void SetState(BallState state)
    {
        state_.SetState(state);
    }

    public void SetMaster(MasterController master)
    {
        masterController_ = master;
    }

    /// <summary>
    /// Clears motion, gimmick values, bush, poison timer and lateral offsets without changing
    /// gravity or state, so each caller picks those afterwards.
    /// </summary>
    public void CleanInitialize()
    {
        transform.localRotation = Quaternion.identity;

        //常にプレイヤーの回転を取得するとおかしくなるのでここで設定

        if (ballBody_ != null)
        {
            ballBody_.WakeUp();
            ballBody_.velocity = Vector3.zero;
            ballBody_.angularVelocity = Vector3.zero;
        }
            
        gimmickParam_.Clear();
        bushData_ = null;
        poisonTime_ = 0.0f;
        routeOffsetX_ = 0.0f;
        correctOffset_ = 0.0f;
        inputValue_ = 0.0f;

        ResetMoveHalfOffset();

        //毎度変更するのでここでは初期化しない

        SetVisible(true);

        if (animator_ != null)
        {
            animator_.SetBool(MotionKey.dash, false);
        }
    }

    public void InitializedTitle()
    {
        if (ballBody_ == null)
        {
            ballBody_ = GetComponent<Rigidbody>();
        }
        // The title ball floats in place, with gravity off.
        ballBody_.useGravity = false;
        CleanInitialize();
        SetState(BallState.Wait);
    }

    public void InitializedRace()
    {
        if (ballBody_ == null)
        {
            ballBody_ = GetComponent<Rigidbody>();
        }
        // In a race, gravity stays on during Wait so the ball can settle; StartRun then turns it
        // off and freezes the height it reached.
        ballBody_.useGravity = true;

        CleanInitialize();
        SetState(BallState.Wait);
    }

    /// <summary>
    /// Records the current height as DashBallOffsetY and the flattened position as DashTargetPos,
    /// the point UpdateMove advances from each frame, and restarts speed from zero.
    /// </summary>
    public void StartRun()
    {
        ballBody_.useGravity = false;
        SetState(BallState.Normal);
        gimmickParam_.DashBallOffsetY = transform.position.y;
        gimmickParam_.DashBallOffsetScale = 1.0f;
        gimmickParam_.DashTargetPos = new Vector3(transform.position.x, 0, transform.position.z);
        maxSpeed_ = ballParam_.MaxSpeed;
        moveVelocity_ = 0.0f;
    }

    public void SetWait()
    {
        SetState(BallState.Wait);
    }

    public void SetVisible(bool visible)
    {
        if (meshRenderer != null)
        {
            meshRenderer.enabled = visible;
        }

        foreach (var proj in transform.GetComponentsInChildren<Projector>())
        {
            proj.enabled = visible;
        }
    }

    public void OnGameClear()
    {
        SetState( BallState.GameClear );
    }

    /// <summary>
    /// Sleeping the body and entering Pause stops all Update and FixedUpdate work until OnContinue.
    /// </summary>
    public void OnGameover()
    {
        ballBody_.Sleep();
        SetVisible(false);
        routeOffsetX_ = 0.0f;
        correctOffset_ = 0.0f;
        SetState( BallState.Pause );
    }

    public void OnContinue()
    {
        ballBody_.WakeUp();
        SetVisible(true);
        routeOffsetX_ = 0.0f;
        correctOffset_ = 0.0f;
        SetState( BallState.Normal );
    }

    public void SetBallParam(MasterController.BallParameter param)
    {
        ballParam_ = param;
    }

    /// <summary>
    /// A null prefab keeps the current model; otherwise the old model is destroyed and the new one
    /// is parented with an identity local transform.
    /// </summary>
    public void InitBallModel(GameObject prefab)
    {
        if (prefab == null)
        {
            return;
        }
        
        if(ballModel_ != null)
        {
            GameObject.Destroy(ballModel_);
            ballModel_ = null;
        }
            
        

        ballModel_ = Instantiate(prefab);
        if(ballModel_ == null)
        {
            return;
        }

        ballModel_.transform.parent = transform;
        ballModel_.transform.localPosition = Vector3.zero;
        ballModel_.transform.localRotation = Quaternion.identity;
        ballModel_.transform.localScale = Vector3.one;		
        animator_ = ballModel_.GetComponentInChildren<Animator>();
        // An animator that is missing or not initialized is dropped, so later dash motion calls
        // are skipped rather than sent to it.
        if (animator_ == null || animator_.isInitialized == false)
        { 
            animator_ = null; 
        }
        meshRenderer = ballModel_.GetComponentInChildren<MeshRenderer>();
    }

    public void SetCharacter(Transform character)
    {
        character_ = character;
    }

    /// <summary>
    /// On release, the eased lateral offset becomes the new base, so the next touch input is added
    /// relative to where the ball already is.
    /// </summary>
    public void SetInput(float value, bool touchEnded)
    {
        if( touchEnded == true )
        {
            routeOffsetX_ = correctOffset_;
        }
        inputValue_ = value;
    }

    public void SetMoveHalfOffset( float halfOffset )
    {
        moveHalfOffset_ = halfOffset;
    }
    
    /// <summary>
    /// Half width of the lane: UpdateMove clamps the base offset plus input to plus or minus this
    /// value.
    /// </summary>
    private static readonly float MOVE_HALF_OFFSET_DEFAULT = 12.0f;
    public void ResetMoveHalfOffset()
    {
        moveHalfOffset_ = MOVE_HALF_OFFSET_DEFAULT;
    }

    public void SetRouteLine(MasterController.RouteLine routeLine)
    {
        currentRouteLine_ = routeLine;
    }

    /// <summary>
    /// Moves the ball and both stored world points by the same amount, so a shift of the world
    /// origin does not pull the ball toward stale targets.
    /// </summary>
    public void CorrectOrigin( ref Vector3 diff )
    {
        gameObject.transform.position += diff;
        gimmickParam_.DashTargetPos += diff;
        gimmickParam_.DashGimmickPos += diff;
    }



    // ギミック
    public struct GimmickParam
    {
        public float WaitTime { get; set; }
        public float DashTime { get; set; }
        public float KnockbackVelocity { get; set; }
        public float KnockbackJump { get; set; }
        public float KnockbackEndInvincibleTime { get; set; }
        public Vector3 DashTargetPos { get; set; }
        public float DashBallOffsetY { get; set; }
        public float DashBallOffsetScale { get; set; }
        public float DashBallAngle { get; set; }
        public float DashBallRotateSpeed { get; set; }
        public float DashDelay { get; set; }
        public float DashEndInvincibleTime { get; set; }
        public float DashFov { get; set; }
        public Vector3 DashGimmickPos { get; set; }
        public bool PullItem { get; set; }
        /// <summary>
        /// Because GimmickParam is a struct kept in a field, the assignments on gimmickParam_
        /// change that field in place; these are the defaults before any gimmick overrides them.
        /// </summary>
        public void Clear()
        {
            WaitTime = 0.0f;
            DashTime = 10.0f;
            KnockbackVelocity = 3.0f;
            KnockbackJump = 4.0f;
            KnockbackEndInvincibleTime = 2.0f;
            DashTargetPos = Vector3.zero;
            DashBallOffsetY = 0.0f;
            DashBallOffsetScale = 1.0f;
            DashBallAngle = 0.0f;
            DashBallRotateSpeed = 40.0f;
            DashDelay = 0.2f;
            DashEndInvincibleTime = 1.0f;
            DashFov = 140.0f;
            DashGimmickPos = Vector3.zero;
            PullItem = false;
        }
    }
    private GimmickParam gimmickParam_ = new GimmickParam();

    private State<BallState> state_ = new State<BallState>();
    private MasterController masterController_ = null;
    private MasterController.BallParameter ballParam_ = null;
    private Transform character_ = null;
    private Rigidbody ballBody_ = null;
    private MeshRenderer meshRenderer = null;
    private MasterController.RouteLine currentRouteLine_;
    protected class MotionKey
    {
        /// <summary>
        /// Name of the animator bool that plays the dash motion.
        /// </summary>
        public readonly static string dash = "Dash";
    }

    // ボール表示部分
    [SerializeField]
    private GameObject ballModel_;

    private float moveHalfOffset_ = MOVE_HALF_OFFSET_DEFAULT;
    private BushDataObject bushData_ = null;
    private Animator animator_ = null;
    private float inputValue_ = 0.0f;

    [SerializeField]
    private float inputAccuracy = 6.0f;//入力値の補正

    [SerializeField]
    private GameObject gimmickBullet;

    private float poisonTime_ = 0.0f;
    private float routeOffsetX_ = 0.0f;
    private float correctOffset_ = 0.0f;
    private float maxSpeed_ = 0.0f;
    private float moveVelocity_ = 0.0f;

    private GimmickCrossWind.Param crossWindParam_ = null;

    /// <summary>
    /// Wait, Pause and GameClear have no case, so the ball is not moved by this script in those
    /// states; Stop movement happens in FixedUpdate.
    /// </summary>
    public void Update()
    {
        switch(state_.GetState())
        {
        case BallState.Wait:
            break;

        case BallState.Normal:
            // Wind changes routeOffsetX_ before StateNormal, so its drift is included in this
            // frame's lane offset.
            UpdateCrossWind();

            StateNormal();
            UpdateMoveSpeed();
            UpdatePoisonCount();
            break;

        case BallState.Stop:
            UpdateMoveSpeed();
            UpdatePoisonCount();
            break;

        case BallState.Dash:
            StateDash();
            UpdateMoveSpeed();
            UpdatePoisonCount();
            break;

        case BallState.Big:
            StateBig();
            UpdateMoveSpeed();
            UpdatePoisonCount();
            break;
        }
    }

    void FixedUpdate()
    {
        switch(state_.GetState())
        {
        case BallState.Stop:
            FixedStateStop();
            break;
        }
    }

    /// <summary>
    /// Mode 0 applies the knockback once as an instant velocity change opposite the character's
    /// facing, plus an upward jump; mode 1 waits out WaitTime in fixed steps and then returns to
    /// Normal.
    /// </summary>
    private void FixedStateStop()
    {
        switch( state_.GetStateMode() )
        {
        case 0:
            ballBody_.velocity = Vector3.zero;
            ballBody_.angularVelocity = Vector3.zero;
            // With KnockbackVelocity 3 and the character facing +z, the ball gets velocity (0, 4,
            // -3) using the Clear defaults.
            ballBody_.AddForce(-((character_.forward.x) * gimmickParam_.KnockbackVelocity), gimmickParam_.KnockbackJump, -((character_.forward.z) * gimmickParam_.KnockbackVelocity), ForceMode.VelocityChange);
            state_.SetStateMode( 1 );
            break;
        case 1:
            if (gimmickParam_.WaitTime > 0.0f)
            {
                gimmickParam_.WaitTime -= TimeManager.FixedDeltaTime;
            }
            else
            {
                StopEnd();
                SetState(BallState.Normal);
            }
            break;
        }
    }

    /// <summary>
    /// Gives post-knockback invincibility and turns gravity off again; DashTargetPos is set to
    /// where the knockback left the ball, so UpdateMove starts from there instead of snapping back.
    /// </summary>
    private void StopEnd()
    {
        masterController_.SetInvincibleTime(gimmickParam_.KnockbackEndInvincibleTime);
        masterController_.SetInvincibleMotion();
        masterController_.OnStopGimmickEnd();
        ballBody_.useGravity = false;
        gimmickParam_.DashTargetPos = new Vector3(transform.position.x, 0, transform.position.z);
    }

    /**
     * 完全に独立しているので、仮にバクったとしても流用しやすい作りになっています。
     */
    private void UpdateMove()
    {
        // Works on the XZ plane only: the route's back and front points define the lane direction,
        // and height is set separately from DashBallOffsetY.
        Vector3 routeStart = currentRouteLine_.back; routeStart.y = 0;
        Vector3 routeEnd = currentRouteLine_.front; routeEnd.y = 0;

        Vector3 routeDiff = routeEnd - routeStart;
        Vector3 routeDir = routeDiff.normalized;

        //試算値 これが補正が聞く前の理想位置
        var ballProaerve = gimmickParam_.DashTargetPos + routeDir * moveVelocity_ * TimeManager.DeltaTime;


        //変位が発生した場合の補正オフセット
        var lastOffset = routeOffsetX_ + inputValue_;
        // With the default half offset of 12, a base of 10 plus an input of 5 is clamped to 12.
        lastOffset = Mathf.Clamp(lastOffset, -moveHalfOffset_, moveHalfOffset_ );
        
        //徐々に補正をかけていく
        correctOffset_ += (lastOffset - correctOffset_) * TimeManager.DeltaTime * inputAccuracy;

        //補正するルートの始点
        Vector3 correctStart = routeStart;
        if (correctOffset_ != 0)
        {
            // For a route heading +z this cross product is (1, 0, 0), so a positive offset moves
            // the lane toward +x.
            var vec = Vector3.Cross(routeDir, Vector3.down);//上方向ベクトルと外積を取る事により横辺が取れる
            correctStart = routeStart + vec * correctOffset_;
        }

        //補正ルートの始点から次の座標へのベクトル
        Vector3 proaervePos = ballProaerve - correctStart;

        //proaervePosを新定目分ベクトルに置き換えた場合の投影
        float dot = Vector3.Dot(routeDir, proaervePos);
        
        //新定目分ベクトルを次のベクトルとして計算
        Vector3 nextProaerve = correctStart + routeDir * dot;

        var ballPos = new Vector3(transform.position.x, 0, transform.position.z);
        if (ballBody_ != null)
        {
            // The sweep covers only the part of the move the ball will actually make this frame,
            // scaled by DashDelay like the easing below.
            var rayVec = (nextProaerve - ballPos) * gimmickParam_.DashDelay;
            var checkPullItem = masterController_.PullItemCollider.enabled;
            // The pull-item collider is disabled for the sweep and restored afterwards to whatever
            // enabled state it had.
            masterController_.PullItemCollider.enabled = false;
            var hits = ballBody_.SweepTestAll(rayVec.normalized, rayVec.magnitude);
            foreach (var hit in hits)
            {
                //垂直抗力、接地判定を除外
                if (hit.collider.isTrigger)
                    continue;

                //法線より衝突後の反射を求める ※物理エンジンが完璧ではないので調整用
                Vector3 reflect = rayVec - Vector3.Dot(rayVec, hit.normal) * hit.normal;
                
                //反射が終わった後の座標
                ballPos = nextProaerve = hit.point + hit.normal + reflect;

                //レーンの始点から現在の位置までの長さ　prefabの調整で0になってた場合になると一方向壁吹っ飛んで行く
                var distance = Vector3.Distance(nextProaerve, routeStart + routeDir * Vector3.Dot(routeDir, nextProaerve - routeStart));

                //切替の判定用
                var diffRay = nextProaerve - routeStart;
                // The sign of this 2D cross product tells which side of the route the point lies
                // on, matching the side used by the Cross call above, so routeOffsetX_ is resynced
                // to the pushed-out position.
                var outerProduct = routeDir.z * diffRay.x - routeDir.x * diffRay.z;
                
                if(outerProduct > 0)
                {
                    routeOffsetX_ =  distance;
                }
                else if(outerProduct < 0)
                {
                    routeOffsetX_ = -distance;
                }
                else
                {
                    routeOffsetX_ = 0;
                }
                // Only the first non-trigger hit is handled each frame.
                break;
            }
            masterController_.PullItemCollider.enabled = checkPullItem;
        }

        gimmickParam_.DashTargetPos = nextProaerve;

        //座標遅延
        ballPos += (nextProaerve - ballPos) * gimmickParam_.DashDelay;
        ballPos.y = gimmickParam_.DashBallOffsetY * gimmickParam_.DashBallOffsetScale;
        transform.position = ballPos;

        // The roll uses a fixed 1/60 instead of the frame time, so with rotate speed 40 and
        // velocity 30 the ball turns 20 degrees each frame regardless of frame rate.
        gimmickParam_.DashBallAngle += gimmickParam_.DashBallRotateSpeed * (moveVelocity_ * (1.0f / 60.0f));
        transform.rotation = Quaternion.Euler(gimmickParam_.DashBallAngle, Quaternion.LookRotation(routeDir).eulerAngles.y, 0f);
    }

    /// <summary>
    /// Inside a bush, speed above the bush maximum is cut to it, then decays at DeclineRate toward
    /// the bush minimum, or accelerates if below it; outside, speed accelerates up to maxSpeed_,
    /// which poison can lower.
    /// </summary>
    private void StateNormal()
    {
        if (bushData_ != null)
        {
            if (moveVelocity_ > bushData_.MaxSpeedBushInside)
            {
                moveVelocity_ = bushData_.MaxSpeedBushInside;
            }
            if (moveVelocity_ > bushData_.MinSpeedBushInside)
            {
                moveVelocity_ -= bushData_.DeclineRate * TimeManager.DeltaTime;
            }
            else if (moveVelocity_ < bushData_.MinSpeedBushInside)
            {
                moveVelocity_ += (ballParam_.AccelValue * TimeManager.DeltaTime);
            }
        }
        else
        {
            moveVelocity_ += (ballParam_.AccelValue * TimeManager.DeltaTime);
            if (moveVelocity_ > maxSpeed_)
            {
                moveVelocity_ = maxSpeed_;
            }
        }

        UpdateMove();
    }

    private void StateDash()
    {
        switch (state_.GetStateMode())
        {
        // Mode 0 starts the camera field-of-view animation once and falls through, so the dash
        // also moves on its first frame.
        case 0:
            RaceController.Instance.RaceCamera.StartAnimationFov(gimmickParam_.DashFov, 1.0f);
            state_.SetStateMode(1);
            goto case 1;
        case 1:
            // DashTime is reported to the MasterController each frame while it counts down; at
            // zero it reports 0 and DashEnd returns the ball to Normal.
            if (gimmickParam_.DashTime > 0.0f)
            {
                gimmickParam_.DashTime -= TimeManager.DeltaTime;
                masterController_.ReceiveDashUpdateEvent(gimmickParam_.DashTime);
                UpdateMove();
            }
            else
            {
                masterController_.ReceiveDashUpdateEvent(0.0f);
                DashEnd();
            }
            break;
        }
    }

    /// <summary>
    /// Big reuses the DashTime field as its timer, which OnBigCollision sets to GiantTime.
    /// </summary>
    private void StateBig()
    {
        if (gimmickParam_.DashTime > 0.0f)
        {
            gimmickParam_.DashTime -= TimeManager.DeltaTime;
            masterController_.ReceiveBigUpdateEvent(gimmickParam_.DashTime);
            UpdateMove();
        }
        else
        {
            masterController_.ReceiveBigUpdateEvent(0.0f);
            masterController_.OnBigEnd();
            masterController_.SetInvincibleTime(gimmickParam_.DashEndInvincibleTime);
            masterController_.ResetInvincibleMotion();
            SetState(BallState.Normal);
        }
    }

    /// <summary>
    /// Publishes the current speed to the shared race status whenever that status exists.
    /// </summary>
    private void UpdateMoveSpeed()
    {
        if (Singleton<RaceData>.Instance != null && Singleton<RaceData>.Instance.Status != null)
        {
            Singleton<RaceData>.Instance.Status.MoveSpeed = moveVelocity_;
        }
    }
        
    public bool IsNormal()
    {
        return state_.IsState( BallState.Normal );
    }

    public bool IsEnableDash()
    {
        return state_.IsState( BallState.Normal ) || state_.IsState( BallState.Dash );
    }

    /// <summary>
    /// A running poison timer blocks turning giant.
    /// </summary>
    public bool IsEnableBig()
    {
        return ( state_.IsState( BallState.Normal ) || state_.IsState( BallState.Big ) ) && (poisonTime_ <= 0.0f );
    }

    /// <summary>
    /// A dash with PullItem set blocks poison; a plain dash does not.
    /// </summary>
    public bool IsEnablePoison()
    {
        return state_.IsState( BallState.Normal ) || ( state_.IsState( BallState.Dash ) && !gimmickParam_.PullItem );
    }

    public bool IsDash()
    {
        return state_.IsState( BallState.Dash );
    }

    public bool IsStop()
    {
        return state_.IsState( BallState.Stop );
    }

    /// <summary>
    /// Ignored while invincible or already stopped, so a second hit cannot restart the knockback.
    /// </summary>
    public void OnStopGimmickEnter(SendMessageManager.Param param)
    {
        if (masterController_.IsInvincible())
        {
            return;
        }

        if (state_.IsState(BallState.Stop))
        {
            return;
        }

        //登録情報取得
        gimmickParam_.WaitTime = (float)param.Data["WaitTime"];
        gimmickParam_.KnockbackEndInvincibleTime = (float)param.Data["InvincibleTime"];
        // Gravity lets the knockback in FixedStateStop follow an arc; StopEnd turns it off again.
        ballBody_.useGravity = true;
        moveVelocity_ = 0.0f;
        SetState(BallState.Stop);
    }

    public void OnDashEnter(SendMessageManager.Param param)
    {
        //登録情報取得
        gimmickParam_.DashFov = (float)param.Data["dashFov"];
        gimmickParam_.DashDelay = (float)param.Data["dashDelay"];
        gimmickParam_.DashEndInvincibleTime = (float)param.Data["dashEndInvincibleTime"];
        bool pullItem = (bool)param.Data["pullItem"];

        // Timer and speed are refreshed even when already dashing, so a new dash pad extends the
        // current dash.
        gimmickParam_.DashTime = ballParam_.DashTime;

        moveVelocity_ = ballParam_.DashSpeed;

        GimmickWindClear();
        // The argument tells the MasterController whether poison was actually active.
        ClearPoison(0.0f < poisonTime_);

        if ( state_.IsState( BallState.Normal ))
        {
            gimmickParam_.DashGimmickPos = param.Sender.transform.position;

            gimmickParam_.PullItem = pullItem;
           
            if ( animator_ != null )
            {
                animator_.SetBool(MotionKey.dash, true);
            }
            // Invincibility lasts for the whole dash; DashEnd replaces it with the finite
            // DashEndInvincibleTime.
            masterController_.SetInvincibleTime( float.PositiveInfinity );
            masterController_.ResetInvincibleMotion();

            if( gimmickParam_.PullItem  )
            {
                masterController_.SetPullItemTime( float.PositiveInfinity );
            }

            SetState(BallState.Dash);
        }
        // ダッシュが現在も有効中の場合には、差分情報だけ更新
        else if( state_.IsState( BallState.Dash ) && pullItem )
        {
            gimmickParam_.PullItem = pullItem;
            masterController_.SetPullItemTime( float.PositiveInfinity );
        }
    }

    /// <summary>
    /// Same as OnDashEnter but driven by a DashParameter and starting from the ball's own position;
    /// a ball in Stop is ended and put back in Normal first, so the dash can start.
    /// </summary>
    public void OnDash(MasterController.DashParameter dashParam)
    {
        if( state_.IsState( BallState.Stop ))
        {
            StopEnd();
            state_.SetState(BallState.Normal);
        }

        gimmickParam_.DashTime = ballParam_.DashTime;
        gimmickParam_.DashFov = dashParam.dashFov_;
        gimmickParam_.DashDelay = dashParam.dashDelay_;
        gimmickParam_.DashEndInvincibleTime = dashParam.dashEndInvincibleTime_;
        bool pullItem = dashParam.pullItem;

        moveVelocity_ = ballParam_.DashSpeed;
        
        GimmickWindClear();
        ClearPoison(0.0f < poisonTime_);

        if(state_.GetState() == BallState.Normal)
        {
            gimmickParam_.DashGimmickPos = transform.position;

            gimmickParam_.PullItem = pullItem;
           
            if (animator_ != null)
            {
                animator_.SetBool(MotionKey.dash, true);
            }
            masterController_.SetInvincibleTime(float.PositiveInfinity);
            masterController_.ResetInvincibleMotion();

            if(gimmickParam_.PullItem)
            {
                masterController_.SetPullItemTime(float.PositiveInfinity);
            }

            SetState(BallState.Dash);
        }
        // ダッシュが現在も有効中の場合には、差分情報だけ更新
        else if( state_.IsState( BallState.Dash ) && pullItem )
        {
            gimmickParam_.PullItem = pullItem;
            masterController_.SetPullItemTime( float.PositiveInfinity );
        }
    }

    public void DashEnd()
    {
        // Whether the ball was dashing is read before SetState changes the state, so the
        // MasterController gets the value from before the dash ended.
        bool isDash = IsDash();
        gimmickParam_.DashTime = 0.0f;
        masterController_.OnDashEnd( isDash );

        if (RaceController.Instance != null)
        {
            RaceController.Instance.RaceCamera.ResetAnimationFov(1.0f);
        }

        if (animator_ != null)
        {
            animator_.SetBool(MotionKey.dash, false);
        }
        masterController_.SetInvincibleTime( gimmickParam_.DashEndInvincibleTime );
        masterController_.ResetInvincibleMotion();
        masterController_.ClearPullItemTime();

        //ダッシュ終了後の最大スピードを設定　※多分もっと早期に適用すると誤動作するかも
        maxSpeed_ = ballParam_.MaxSpeed;

        // Poison or giant callers rely on this leaving the ball in Normal with the full maxSpeed_.
        SetState(BallState.Normal);
    }

    /// <summary>
    /// DashEnd runs first because it resets maxSpeed_ and grants invincibility; both are then
    /// overridden, so poison always applies and slowRate becomes the speed cap.
    /// </summary>
    public void OnPoison(float slowRate)
    {
        DashEnd();

        masterController_.ClearInvincibleTime();

        maxSpeed_ = slowRate;
        poisonTime_ = ballParam_.PoisonTime;
    }

    /// <summary>
    /// Resets the timer and the speed cap even when no poison was active; the argument is only
    /// passed on to the MasterController.
    /// </summary>
    public void ClearPoison(bool poison)
    {
        poisonTime_ = 0;//タイマーリセット

        if (masterController_ != null)
        {
            masterController_.StopPoison(poison);
        }

        if (ballParam_ != null)
        {
            maxSpeed_ = ballParam_.MaxSpeed;
        }
    }

    /// <summary>
    /// Counts down only while the timer is positive and reports each value; when it reaches zero or
    /// below, poison is cleared and the cap restored.
    /// </summary>
    public void UpdatePoisonCount()
    {
        if (poisonTime_ > 0)
        {
            poisonTime_ -= TimeManager.DeltaTime;
            masterController_.ReceiveSlowUpdateEvent( poisonTime_ );
            if (poisonTime_ <= 0)
            {
                ClearPoison(true);
            }
        }
    }

    /// <summary>
    /// The giant timer and speed are set in any state, but the Big state is entered only from
    /// Normal.
    /// </summary>
    public void OnBigCollision(SendMessageManager.Param param)
    {
        gimmickParam_.DashTime = ballParam_.GiantTime;

        gimmickParam_.DashDelay = (float)param.Data["dashDelay"];
        gimmickParam_.DashEndInvincibleTime = (float)param.Data["dashEndInvincibleTime"];

        moveVelocity_ = ballParam_.MaxSpeed;

        GimmickWindClear();

        if (state_.IsState(BallState.Normal))
        {
            gimmickParam_.DashGimmickPos = param.Sender.transform.position;

            masterController_.SetInvincibleTime(float.PositiveInfinity);
            masterController_.ResetInvincibleMotion();

            SetState(BallState.Big);
        }
    }

    public void OnBushEnter(BushDataObject bushData)
    {
        bushData_ = bushData;
    }

    public void OnBushExit()
    {
        bushData_ = null;
    }

    public void OnGimmickAttack(GameObject target)
    {
        //ポインタを取得するためにここも Instantiate する
        GameObject bullet = Instantiate(gimmickBullet);
        // The new bullet starts at the ball's position and is aimed at the target by its own Shot
        // method.
        GimmickBullet b = bullet.GetComponent<GimmickBullet>();

        b.Shot(transform.position, target);
    }
        
    public void OnGimmickCrossWind( GimmickCrossWind.Param param )
    {
        crossWindParam_ = param;
    }

    /// <summary>
    /// The wind pushes the lane base sideways by windValue per second; the shift stays after the
    /// wind ends, until the next touch release resets the base.
    /// </summary>
    private void UpdateCrossWind()
    {
        if (crossWindParam_ != null)
        {
            crossWindParam_.effectTime -= TimeManager.DeltaTime;
            if ( crossWindParam_.windDir == GimmickCrossWind.WindDirection.Left )
            {
                routeOffsetX_ += crossWindParam_.windValue * TimeManager.DeltaTime;
            }
            else
            {
                routeOffsetX_ -= crossWindParam_.windValue * TimeManager.DeltaTime;
            }
            if ( crossWindParam_.effectTime <= 0.0f )
            {
                GimmickWindClear();
            }
        }
    }

    /// <summary>
    /// Notifies the MasterController, unlike InterruptGimmickWind, which only drops the wind
    /// locally.
    /// </summary>
    private void GimmickWindClear()
    {
        if( masterController_ != null )
        {
            masterController_.ClearGimmickCrossWind();
        }
        crossWindParam_ = null;
    }

    public void InterruptGimmickWind()
    {
        crossWindParam_ = null;
    }
}

}
