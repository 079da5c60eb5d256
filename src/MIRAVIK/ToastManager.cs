/*
 * Shows one toast at a time from a FIFO queue. RequestToast enqueues a request, and Update
 * dequeues the next one only when no toast object is alive and, if a RaceController exists, it is
 * in its Ingame state. Each toast is a prefab chosen by type from toastPrefab_, placed under
 * canvas_ and started with its value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace MIRAVIK {
	public class ToastManager : SingletonMonoBehaviour<ToastManager> {
		public delegate void OnCreate();

		/// <summary>
		/// The slots of toastPrefab_.
		/// </summary>
		public enum ToastId {
			RaceTarget,
			HighScore,
			RaceLevelUp,
			BossOpening,
		}

		private GameObject toastObject_ = null;
		private Queue<ToastInfo> toastRequest_ = new Queue<ToastInfo>();
		[SerializeField]
		private GameObject[] toastPrefab_;
		[SerializeField]
		private Canvas canvas_;

		public void Clear() {
			if (toastObject_) {
				Destroy(toastObject_.gameObject);
				toastObject_ = null;
			}
			toastRequest_.Clear();
		}

		public void RequestToast(int type, int value, OnCreate aFunc) {
			toastRequest_.Enqueue(new ToastInfo(type, value, aFunc));
		}

		public void Update() {
			// Unity reports a destroyed object as null, so the next toast shows once the current
			// one has been destroyed.
			if (toastObject_ != null) {
				return;
			}
			if (toastRequest_.Count == 0) {
				return;
			}
			RaceController raceController = RaceController.Instance;
			if (raceController != null) {
				if (raceController.CurrentSceneStateId != (int)RaceController.StateId.Ingame) {
					return;
				}
			}
			ToastInfo info = toastRequest_.Dequeue();
			if (info == null) {
				return;
			}
			// A type outside toastPrefab_ yields null, so that request is dropped and the next one
			// can run on the following frame.
			toastObject_ = CreateToast(info);
		}

		/// <summary>
		/// Builds a toast immediately, bypassing the queue and the one-at-a-time check.
		/// </summary>
		public GameObject CreateToast(int type, int value, OnCreate aFunc) {
			return CreateToast(new ToastInfo(type, value, aFunc));
		}

		private GameObject CreateToast(ToastInfo info) {
			if (info.type < 0 || info.type >= toastPrefab_.Length) {
				return null;
			}
			GameObject toastObject = Instantiate(toastPrefab_[info.type]);
			toastObject.transform.SetParent(canvas_.transform, false);
			// Moved to the first sibling so it is drawn behind the canvas's other children.
			toastObject.transform.SetAsFirstSibling();
			ToastControllerBase toastController = toastObject.GetComponent<ToastControllerBase>();
			toastController.Play(info.value);            
			if (info.func != null) {
				// Runs after Play, once per created toast.
				info.func();
			}
			return toastObject;
		}

		public void RegistPrefab(int type, GameObject prefab) {
			// Only replaces an existing slot; the array size is fixed by the serialized setup.
			if (type < 0 || type >= toastPrefab_.Length) {
				return;
			}
			toastPrefab_[type] = prefab;
		}

		private class ToastInfo {
			public int type;
			public int value;
			public OnCreate func;

			public ToastInfo(int aType, int aValue, OnCreate aFunc) {
				type = aType;
				value = aValue;
				func = aFunc;
			}
		}
	}
}
