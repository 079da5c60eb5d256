/*
 * Runs a ball and the character riding it as one player unit. Awake finds the BallController on
 * the ball and the FigureController on the rider, and most public methods pass lifecycle calls to
 * both: title, ball select, race, run, dash, gameover and continue. Each Update first finds the
 * route segment nearest the ball and gives it to both controllers, then runs the handler for the
 * current MasterState. While racing, the handlers add distance along the route to the race mileage
 * and count down the invincibility and item-pull timers. Message and collision handlers start
 * dash, poison, giant, stop, slow and wind effects and are ignored once the state is gameover.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace MIRAVIK {
	public class MasterController : MonoBehaviour {
		/// <summary>
		/// Route segment record: back and front are the world positions of two consecutive route
		/// points, progressProject is the offset from back to the ball's projection onto the
		/// segment, and routeIndex is the segment's index within its own route list.
		/// </summary>
		public struct RouteLine {
			public Vector3 back;
			public Vector3 front;
			public Vector3 progressProject;
			public int routeIndex ;

			/// <summary>
			/// Default value with every field zero; it means no stored line, which is why
			/// TransferGameoverPoint tests front against zero.
			/// </summary>
			public static readonly RouteLine identity = new RouteLine();

			/// <summary>
			/// Vector from back to front; its magnitude is the segment length that UpdateProgress
			/// uses when the ball moves onto another segment.
			/// </summary>
			public Vector3 direction {
				get { return front - back; }
			}

			public Vector3 center {
				get { return Vector3.Lerp( back, front, 0.5f ); }
			}
		}

		/// <summary>
		/// Segment found for the ball in the latest Update, so readers get it without running a new
		/// search.
		/// </summary>
		public RouteLine CurrentRouteLine {
			get { return currentRouteLine_; }
		}

		// ==================================================
		// インスペクタ.

		[System.Serializable]
		private class StatingRocate{
			public Vector3		position = Vector3.zero;
			public Vector3		rotate = Vector3.zero;
			public Vector3		scale = Vector3.one;
		}
		
		/// <summary>
		/// Placement presets. The title setup and FinalizedBallSelect apply position, Euler rotate
		/// and scale to the local transform, while InitializedRace uses only rotate and scale and
		/// takes position from the stage.
		/// </summary>
		[ SerializeField ]	private StatingRocate		TitleStatingRocate	= new StatingRocate();
		[ SerializeField ]	private StatingRocate		RaceStatingRocate	= new StatingRocate();

		/// <summary>
		/// Awake and the init methods dereference these, so they must be assigned: Ball needs a
		/// BallController, a Rigidbody and a child named "PullItem", Character needs RideOnBall and
		/// FigureController, and CameraPos becomes the race camera's target.
		/// </summary>
		[SerializeField]	private GameObject			Character = null;
		[SerializeField]	private GameObject			Ball = null;
		[SerializeField]	private Transform			CameraPos = null;

		// ----------
		[Serializable]
		public class CharacterParameter {
			// コイン取得数ダッシュ必要数.
			public int			CoinDashNeedNum = 10;
		}
		[SerializeField]	private CharacterParameter	CharacterParam = new CharacterParameter();
		
		// ----------
		[Serializable]
		public class BallParameter {
			// 加速開始速度.
			public float		MaxSpeed	= 40.0f;
			// 1秒当たりの加速量.
			public float		AccelValue	= 20.0f;
			// ダッシュ時の速度.
			public float		DashSpeed	= 60.0f;
			// ダッシュ時間.
			public float		DashTime	= 3.0f;
			// poison継続時間
			public float		PoisonTime	= 3.0f;
			// 巨大化時間
			public float		GiantTime	= 3.0f;
		}
		/// <summary>
		/// SetBallData replaces this whole object with the ball table's parameters; Awake passes
		/// the current object to the BallController.
		/// </summary>
		[SerializeField]	private BallParameter		BallParam = new BallParameter();

		// ----------
		[Serializable]
		public class DashParameter{
			public float		dashTime_ = 10.0f;
			public float		dashFov_ = 140.0f;
			public float		dashDelay_ = 0.2f;
			public float		dashEndInvincibleTime_ = 1.0f;
			public bool			pullItem = true;

		}
		/// <summary>
		/// SetBallData overwrites dashTime_ with the table's DashTime, and OnSelfDash passes the
		/// whole object to BallController.OnDash.
		/// </summary>
		[SerializeField]	private DashParameter	DashParam_ = new DashParameter();
		public DashParameter	DashParam {
			get { return DashParam_; }
			private set { }
		}

		// ----------
		[SerializeField]
		private MaptipCommon	maptip_ = null;
		
		/// <summary>
		/// currentRouteLine_ is refreshed every frame. oldRouteLine_ holds the line from the last
		/// UpdateProgress call and is also SearchRoute's fallback when no segment qualifies.
		/// </summary>
		private RouteLine		currentRouteLine_ = new RouteLine();
		private RouteLine		oldRouteLine_ = new RouteLine();
		
		// ----------
		private RouteLine		gameoverPoint_ = RouteLine.identity;		// ゲームオーバーした地点.
		// モックの復帰地点.
		[SerializeField]	private Vector3		ContinuedStartPoint = Vector3.zero;
		/// <summary>
		/// Ball position right after a continue transfer; StateReturnRun measures how far the ball
		/// has rolled from this point.
		/// </summary>
		private Vector3		continuedPoint = Vector3.zero;				// 復帰させた地点.

		// ----------
		private float		giantMotionCount_ = 0.0f;
		/// <summary>
		/// Growth goes from normalScale_ up to giantOverScale and then settles at giantScale_;
		/// shrinking goes linearly from giantScale_ back to normalScale_. Both times are in
		/// seconds.
		/// </summary>
		[SerializeField]	private Vector3		normalScale_ = Vector3.one;
		[SerializeField]	private Vector3		giantScale_ = Vector3.one * 2.0f;
		[SerializeField]	private Vector3		giantOverScale = Vector3.one * 2.4f;

		[SerializeField]	private float		giantMotionTime_ = 0.2f;
		[SerializeField]	private float		resumeMotionTime = 0.14f;

		/// <summary>
		/// Height the rider is raised during growth. It is set to half of giantScale_.y when growth
		/// starts and is reused when shrinking.
		/// </summary>
		private float		giantHeight = 1.0f;
		
		private FigureController	figureController_ ;
		private BallController		ballController_ ;

		private RideOnBall			rideFigure_;
		private Animator			masterAnimator_;
		
		private RaceCamera			raceCamera_;

		// ----------
		private float			invincibleTime_ = 0.0f;		// 無敵時間.
		/// <summary>
		/// Counts down while positive, and the PullItem sphere collider stays enabled for that
		/// time.
		/// </summary>
		private float			pullItemTime_ = 0.0f;		// アイテム引き付け時間.

		private SphereCollider	pullItemCollider_;			// アイテム引き付け用のコライダー.

		public SphereCollider PullItemCollider {
			get { return pullItemCollider_; }
		}

		/// <summary>
		/// Overlap counters: each enter adds one and each exit subtracts one, and the exit reaction
		/// fires only when the count reaches zero. So touching two walls and leaving one keeps the
		/// contact state.
		/// </summary>
		private int				bushCount_ = 0;				// ブッシュに乗った数.
		private int             wallCount_ = 0;				// 障害物・破棄岩が衝突した数.

		// ----------
		private List<Material>		renderMaterials = new List<Material>();
		/// <summary>
		/// Cached shader property ID for "_AmbientColor", set in InitRenderMaterials and used by
		/// SetAmbientColor.
		/// </summary>
		private int					ambientColorPropertyID_;

		[SerializeField]
		private Color					tunnelColor = new Color( 0.30411f, 0.41015f, 0.91911f );	// 洞窟時の視界の色味.
		/// <summary>
		/// While true, OnChangeTimeSlotColor is ignored so the tunnel tint stays.
		/// </summary>
		private bool					isTunnel = false;

		// ----------
		// 背景変化演出.
		public System.Action< float, float >			OnGimmickPoisonScreenStart;
		/// <summary>
		/// Screen-effect hooks. Each is invoked only when a listener is assigned, and the Start
		/// hooks receive values taken from the gimmick's parameter object.
		/// </summary>
		public System.Action							OnGimmickPoisonScreenClear;
		public System.Action< float, float, int >		OnGimmickSplashStart;
		public System.Action							OnGimmickSplashClear;
		public System.Action< GimmickCrossWind.WindDirection, float, float >	OnGimmickWindStart;
		public System.Action							OnGimmickWindClear;
		public System.Func< bool >						OnGimmickWindProcessing;

		// ----------
		// プレビュー操作用.
		private float			previewWaitTime_ = 3.0f;
		private float		previewReturnDefaultTime_ = 1.0f;
		/// <summary>
		/// Sentinel for no preview input this frame. StateBallSelect resets previewInputRotate_ to
		/// it at the end of every frame and tests only the x component.
		/// </summary>
		private readonly Vector3	Vector3Inf = new Vector3( Mathf.Infinity, Mathf.Infinity, Mathf.Infinity );
		private Vector3				previewInputRotate_ = new Vector3( Mathf.Infinity, Mathf.Infinity, Mathf.Infinity );
		private Vector3				previewInputMoment_ = new Vector3( Mathf.Infinity, Mathf.Infinity, Mathf.Infinity );
		/// <summary>
		/// Set by BallPreviewRoll and cleared at the end of each StateBallSelect frame, so it stays
		/// true only while input arrives every frame.
		/// </summary>
		private bool				previewTouch = false;
		private float				previewReleaseCount_ = 0.0f;


		// ----------
		// State
		private enum MasterState{
			wait,
			run,
			giantMotion,
			resumeMotion,
			gameover,
			returnRun,
			ballSelect,
		}

		/// <summary>
		/// Holds the current MasterState plus a numeric sub-step mode, which the giant, resume and
		/// ball-select handlers step through.
		/// </summary>
		private State<MasterState>	state_ = new State<MasterState>();

		// ----------
		// Particle
		[Serializable]
		public class EffectParam{
			public float			Sec = 1;
			public float			Speed = 2;
		}
		
		[SerializeField]	private EffectParam	dashBlinkParam_ = new EffectParam();
		[SerializeField]	private EffectParam	bigBlinkParam_ = new EffectParam();
		[SerializeField]	private EffectParam	slowExtinctionParam_ = new EffectParam();

		public EffectParam DashBlinkParam
		{
			get { return dashBlinkParam_; }
		}

		public EffectParam BigBlinkParam
		{
			get { return bigBlinkParam_; }
		}

		public EffectParam SlowExtinctionParam
		{
			get { return slowExtinctionParam_; }
		}
		
		public bool IsRunning(){
			return state_.IsState(MasterState.run);
		}

		/// <summary>
		/// Resets the ball and rider to their local origin, then places the root at position facing
		/// forward; a zero forward gives LookRotation no facing.
		/// </summary>
		public void InitializedLocate( Vector3 position, Vector3 forward ){
			InitCharacterPosition();

			transform.position = position;
			transform.rotation = Quaternion.LookRotation( forward );
		}

		// ----------
		// ゲームオーバー時に保存した場所に転送する.
		public void TransferGameoverPoint() {
			// A non-zero front means IngameFailedFinish stored a line that has not been used yet.
			// The target, back plus progressProject, is the ball's projection onto that segment,
			// and the unit faces along the segment. The line is then cleared, so a second call
			// does nothing.
			if ( gameoverPoint_.front != Vector3.zero ) {
				InitializedLocate(
					gameoverPoint_.back + gameoverPoint_.progressProject,
					gameoverPoint_.direction
				);
				gameoverPoint_ = RouteLine.identity;
			}
		}

		// ----------
		// コンティニュー時の復帰位置に転送する.
		public void TransferContinuePoint() {
			// ContinuedStartPoint is a local-space offset rotated by the current rotation. For
			// example, (0,0,5) while facing world +X moves the root 5 units along +X. The new
			// position is saved as continuedPoint.
			InitializedLocate(
				this.transform.position + ( this.transform.rotation * ContinuedStartPoint ),
				this.transform.forward
			);

			this.continuedPoint = this.transform.position;
		}

		public void SetBallData( int ballId ){
			if ( SingletonMonoBehaviour< MasterTableObject >.Instance == null ){
				return;
			}
			
			BallTableData data = SingletonMonoBehaviour< MasterTableObject >.Instance.Ball.Map[ ballId ];
				
			if ( data == null ){
				return;
			}

			// BallParam is replaced even without a ball controller; the controller's parameters
			// and the dash duration are updated only when the controller exists.
			BallParam = data.Param;
			if ( ballController_ != null ){
				ballController_.SetBallParam( data.Param );
				
				DashParam_.dashTime_ = data.Param.DashTime;
			}

		}

		public void InitBallModel( GameObject prefab ){
			if ( ballController_ != null ){
				ballController_.InitBallModel( prefab );
			}
		}
		// ==================================================

		// 全ての初期化
		public void CleanInitialize(){
			// Counters, timers and gimmick effects are cleared, the ball and rider are reset to
			// the local origin, and stored route lines are cleared. Materials are then collected
			// again, giant offset and ball scale are reset, and the ambient color is set to white.
			// Neither state_ nor the root transform is touched, so callers set those afterwards.
			// ClearPullItemTime needs pullItemCollider_, which Awake finds.
			bushCount_ = 0;
			wallCount_ = 0;
			
			ClearInvincibleTime();
			ClearPullItemTime();
			ClearGimmickPoisonScreen();
			ClearGimmickSplash();
			ClearGimmickCrossWind();

			InitCharacterPosition();

			oldRouteLine_ = RouteLine.identity;
			gameoverPoint_ = RouteLine.identity;

			InitRenderMaterials();

			rideFigure_.giantOffset = Vector3.zero;
			Ball.transform.localScale = Vector3.one;
			
			SetAmbientColor( Color.white );
		}

		// ----------
		// 表示/非表示.

		public void SetVisible(){
			// ゲームオーバーだったら強制的に非表示のままで.
			if ( state_.IsState( MasterState.gameover ) ){
				return;
			}
			
			if ( figureController_ != null ){
				figureController_.SetVisible( true );
			}
			if ( ballController_ != null ){
				ballController_.SetVisible( true );
			}
		}

		public void SetInvisible(){
			// ゲームオーバーだったら強制的に非表示のままで.
			if ( state_.IsState( MasterState.gameover ) ){
				return;
			}
			
			if ( figureController_ != null ){
				figureController_.SetVisible( false );
			}
			if ( ballController_ != null ){
				ballController_.SetVisible( false );
			}
		}

		/// <summary>
		/// Unlike SetVisible, this ignores the gameover state and changes only the rider.
		/// </summary>
		public void SetVisibleFigure( bool visible ){
			if ( figureController_ != null ){
				figureController_.SetVisible( visible );
			}
		}
		
		// ----------
		// タイトル用.

		// タイトル.
		public void InitializedTitle( int ballId ){
			// Ball data is applied before the controllers reset, so the ball controller already
			// holds the chosen parameters when it does.
			SetBallData( ballId );	// ボールデータをセットする.
			
			if ( ballController_ != null ){
				ballController_.InitializedTitle();
			}
			if ( figureController_ != null ){
				figureController_.InitializedTitle();
			}

			CleanInitialize();

			transform.localPosition = TitleStatingRocate.position;
			transform.localRotation = Quaternion.Euler( TitleStatingRocate.rotate );
			transform.localScale = TitleStatingRocate.scale;

			state_.SetState( MasterState.wait );
		}

		// ----------
		// ステージセレクト
		public void InitializedStageSelect( Vector3 position, Vector3 rotate, Vector3 littleRedRotate ){
			CleanInitialize();

			transform.position = position;
			transform.rotation = Quaternion.Euler( rotate );

			Character.transform.localRotation = Quaternion.Euler( littleRedRotate );
		}

		// ----------
		// ボールセレクト
		public void InitializedBallSelect( Vector3 position, Vector3 rotate ){
			CleanInitialize();

			this.transform.localPosition = position;
			this.transform.localRotation = Quaternion.Euler( rotate );
			this.transform.localScale = Vector3.one;

			state_.SetState( MasterState.ballSelect );
		}

		// ----------
		// ボールセレクト終了.
		public void FinalizedBallSelect(){
			// Same steps as InitializedTitle without reloading ball data, returning the unit to
			// the title placement after ball select.
			if ( ballController_ != null ){
				ballController_.InitializedTitle();
			}
			if ( figureController_ != null ){
				figureController_.InitializedTitle();
			}

			CleanInitialize();

			transform.localPosition = TitleStatingRocate.position;
			transform.localRotation = Quaternion.Euler( TitleStatingRocate.rotate );
			transform.localScale = TitleStatingRocate.scale;

			state_.SetState( MasterState.wait );
		}

		// ==================================================
		// RACE用.
		public void InitializedRace( RaceCamera camera, StageManager stageManager, RaceSettingTable raceSetting ){

			// レース時のカメラ設定.
			if ( camera != null ){
				// The camera follows CameraPos and is kept so OnGameClear can drive it later.
				camera.SetTargetTransform( CameraPos );
				camera.ResetTransform();
				
				raceCamera_ = camera;
			}
			
			if ( ballController_ != null ){
				ballController_.InitializedRace();
			}
			if ( figureController_ != null ){
				figureController_.InitializedRace( raceSetting );
			}

			CleanInitialize();

			// Position comes from the stage, while rotation and scale come from the race preset.
			transform.localPosition = stageManager.FirstPosition;
			transform.localRotation = Quaternion.Euler( RaceStatingRocate.rotate );
			transform.localScale = RaceStatingRocate.scale;
			
			{
				// SweepTest casts the ball's Rigidbody colliders downward. On a hit, the root is
				// lowered by the hit distance so the ball rests on the surface; for example, a
				// ball 0.3 above ground moves the root down 0.3.
				var ballRigidBody = Ball.GetComponent< Rigidbody >();
				
				RaycastHit	hit;
				
				if ( ballRigidBody != null && ballRigidBody.SweepTest( Vector3.down, out hit ) ){
					transform.localPosition += new Vector3( 0.0f, -hit.distance, 0.0f );
				}
			}

			// Stops any wind left on the ball and clears the screen and rider effects before the
			// new map is set.
			InterruptGimmickWind();

			SetMaptip( stageManager.CurrentMaptip );

			state_.SetState( MasterState.wait );
		}

		// ==================================================
		// 走り出し.
		public void StartRun(){
			if ( ballController_ != null ){
				ballController_.StartRun();
			}
			if ( figureController_ != null ){
				figureController_.StartRun();
			}

			state_.SetState( MasterState.run );
		}

		// ==================================================
		// 待機状態.
		public void SetWait() {
			if ( ballController_ != null ) {
				ballController_.SetWait();
			}
			if ( figureController_ != null ) {
				figureController_.SetWait();
			}

			state_.SetState( MasterState.wait );
		}

		// ==================================================
		// ゴール通過時のインゲーム終了演出へ遷移.
		public void IngameFinish(){
			// 走りを終了.
			if ( ballController_ != null ){
				// Only ends the ball's dash; state_ is left as it is.
				ballController_.DashEnd();
			}
		}

		/// <summary>
		/// Disables rider input and saves the current route line; OnGameover later moves the unit
		/// there through TransferGameoverPoint.
		/// </summary>
		public void IngameFailedFinish(){
			// 走りを終了.
			if ( figureController_ != null ){
				figureController_.SetEnableInput( false );
			}
			
			// ゲームオーバーの場所を記録しておく.
			gameoverPoint_ = currentRouteLine_;
		}

		// ゲームクリア.
		public void OnGameClear(){
			if ( ballController_ != null ){
				ballController_.OnGameClear();
			}

			// カメラ演出系.
			if ( raceCamera_ != null ){
				raceCamera_.OnGameClear();
			}
		}

		// ==================================================

		// ゲームオーバー開始.
		public void OnGameover(){
			// 障害物・破棄岩が当たっているかのカウントを初期化.
			bushCount_ = 0;
			// Order matters here. Timers and effects are cleared and the unit is moved to the
			// saved point before the controllers react, and state_ becomes gameover last. From
			// then on, that state blocks visibility changes and every handler that checks it.
			wallCount_ = 0;

			ClearInvincibleTime();
			ClearPullItemTime();
			ClearGimmickPoisonScreen();
			ClearGimmickSplash();
			ClearGimmickCrossWind();

			TransferGameoverPoint();
			
			if ( ballController_ != null ){
				ballController_.OnGameover();
			}
			if ( figureController_ != null ){
				figureController_.OnGameover();
			}

			state_.SetState( MasterState.gameover );
		}

		// コンティニュー.
		public void OnContinue(){
			// The transfer runs first so continuedPoint holds the new position that StateReturnRun
			// measures from.
			TransferContinuePoint();

			if ( ballController_ != null ){
				ballController_.OnContinue();
			}
			if ( figureController_ != null ){
				figureController_.OnContinue();
			}

			// returnRun is set before OnSelfDash, because OnSelfDash dashes only in run or
			// returnRun.
			state_.SetState( MasterState.returnRun );
			
			OnSelfDash();
		}

		public void SetMaptip(MaptipCommon maptip){
			// Clearing oldRouteLine_ keeps SearchRoute's fallback and the next mileage delta from
			// using a segment of the previous map.
			maptip_ = maptip;
			oldRouteLine_ = RouteLine.identity;
		}

		// ==================================================
		/// ボールのゴロゴロ回転操作.
		public void SetTurnPowerY( float turn, bool touchEnded )
		{
			// Both controllers get the same turn value; this requires both to have been found in
			// Awake.
			figureController_.SetInput( turn );
			ballController_.SetInput( turn, touchEnded );
		}

		// ----------
		// 前後操作
		public void SetMoveHalfOffset( float halfOffset ){
			ballController_.SetMoveHalfOffset( halfOffset );
		}
		public void ResetMoveHalfOffset(){
			ballController_.ResetMoveHalfOffset();
		}
		
		// ==================================================
		// プレビューのボール回転.
		public void BallPreviewRoll( Vector3 angle ){
			// Stores one frame of swipe input; StateBallSelect reads it and resets it every frame.
			previewInputRotate_ = angle;
			previewTouch = true;
		}

		public Transform GetCameraPos()
		{
			return CameraPos;
		}

		public void CorrectOrigin( ref Vector3 diff )
		{
			// Moves the stored segment endpoints, the ball and the rider by diff so route tracking
			// continues after the world is shifted. progressProject is an offset from back, so it
			// needs no shift.
			oldRouteLine_.back += diff;
			oldRouteLine_.front += diff;
			currentRouteLine_.back += diff;
			currentRouteLine_.front += diff;

			ballController_.CorrectOrigin( ref diff );

			figureController_.gameObject.transform.position += diff;
		}

		// ==================================================
		// 障害物へのコリジョン処理.
		// rigidbody.
		public void OnCollisionWallEnter( MaptipCollisionRouteWall maptip, Collision collision )
		{
			if ( state_.IsState( MasterState.gameover ) )
			{
				return;
			}
			// The rider reacts at the first contact point, and each enter adds one barricade hit
			// to the race status.
			wallCount_ ++;

			if ( figureController_ != null ) {
				figureController_.OnWallEnter( collision.contacts[ 0 ].point );
			}


			RaceData.RaceStatus status = Singleton< RaceData >.Instance.Status;
			status.HitBarricadeNum ++;
		}

		public void OnCollisionWallStay( MaptipCollisionRouteWall maptip, Collision collision )
		{
			if ( state_.IsState( MasterState.gameover ) )
			{
				return;
			}

			if ( figureController_ != null ) {
				figureController_.OnWallStay( collision.contacts[ 0 ].point );
			}
		}

		public void OnCollisionWallExit( MaptipCollisionRouteWall maptip, Collision collision )
		{
			if ( state_.IsState( MasterState.gameover ) )
			{
				return;
			}
			// Clamping at zero covers an exit that arrives after OnGameover or CleanInitialize has
			// reset the count.
			wallCount_ -= 1;

			if ( wallCount_ <= 0 ) {

				wallCount_ = 0;

				if ( figureController_ != null ) {
					figureController_.OnWallExit();
				}
			}

		}

		// 草・ツタへのコリジョン処理.
		// box collider.
		public void OnCollisionBushEnter( MaptipCollisionBush maptip, Collision collision )
		{
			if ( state_.IsState( MasterState.gameover ) )
			{
				return;
			}
			// OnSlowEnter also raises this count, so grass colliders and slow areas are counted
			// together.
			bushCount_ += 1;

			if ( ballController_ != null ) {
				ballController_.OnBushEnter( maptip.BushData );
			}
			if ( figureController_ != null )
			{
				figureController_.OnBushEnter();
			}
		}

		public void OnCollisionBushExit( MaptipCollisionBush maptip, Collision collision )
		{
			if ( state_.IsState( MasterState.gameover ) )
			{
				return;
			}
			// maptip and collision are not read here, which lets OnSlowExit call this with nulls.
			bushCount_ -= 1;

			if ( bushCount_ <= 0 ) {

				bushCount_ = 0;

				if ( ballController_ != null ) {
					ballController_.OnBushExit();
				}
				if ( figureController_ != null ) {
					figureController_.OnBushExit();
				}
			}

		}
		// ==================================================
		// スタート.
		void Awake(){

			// Registers this component with SendMessageManager under each handler method's name;
			// the strings must match the method names below.
			SendMessageManager.Instance.AddReceiver( this, "OnDashCollision" );				// ダッシュ.
			SendMessageManager.Instance.AddReceiver( this, "OnPoisonCollision" );			// 毒.
			SendMessageManager.Instance.AddReceiver( this, "OnStopCollision" );				// 停止.
			SendMessageManager.Instance.AddReceiver( this, "OnBigCollision" );				// 巨大化.
			SendMessageManager.Instance.AddReceiver( this, "OnSlowEnter" );					// 減速影響エリア侵入.
			SendMessageManager.Instance.AddReceiver( this, "OnSlowExit" );					// 減速影響エリア脱出.
			SendMessageManager.Instance.AddReceiver( this, "OnCoinEnter" );					// コインの取得.

			SendMessageManager.Instance.AddReceiver( this, "OnGimmickAttack" );				// ギミック当たり＆死亡発生.
			SendMessageManager.Instance.AddReceiver( this, "OnGimmickPoisonMist" );			// ギミック/毒沼 				UI&エフェクト演出.
			SendMessageManager.Instance.AddReceiver( this, "OnGimmickCouldron" );			// ギミック/キメラの大釜の毒	UI&エフェクト演出.
			SendMessageManager.Instance.AddReceiver( this, "OnGimmickCrossWind" );			// ギミック/魔法の風			UI&エフェクト演出.
			
			// ----------
			ballController_ = Ball.GetComponent< BallController >() ;
			if ( ballController_ != null ) {
				ballController_.SetCharacter( Character.transform );
				ballController_.SetBallParam( BallParam );
				ballController_.SetMaster( this );
				
				// The pull collider is the ball's child named "PullItem", the same name
				// IsPullItemCollider checks.
				pullItemCollider_ = ballController_.transform.FindChild( "PullItem" ).GetComponent< SphereCollider >();
			}

			rideFigure_ = Character.GetComponent< RideOnBall >();
			figureController_ = Character.GetComponent< FigureController >() ;
			if ( figureController_ != null ) {
				figureController_.SetCharacterParam( CharacterParam );
				figureController_.SetMaster( this );
			}

			masterAnimator_ = GetComponent< Animator >();
		}

		// ==================================================
		// アップデート.
		void Update(){

			// 経路更新.
			UpdateRouteTrace();

			// Route tracing above runs in every state before this dispatch, so each handler works
			// with this frame's segment.
			switch ( state_.GetState() ){
				case MasterState.wait:
					StateWait();
					break;
				case MasterState.run:
					StateRun();
					break;
				case MasterState.giantMotion:
					StateGiantMotion();
					break;
				case MasterState.resumeMotion:
					StateResumeMotion();
					break;
				case MasterState.gameover:
					StateGameover();
					break;
				case MasterState.returnRun:
					StateReturnRun();
					break;
				case MasterState.ballSelect:
					StateBallSelect();
					break;
			}
		}

		// ==================================================
		// 待機状態.
		private void StateWait(){
		}
		// ==================================================
		// 走行状態中.
		private void StateRun(){
			// Only run, giantMotion and resumeMotion add mileage and count down the invincible and
			// pull-item timers; in wait, returnRun, gameover and ballSelect these values stay
			// frozen.
			UpdateProgress();
			UpdateInvincibleTime();
			UpdatePullItemTime();
		}

		// ----------
		private void StateGiantMotion(){
			UpdateProgress();
			UpdateInvincibleTime();
			UpdatePullItemTime();
			
			// Mode 0 runs for one frame to reset the counter and fix giantHeight, mode 1 grows
			// past the target size, and mode 2 settles back to it.
			switch ( state_.GetStateMode() ) {
				case 0:
					giantMotionCount_ = 0.0f;

					giantHeight = giantScale_.y * 0.5f;
					
					state_.SetStateMode( 1 );
					break;

				case 1:
					giantMotionCount_ += TimeManager.DeltaTime;

					{
						// t goes from 0 to 1 over giantMotionTime_, and the weight is t times sin²
						// of t·π/2. At 0.1 s of 0.2, t is 0.5, sin(π/4)² is 0.5 and the weight is
						// 0.25, so with the defaults the scale is 1 + 1.4·0.25 = 1.35.
						// Vector3.Lerp clamps the weight, so an overshooting last frame stops at
						// giantOverScale.
						float t = giantMotionCount_ / giantMotionTime_;
						float easing = Mathf.Sin( t * Mathf.PI * 0.5f );
					
						Ball.transform.localScale = Vector3.Lerp( normalScale_, giantOverScale, t * easing * easing );

						// Passes the current Y scale to the ball controller on every frame of the
						// animation.
						ballController_.DashBallOffsetScale = Ball.transform.localScale.y;
					}

					if ( rideFigure_ != null ){
						// Raises the rider at giantHeight divided by giantMotionTime_ per second;
						// with the defaults that is 1.0/0.2 = 5 units per second, about 1.0 over
						// the phase.
						rideFigure_.giantOffset.y += giantHeight * TimeManager.DeltaTime / giantMotionTime_;
					}

					if ( giantMotionCount_ >= giantMotionTime_ ) {
						giantMotionCount_ = 0.0f;

						state_.SetStateMode( 2 );
					}
					break;

				case 2:
					giantMotionCount_ += TimeManager.DeltaTime;
					
					{
						// Eases from giantOverScale down to giantScale_ over resumeMotionTime,
						// giving the overshoot and settle, then returns to run.
						float t = giantMotionCount_ / resumeMotionTime;
						float easing = Mathf.Sin( t * Mathf.PI * 0.5f );
					
						Ball.transform.localScale = Vector3.Lerp( giantOverScale, giantScale_, t * easing * easing );

						ballController_.DashBallOffsetScale = Ball.transform.localScale.y;
					}
					
					if ( giantMotionCount_ >= resumeMotionTime ) {
						giantMotionCount_ = 0.0f;

						state_.SetState( MasterState.run );
					}
					break;
			}
		}

		private void StateResumeMotion(){
			UpdateProgress();
			UpdateInvincibleTime();
			UpdatePullItemTime();
			
			switch ( state_.GetStateMode() ) {
				case 0:
					giantMotionCount_ = 0.0f;

					state_.SetStateMode( 1 );
					break;

				case 1:
					giantMotionCount_ += TimeManager.DeltaTime;
					
					// Shrinking is linear over giantMotionTime_ and lowers the rider at the same
					// rate growth raised it.
					Ball.transform.localScale = Vector3.Lerp( giantScale_, normalScale_, giantMotionCount_ / giantMotionTime_ );

					ballController_.DashBallOffsetScale = Ball.transform.localScale.y;

					if ( rideFigure_ != null ) {
						rideFigure_.giantOffset.y -= giantHeight * TimeManager.DeltaTime / giantMotionTime_;
					}

					if ( giantMotionCount_ >= giantMotionTime_ ) {
						// Snaps offset and scale to exact end values, because per-frame steps need
						// not add up to exactly giantHeight.
						rideFigure_.giantOffset.y = 0.0f;
						Ball.transform.localScale = normalScale_;

						ballController_.DashBallOffsetScale = Ball.transform.localScale.y;
						
						giantMotionCount_ = 0.0f;

						state_.SetState( MasterState.run );
					}
					break;
			}
		}

		private void StateGameover(){
		}

		private void StateReturnRun(){
			if ( Ball == null ){
				return;
			}
			
			// Returns to run once the ball is farther from continuedPoint than the offset length;
			// with offset (0,0,5) that is after 5 units of travel.
			var	distance = Vector3.Distance( Ball.transform.position, continuedPoint );

			if ( distance > ContinuedStartPoint.magnitude ){

				if ( figureController_ != null ){
					figureController_.FinishContinue();
				}
				
				state_.SetState( MasterState.run );
			}
		}

		private void StateBallSelect(){
			switch ( state_.GetStateMode() ) {
				case 0: { // 微振動.
						// Idle spin of 1 degree per frame about local Y, so its speed follows the
						// frame rate.
						Quaternion rotation = Quaternion.Euler( 0.0f, 1.0f, 0.0f );
						Ball.transform.localRotation *= rotation;
						
						if ( previewTouch ){
							state_.SetStateMode( 1 );
						}
					}
					break;

				case 1: { // スワイプで動かしている時
						if ( previewInputRotate_.x != Mathf.Infinity ){
							// The swipe vector is first expressed in the ball's local frame, then
							// turned into an Euler rotation and appended. It is also saved as the
							// momentum used after release.
							Quaternion rotation = Quaternion.Euler( Quaternion.Inverse( Ball.transform.localRotation ) * previewInputRotate_ );
							
							Ball.transform.localRotation *= rotation;

							previewInputMoment_ = previewInputRotate_;
						}
					
						if ( !previewTouch ){
							state_.SetStateMode( 2 );

							previewReleaseCount_ = 0.0f;
						}
					}
					break;
					
				case 2: { // 指を離したので見せる時間.
						previewReleaseCount_ += TimeManager.DeltaTime;

						// For previewWaitTime_ seconds after release, the ball keeps spinning
						// while the momentum shrinks by 5% per frame; after 20 frames it is about
						// 0.36 of the last swipe. A new touch goes back to mode 1.
						if ( previewReleaseCount_ > previewWaitTime_ ){
							state_.SetStateMode( 3 );

							previewReleaseCount_ = 0.0f;
						}else{

							if ( previewTouch ){
								state_.SetStateMode( 1 );
							}else{
								Quaternion rotation = Quaternion.Euler( Quaternion.Inverse( Ball.transform.localRotation ) * previewInputMoment_ );
							
								// If any quaternion component is NaN, this frame skips both the
								// rotation and the decay.
								if ( !float.IsNaN( rotation.x ) && !float.IsNaN( rotation.y ) &&
									 !float.IsNaN( rotation.z ) && !float.IsNaN( rotation.w ) ){
									Ball.transform.localRotation *= rotation;

									previewInputMoment_ *= 0.95f;
								}
							}
						}
					}
					break;

				case 3: { // 補正:ボールのローカル回転を無回転に補正する.
						previewReleaseCount_ += TimeManager.DeltaTime;

						if ( previewReleaseCount_ > previewReturnDefaultTime_ ){
							state_.SetStateMode( 0 );
						}
						else{
							if ( previewTouch ){
								state_.SetStateMode( 1 );
							}else{
								// Slerps from the current rotation with a weight that grows with
								// time, so the ball nears identity as the weight approaches 1;
								// once the time passes, the idle spin resumes.
								Ball.transform.localRotation = Quaternion.Slerp( Ball.transform.localRotation, Quaternion.identity, previewReleaseCount_ / previewReturnDefaultTime_ );
							}
						}
					}
					break;
			}
			
			// Input is cleared every frame, so BallPreviewRoll must be called each frame while
			// touching or mode 1 ends.
			previewInputRotate_ = Vector3Inf;
			previewTouch = false;

		}

		// ==================================================
		private void UpdateRouteTrace(){
			// Searches from the ball's world position and hands the result to both controllers.
			currentRouteLine_ = SearchRoute();
			if ( ballController_ != null ) {
				ballController_.SetRouteLine( currentRouteLine_ );
			}
			if ( figureController_ != null ) {
				figureController_.SetRouteLine( currentRouteLine_ );
			}
		}

		private void UpdateProgress() {
			if ( Singleton< RaceData >.Instance == null ){
				return;
			}
			
			RaceData.RaceStatus status = Singleton< RaceData >.Instance.Status;

			if ( status == null ) {
				return;
			}

			if ( !status.IsIngameFinish ) {
				// Mileage adds the change in projected distance along the segment. On a new
				// routeIndex, the rest of the old segment is added first and the old progress
				// counts as zero. For example, old length 10, old progress 8 and new progress 1
				// give 2 + 1 = 3.
				float progress = currentRouteLine_.progressProject.magnitude;
				float oldProgress = oldRouteLine_.progressProject.magnitude;

				if ( oldRouteLine_.routeIndex != currentRouteLine_.routeIndex ) {
					status.Mileage += oldRouteLine_.direction.magnitude - oldRouteLine_.progressProject.magnitude;
					oldProgress = 0.0f;
				}
				status.Mileage += progress - oldProgress;

				status.CalcScore();
			}

			// Stored even while mileage is frozen, so the next delta starts from the current
			// position.
			oldRouteLine_ = currentRouteLine_;
		}

		private RouteLine SearchRoute() {
			return SearchRoute( Ball.transform.position );
		}

		public RouteLine SearchRoute( Vector3 position ) {

			// Without a map the result is an all-zero line.
			if ( maptip_ == null ) {
				return new RouteLine();
			}

			RouteLine route = new RouteLine();

			// 一直線にした経路上にいるかどうかを求める.
			float distance = Mathf.Infinity;
			bool find = false;
			// Scans every segment of every route; a list of n points gives n − 1 segments, so a
			// list with fewer than two points adds none.
			foreach ( MaptipCommon.RouteInfo info in maptip_.Route ) {
				for ( int i=0 ; i<info.Route.Count-1 ; ++i ) {
					Vector3 back = info.Route[ i ].transform.position;
					Vector3 front = info.Route[ i+1 ].transform.position;
					Vector3 segment = ( front - back );
					Vector3 centerPoint = Vector3.Lerp( back, front, 0.5f );
					Vector3 progressProject = Vector3.Project( position - back, segment );

					// A segment qualifies when the projection is no longer than the segment, and
					// among those the one with the nearest midpoint wins. Example: back (0,0,0),
					// front (10,0,0) and ball (4,2,0) give projection (4,0,0), 16 ≤ 100, and
					// midpoint distance √5 ≈ 2.24. Only lengths are compared, so a point behind
					// back within one segment length also qualifies.
					if ( segment.sqrMagnitude >= (progressProject).sqrMagnitude &&
							 Vector3.Distance( centerPoint, position ) < distance ) {
						route.back = back;
						route.front = front;
						route.progressProject = progressProject;
						// routeIndex is i within this list, so segments from different lists can
						// share an index.
						route.routeIndex = i;

						distance = Vector3.Distance( centerPoint, position );
						find = true;
					}
				}
			}

			// When no segment qualifies, the previous line is kept instead of falling back to
			// zeros.
			if ( !find ) {
				route = oldRouteLine_;
			}

			return route;
		}

		/// <summary>
		/// Puts the ball at the root's local origin with no rotation and turns the rider straight
		/// ahead; InitializedLocate and CleanInitialize call this before moving the root.
		/// </summary>
		private void InitCharacterPosition(){
			// キャラクターの位置調整.
			Ball.transform.localPosition = Vector3.zero;
			Ball.transform.localRotation = Quaternion.identity;

			Character.transform.localRotation = Quaternion.identity;	// レースが開始されるときに正しい角度に戻す.
		}

		// ==================================================
		// ダッシュ.
		private void OnDashCollision( SendMessageManager.Param param ){
			if ( state_.IsState( MasterState.gameover ) ){
				return;
			}
			
			// The dash is taken only when the ball allows it. The message data must carry a bool
			// under "pullItem", and each accepted pickup adds one to ItemBoostNum.
			if ( !ballController_.IsEnableDash() ){
				return;
			}

			ballController_.OnDashEnter( param );
			figureController_.OnDashEnter( (bool)param.Data[ "pullItem" ] );

			RaceData.RaceStatus status = Singleton< RaceData >.Instance.Status;
			status.ItemBoostNum++;
		}

		// 自前ダッシュ.
		public bool OnSelfDash(){

			// Returns false without dashing outside run and returnRun or when the ball refuses a
			// dash; true means the dash started with DashParam_.
			if ( ( !state_.IsState( MasterState.run ) &&
				   !state_.IsState( MasterState.returnRun ) ) ||
				 !ballController_.IsEnableDash() ){
					 
				return false;
			}

			if ( ballController_ != null ) {
				ballController_.OnDash( DashParam_ );
			}
			if ( figureController_ != null ) {
				figureController_.OnDashEnter( false );
			}

			return true;
		}
		
		public void OnDashEnd( bool dash ){
			if ( state_.IsState( MasterState.gameover ) ){
				return;
			}
			
			figureController_.OnDashEnd( dash );
		}

		// ==================================================
		// 毒.
		private void OnPoisonCollision( SendMessageManager.Param param ){
			if ( state_.IsState( MasterState.gameover ) ||
				 !ballController_.IsEnablePoison() ){
				return;
			}

			if ( ballController_ != null ) {
				// The message data must carry a float under "slowRate".
				ballController_.OnPoison( (float)param.Data[ "slowRate" ] );
			}
			if ( figureController_ != null ) {
				figureController_.OnPoison();
			}
		}

		public void StopPoison( bool poison){
			if ( figureController_ != null ){
				figureController_.StopPoison( poison );
			}
		}
		
		// ==================================================
		// 巨大化.
		private void OnBigCollision( SendMessageManager.Param param ){
			if ( state_.IsState( MasterState.gameover ) ){
				return;
			}
			
			if ( !ballController_.IsEnableBig() ){
				return;
			}
			
			
			// 巨大化して無くて、大きくする前のスケールに戻っている時
			if ( ballController_.IsNormal() ){
				// Growth starts only from normal size; a pickup while already large still reaches
				// both controllers but does not restart the animation.
				state_.SetState( MasterState.giantMotion );
			}
			
			ballController_.OnBigCollision( param );
			figureController_.OnBigCollision();
		}
		
		public void OnBigEnd(){
			if ( state_.IsState( MasterState.gameover ) ){
				return;
			}
			
			if ( figureController_ != null ){
				figureController_.StopBig();
			}

			// resumeMotion shrinks the ball back to normal size and then returns to run.
			state_.SetState( MasterState.resumeMotion );
		}
		
		// ==================================================
		// 停止.
		private void OnStopCollision( SendMessageManager.Param param ){
			if ( state_.IsState( MasterState.gameover ) ){
				return;
			}

			// Both controllers react, and each stop hit adds one barricade hit to the race status.
			ballController_.OnStopGimmickEnter( param );
			figureController_.OnStopGimmickEnter();

			RaceData.RaceStatus status = Singleton< RaceData >.Instance.Status;
			status.HitBarricadeNum ++;
		}

		public void OnStopGimmickEnd(){
			if ( state_.IsState( MasterState.gameover ) ){
				return;
			}

			figureController_.OnStopGimmickEnd();
		}

		// ==================================================
		// 遅い草.
		private void OnSlowEnter( SendMessageManager.Param param ){
			if ( state_.IsState( MasterState.gameover ) ){
				return;
			}
			
			// Slow areas share bushCount_ with grass colliders and add a barricade hit per entry;
			// the bush data is read from the "bushData" entry.
			bushCount_ += 1;

			ballController_.OnBushEnter( (BushDataObject)param.Data[ "bushData" ] );
			figureController_.OnSlowEnter();

			RaceData.RaceStatus status = Singleton< RaceData >.Instance.Status;
			status.HitBarricadeNum ++;
		}

		private void OnSlowExit( SendMessageManager.Param param ){
			// Goes through the bush exit path with nulls, which that method does not read, so the
			// shared counter is lowered and clamped the same way.
			OnCollisionBushExit( null, null );
		}

		// ==================================================
		// コイン.
		private void OnCoinEnter( SendMessageManager.Param param ){
			if ( state_.IsState( MasterState.gameover ) ){
				return;
			}
			
			figureController_.OnCoinEnter();
		}

		// ==================================================
		// 無敵時間.
		public void ClearInvincibleTime(){
			// Also clears the "Invincible" animator flag. SetInvincibleTime sets only the time,
			// and SetInvincibleMotion raises the flag separately.
			invincibleTime_ = 0.0f;
			ResetInvincibleMotion();
		}
		public void SetInvincibleTime( float time ){
			invincibleTime_ = time;
		}

		public void SetInvincibleMotion(){
			if ( masterAnimator_ != null ){
				masterAnimator_.SetBool( "Invincible", true );
			}
		}
		public void ResetInvincibleMotion(){
			if ( masterAnimator_ != null ){
				masterAnimator_.SetBool( "Invincible", false );
			}
		}

		public bool IsInvincible(){
			return invincibleTime_ > 0.0f;
		}

		public void UpdateInvincibleTime(){
			// Counts down by TimeManager.DeltaTime; 1.0 s lasts about 60 frames at 1/60 s, and the
			// clear runs on the frame the value reaches zero or below.
			if ( invincibleTime_ > 0.0f ){
				invincibleTime_ -= TimeManager.DeltaTime;

				if ( invincibleTime_ <= 0.0f ){
					ClearInvincibleTime();
				}
			}
		}

		// ==================================================
		// アイテム引き付け時間.
		public bool IsPullItem(){
			return pullItemTime_ > 0.0f;
		}

		public static bool IsPullItemCollider( Collider collider ){
			// These checks identify colliders by GameObject name only, so they depend on those
			// exact names.
			return collider.gameObject.name == "PullItem";
		}
		
		
		public static bool IsBallCollider( Collider collider ){
			return collider.gameObject.name == "Ball";
		}

		public static bool IsGimmickBulletCollider( Collider collider ){
			return collider.gameObject.name == "gimmick_bullet(Clone)";
		}

		public void ClearPullItemTime(){
			pullItemTime_ = 0.0f;
			
			// Disabling the collider stops item pulling at once.
			pullItemCollider_.enabled = false;
		}
		public void SetPullItemTime( float time ){
			pullItemTime_ = time;
			
			pullItemCollider_.enabled = true;
		}


		public void UpdatePullItemTime(){
			if ( pullItemTime_ > 0.0f ){
				pullItemTime_ -= TimeManager.DeltaTime;

				if ( pullItemTime_ <= 0.0f ){
					ClearPullItemTime();
				}
			}
		}

		// ==================================================
		// 現在ダッシュ中か.
		public bool IsDash(){
			if ( ballController_ != null ){
				return ballController_.IsDash();
			}
			return false;
		}

		public bool IsStop(){
			if ( ballController_ != null ){
				return ballController_.IsStop();
			}
			return false;
		}
		
		public int GetCoinDashNeedNum(){
			return CharacterParam.CoinDashNeedNum;
		}

		// クラッカー再生.
		public void PlayCrackerEffect(){

			figureController_.PlayCrackerEffect();
		}


		// ==================================================
		// ギミック当たり判定.
		public void OnGimmickAttack( SendMessageManager.ParamObject param )
		{
			ballController_.OnGimmickAttack( (GameObject)param.Data );
		}

		// ギミック毒沼.
		public void OnGimmickPoisonMist( SendMessageManager.ParamObject arg )
		{
			// arg.Data must be a GimmickPoisonMist.Param; only the screen hook is invoked, and the
			// controllers are not told.
			GimmickPoisonMist.Param param = (GimmickPoisonMist.Param)arg.Data;
			
			if ( OnGimmickPoisonScreenStart != null ){
				OnGimmickPoisonScreenStart( param.poisonTime, param.dashSpeed );
			}
		}
		public void ClearGimmickPoisonScreen( ){
			if ( OnGimmickPoisonScreenClear != null ){
				OnGimmickPoisonScreenClear();
			}
		}
		
		// ギミックキメラ.
		public void OnGimmickCouldron( SendMessageManager.ParamObject arg ){
			GimmickCouldronSwamp.Param param = (GimmickCouldronSwamp.Param)arg.Data;
			
			if ( OnGimmickSplashStart != null ){
				OnGimmickSplashStart( param.poisonTime, param.dashSpeed, param.count );
			}
		}
		
		public void ClearGimmickSplash(){
			if ( OnGimmickSplashClear != null ){
				OnGimmickSplashClear();
			}
		}

		// ギミックの風.
		public void OnGimmickCrossWind( SendMessageManager.ParamObject arg ){
			
			// 通常状態でもストップ中でもない時は何もしない.
			if ( ballController_ != null && !ballController_.IsNormal() && !ballController_.IsStop() ){
				return;
			}
			
			GimmickCrossWind.Param param = (GimmickCrossWind.Param)arg.Data;
			
			if ( OnGimmickWindStart != null ){
				OnGimmickWindStart( param.windDir, param.effectTime, param.dashEffectSpeed );
			}
			
			// After the screen hook, the rider gets the wind direction and the ball gets the whole
			// parameter object.
			figureController_.OnGimmickCrossWind( param.windDir );
			
			ballController_.OnGimmickCrossWind( param );
		}

		public void ClearGimmickCrossWind(){
			if ( OnGimmickWindClear != null ){
				OnGimmickWindClear();
			}
			
			if ( figureController_ != null ) {
				figureController_.ClearGimmickCrossWind();
				
			}
		}
		
		public void InterruptGimmickWind(){
			// Stops wind on the ball first, then clears the screen hook and the rider's wind
			// state.
			ballController_.InterruptGimmickWind();
			ClearGimmickCrossWind();
		}
		
		// ==================================================
		// 色操作.
		public void InitRenderMaterials(){
			// Rebuilt from scratch on each call from both skinned and plain mesh renderers under
			// this object; Renderer.materials returns per-renderer instances, so tinting affects
			// only this unit.
			renderMaterials.Clear();
			
			Renderer[]	renderers = GetComponentsInChildren< SkinnedMeshRenderer >();
			foreach ( var render in renderers ) {
				foreach ( var mat in render.materials ) {
					renderMaterials.Add( mat );
				}
			}

			renderers = GetComponentsInChildren< MeshRenderer >();
			foreach ( var render in renderers ) {
				foreach ( var mat in render.materials ) {
					renderMaterials.Add( mat );
				}
			}
			
			ambientColorPropertyID_ = Shader.PropertyToID( "_AmbientColor" );
		}


		// 環境色.
		public void SetAmbientColor( Color color ){
			foreach ( var mat in renderMaterials ) {
				mat.SetColor( ambientColorPropertyID_, color );
			}
		}

		public void OnTunnelEnter(){
			isTunnel = true;
			
			SetAmbientColor( tunnelColor );
		}

		public void OnTunnelExit(){
			isTunnel = false;
			// Leaving a tunnel restores white rather than the last time-slot color.
			SetAmbientColor( Color.white );
		}
		
		public void OnChangeTimeSlotColor( Color color ) {
			if ( !isTunnel ) {
				SetAmbientColor( color );
			}
		}

		public Vector3 BallPosition {
			get { return ballController_.transform.position; }
		}

		// ==================================================
		// ポーズ関連.
		public void Pause() {
            // Pauses the same six effect sounds that Resume restarts.
            AudioManager.PauseSe(AudioIndex.Se.Swoon);
            AudioManager.PauseSe(AudioIndex.Se.Bush);
            AudioManager.PauseSe(AudioIndex.Se.Hit);

            AudioManager.PauseSe( AudioIndex.Se.ChangePoison );
            AudioManager.PauseSe( AudioIndex.Se.BloomWindLoop );
            AudioManager.PauseSe( AudioIndex.Se.ChangeBig );
		}

		public void Resume() {
            AudioManager.ResumeSe(AudioIndex.Se.Swoon);
            AudioManager.ResumeSe(AudioIndex.Se.Bush);
            AudioManager.ResumeSe(AudioIndex.Se.Hit);

            AudioManager.ResumeSe( AudioIndex.Se.ChangePoison );
            AudioManager.ResumeSe( AudioIndex.Se.BloomWindLoop );
            AudioManager.ResumeSe( AudioIndex.Se.ChangeBig );
		}

		// ==================================================
		// ダッシュ更新.
		public void ReceiveDashUpdateEvent( float remainingSec ) {
			if ( figureController_ != null ) {
				figureController_.ReceiveDashUpdateEvent( remainingSec );
			}
		}

		// ==================================================
		// バカでかボール更新.
		public void ReceiveBigUpdateEvent( float remainingSec ) {
			if ( figureController_ != null ) {
				figureController_.ReceiveBigUpdateEvent( remainingSec );
			}
		}

		// ==================================================
		// スローの更新.
		public void ReceiveSlowUpdateEvent( float remainingSec ) {
			if ( figureController_ != null ) {
				figureController_.ReceiveSlowUpdateEvent( remainingSec );
			}
		}
	}
}
