/*
 * Wraps Unity Ads rewarded video. Start initializes the SDK with the Android game id, and Play
 * shows the ad while a coroutine turns the SDK's result callback into one of three optional
 * actions. The callback only sets shared fields, which the coroutine picks up on a later frame.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

namespace MIRAVIK {
	public class UnityAdsManager : SingletonMonoBehaviour<UnityAdsManager>, ISystem {
		private const string rewardedZoneId = "rewardedVideo";
		
		[SerializeField]
		private string iosGameId_ = null;
		[SerializeField]
		private string androidGameId_ = null;
		private bool receivedCallback_ = false;
		private ShowResult result_;

		private void Start() {
			if (Advertisement.isSupported) {
				string gameId = androidGameId_;
				// Initialization is skipped when the id is empty, so IsReady then stays false.
				if (string.IsNullOrEmpty(gameId) == false) {
					bool testMode = false;
					Advertisement.Initialize(gameId, testMode);
				}
			}
		}

		public void Play(Action OnFinished = null, Action OnFailed = null, Action OnSkipped = null) {
			// When no ad is ready, nothing is shown and none of the actions runs.
			if (Advertisement.IsReady(rewardedZoneId)) {
				// Reset before the coroutine starts so that a flag left from an earlier ad cannot
				// release it immediately.
				receivedCallback_ = false;
				StartCoroutine(DispatchCallback(OnFinished, OnFailed, OnSkipped));
				ShowOptions option = new ShowOptions();
				Action<ShowResult> OnCallback = (result) => {
					result_ = result;
					receivedCallback_ = true;
				};

				option.resultCallback = OnCallback;
				Advertisement.Show(rewardedZoneId, option);
			}
		}

		private System.Collections.IEnumerator DispatchCallback(Action OnFinished = null, Action OnFailed = null, Action OnSkipped = null) {
			// Polls each frame until the result callback has stored result_.
			while (receivedCallback_ == false) {
				yield return null;
			}
			// Each outcome invokes only its own action, and a null action is skipped.
			switch (result_) {
				case ShowResult.Finished: if (OnFinished != null) { OnFinished(); } break;
				case ShowResult.Failed: if (OnFailed != null) { OnFailed(); } break;
				case ShowResult.Skipped: if (OnSkipped != null) { OnSkipped(); } break;
				default: break;
			}
			yield return null;
		}

		public bool IsReady() {
			if (Advertisement.isInitialized == false) {
				return false;
			}
			if (Advertisement.isSupported == false) {
				return false;
			}
			if (Advertisement.IsReady(rewardedZoneId) == false) {
				return false;
			}
			return true;
		}

		public bool IsInitialized() {
			return true;
		}
	}
}
