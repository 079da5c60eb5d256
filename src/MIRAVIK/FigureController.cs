/*
 * Drives the player character's animation, facing, particle effects and sounds in response to
 * calls from the race and title logic. CleanInitialize resets everything, and the title or race
 * initializer then chooses the Wait or Run state that Update dispatches on each frame. In Run,
 * Update turns the character along the current route line and feeds the steering input to the
 * Animator. It then copies the input into oldinputY_ and clears it, so a value given to SetInput
 * lasts for one Update only. The event handlers start and stop effects in particleCache_ by
 * EffectKey name, and the start handlers for dash, big and poison arm one-shot flags that the
 * matching Receive*UpdateEvent consumes.
 */
using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// 主人公の挙動管理.
	/// </summary>
	public class FigureController : MonoBehaviour
	{
	/// <summary>
	/// Animator parameter names: Curve is written as a float and every other name is used as a
	/// trigger.
	/// </summary>
	protected class MotionKey
	{
		public static readonly string curve			= "Curve";
		public static readonly string leftJump		= "LeftJump";
		public static readonly string rightJump		= "RightJump";
		public static readonly string run			= "Run";
		public static readonly string wait			= "Wait";
		public static readonly string collide		= "Collide";
		public static readonly string dash			= "Dash";
	}

	/// <summary>
	/// Names passed to particleCache_; BUSH and BUSH_OBJ are also the names AttachParticles gives
	/// to the prefab instances it places under the "Particles" child.
	/// </summary>
	protected class EffectKey
	{
		public static readonly string BUSH				= "ef_bush";
		public static readonly string DASH				= "ef_dash";
		public static readonly string HIT01				= "ef_hit01";
		public static readonly string HIT02				= "ef_hit02";
		public static readonly string RUNNING			= "ef_running";
		public static readonly string BUSH_OBJ			= "ef_bush_obj";
		public static readonly string STAR				= "ef_star";
		public static readonly string HIT_OBJ			= "ef_hit_obj";
		public static readonly string GOLD_APPLE		= "ef_chara";
		public static readonly string GET_COIN			= "ef_getcoin";
		public static readonly string DASH_SONIC		= "ef_dash_sonic";
		public static readonly string CRACKER			= "ef_cracker";
		public static readonly string POISON			= "ef_poison";
		public static readonly string POISON_HIT			= "ef_poison_hit";
		public static readonly string GIANT			= "ef_giant";
		public static readonly string GETCOIN_GIANT	= "ef_getcoin_giant";
		public static readonly string HIT_GIANT		= "ef_hit_giant";
		public static readonly string RUNNING_GIANT	= "ef_running_giant";
		public static readonly string WIND_L			= "ef_wind_l";
		public static readonly string WIND_R			= "ef_wind_r";
		public static readonly string STARRING			= "ef_starring";

		// マスターから動的に変わる分はここから
		public static readonly string STARRINGBIG		= "ef_starringbig";
		public static readonly string STARBURST			= "ef_starburst";
		public static readonly string POISONDIVERGENCE		= "ef_poisondivergence";
		public static readonly string POISONBURST			= "ef_poisionburst";
	}

	/// <summary>
	/// Wait does nothing per frame except advance particles; Run also traces the route and updates
	/// motion parameters.
	/// </summary>
	private enum FigureState
	{
		Wait,
		Run,
	}

		private ParticleCache particleCache_ = new ParticleCache();

		private MasterController masterController_;	//マスターコントローラー

		private float inputY_;								//入力値
		/// <summary>
		/// Steering value seen in the previous Update, compared against inputY_ to detect a release
		/// of the stick.
		/// </summary>
		private float oldinputY_;							//入力値
		private Animator animator_ = null;					//自身のAnimator
		private SkinnedMeshRenderer meshRenderer_ = null;	//自身のMeshRenderer.
		private MasterController.RouteLine currentRouteLine_;
		/// <summary>
		/// Gates SetInput; cleared by CleanInitialize and set by StartRun, so input before the run
		/// starts is dropped.
		/// </summary>
		private bool enableInput = false;
		private bool isBig_ = false;
		/// <summary>
		/// Armed when a dash, big or poison effect starts and cleared once its Receive*UpdateEvent
		/// fires, so each timed change happens at most once per activation.
		/// </summary>
		private bool dashBlinkTrigger_ = false;
		private bool bigBlinkTrigger_ = false;
		private bool slowExtinctionTrigger_ = false;

		private State<FigureState> state_ = new State<FigureState>();

		public ParticleCache ParticleCache { get { return particleCache_; } }

		/// <summary>
		/// 参照取得
		/// </summary>
		public void SetMaster(MasterController master)
		{
			masterController_ = master;
		}

		/// <summary>
		/// クリーンな状態に初期化.
		/// </summary>
		public void CleanInitialize()
		{
			if(animator_ == null)
			{
				animator_ = this.GetComponentInChildren<Animator>();
			}

			// An Animator that is missing or not yet initialized is discarded, and every later
			// animator call is skipped through the null checks.
			if(animator_ == null ||
				animator_.isInitialized == false)
			{
				animator_ = null;
			}

			meshRenderer_ = this.GetComponentInChildren<SkinnedMeshRenderer>();

			enableInput = false;
			isBig_ = false;
			// Clears the cache before a new title or race setup so effects from the previous
			// session do not carry over.
			particleCache_.Release();

			if(meshRenderer_ != null)
			{
				meshRenderer_.enabled = true;
			}

			if(animator_ != null)
			{
				animator_.SetFloat(MotionKey.curve, 0.0f);
			}

			dashBlinkTrigger_ = false;
			bigBlinkTrigger_ = false;
			slowExtinctionTrigger_ = false;
		}

		#region 初期化

		/// <summary>
		/// タイトル用.
		/// </summary>
		public void InitializedTitle()
		{
			CleanInitialize();

			if(animator_ != null)
			{
				animator_.SetTrigger(MotionKey.wait);
			}

			state_.SetState(FigureState.Wait);
		}

		/// <summary>
		/// レース用.
		/// </summary>
		/// <param name="raceSetting">Race setting.</param>
		public void InitializedRace(RaceSettingTable raceSetting)
		{
			CleanInitialize();

			//ここでロードしたものはResources.UnLoadUnusedAssets()で消えてしまうので
			//それを回避する必要がある.
			AttachParticles(raceSetting.BushEffectPrefab, EffectKey.BUSH);
			AttachParticles(raceSetting.BushObjectEffectPrefab, EffectKey.BUSH_OBJ);
			particleCache_.Initialize(this);

			state_.SetState(FigureState.Run);
		}

		/// <summary>
		/// 走り始める
		/// </summary>
		public void StartRun()
		{
			enableInput = true;

			// Looping run dust; the giant state swaps it for RUNNING_GIANT and StopBig swaps it
			// back.
			particleCache_.Play(EffectKey.RUNNING, false);

			if (animator_ != null)
			{
				animator_.SetTrigger(MotionKey.run);
			}
		}

		/// <summary>
		/// アニメーションを待機に戻す
		/// </summary>
		public void SetWait()
		{
			if(animator_ != null)
			{
				animator_.SetTrigger(MotionKey.wait);
			}	
		}

		/// <summary>
		/// 表示非表示切り替え.(影も)
		/// </summary>
		public void SetVisible(bool visible)
		{
			if(meshRenderer_ != null)
			{
				meshRenderer_.enabled = visible;
			}

			// Projectors are looked up on every call so that shadows hide and show along with the
			// mesh.
			Projector[] projectors = transform.GetComponentsInChildren<Projector>();

			foreach(Projector projector in projectors)
			{
				projector.enabled = visible;
			}
		}

		/// <summary>
		/// 入力のオンオフ切り替え
		/// </summary>
		/// <param name="enable"></param>
		public void SetEnableInput(bool enable)
		{
			enableInput = enable;
		}

		public void OnGameover()
		{
			// Hides the character, halts every cached particle and all sound effects; OnContinue
			// restores visibility and restarts the run.
			SetVisible(false);
			particleCache_.AllStop();
			AudioManager.StopSeAll();
		}

		public void OnContinue()
		{
			SetVisible(true);
			StartRun();
		}

		public void FinishContinue()
		{
			state_.SetState(FigureState.Run);
		}

		public void SetCharacterParam(MasterController.CharacterParameter param)
		{
		}

		public void SetRouteLine(MasterController.RouteLine routeLine)
		{
			currentRouteLine_ = routeLine;
		}

		/// <summary>
		/// 入力
		/// </summary>
		public void SetInput(float power)
		{
			// While input is disabled the value is ignored, and because Update clears inputY_ the
			// curve then stays at 0.
			if(enableInput)
			{
				inputY_ = power;
			}
		}

		public void OnBushEnter()
		{
			particleCache_.Play(EffectKey.BUSH, false);
			AudioManager.PlaySe(AudioIndex.Se.Bush, 0.0f, true);
		}

		public void OnBushExit()
		{
			particleCache_.Stop(EffectKey.BUSH);
			AudioManager.StopSe(AudioIndex.Se.Bush);
		}

		public void OnSlowEnter()
		{
			particleCache_.Play(EffectKey.BUSH_OBJ, false);
			AudioManager.PlaySe(AudioIndex.Se.Bush, 0.0f, false);
		}

		public void OnPoison()
		{
			particleCache_.Play(EffectKey.POISON, false);
			particleCache_.Play(EffectKey.POISON_HIT, false);
			particleCache_.Play(EffectKey.POISONDIVERGENCE, false);
		    // Restores normal speed at each start so that a later timed change begins from 1.0.
		    particleCache_.SetPlaybackSpeed(EffectKey.POISONDIVERGENCE, 1.0f);
			slowExtinctionTrigger_ = true;
			AudioManager.PlaySe(AudioIndex.Se.ChangePoison, 0.0f, true);
		}

		public void StopPoison(bool poison)
		{
			particleCache_.Stop(EffectKey.POISON);
			particleCache_.Stop(EffectKey.POISONDIVERGENCE);
			// The burst plays only when the caller passes true; either way the loops stop and the
			// timed flag is cleared.
			if(poison)
			{
				particleCache_.Play(EffectKey.POISONBURST, false);
			}
			AudioManager.StopSe(AudioIndex.Se.ChangePoison);
			slowExtinctionTrigger_ = false;
		}

		public void OnDashEnter(bool isPullItem)
		{
			particleCache_.Play(EffectKey.DASH, false);
			particleCache_.Play(EffectKey.STAR, false);

			particleCache_.Play(EffectKey.STARRING, false);
			// Resets any slowed blink left over from an earlier dash before ReceiveDashUpdateEvent
			// can change it again.
			particleCache_.SetPlaybackSpeed(EffectKey.STARRING, 1.0f);
			dashBlinkTrigger_ = true;

			// アイテム引く化セットなら赤ぽぽと残像ぽぽ
			if(isPullItem)
			{
				particleCache_.Play(EffectKey.GOLD_APPLE, false);
				particleCache_.Play(EffectKey.DASH_SONIC, false);
			}

			AudioManager.PlaySe(AudioIndex.Se.Dash, 0.0f, false);

			if(animator_ != null)
			{
				animator_.SetTrigger(MotionKey.dash);
			}
		}
		
		public void OnDashEnd(bool dash)
		{
			particleCache_.Stop(EffectKey.DASH);
			particleCache_.Stop(EffectKey.STAR);

			particleCache_.Stop(EffectKey.STARRING);

			// STARBURST plays only when the caller passes true; clearing the flag keeps a late
			// update event from touching the stopped STARRING.
			if(dash)
			{
				particleCache_.Play(EffectKey.STARBURST, false);
			}

			dashBlinkTrigger_ = false;
		}

		public void OnBigCollision()
		{
			particleCache_.Play(EffectKey.GIANT, false);

			particleCache_.Stop(EffectKey.RUNNING);
			particleCache_.Play(EffectKey.RUNNING_GIANT, false);

			particleCache_.Play(EffectKey.STARRINGBIG, false);
			particleCache_.SetPlaybackSpeed(EffectKey.STARRINGBIG, 1.0f);
			bigBlinkTrigger_ = true;
			// While isBig_ is true, wall hits and coin pickups use the giant variants of their
			// effects.
			isBig_ = true;

			AudioManager.PlaySe(AudioIndex.Se.ChangeBig, 0.0f, true);
		}

		public void StopBig()
		{
			particleCache_.Stop(EffectKey.STARRINGBIG);

			particleCache_.Stop(EffectKey.RUNNING_GIANT);
			particleCache_.Play(EffectKey.RUNNING, false);


			// Unlike OnDashEnd, StopBig always plays the burst.
			particleCache_.Play(EffectKey.STARBURST, false);

			AudioManager.StopSe(AudioIndex.Se.ChangeBig);
			isBig_ = false;
			bigBlinkTrigger_ = false;
		}
		
		public void OnWallEnter(Vector3 contact)
		{
			// A one-shot effect at the contact point, using the character's rotation;
			// masterController_ must already be set by SetMaster.
			particleCache_.OneShotPlay(isBig_ ? EffectKey.HIT_GIANT : EffectKey.HIT01, contact, transform.rotation);
			AudioManager.PlaySe(AudioIndex.Se.Hit, 0.0f, true);

			// The collide animation is skipped while the master reports invincibility, but the
			// effect and sound still play.
			if( !masterController_.IsInvincible() && animator_ != null )
			{
				animator_.SetTrigger(MotionKey.collide);
			}
		}

		public void OnWallStay(Vector3 contact)
		{
		}

		public void OnWallExit()
		{
			AudioManager.StopSe(AudioIndex.Se.Hit);
		}

		public void OnStopGimmickEnter()
		{
			particleCache_.Play(EffectKey.HIT_OBJ, true);
			AudioManager.PlaySe(AudioIndex.Se.Hit, 0.0f, false);

			// HIT_OBJ always plays; the dizzy hit, the swoon loop and the collide motion are added
			// only when not invincible.
			if( !masterController_.IsInvincible() )
			{
				particleCache_.Play(EffectKey.HIT02, true);
				AudioManager.PlaySe(AudioIndex.Se.Swoon, 0.0f, true);

				if(animator_ != null)
				{
					animator_.SetTrigger(MotionKey.collide);
				}
			}
		}

		public void OnStopGimmickEnd()
		{
			AudioManager.StopSe(AudioIndex.Se.Swoon);
		}


		public void OnCoinEnter()
		{
			particleCache_.Play(isBig_ ? EffectKey.GETCOIN_GIANT : EffectKey.GET_COIN, true);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			animator_ = this.GetComponentInChildren<Animator>();

			// Same Animator check as in CleanInitialize, so an uninitialized Animator is never
			// driven.
			if( animator_ == null || animator_.isInitialized == false)
			{
				animator_ = null;
			}

			meshRenderer_ = this.GetComponentInChildren<SkinnedMeshRenderer>();

			inputY_ = 0.0f;
		}

		/// <summary>
		/// 更新.
		/// </summary>
		void Update()
		{
			switch(state_.GetState())
			{
				case FigureState.Wait:
					break;
				case FigureState.Run:
					StateNormal();
					break;
			}

			// Particles advance in every state, including Wait.
			particleCache_.Update();

			// Clearing after use means steering must be supplied again before each Update, or it
			// reads as released.
			oldinputY_ = inputY_;
			inputY_ = 0.0f;
		}
		/// <summary>
		/// 通常
		/// </summary>
		void StateNormal()
		{
			RouteTrace();
			UpdateMotionParam();
		}

		/// <summary>
		/// 自動走行.
		/// </summary>
		void StateAutoRun()
		{
			if(currentRouteLine_.front != Vector3.zero)
			{
				transform.forward = currentRouteLine_.direction.normalized;
			}
		}

		/// <summary>
		/// レールの方向通りに回転を調整する.
		/// </summary>
		void RouteTrace()
		{
			// When the route's back point equals its center, the previous facing is kept.
			if(currentRouteLine_.back == currentRouteLine_.center)
			{
				return;
			}

			transform.forward = currentRouteLine_.direction ;

		}

		/// <summary>
		/// アニメーションパラメータ更新.
		/// </summary>
		void UpdateMotionParam()
		{
			if(animator_ == null)
			{
				return;
			}

			// Both jump triggers are reset each frame, so a trigger set here fires only on the
			// frame it is set.
			animator_.ResetTrigger(MotionKey.leftJump);
			animator_.ResetTrigger(MotionKey.rightJump);

			// A jump fires on the frame the input returns to zero, with its side taken from the
			// previous sign: for example, oldinputY_ -0.7 followed by inputY_ 0 sets LeftJump.
			if(inputY_ == 0.0f)
			{
				if(oldinputY_ < 0.0f)
				{
					animator_.SetTrigger(MotionKey.leftJump);
				}
				else if(oldinputY_ > 0.0f)
				{
					animator_.SetTrigger(MotionKey.rightJump);
				}
			}

			animator_.SetFloat(MotionKey.curve, inputY_);
		}

		/// <summary>
		/// パーティクルの装着
		/// </summary>
		/// <param name="prefab"></param>
		/// <param name="attachName"></param>
		void AttachParticles(GameObject prefab, string attachName)
		{
			// Nothing is attached for a null prefab; the character must have a child named
			// "Particles", or the lookup below throws.
			if(prefab == null) { return; }

			GameObject effect = Instantiate<GameObject>(prefab); 
			if(effect == null) { return; }

			GameObject particlesRoot = transform.FindChild("Particles").gameObject;

			Transform current = particlesRoot.transform.FindChild(attachName);
			if (current != null)
			{
				// The old instance is unparented before Destroy because destruction is deferred to
				// the end of the frame, and this removes its name from under "Particles" at once.
				current.parent = null;
				Destroy(current.gameObject);
			}

			effect.name = attachName;
			effect.transform.parent = particlesRoot.transform;
			// The new instance sits exactly on the Particles root, with no offset, rotation or
			// scaling.
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localRotation = Quaternion.identity;
			effect.transform.localScale = Vector3.one;
		}
		#endregion

		public void PlayCrackerEffect()
		{
			//正しくは、RaceController.Instance.RacePlayerを使うべき
			//炎が演出上正面からすこしずれているのが直感的でないため
			//カメラの位置からエフェクトを出す
			particleCache_.OneShotPlay(EffectKey.CRACKER, RaceController.Instance.RaceCamera.transform);
		}

		public void OnGimmickCrossWind(GimmickCrossWind.WindDirection dir)
		{
			//left = 0, right = 1
			if(dir == GimmickCrossWind.WindDirection.Left)
			{
				// Both wind effects are spawned at the race camera; the wind loop sound is shared
				// by either direction.
				particleCache_.OneShotPlay(EffectKey.WIND_L, RaceController.Instance.RaceCamera.transform);
			}
			else
			{
				particleCache_.OneShotPlay(EffectKey.WIND_R, RaceController.Instance.RaceCamera.transform);
			}
			AudioManager.PlaySe(AudioIndex.Se.BloomWindLoop, 0.0f, true);
		}

		public void ClearGimmickCrossWind()
		{
			// Both directions are stopped whichever one was started.
			particleCache_.OneShotStop(EffectKey.WIND_L);
			particleCache_.OneShotStop(EffectKey.WIND_R);
			AudioManager.StopSe(AudioIndex.Se.BloomWindLoop);
		}

		public void ReceiveDashUpdateEvent(float remainingSec)
		{
			MasterController.EffectParam param = masterController_.DashBlinkParam;
		    
            // Fires once when the remaining dash time drops below the master's threshold, for
            // example Sec 1.5 with 1.4 left, and changes STARRING to the configured speed until
            // OnDashEnter re-arms the flag.
            if (dashBlinkTrigger_ && remainingSec < param.Sec)
			{
				particleCache_.SetPlaybackSpeed(EffectKey.STARRING, param.Speed);
				dashBlinkTrigger_ = false;

			}
		}

		public void ReceiveBigUpdateEvent(float remainingSec)
		{
			MasterController.EffectParam param = masterController_.BigBlinkParam;

			// Same rule for the giant state, applied to STARRINGBIG with BigBlinkParam.
			if (bigBlinkTrigger_ && remainingSec < param.Sec)
			{
				particleCache_.SetPlaybackSpeed(EffectKey.STARRINGBIG, param.Speed);
				bigBlinkTrigger_ = false;

			}
		}

		public void ReceiveSlowUpdateEvent(float remainingSec)
		{
			MasterController.EffectParam param = masterController_.SlowExtinctionParam;

			// Instead of changing speed, the poison divergence effect is stopped early once the
			// remaining time drops below the threshold.
			if (slowExtinctionTrigger_ && remainingSec < param.Sec)
			{
				particleCache_.Stop(EffectKey.POISONDIVERGENCE);
				slowExtinctionTrigger_ = false;
			}
		}
	}
}
