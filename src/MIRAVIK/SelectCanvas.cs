/*
 * Drives a scrolling carousel of ball skins. A fixed pool of skin objects, one per slot in
 * positions_, is moved by a fractional offset, movement_. Whenever that offset passes half a slot,
 * the pool shifts by one slot, and the skin that wraps around is given the next ball. Each Update
 * advances the ball-loading substate, then runs the MoveState machine (drag, inertia, tap-to-jump,
 * gacha spin) in UpdateInput, and then lays out the skins in UpdateImage. When the carousel rests
 * on a new unlocked ball, Decide starts an asynchronous load of that ball's prefab, which is
 * handed to MasterController and then released.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
	//=------------------------------------------------------
	// 	選択キャンバスクラス
	//=------------------------------------------------------
	public class SelectCanvas : MonoBehaviour
	{

		//=------------------------------------------------------
		// 列挙
		//=------------------------------------------------------
		public enum MoveState
		{
			/// <summary>
			/// Idle state: any touch switches to Move. Inertia returns here once movement_ and
			/// inertia_ have both decayed to zero.
			/// </summary>
			Wait,			// 待機
			/// <summary>
			/// Animated jump to a tapped or requested ball, set up by MoveSkin. It lasts about
			/// skinChangeSecond_, or gachaSkinChangeSecond_ while isGacha_ is set.
			/// </summary>
			SkinChange,		// スキンチェンジ
			/// <summary>
			/// Eased spin through the stops passed to Gacha. CheckMoveRange starts no ball loads in
			/// this state.
			/// </summary>
			GachaMove,		// ガチャ回転
			/// <summary>
			/// Waits for the spotlight fade-out. The relay handler registered in Start moves the
			/// state on to GachaStop.
			/// </summary>
			GachaStopping,	// ガチャ停止演出中
			/// <summary>
			/// Lasts one frame: it reveals the hit, plays the effects and hands over to Inertia.
			/// </summary>
			GachaStop,		// ガチャ停止
			/// <summary>
			/// The finger is down, and each frame's drag is applied directly.
			/// </summary>
			Move,			// 移動
			/// <summary>
			/// The finger has been released: the release velocity is applied and decayed until the
			/// carousel settles.
			/// </summary>
			Inertia,		// 慣性
			/// <summary>
			/// Set by DecideBallId and ReturnDefaultBallId. UpdateInput has no case for this state,
			/// so dragging and settling stop until the state is changed from outside.
			/// </summary>
			Decide,			// 選択決定
		};

		//=------------------------------------------------------
		// サブステート
		//=------------------------------------------------------
		public enum SubState
		{
			/// <summary>
			/// Default value, meaning nothing is pending. EnableReturnButton allows returning only
			/// in this substate.
			/// </summary>
			WaitBallChange,		// ボールチェンジ待機
			/// <summary>
			/// Set by Decide and by the public decide methods; the next Update issues the load
			/// request.
			/// </summary>
			WaitLoadBallData,	// ボールデータ読込み待機
			/// <summary>
			/// Checks DataManager.Loading each frame and applies the loaded model once it reports
			/// false.
			/// </summary>
			SetupBallData,		// ボールデータセットアップ
			DecideBallData,		// ボールデータ決定
		};

		#region 定数

		/// <summary>
		/// An index into skinTable_ (not a ball id), used for the locked icon when lockedSkinIds_
		/// has no entry for a rarity.
		/// </summary>
		public const int LOCK_SKIN = 0;

		/// <summary>
		/// In the Inertia state, movement_ and inertia_ within ±0.001 are snapped to zero so the
		/// state can end.
		/// </summary>
		public const float CALCULATE_FINISH			= 0.001f;		// 移動量の停止判定閾値
		/// <summary>
		/// Compared with skinChangeRange_ after dividing by the active duration. With a 1-second
		/// duration, the jump ends once less than 1% of it remains.
		/// </summary>
		public const float SKIN_MOVE_CALCULATE_FINISH	= 0.01f;	// スキンチェンジ演出の移動量の停止判定閾値

		#endregion

		#region 変数

		//=------------------------------------------------------
		// インスペクタ
		//=------------------------------------------------------
		// アウトゲーム内の変数
		[SerializeField]
		[Tooltip ("オブジェクト")]
		private GameObject object_;									// オブジェクト
		/// <summary>
		/// Slot anchors in order. Skins move only between neighbouring entries, and the pool holds
		/// exactly one skin per entry.
		/// </summary>
		[SerializeField]
		[Tooltip ("オブジェクトが表示される位置")]
		private RectTransform[] positions_;							// 位置情報
		/// <summary>
		/// Index into positions_ of the slot holding the selected ball. Slots above it show higher
		/// ball indexes, and slots below it show lower ones.
		/// </summary>
		[SerializeField]
		[Tooltip ("選択オブジェクトの位置")]
		int selectionPosition_;										// 選択中のオブジェクトの位置
		/// <summary>
		/// Receives the per-frame displacement of the selected skin from UpdateImage.
		/// </summary>
		[SerializeField]
		ScrollBG scrollBg_;											// BG


		/// <summary>
		/// One sprite per ball id, matched by id in ImageChange. For locked icons it is indexed
		/// directly by the result of SearchLockedSkinId.
		/// </summary>
		[SerializeField]
		[Tooltip("スキンテーブル")]
		SkinTable[] skinTable_;			// スキン情報

		// 調整
		[Tooltip("キャンバスのサイズ")]
		[SerializeField]
		CanvasScaler canvasScaler_;				// キャンバスのサイズ
		/// <summary>
		/// Both movement_ and inertia_ must be within this many slots of zero before CheckMoveRange
		/// treats the carousel as resting and starts a load.
		/// </summary>
		[SerializeField]
		[Tooltip ("ボールが選択される範囲の幅")]
		private float decideInterval_ = 0.05f;							// 選択オブジェクトの位置に配置されたと判定する間隔
		[SerializeField]
		[Tooltip("動きの倍率")]
		float movementMagnification_ = 1.0f;

		[SerializeField]
		[Tooltip("スキンが変更される秒数")]
		private float skinChangeSecond_ = 1f;			// 抽選時のスキン変更アニメーションの時間
		[Tooltip("ガチャの秒数")]
		[SerializeField]
		private float gachaSkinChangeSecond_ = 1f;			// ガチャ時のスキン変更アニメーションの時間
		/// <summary>
		/// Multiplier applied to movement_ every Inertia frame. Values below 1 pull the offset back
		/// to the resting slot; for example, 0.8 takes 0.4 to 0.32 and then to 0.256.
		/// </summary>
		[Tooltip("移動量の減衰率")]
		[SerializeField]
		float moveDecrement_;											// 移動量の減衰率
		/// <summary>
		/// Per-frame multiplier for the release velocity, applied in the same step as
		/// moveDecrement_.
		/// </summary>
		[Tooltip("慣性の減衰率")]
		[SerializeField]
		float inertiaDecrement_;										// 慣性の減衰率
		/// <summary>
		/// Squared and compared against the drag accumulated since touch-down (scaled by
		/// movementMagnification_) to decide whether a release counts as a tap.
		/// </summary>
		[Tooltip("タップとスライドを判別する閾値")]
		[SerializeField]
		float tapThreshol_;										// タップ判別用閾値

		/// <summary>
		/// Offset from the resting layout, in slots. Positive values move the skins toward higher
		/// position indexes. CheckMoveRange keeps it near ±0.5 by shifting the pool one slot at a
		/// time.
		/// </summary>
		private float movement_;						// 移動量
		public float Movement { get { return movement_; } set { movement_ = value; } }

		/// <summary>
		/// Release velocity, added to movement_ on each Inertia frame.
		/// </summary>
		private float inertia_;						// 慣性
		public float Inertia { get { return inertia_; } set { inertia_ = value; } }

		/// <summary>
		/// Setting this also marks the frame as touched. Update clears the mark at its end, so
		/// input code must assign this every frame the finger stays down. The first frame without
		/// an assignment is treated as the release.
		/// </summary>
		public Vector2 InputMovement {
			get {
				return inputMovement_;
			} set {
				inputMovement_ = value;
				previewTouch_ = true;
			}
		}	// タッチ情報

		/// <summary>
		/// GetTouchSkin maps each axis with -w/2 + p*w, so 0 to 1 spans the canvas reference
		/// resolution around its centre.
		/// </summary>
		public Vector2 InputPosition { get { return inputPosition_; } set { inputPosition_ = value; } }	// タッチ開始地点

		private bool previewTouch_;	// 前フレームでタッチされていたかどうか

		private Vector2 inputMovement_ = Vector2.zero;		// タッチ情報
		/// <summary>
		/// Drag accumulated since touch-down, used only for the tap test and cleared on release.
		/// </summary>
		private Vector2 inputTotalMovement_ = Vector2.zero;		// タッチしてから動かした距離
		private Vector2 inputPosition_ = Vector2.zero; // タッチ開始地点

		public float MovementMagnification { get{ return movementMagnification_; } }

		/// <summary>
		/// The ball in the selection slot, or -1 when the index falls outside Balls.
		/// </summary>
		public int SelectedBallId {
			get { return CalculateBallId (selectedBallIndex_); }
		}

		/// <summary>
		/// The ball last decided, whose model was requested. It lags behind SelectedBallId while
		/// the carousel scrolls.
		/// </summary>
		public int CurrentBallId {
			get { return CalculateBallId (currentBallIndex_); }
		}

		// 内部で使用する通常の変数・プロパティ
		[SerializeField]
		int selectedBallIndex_;										// セレクト画面の中心にいるボールのID
		[SerializeField]
		int currentBallIndex_;										// キャラランダムに使われているボールのID
		/// <summary>
		/// Offsets from positions_[i] to positions_[i+1], so it has one entry fewer than
		/// positions_.
		/// </summary>
		Difference[] difference_ = null;							// 要素間の差
		/// <summary>
		/// A reused pool. As the carousel scrolls, each entry's positionIndex rotates instead of
		/// objects being recreated.
		/// </summary>
		Skin[] skins_ = null;										// 実際に表示するスキン
		MoveState		moveState_ = MoveState.Wait;				// 移動状態
		public MoveState SelectCanvasMoveState {
			get{ return moveState_; }
			set{ moveState_ = value; }
		}
		SubState subState_;								// ボール切り替えのサブステート
		public SubState SelectCanvasSubState {
			get{ return subState_; }
		}
		/// <summary>
		/// The pending asynchronous load. While it is non-null, no second request is made until
		/// SetupBallData releases it.
		/// </summary>
		AbstractData loadBallData_ = null;					// 読み込んだボールデータ
		/// <summary>
		/// Total slots a jump covers, set by MoveSkin.
		/// </summary>
		float skinChangeMovement_ = 0f;							// スキンチェンジの際の移動量
		/// <summary>
		/// Fraction of the jump still to go, counted down from 1.
		/// </summary>
		float skinChangeRange_ = 0f;							// スキンチェンジの演出制御
		/// <summary>
		/// Set by Gacha and cleared once the hit is revealed. It silences the slide sound and
		/// selects the gacha jump duration.
		/// </summary>
		private bool isGacha_ = false;	// ガチャ時の移動かどうか

		//=------------------------------------------------------
		// ガチャ演出関連
		//=------------------------------------------------------
		private int defaultBallId_;	// セレクト画面表示時に使われたボールのID
		[SerializeField]
		[Tooltip("レアリティ毎のスキンID")]
		private int[] lockedSkinIds_ = new int[2];					// レアリティ毎のスキンID
		/// <summary>
		/// Carousel offsets, in slots, between which the spin eases. This is the same array object
		/// that was passed to Gacha.
		/// </summary>
		float[] gachaStops_ = null;									// ガチャ演出時のスキン変更点配列
		float[] gachaMoveTimes_ = null;								// ガチャ演出のスキン変更にかけるタイム
		float gachaMovement_ = 0f;									// ガチャ演出時の移動量
		float gachaTime_ = 0f;										// ガチャ演出時の時間
		/// <summary>
		/// Current spin segment; the spin ends when it reaches the last stop.
		/// </summary>
		int gachaMoveIndex_ = 0;									// 第何回目のガチャ演出か
		/// <summary>
		/// While it holds an id, skins that wrap in with that id are drawn locked, so the result
		/// stays hidden until GachaDecide.
		/// </summary>
		int gachaHitId_ = -1;							// ガチャの演出用抽選結果のボールのID
		[SerializeField]
		Animator spotLightEffect_;									// ガチャ演出時のスポットライト効果
		[SerializeField]
		MenuEffect menuEffect_;										// 爆裂演出

		/// <summary>
		/// Fires when the spotlight animation ends. Start registers the handler that moves
		/// GachaStopping on to GachaStop.
		/// </summary>
		[SerializeField]
		AnimationEventRelay gachaLightAnimFinishEventRelay_;

		#endregion

		//=------------------------------------------------------
		// メソッド
		//=------------------------------------------------------
		void Start()
		{
			// Initialize may already have built the pool before Start runs.
			if( skins_ == null ) CreateSkins();
			// UpdateImage reads difference_, so this must run before the first Update.
			CreateDifference();

			// ガチャスポットライトアニメ終了時のイベントを取る
			if ( gachaLightAnimFinishEventRelay_ != null ) {
				// Without this handler GachaStopping has no exit, because UpdateInput does nothing
				// in that state.
				gachaLightAnimFinishEventRelay_.SetEventFunction (() => {
					// 演出終了でガチャ停止状態へ
					moveState_ = MoveState.GachaStop;
				});
			}
		}

		/// <summary>
		/// The order matters: loading substate first, then the state machine, then layout. The
		/// touch flag is cleared last, so the next frame sees a release unless InputMovement is set
		/// again.
		/// </summary>
		void Update()
		{
			// サブステート
			switch( subState_ )
			{
				// ボールデータ読込み待機
				case SubState.WaitLoadBallData:
					// The substate advances whether or not a request starts. No request is made
					// when the table has no entry or a load is already pending.
					RequestLoadBallData();
					subState_ = SubState.SetupBallData;
					break;

				// ボールデータのセットアップ
				case SubState.SetupBallData:
					// Setup waits until DataManager reports that no loading is in progress.
					if( SingletonMonoBehaviour<DataManager>.Instance.Loading == false )
					{
						SetupBallData();
						subState_ = SubState.WaitBallChange;
					}
					break;
			}

			// 入力の更新
			UpdateInput();
			// 座標の更新
			UpdateImage();

			previewTouch_ = false;	// タッチ情報を初期化
		}

		//=------------------------------------------------------
		// 初期化処理
		//=------------------------------------------------------
		public void Initialize()
		{
			//終了処理に失敗したとき状態が残ってしまうのでここで代入
			moveState_ = MoveState.Inertia;

			// 実際に描画する用のスキンを入力
			if( skins_ == null ) CreateSkins();
			else
			{
				// For an existing pool, every skin is snapped back to its own slot and the offset
				// is cleared before ids are reassigned around the selected ball.
				InitializeSkinPosition();	// 位置を初期化;
				SetSkinId();				// 表示するスキンを切替
			}
		}

		//=------------------------------------------------------
		// 表示するスキンの作成	
		//=------------------------------------------------------
		void CreateSkins()
		{
			// スキンの作成
			skins_ = new Skin[positions_.Length];
			for( int i = 0; i < positions_.Length; i++ ){
				// スキンの生成
				skins_[i] = new Skin();
				// Clones are parented to this object's parent, not to this object. Each starts at
				// the slot with the same index.
				skins_[i].image = GameObject.Instantiate( object_ );
				skins_[i].positionIndex = i;
				// 配置
				skins_[i].image.transform.SetParent( this.gameObject.transform.parent );
				skins_[i].image.transform.localPosition = positions_[i].localPosition;
				skins_[i].image.transform.localScale = positions_[i].localScale;
			}
			// Ids are assigned only after every skin has a positionIndex, because SetSkinId finds
			// skins by position.
			SetSkinId();		// ボールのIDを入力
		}

		//=------------------------------------------------------
		// 表示するスキンのIDを設定する
		//=------------------------------------------------------
		void SetSkinId()
		{
			// 指定位置のボールを決定
			defaultBallId_ = ApplicationManager.Instance.AppData.SelectedBallId;
			// A selected id that is missing from Balls maps to index 0.
			selectedBallIndex_ = CalculateBallIndex( ApplicationManager.Instance.AppData.SelectedBallId );
			currentBallIndex_ = selectedBallIndex_;
			// The selection slot gets the selected ball, higher slots get the following indexes
			// and lower slots the preceding ones. Indexes outside Balls become id -1, which hides
			// the skin.
			GetPositionToSkin(selectionPosition_).id = CalculateBallId( selectedBallIndex_ );
			ImageChange( GetPositionToSkinIndex(selectionPosition_), GetPositionToSkin(selectionPosition_).id );

			// 指定位置より前にボールを設定
			for( int i = 1; selectionPosition_ + i < skins_.Length; i++ )
			{
				// For example, with selectionPosition_ 2 and selected index 0, slot 3 gets index 1
				// and slot 1 gets index -1, which becomes id -1.
				GetPositionToSkin( selectionPosition_ + i ).id = CalculateBallId( selectedBallIndex_ + i );
				ImageChange( GetPositionToSkinIndex(selectionPosition_ + i), GetPositionToSkin(selectionPosition_+i).id );
			}

			// 指定位置より後にボールを設定
			for( int i = -1; selectionPosition_ + i >= 0; i-- )
			{
				GetPositionToSkin( selectionPosition_ + i ).id = CalculateBallId( selectedBallIndex_ + i );
				ImageChange( GetPositionToSkinIndex(selectionPosition_ + i), GetPositionToSkin(selectionPosition_+i).id );
			}
		}

		//=------------------------------------------------------
		// スキンの配列番号を表示位置の番号から取得する
		//=------------------------------------------------------
		Skin GetPositionToSkin( int positionIndex )
		{
			// Linear search; returns null when no skin holds the position.
			for( int i = 0; i < skins_.Length; i++ ){
				if( skins_[i].positionIndex == positionIndex ){
					return skins_[i];
				}
			}
			return null;
		}

		//=------------------------------------------------------
		// スキンの配列番号を表示位置の番号から取得する
		//=------------------------------------------------------
		int GetPositionToSkinIndex( int positionIndex )
		{
			// Falls back to 0 when no skin holds the position.
			int returnIndex = 0;
			for( int i = 0; i < skins_.Length; i++ ){
				if( skins_[i].positionIndex == positionIndex ){
					returnIndex = i;
					break;
				}
			}
			return returnIndex;
		}

		//=------------------------------------------------------
		// スキンの表示位置を戻す
		//=------------------------------------------------------
		void InitializeSkinPosition()
		{
			// Clearing both values keeps UpdateImage from applying the old offset on top of the
			// reset transforms.
			movement_ = 0f;
			inertia_ = 0f;
			for( int i = 0; i < skins_.Length; i++ )
			{
				skins_[i].image.transform.localPosition = positions_[skins_[i].positionIndex].transform.localPosition;
				skins_[i].image.transform.localScale = positions_[skins_[i].positionIndex].transform.localScale;
			}
		}

		//=------------------------------------------------------
		// 各位置の間にある差のデータを作成
		//=------------------------------------------------------
		void CreateDifference()
		{
			// One entry per neighbouring pair of slots, so a single position gives an empty array.
			int count = positions_.Length - 1;
			difference_ = new Difference[count];
			for( int i = 0; i < count; i++ )
			{
				difference_[i] = new Difference();
				difference_[i].position = positions_[i+1].localPosition - positions_[i].localPosition;
				difference_[i].scale = positions_[i+1].localScale - positions_[i].localScale;
			}
		}

		//=------------------------------------------------------
		// 動きの処理
		//=------------------------------------------------------
		void UpdateInput()
		{
			// Advances the MoveState machine by one frame. Every branch that moves the carousel
			// goes through UpdateMovement or CheckMoveRange, which perform the slot shifts.
			switch( moveState_ )
			{
				// タッチ待機状態
				case MoveState.Wait:
					if( previewTouch_ )
					{
						// A touch while idle clears any leftover inertia. The drag itself is
						// applied from the next frame, in Move.
						inertia_ = 0f;
						moveState_ = MoveState.Move;
					}
					break;

				// スキン変更状態
				case MoveState.SkinChange:
				// 移動量と範囲を減らして目的地まで持っていく
					if (isGacha_) {
					// movement_ receives skinChangeMovement_ in proportion to elapsed time while
					// the range falls from 1. For example, a 2-slot jump over 1 s has added 1 slot
					// at 0.5 s, with range 0.5.
					skinChangeRange_ -= TimeManager.DeltaTime / gachaSkinChangeSecond_;
						UpdateMovement (skinChangeMovement_ * TimeManager.DeltaTime / gachaSkinChangeSecond_);
					} else {
						skinChangeRange_ -= TimeManager.DeltaTime / skinChangeSecond_;
						UpdateMovement(skinChangeMovement_ * TimeManager.DeltaTime / skinChangeSecond_);
}
					// 移動される量より一定以下に範囲がなると、座標を合わせてステートを更新
					if ( skinChangeRange_ < SKIN_MOVE_CALCULATE_FINISH / (isGacha_ ? gachaSkinChangeSecond_ : skinChangeSecond_) )
					{
						// Zeroing movement_ drops any leftover fraction, so the carousel rests
						// exactly on a slot.
						movement_ = 0f;
						inertia_ = 0f;	// ガチャスキップ効果かもしれないけど慣性を切る

						// When a gacha was redirected into a jump, its hit is revealed here
						// instead of in GachaStop.
						if (isGacha_ == true) {
							GachaDecide ();
							isGacha_ = false;
						}

						Decide ();
						// Synced right after Decide so that CheckMoveRange does not start the same
						// load again.
						currentBallIndex_ = selectedBallIndex_;
						moveState_ = MoveState.Inertia;
					}
					break;

				// ガチャ移動
				case MoveState.GachaMove:
				{
					// gachaTime_ runs from 0 to 1 over gachaMoveTimes_[gachaMoveIndex_] seconds.
					// The carousel follows -distance·sin(πt/2), an ease-out that starts fast and
					// slows into each stop.
					float previousTime = gachaTime_;
					// gachaMoveTimes_ needs one entry per segment, that is gachaStops_.Length - 1
					// entries.
					gachaTime_ += (TimeManager.DeltaTime / gachaMoveTimes_[gachaMoveIndex_] );
					gachaMovement_ -= ( TimeManager.DeltaTime / gachaMoveTimes_[gachaMoveIndex_] );
					float distance = gachaStops_[gachaMoveIndex_+1] - gachaStops_[gachaMoveIndex_];
					float sineNow = Mathf.Sin( ( Mathf.PI / 2 ) * gachaTime_ );
					float sinePrevious = Mathf.Sin( ( Mathf.PI / 2 ) * previousTime );
					// On overshoot, the final step is taken up to sin = 1 exactly, so each segment
					// adds exactly -distance. For example, stops 0 and 3 move the carousel three
					// slots forward whatever the frame timing.
					if ( gachaTime_ > 1.0f )
					{
						UpdateMovement( distance * (sinePrevious - 1.0f));
						gachaTime_ = 0f;
						gachaMoveIndex_++;
					}
					else
					{
						UpdateMovement( distance * (sinePrevious - sineNow));
					}

					// 最後まで到達したら、停止演出状態
					if ( gachaStops_.Length - 1 <= gachaMoveIndex_ )
					{
						// The end of this fade-out is reported through
						// gachaLightAnimFinishEventRelay_.
						spotLightEffect_.SetTrigger( "OnFadeOut" );
						moveState_ = MoveState.GachaStopping;
					}
				}
					break;

				// ガチャ停止演出中
				case MoveState.GachaStopping:
				// 演出終了待機・・・
					break;
				// ガチャ停止
				case MoveState.GachaStop:
				// The cracker effect plays only for hits whose rarity is not Normal.
				if (SingletonMonoBehaviour<MasterTableObject>.Instance.Gacha.SearchRarity(gachaHitId_) != Rarity.Normal)
				{
					menuEffect_.PlayCracker();
				}

					// GachaDecide runs while gachaHitId_ still holds the hit. Inertia then lets
					// CheckMoveRange decide and load the landed ball once it settles.
					GachaDecide ();
					isGacha_ = false;
					inertia_ = 0f;
					moveState_ = MoveState.Inertia;
					break;

				// 移動状態
				case MoveState.Move:
					// The drag is applied immediately, scaled by movementMagnification_.
					UpdateMovement (inputMovement_.x * movementMagnification_);
					if (inputMovement_.x > 0f) {
						inputTotalMovement_ += inputMovement_;
					} else {
						inputTotalMovement_ -= inputMovement_;
}
					// No InputMovement this frame means the finger was lifted.
					if( previewTouch_ == false )
					{
						// The last frame's drag becomes the release velocity.
						inertia_ = inputMovement_.x;

						// もしほとんど移動していないタッチの終わりだった場合、
						// 押した場所のスキンがタップされたことにする
						if (inputTotalMovement_.sqrMagnitude * movementMagnification_ < tapThreshol_ * tapThreshol_) {							
							// TouchSkin either starts a jump or falls back to Inertia.
							TouchSkin ();
						} else {							
							moveState_ = MoveState.Inertia;
						}
						// Cleared so the next touch starts counting from zero.
						inputTotalMovement_ = Vector2.zero;
						inputMovement_ = Vector2.zero;
					}
					break;

				// 慣性状態
				case MoveState.Inertia:

					// Velocity is added before the range check, so a flick can cross a slot
					// boundary this frame. Only one slot is shifted per check.
					movement_ += inertia_ * movementMagnification_;					// 慣性に加算

					CheckMoveRange();												// 範囲の確認処理

					// 移動量と慣性の減衰処理

					movement_ *= moveDecrement_;										// 移動量の減衰
					inertia_ *= inertiaDecrement_;										// 慣性量の減衰
					if( movement_ < CALCULATE_FINISH && movement_ > -CALCULATE_FINISH )
						movement_ = 0f;		// 移動量が一定以上小さくなったら0とする
					if( inertia_ < CALCULATE_FINISH && inertia_ > -CALCULATE_FINISH )
						inertia_ = 0f;		// 慣性が一定以上小さくなったら0とする
					
					if( movement_ == 0f && inertia_ == 0f ) moveState_ = MoveState.Wait;																	// 移動量と慣性がなくなったらニュートラル状態に

					// A new touch during inertia takes over at once.
					if( previewTouch_ == true )
					{
						inertia_ = 0f;	// 慣性をなくして、移動状態にする
						moveState_ = MoveState.Move;
					}
					break;
			}
		}

		//=------------------------------------------------------
		// 移動量を与える	
		//=------------------------------------------------------
		public void UpdateMovement( float movement )
		{
			// Used for the drag, jump and spin steps, and open to outside callers. The range check
			// runs after every change.
			movement_ += movement;
			CheckMoveRange();
		}

		//=------------------------------------------------------
		// 位置を本来の位置に戻すか判定し、判定結果次第戻す
		//=------------------------------------------------------
		private void CheckMoveRange()
		{
			// 移動量が有効領域を出ていたら、適切にスキンを前進/後退させる

			if( movement_ > 0.5f && selectedBallIndex_ > 0 )
			{
				// Passing half a slot toward lower indexes shifts the pool back by one ball and
				// rebases the offset; for example, 0.6 becomes -0.4 relative to the new selection.
				movement_--;
				SetPreviousImage();
			}
			else if( movement_ < -0.5f && selectedBallIndex_ < ApplicationManager.Instance.AppData.Balls.Count - 1 )
			{
				// Mirror case toward higher indexes. At either end of Balls the shift is refused,
				// so movement_ is left to decay and the carousel springs back.
				movement_++;
				SetForwardImage();
			}

			// 選択中のオブジェクトが定位置に来ており、現在セットされているオブジェクトと選択中のオブジェクトと異なる場合、セット完了としてボールのロードを開始する。
			if( movement_ < decideInterval_ && movement_ > -decideInterval_ && inertia_ < decideInterval_ && inertia_ > -decideInterval_)
			{
				// Skipped during GachaMove, so the balls passed in the spin are not loaded.
				if (selectedBallIndex_ != currentBallIndex_ && moveState_ != MoveState.GachaMove) {
					Decide ();
					currentBallIndex_ = selectedBallIndex_;
				}
			}
		}

		//=------------------------------------------------------
		// タップされたスキンに移動する
		//=------------------------------------------------------
		private void TouchSkin()
		{
			// -1 when the point hits no skin's wolf rectangle.
			int number = GetTouchSkin (inputPosition_);	// スキンの番号

			int id = -1;

			// Hidden skins (id -1) and the already selected ball do not start a jump.
			if (0 <= number && skins_ [number].id >= 0) {
				id = skins_ [number].id;
			}
			// 移動する
			if( id >= 0 && id != CalculateBallId(selectedBallIndex_) )
			{
				MoveSkin( id );
			}
			else
			{
				moveState_ = MoveState.Inertia;
			}
		}

		//=------------------------------------------------------
		// 表示の更新
		//=------------------------------------------------------
		private void UpdateImage()
		{
			// The first pass hides skins whose id is below 0 and shows all the others.
			Vector3 position = new Vector3();
			Vector3 scale = new Vector3();
			for( int i = 0; i < positions_.Length; i++ ){
				if (skins_ [i].id < 0) {
					skins_ [i].image.SetActive (false);
				} else {
					if (skins_ [i].image.activeSelf == false) {
						skins_ [i].image.SetActive (true);
					}
				}
			}
			for( int i = 0; i < positions_.Length; i++ ){
				position = Vector3.zero;
				scale = Vector3.zero;
				// Each skin moves toward its neighbour in the direction of movement_: the next
				// slot for positive values, the previous slot for negative ones. For example, 0.25
				// moves it a quarter of the way. An end slot with no neighbour in that direction
				// stays put.
				if( movement_ > 0f && skins_[i].positionIndex < positions_.Length - 1 )
				{
					position = difference_[skins_[i].positionIndex].position * movement_;
					scale = difference_[skins_[i].positionIndex].scale * movement_;

				}
				else if( movement_ < 0f && skins_[i].positionIndex - 1 >= 0 )
				{
					position = difference_[skins_[i].positionIndex-1].position * movement_;
					scale = difference_[skins_[i].positionIndex-1].scale * movement_;
				}
				// 選択されているスキンの場合、背景にも動きを伝達する。
				if( skins_[i].id == CalculateBallId( selectedBallIndex_ ) )
				{
					// The background gets the selected skin's displacement since last frame,
					// measured before its transform is overwritten.
					Vector3 pos = skins_ [i].image.transform.localPosition;
					Vector3 after = positions_ [skins_ [i].positionIndex].localPosition + position;
					scrollBg_.Movement = after - pos;
				}
				skins_[i].image.transform.localPosition = positions_[skins_[i].positionIndex].localPosition + position;
				skins_[i].image.transform.localScale = positions_[skins_[i].positionIndex].localScale + scale;
			}
		}
			
		//=------------------------------------------------------
		// 前進させる	
		//=------------------------------------------------------
		private void SetForwardImage()
		{
			// Every skin steps one slot lower, and the skin leaving slot 0 wraps to the last slot.
			selectedBallIndex_++;

			// ガチャ時はSE鳴らさない ガチャ終了だと他の要素で鳴らしてるんです・・・・
			if (isGacha_ == false) {
				// The slide sound plays only outside a gacha.
				AudioManager.PlaySe (AudioIndex.Se.Slide, 0f, false);
			}

			for( int i = 0; i < skins_.Length; i++ )
			{
				int index = skins_[i].positionIndex-1;
				if( index < 0 )
				{
					index += positions_.Length;
					// The wrapped skin takes the ball belonging at the last slot; for example,
					// with 5 slots, selectionPosition_ 2 and new selected index 7, it gets index 7
					// + 4 - 2 = 9.
					int id = selectedBallIndex_ + (skins_.Length - 1) - selectionPosition_;
					skins_[i].id = CalculateBallId( id );
					// The gacha hit is forced to its locked icon until GachaDecide reveals it.
					ImageChange(i, skins_[i].id, gachaHitId_ == skins_[i].id);
				}
				skins_[i].positionIndex = index;
			}
		}

		//=------------------------------------------------------
		// 後退させる	
		//=------------------------------------------------------
		private void SetPreviousImage()
		{
			// Mirror of SetForwardImage: every skin steps one slot higher, and the skin leaving
			// the last slot wraps to slot 0.
			selectedBallIndex_--;

			// ガチャ時はSE鳴らさない
			if (isGacha_ == false) {
				AudioManager.PlaySe (AudioIndex.Se.Slide, 0f, false);
			}

			for( int i = 0; i < skins_.Length; i++ )
			{
				int index = skins_[i].positionIndex+1;
				if( index >= positions_.Length )
				{
					index -= positions_.Length;
					// For example, a new selected index 3 with selectionPosition_ 2 gives the
					// wrapped skin index 1.
					int id = selectedBallIndex_ - selectionPosition_;
					skins_[i].id = CalculateBallId( id );
					ImageChange(i, skins_[i].id, gachaHitId_ == skins_[i].id);
				}
				skins_[i].positionIndex = index;
			}
		}

		//=------------------------------------------------------
		// スキンの形が変わった時に使用する。
		//=------------------------------------------------------
		private void ImageChange( int skinIndex, int id, bool forceLock = false )
		{
			// 探して当てたらiconのスプライトを変更する。
			Image icon = skins_ [skinIndex].image.GetComponent<BallSelectWolf> ().SkinImage;
			// Each skin needs a BallSelectWolf component. When no skinTable_ entry matches id
			// (such as -1), the sprite and popup are left as they were.
			GameObject newIcon = skins_ [skinIndex].image.GetComponent<BallSelectWolf> ().New;

			for( int i = 0; i < skinTable_.Length; i++ ){
				if( skinTable_[i].id == id )
				{
					// 解放済みの場合解放済みのアイコンを
					if (forceLock == false
						&& ApplicationManager.Instance.AppData.Balls [CalculateBallIndex (id)].Unlocked) {
						int index = CalculateBallIndex (skinTable_ [i].id);
						// The New popup shows for unlocked balls that have not yet been Selected.
						if (0 <= index && ApplicationManager.Instance.AppData.GetBall (CalculateBallId (index)).Selected) {
							// ポップを非表示に
							newIcon.SetActive (false);
						} else {
							// ポップを表示
							newIcon.SetActive (true);
						}
						icon.sprite = skinTable_ [i].skin;
					} else {
						// ポップを非表示に
						newIcon.SetActive (false);
						// ロック中のアイコンを解放度をみて決定
						icon.sprite = skinTable_[SearchLockedSkinId( id )].skin;
					}
					break;
				}
			}
		}

		//=------------------------------------------------------
		// ボールのIDを指定配列番号から取得する。
		//=------------------------------------------------------
		int CalculateBallId( int index )
		{
			// -1 means "no ball", and UpdateImage hides such skins.
			if( index < 0 || index >= ApplicationManager.Instance.AppData.Balls.Count )
			{
				return -1;
			}
			return ApplicationManager.Instance.AppData.Balls[ index ].Id;
		}
		//=------------------------------------------------------
		// 指定IDのボールの配列番号を検索する。
		//=------------------------------------------------------
		int CalculateBallIndex( int id )
		{
			// Ids that are not found map to index 0, the first ball, rather than to an error
			// value.
			for( int i = 0; i < ApplicationManager.Instance.AppData.Balls.Count; i++ ){
				if( ApplicationManager.Instance.AppData.Balls[i].Id == id )
				{
					return i;
				}
			}
			// 見つからなかったら０
			return 0;
		}

		//=------------------------------------------------------
		// ロックされた時の表示するアイコンのIDを検索する。
		//=------------------------------------------------------
		int SearchLockedSkinId( int ballId )
		{
			// The rarity's numeric value indexes lockedSkinIds_. A null array, or a rarity beyond
			// its end, uses LOCK_SKIN.
			Rarity rarity = SingletonMonoBehaviour<MasterTableObject>.Instance.Gacha.SearchRarity(ballId);
			int rarityNum = (int)rarity;
			if (lockedSkinIds_  != null && rarityNum < lockedSkinIds_.Length) {
				return lockedSkinIds_ [rarityNum];
			}
			return LOCK_SKIN;
		}

		//=------------------------------------------------------
		// ボール決定
		//=------------------------------------------------------
		void Decide()
		{
			// Locked balls are not loaded, and the substate stays as it was.
			if( ApplicationManager.Instance.AppData.Balls[selectedBallIndex_].Unlocked )
			{
				subState_ = SubState.WaitLoadBallData;
			}
		}

		//=------------------------------------------------------
		// ボールデータのロードリクエスト
		//=------------------------------------------------------
		void RequestLoadBallData()
		{
			BallTableData tableData = SingletonMonoBehaviour<MasterTableObject>.Instance.Ball.Map[ CalculateBallId(selectedBallIndex_) ];

			if( tableData != null && loadBallData_ == null )
			{
				int backupSceneIndex = SingletonMonoBehaviour<DataManager>.Instance.CurrentSceneIndex;
				// The scene index is switched to Root only around LoadAsyncResource and restored
				// straight afterwards.
				SingletonMonoBehaviour<DataManager>.Instance.CurrentSceneIndex = SceneIndex.Root;	// ボールモデルは共有で

				loadBallData_ = SingletonMonoBehaviour<DataManager>.Instance.LoadAsyncResource( Path.CreateBallPrefabPath(tableData.PrefabName) );

				SingletonMonoBehaviour<DataManager>.Instance.CurrentSceneIndex = backupSceneIndex;
			}
		}

		//=------------------------------------------------------
		// ボールデータのセットアップ
		//=------------------------------------------------------
		void SetupBallData()
		{
			// If the load has not completed, the model is left unchanged, but the handle is still
			// released below.
			if( loadBallData_ != null && loadBallData_.IsLoaded() )
			{
				MasterController masterController = ApplicationManager.Instance.CharacterMasterObject.GetComponent<MasterController>();
				masterController.InitBallModel( loadBallData_.Object as GameObject );
				masterController.SetBallData( CalculateBallId(selectedBallIndex_) );
			}

			// リモート読み込みがきているかは不明だが、とにかくボールはここでは不要なので解放処理実行。
			TerminateBallData();
		}

		//=------------------------------------------------------
		// ボールデータの解放
		//=------------------------------------------------------
		void TerminateBallData()
		{
			if( loadBallData_ != null )
			{
				SingletonMonoBehaviour<DataManager>.Instance.UnloadAndClean( loadBallData_ );
				loadBallData_ = null;
			}
		}

		//=------------------------------------------------------
		// 指定IDのスキンへボールを移動する
		//=------------------------------------------------------
		public void MoveSkin( int id )
		{
			// The offset to cover, positive toward lower indexes, less the current offset, so the
			// jump lands on the slot. For example, selected 5, target 3 and movement_ 0.2 give
			// 1.8; the two shifts on the way leave movement_ at 0. An unknown id resolves to index
			// 0.
			skinChangeMovement_ =  selectedBallIndex_ - CalculateBallIndex( id ) - movement_;
			skinChangeRange_ = 1f;
			moveState_ = MoveState.SkinChange;
		}

		//=------------------------------------------------------
		// ガチャ演出
		//=------------------------------------------------------
		public void Gacha( float[] stopId, float[] gachaMoveTime, int hitId )
		{
			// stopId holds carousel offsets in slots, gachaMoveTime holds one duration per
			// segment, and hitId is the ball revealed at the end.
			isGacha_ = true;
			// 初期化
			gachaMoveIndex_ = 0;
			gachaMovement_ = stopId.Length - 1;
			gachaTime_ = 0f;
			// This is the caller's array, so the next adjustment also changes it. Subtracting the
			// offset makes the first segment absorb it: with movement_ 0.3 and stops 0 and 5, the
			// spin ends five slots forward with movement_ 0.
			gachaStops_ = stopId;

			// 現在の位置情報をセット
			gachaStops_[0] += -movement_;

			gachaMoveTimes_ = gachaMoveTime;	// 移動時間をセット
			gachaHitId_ = hitId;						//抽選結果Id

			// モード変更
			moveState_ = MoveState.GachaMove;
			// Fade-in; GachaMove ends with the matching OnFadeOut trigger.
			spotLightEffect_.SetTrigger( "OnFadeIn" );

			// ガラガラSE
			AudioManager.PlaySe(AudioIndex.Se.Roulette, 0f, true);
		}

		//=------------------------------------------------------
		// ガチャの表示確定と演出
		//=------------------------------------------------------
		private void GachaDecide()
		{
			// 当たったスキンを探して画像を切り替えて演出
			for( int i = 0; i < skins_.Length; i++ ){
				// Every skin showing the hit is redrawn unlocked and animated. Clearing
				// gachaHitId_ afterwards stops later wraps from forcing it back to locked.
				if( gachaHitId_ == skins_[i].id )
				{
					ImageChange( i, gachaHitId_ );
					EffectAnimation( skins_[i] );
				}
			}

			// Stops the looping roulette sound started in Gacha.
			AudioManager.StopSe(AudioIndex.Se.Roulette);
			AudioManager.PlaySe(AudioIndex.Se.Get, 0f, false);

			// ガチャの演出用の抽選結果に-1を入れて万が一のときのために誤動作を防ぐ
			gachaHitId_ = -1;
		}

		//=------------------------------------------------------
		// ガチャ演出アニメーション	
		//=------------------------------------------------------
		private void EffectAnimation( Skin skin )
		{
			// Skins without a wolf_ef child get no effect.
			Transform effect = skin.image.transform.FindChild ("wolf_ef");
			if (effect != null) {
				Animator anim = effect.GetComponent<Animator> ();
				anim.SetTrigger ("OnEffect");
			}
		}

		//=------------------------------------------------------
		// 指定座標がどのスキンに該当するかをチェック	
		//=------------------------------------------------------
		private int GetTouchSkin( Vector2 position )
		{
			// Maps the 0-to-1 input position onto the reference resolution centred on zero; for
			// example, 0.75 across a 1080-wide reference gives -540 + 810 = 270.
			Vector2 setPosition = new Vector2 (
				-canvasScaler_.referenceResolution.x / 2f + position.x * canvasScaler_.referenceResolution.x,
				-canvasScaler_.referenceResolution.y / 2f + position.y * canvasScaler_.referenceResolution.y);

			int touchSkin = -1;

			// 狼にだけ当たり判定をつけてみる
			for (int i = 0; i < skins_.Length; i++) {

				// 狼に当たり判定をつけるために狼のTransをとる
				GameObject wolf = skins_[i].image.transform.FindChild ("wolf").gameObject;

				// nullならごめん
				if (wolf == null) {
					continue;
				}

				// 矩形同士の当たり判定を返す
				if (CheckTouchRect (skins_[i].image.GetComponent<RectTransform>(), wolf.GetComponent<RectTransform>(), setPosition)) {
					// The first skin in pool order whose rectangle contains the point wins.
					touchSkin = i;
					break;
				}
			}
			return touchSkin;
		}

		//=------------------------------------------------------
		// 指定画面座標内にあるかチェック	
		//=------------------------------------------------------
		bool CheckTouchRect( RectTransform rect, RectTransform size, Vector2 position )
		{
			// rect と limitは相対位置なので足さないとダメ
			Vector2 max = new Vector2 ( 
				rect.localPosition.x + size.offsetMax.x * rect.localScale.x, 
				rect.localPosition.y + size.offsetMax.y * rect.localScale.y);
			// The bounds are the skin's local position plus the child's offsetMin and offsetMax
			// scaled by the skin's scale. Points exactly on an edge do not count.
			Vector2 min = new Vector2 ( 
				rect.localPosition.x + size.offsetMin.x * rect.localScale.x, 
				rect.localPosition.y + size.offsetMin.y * rect.localScale.y);
			if( min.x < position.x && max.x > position.x && min.y < position.y && max.y > position.y ){
				return true;
			}
			return false;
		}

		//=------------------------------------------------------
		// デフォルトであるキャラになるようにスキンを移動させる。
		//=------------------------------------------------------
		public void ReturnDefaultBallId()
		{
			// Decide state stops dragging and settling. The default ball is written back to
			// AppData and reloaded through the substate.
			moveState_ = MoveState.Decide;

			// 選択中のIDもデフォルトのものに戻してキャラクタを再ロード
			selectedBallIndex_ = CalculateBallIndex (defaultBallId_);
			currentBallIndex_ = selectedBallIndex_;
			ApplicationManager.Instance.AppData.SetSelectedBallId (CalculateBallId (currentBallIndex_));

			subState_ = SelectCanvas.SubState.WaitLoadBallData;
		}

		//=------------------------------------------------------
		// 選択中のスキンのIDにボール変更する。
		//=------------------------------------------------------
		public void DecideBallId()
		{
			// Unlike Decide, this starts the reload without checking Unlocked.
			moveState_ = MoveState.Decide;

			// 選択IDを変更
			currentBallIndex_ = selectedBallIndex_;
			ApplicationManager.Instance.AppData.SetSelectedBallId (CalculateBallId( currentBallIndex_ ));

			subState_ = SelectCanvas.SubState.WaitLoadBallData;
		}

		//=------------------------------------------------------
		// もどるボタンが利用可能かチェック
		//=------------------------------------------------------
		public bool EnableReturnButton()
		{
			// Returning is blocked during a jump, during any gacha phase, or while a ball load is
			// pending.
			if (SelectCanvasMoveState == SelectCanvas.MoveState.SkinChange || IsGachaPerforming ()) {
				return false;
			}
			if (this.SelectCanvasSubState != SelectCanvas.SubState.WaitBallChange) {
				return false;
			}
			return true;
		}

		// ガチャ演出中かどうか
		public bool IsGachaPerforming()
		{
			switch( SelectCanvasMoveState )
			{
			case SelectCanvas.MoveState.GachaMove:
			case SelectCanvas.MoveState.GachaStopping:
			case SelectCanvas.MoveState.GachaStop:
				return true;
			}
			return false;
		}

		//=------------------------------------------------------
		// 内部クラス
		//=------------------------------------------------------

		// 要素の前の要素との差
		class Difference
		{
			// 座標
			public Vector3 position = Vector3.zero;
			// 大きさ
			public Vector3 scale = Vector3.zero;
		}

		// スキン本体
		class Skin
		{
			// UI上のスキンのキャラクタ画像
			public GameObject image = null;
			// スキンの中でも実際に表示している位置番号
			public int positionIndex = 0;
			// 実際に表示に使っているid
			public int id = 0;
		}

		// UI上のスキンのキャラクタ画像
		[System.Serializable]
		class SkinTable
		{
			public Sprite skin = null;
			public int id = 0;
		}
	}
}
