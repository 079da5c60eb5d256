/*
 * Runs scene switches on top of a persistent root scene. SetNextScene accepts one request at a
 * time and starts SwitchSceneProcess, which fades out and unloads the current scene, then loads
 * the next one additively and makes it active. It waits for the new scene's SceneController to set
 * AllowTransition before fading back in. int.MaxValue marks "no scene" for both the pending index
 * and the current one, and input stays disabled for the whole switch.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace MIRAVIK {
	public class SequenceManager : SingletonMonoBehaviour<SequenceManager>, ISystem {
		public enum SwitchMode {
			Clear,
		}

		private SwitchMode switchMode_ = SwitchMode.Clear;
		/// <summary>
		/// Indices of loaded non-root scenes. The last entry is treated as the current scene, and
		/// Clear mode leaves only the newest one.
		/// </summary>
		private List<int> sceneIndexStack_ = new List<int>(8);
		/// <summary>
		/// int.MaxValue means no switch is pending; SetNextScene rejects new requests until the
		/// process resets it.
		/// </summary>
		private int nextSceneIndex_ = int.MaxValue;
		private int rootSceneIndex_ = int.MaxValue;
		public int RootSceneIndex { get { return rootSceneIndex_; } set { rootSceneIndex_ = value; } }

		public bool AllowTransition
		{ get; set;}

		public bool IsInitialized() {
			return CheckInstance();
		}

		IEnumerator SwitchSceneProcess() {
			// 遷移先シーンの読み込みが終わるまで画面をブラックアウト
			int currentSceneIndex = int.MaxValue;
			// On the first switch the stack is empty, so the fade-out and unload are skipped.
			if (sceneIndexStack_.Count > 0) {
				currentSceneIndex = sceneIndexStack_[sceneIndexStack_.Count - 1];
			}

			InputManager.Enabled = false;

			DataManager dataManager = DataManager.Instance;
			if (currentSceneIndex != int.MaxValue) {
				// 今のシーン表示隠去
				ApplicationManager.ShowTransition();
				while (ApplicationManager.IsTransitionAnimating()) {
					yield return 0;
				}

				// RootシーンをActiveで読み込んでおき、UnloadしてもActiveのシーンがなくならないようにする
				string rootName = SceneIndex.GetName(RootSceneIndex);
				Scene rootScene = SceneManager.GetSceneByName(rootName);
				SceneManager.SetActiveScene(rootScene);
				SceneManager.UnloadScene(currentSceneIndex);
				if (dataManager) {
					dataManager.UnloadCurrentSceneData();
				}
			}

			// Cleared before loading so that a true left over from the previous scene cannot
			// release the wait below early.
			AllowTransition = false;
			// 次のシーンへ遷移処理の開始
			if (dataManager) {
				dataManager.CurrentSceneIndex = nextSceneIndex_;
			}
			AsyncOperation operation = SceneManager.LoadSceneAsync(nextSceneIndex_, LoadSceneMode.Additive);
			// With activation held back, Unity stops progress at 0.9 once loading is done.
			// Activation is then allowed and isDone is awaited.
			operation.allowSceneActivation = false;

			// シーン読み込みの終了を待機
			while (operation.progress < 0.9f) {
				yield return 0;
			}

			operation.allowSceneActivation = true;

			while (operation.isDone == false) {
				yield return 0;
			}

			// 読み込んだシーンをActiveにする
			Scene nextScene = SceneManager.GetSceneByName(SceneIndex.GetName(nextSceneIndex_));
			SceneManager.SetActiveScene(nextScene);

			switch (switchMode_) {
				case SwitchMode.Clear:
					sceneIndexStack_.Clear();
					break;
			}

			sceneIndexStack_.Add(nextSceneIndex_);
			// From here a new SetNextScene request is accepted, even though the fade-in below has
			// not finished.
			nextSceneIndex_ = int.MaxValue;

			// SceneControllerの読み込み終了待機
			while (AllowTransition == false) {
				yield return 0;
			}
			// 遷移後のシーン表示再開
			ApplicationManager.HideTransition();
			while (ApplicationManager.IsTransitionAnimating()) {
				yield return 0;
			}

			// シーン開始時は入力を禁止しておき、表示再開が終わったら入力許可する
			InputManager.Enabled = true;

			yield return null;
		}

		public static void SetNextScene(int sceneIndex) {
			if (SequenceManager.Instance == false) {
				return;
			}
			// 遷移先がrootと同じなら遷移しない
			if (sceneIndex == SequenceManager.Instance.RootSceneIndex) {
				return;
			}
			// 次のシーン番号がデフォルトではないなら遷移しない
			if (SequenceManager.Instance.nextSceneIndex_ != int.MaxValue) {
				return;
			}
			// 遷移処理を開始する
			SequenceManager.Instance.nextSceneIndex_ = sceneIndex;
			SequenceManager.Instance.switchMode_ = SwitchMode.Clear;
			SequenceManager.Instance.StartCoroutine(SequenceManager.Instance.SwitchSceneProcess());
		}
	}
}
