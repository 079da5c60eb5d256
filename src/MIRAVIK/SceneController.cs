/*
 * Unity base classes for a scene driven by a state machine whose states are components on the same
 * GameObject. SceneController's Start coroutine waits for asynchronous data and audio loading,
 * builds the loaded data, plays the first BGM and enables the start state. It then sets
 * SequenceManager.AllowTransition, which the scene switch waits on before fading in. Each
 * SceneState disables itself in Awake, so a state stays inactive until SetNextState enables it.
 * Switching disables the old state before enabling the new one.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace MIRAVIK {
	public abstract class SceneController : MonoBehaviour {
		/// <summary>
		/// States are keyed by the id each returns from GetId; AddState fills the table and
		/// SetNextState reads it.
		/// </summary>
		private Dictionary<int, SceneState> states_ = new Dictionary<int, SceneState>();
		private SceneState state_ = null;
		[SerializeField]
		private int startStateId_ = 0;
		private AudioResources audioResource_ = null;

		public abstract int SceneIndex { get; }

		protected SceneController() {
		}

		public SceneState CurrentSceneState {
			get { return state_; }
		}

		public int CurrentSceneStateId {
			// Yields 0 before any state has been entered, the same value a state with id 0 would
			// give.
			get { return state_ != null ? state_.GetId() : 0; }
		}

		private void Awake() {
			// Read from the same GameObject before Initialize runs; Start polls its IsLoaded and
			// reads its BgmDatas.
			audioResource_ = GetComponent<AudioResources>();
			Initialize();
		}

		System.Collections.IEnumerator Start () {
			DataManager dataManager = DataManager.Instance;
			// Without a DataManager the whole wait, including the audio check, is skipped and
			// setup goes straight to the BGM and the start state.
			if (dataManager) {
				// データを非同期で読み込み開始要求を実行
				RequestLoadAsync(dataManager);
				// 非同期読み込み終了待機
				while (dataManager.Loading || audioResource_.IsLoaded() == false || IsLoaded() == false) {
					yield return 0;
				}
				// 非同期で読み込んだデータの実体化
				SetupData(dataManager);
			}
			// BGM再生
			if (audioResource_.BgmDatas.Length > 0) {
				// Only the first BGM entry is played automatically.
				AudioManager.PlayBgm(audioResource_.BgmDatas[0].BgmIndex, 0);
			}

			// Throws KeyNotFoundException if no state with this id was registered through
			// AddState, for example in Initialize.
			SetNextState(startStateId_);
			StartController();

			SequenceManager sequenceManager = SequenceManager.Instance;
			// Setting this releases SequenceManager's SwitchSceneProcess, which waits on
			// AllowTransition before fading the screen back in.
			if (sequenceManager) {
				// 遷移開始許可
				sequenceManager.AllowTransition = true;
			}
			yield return null;
		}

		private void Update() {
			UpdateController();
		}

		private void OnDestroy() {
			if (AudioManager.ExistInstance()) {
				AudioManager.Instance.ReleaseClip();
			}
			OnDestroyController();
		}

		/// <summary>
		/// Controller生成時の初期化処理
		/// </summary>
		protected virtual void Initialize() {
		}

		/// <summary>
		/// Dataの非同期読み込み開始要求
		/// </summary>
		/// <param name="dataManager">Data読み込み先のDataManager</param>
		protected virtual void RequestLoadAsync(DataManager dataManager) {
		}

		/// <summary>
		/// Dataの非同期読み込み終了の検査
		/// </summary>
		/// <returns>読み込み終了ならtrue、読み込み途中ならfalse</returns>
		protected virtual bool IsLoaded() {
			return true;
		}

		/// <summary>
		/// 非同期で簿読み込んだデータの実体化
		/// </summary>
		/// <param name="dataManager">Data読み込み先のDataManager</param>
		protected virtual void SetupData(DataManager dataManager) {
		}

		protected virtual void StartController() {
		}

		protected virtual void UpdateController() {
		}

		protected virtual void OnDestroyController() {
		}

		public void SetNextState(int stateId) {
			// Unity's bool conversion is false for a missing or destroyed state, so the first call
			// only enables. Disabling first makes the old state's OnDisableState run before the
			// new state's OnEnableState.
			if (state_) {
				state_.enabled = false;
			}
			state_ = states_[stateId];
			state_.enabled = true;
		}

		public TypeState AddState<TypeState>() where TypeState : SceneState {
			// Looks up the component already attached to this GameObject rather than adding one.
			// Registering two states with the same id makes Dictionary.Add throw
			// ArgumentException.
			TypeState state = GetState<TypeState>();
			states_.Add(state.GetId(), state);
			return state;
		}

		public TypeState GetState<TypeState>() where TypeState : SceneState {
			return GetComponent<TypeState>();
		}

		public void SetStartId<TypeEnum>(TypeEnum stateId) where TypeEnum : struct, System.IComparable, System.IFormattable, System.IConvertible {
			// Converts the enum to its underlying number, e.g. a member with value 2 stores 2.
			startStateId_ = stateId.ToInt32(null);
		}

		public void SetNextScene(int sceneIndex) {
			// Stops the BGM before handing the index to SequenceManager, which may still ignore
			// the request.
			AudioManager.StopBgm(0);
			SequenceManager.SetNextScene(sceneIndex);
		}
	}

	public abstract class SceneState : MonoBehaviour {
		private SceneController controller_ = null;

		protected SceneState() {
		}
		protected SceneController Controller {
			get { return controller_; }
		}

		/// <summary>
		/// ステートの識別子を取得
		/// </summary>
		/// <returns>ステートの識別子</returns>
		public abstract int GetId();

		private void Awake() {
			// Expects the controller to sit on the same GameObject as the state.
			controller_ = GetComponent<SceneController>();
			InitializeState();
			enabled = false;
		}

		private void OnEnable() {
			OnEnableState();
		}

		private void Update() {
			UpdateState();
		}

		private void OnDisable() {
			OnDisableState();
		}

		private void OnDestroy() {
			OnDestroyState();
		}

		protected virtual void InitializeState() {
		}

		protected virtual void OnEnableState() {
		}

		protected virtual void UpdateState() {
		}

		protected virtual void OnDisableState() {
		}

		protected virtual void OnDestroyState() {
		}

		protected void SetNextState<TypeEnum>(TypeEnum stateId) where TypeEnum : struct, System.IComparable, System.IFormattable, System.IConvertible {
			// Uses the same enum-to-int conversion as SetStartId, so the enum values must match
			// the ids returned by GetId.
			controller_.SetNextState(stateId.ToInt32(null));
		}
	}
}
