/*
 * Builds and streams the track as a tree of tile copies rooted at the tile the player is on
 * (first_). ReadyForStart rebuilds everything from the stage data. After that, each NextMaptip
 * call promotes the child the player entered, destroys the routes not taken, and queues the old
 * root for destruction on the following update. ReserveNextMaptip keeps the tree filled
 * PrepareDepth levels ahead and ActiveMaptipNode switches those levels on; maptipTable_ counts
 * passes and copies per tile ID for the tile scripts. The class also holds the mileage state that
 * MaptipScriptBase updates, runs the spawned colour animations, and shifts the world back toward
 * the origin. Initialize must run before ReadyForStart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace MIRAVIK
{
	public class StageManager: MonoBehaviour
	{
		/// <summary>
		/// Maptip is the stage-data prefab, which is deactivated when the table is built. Count
		/// goes up in NextMaptip each time this ID becomes the current tile. InstantiateCount goes
		/// up for each copy made.
		/// </summary>
		class MaptipTableRecord
		{
			public MaptipTableRecord(MaptipCommon maptip , int count = 0 , int instantiateCount = 0)
			{
				this.Maptip = maptip;
				this.Count = count;
				this.InstantiateCount = instantiateCount;
			}
			public MaptipCommon Maptip { get; private set; }
			public int Count { get; set;}
			public int InstantiateCount {get;set;}
		}

		/// <summary>
		/// Instance is the live copy and PlacementInstance is parented under it. For a branching
		/// node, each entry in Child starts one exit's chain; inside a chain, Child[0] is the next
		/// tile.
		/// </summary>
		class MaptipNode
		{
			public MaptipNode(int id)
			{
				MaptipID = id;
				Child = new List<MaptipNode>();
			}

			public MaptipNode(MaptipCommon maptip) : this(maptip.ID)
			{
			}

			public int MaptipID { get; private set; }
			public GameObject Placement { get; set; }
			public MaptipCommon Instance { get; set; }
			public GameObject PlacementInstance { get; set; }
			public List<MaptipNode> Child { get; private set; }
		}

		/// <summary>
		/// Trace with 3: ActiveMaptipNode activates the current tile, its children and its
		/// grandchildren, then stops.
		/// </summary>
		const int PrepareDepth = 3;
		/// <summary>
		/// When the current tile is farther than this from the world origin, LateUpdate shifts the
		/// stage back.
		/// </summary>
		const float CorrectOriginDistance = 2000.0f;

		public StageDataObject StageDataObject { get { return stageData_; } }
		StageDataObject	stageData_;

		MaptipNode first_;
		/// <summary>
		/// Throws if read before ReadyForStart, because first_ is still null.
		/// </summary>
		public MaptipCommon CurrentMaptip { get { return first_.Instance; } }

		[SerializeField()]
		GameObject stageRoot_;

		[SerializeField()]
		StageBackground background_;

		public Vector3 FirstPosition { get { return firstPosition_; } }
		[SerializeField()]
		Vector3 firstPosition_;
		
		/// <summary>
		/// Distance of the current tile from the origin; refreshed in UpdateMaptip and reset to 0
		/// after a shift.
		/// </summary>
		float currentDistance_ = 0.0f;

		/// <summary>
		/// Written by MaptipScriptBase.CheckGoal and reset to 0 in ReadyForStart.
		/// </summary>
		public double LastGoalMilage { get; set; }

		public int MaptipLevel { get; set; }

		/// <summary>
		/// Written by CheckMaptipLevelUp, and after the last level by UpdateColorAnimation, which
		/// moves it forward in ChangeTimeMilageStep steps.
		/// </summary>
		public double LastLevelUpMilage { get; set; }

		int skyboxColorPropertyID_;

		GameObject skyboxColorAnimation_;

		GameObject maptipColorAnimation_;

		/// <summary>
		/// Keyed by MaptipCommon.ID; looking up an ID that is not in the stage data throws.
		/// </summary>
		Dictionary < int , MaptipTableRecord > maptipTable_ = new Dictionary<int, MaptipTableRecord>();
		/// <summary>
		/// Holds the previous root after NextMaptip. It is destroyed at the next UpdateMaptip or
		/// ReadyForStart, so the tile just left stays in the scene for one more tile change.
		/// </summary>
		Queue < MaptipNode > deleteQueue_ = new Queue<MaptipNode>();

		/// <summary>
		/// Caches the "_Tint" property ID that the skybox colour callback writes, then sets up
		/// render settings and the background.
		/// </summary>
		public void Initialize (StageDataObject stageData)
		{
			this.stageData_ = stageData;

            this.skyboxColorPropertyID_ = Shader.PropertyToID("_Tint");

			PrepareStage();
		}

		/// <summary>
		/// Order matters: the old run is torn down, the counters are reset, and the table is
		/// rebuilt before the first node is created, because CreateMaptipNode reads the table.
		/// SetupFirstPosition needs first_'s placement, and the colour animations are left paused
		/// until ResumeColorAnimation.
		/// </summary>
		public void ReadyForStart()
		{
			DestroyColorAnimation();

			CleanDeleteQueue();
			DestroyMaptipNode(first_);
			first_ = null;

			LastGoalMilage = 0.0;

			MaptipLevel = 0;
			LastLevelUpMilage = 0.0;

			requestChangeTimeSlot_ = false;

			CreateMaptipTable();
			first_ = CreateMaptipNode(stageData_.FirstMaptip.ID);
			SetupFirstPosition();
			UpdateMaptip();
			CreateColorAnimation();
			PauseColorAnimation();
		}

		/// <summary>
		/// Throws for an ID that is not in the table.
		/// </summary>
		public int MaptipPassedCount(int maptipId)
		{
			return maptipTable_[maptipId].Count;

		}

		/// <summary>
		/// Adds the negated position of the current tile to every direct child of stageRoot_, which
		/// is where every tile copy lives. Example: current tile at (0, 0, 2100) gives an offset of
		/// (0, 0, -2100), and the offset is returned so callers can move other objects the same
		/// way.
		/// </summary>
		public Vector3 CorrectOrigin()
		{
			// 　カメラのズレだか計算上のズレだか補正する
			var offset = this.first_.Instance.transform.position * -1;

			foreach (Transform transform in stageRoot_.transform)
			{
				transform.localPosition = transform.localPosition + offset;
			}
			return offset;
		}

		/// <summary>
		/// Freezes the first Animator found in each copy by setting its speed to 0;
		/// ResumeColorAnimation sets it back to 1.
		/// </summary>
		public void PauseColorAnimation()
		{
			if(this.skyboxColorAnimation_ != null)
			{
				var animator = this.skyboxColorAnimation_.GetComponentInChildren<Animator>();
				animator.speed = 0;
			}
			if(this.maptipColorAnimation_ != null)
			{
				var animator = this.maptipColorAnimation_.GetComponentInChildren<Animator>();
				animator.speed = 0;
			}
		}

		public void ResumeColorAnimation()
		{
			if(this.skyboxColorAnimation_ != null)
			{
				var animator = this.skyboxColorAnimation_.GetComponentInChildren<Animator>();
				animator.speed = 1;
			}
			if(this.maptipColorAnimation_ != null)
			{
				var animator = this.maptipColorAnimation_.GetComponentInChildren<Animator>();
				animator.speed = 1;
			}
		}

		/// <summary>
		/// Accepts only a direct child of the current tile, compared by GameObject, and returns
		/// false with nothing changed otherwise. The child is removed from the old root before the
		/// other branches are destroyed, so its subtree survives. UpdateMaptip runs before the old
		/// root is queued, so it destroys only the root queued on the previous step.
		/// </summary>
		public bool NextMaptip (GameObject nextObject)
		{
			MaptipNode next = null;
			foreach (var node in first_.Child)
			{
				if (node.Instance.gameObject.Equals (nextObject))
				{
					next = node;
					break;
				}
			}

			if (next == null)
			{
				return false;
			}

			var oldFirst = first_;
			first_ = next;
			oldFirst.Child.Remove (next);
			maptipTable_[first_.MaptipID].Count++;
			UpdateMaptip ();

            oldFirst.Instance.ExitMaptip();
            first_.Instance.EnterMaptip();
            foreach (var child in oldFirst.Child)
			{
				DestroyMaptipNode(child);
			}
			deleteQueue_.Enqueue(oldFirst);

			return true;
		}

		/// <summary>
		/// Flat ambient mode makes RenderSettings.ambientLight, which the tile colour callback
		/// sets, light the scene as a single colour. The skybox is copied so that SetColor changes
		/// the copy and not the asset.
		/// </summary>
		void PrepareStage()
		{
			RenderSettings.ambientMode = AmbientMode.Flat;
			if (stageData_.Skybox != null)
			{
				// Skybox.material が非推奨になったので、ゲーム中に使用するSkyboxはインスタンスを Clone() するとかで用意してくだされ
				RenderSettings.skybox = new Material(stageData_.Skybox);
			}
			if (background_ != null && stageData_.Background != null)
			{
				var background = GameObject.Instantiate(stageData_.Background);
				background.transform.SetParent(background_.transform);
			}
		}

		/// <summary>
		/// Spawns each colour animation under this object. Every LateUpdate, the skybox copy's
		/// Color goes into the skybox "_Tint", and the tile copy's Color goes into the ambient
		/// light and the character controller. Both copies forward time-slot changes to
		/// RaceEventRaceiver.
		/// </summary>
		void CreateColorAnimation ()
		{
			if (stageData_.SkyboxColorAnimation != null)
			{
				var copy = GameObject.Instantiate(stageData_.SkyboxColorAnimation.gameObject);
				copy.transform.SetParent(this.gameObject.transform);
				var colorAnimation = copy.GetComponent < StageColorAnimation >();
				colorAnimation.OnLateUpdate += (StageColorAnimation o) =>
				{
					RenderSettings.skybox.SetColor(this.skyboxColorPropertyID_ , o.Color);
				};
				colorAnimation.OnChangeTimeSlot += (timeSlot , fadeOutSec , fadeInSec) =>
				{
					RaceController.Instance.RaceEventRaceiver.ChangeTimeSlot(timeSlot , fadeOutSec , fadeInSec);
				};
				this.skyboxColorAnimation_ = copy;
			}
			if (stageData_.MaptipColorAnimation != null)
			{
				var copy = GameObject.Instantiate(stageData_.MaptipColorAnimation.gameObject);
				copy.transform.SetParent(this.gameObject.transform);
				var colorAnimation = copy.GetComponent < StageColorAnimation >();
				colorAnimation.OnLateUpdate += (StageColorAnimation o) =>
				{
					RenderSettings.ambientLight = o.Color;
					OnChangeTimeSlotColor(o.Color);
				};
				colorAnimation.OnChangeTimeSlot += (timeSlot , fadeOutSec , fadeInSec) =>
				{
					RaceController.Instance.RaceEventRaceiver.ChangeTimeSlot(timeSlot , fadeOutSec , fadeInSec);
				};
				this.maptipColorAnimation_ = copy;
			}
		}

		void DestroyColorAnimation ()
		{
			if(this.skyboxColorAnimation_ != null)
			{
				GameObject.Destroy(this.skyboxColorAnimation_);
				this.skyboxColorAnimation_ = null;
			}
			if(this.maptipColorAnimation_ != null)
			{
				GameObject.Destroy(this.maptipColorAnimation_);
				this.maptipColorAnimation_ = null;
			}
		}

		/// <summary>
		/// Deactivates every stage-data prefab and adds it under its ID; a repeated ID makes
		/// Dictionary.Add throw.
		/// </summary>
		void CreateMaptipTable ()
		{
			maptipTable_.Clear();
			foreach (var maptip in stageData_.Maptips)
			{
				maptip.gameObject.SetActive(false);
				maptipTable_.Add(maptip.ID , new MaptipTableRecord(maptip, 0));
			}
		}

		/// <summary>
		/// Keeps the inspector value of firstPosition_ when the first tile has no placement, or
		/// when that placement has no direct child named "start_point".
		/// </summary>
		void SetupFirstPosition ()
		{
			var placementInstance = first_.PlacementInstance;
			if (placementInstance == null)
			{
				return;
			}

			var startPoint = placementInstance.transform.FindChild("start_point"); 
			if (startPoint == null)
			{ 
				return;
			}

			firstPosition_ = startPoint.position;
		}

		/// <summary>
		/// Clears the queued old root first. It also activates the current tile even when it lies
		/// past the activation depth.
		/// </summary>
		void UpdateMaptip ()
		{
			CleanDeleteQueue();
			if (first_ == null)
			{
				return;
			}

			if (first_.Instance.gameObject.activeSelf == false)
			{
				first_.Instance.gameObject.SetActive (true);
			}
			ReserveNextMaptip (first_ , PrepareDepth);
			ActiveMaptipNode (first_ , PrepareDepth);
			currentDistance_ = first_.Instance.transform.position.magnitude;
		}

		/// <summary>
		/// Decrements before the check, so a depth of N activates N levels. Deeper nodes stay
		/// inactive from creation until a later call reaches them.
		/// </summary>
		void ActiveMaptipNode (MaptipNode node, int depth)
		{
			if ((depth = depth - 1) < 0)
			{
				return;
			}

			node.Instance.gameObject.SetActive (true);
			if (node.PlacementInstance != null)
			{
				node.PlacementInstance.SetActive (true);
			}
			foreach (var child in node.Child)
			{
				ActiveMaptipNode (child , depth);
			}
		}

		void CleanDeleteQueue ()
		{
			while (deleteQueue_.Count > 0)
			{
				DestroyMaptipNode(deleteQueue_.Dequeue());
			}
		}

		/// <summary>
		/// Destroying Instance's GameObject also removes its PlacementInstance, which is parented
		/// under it. Calling this on a node whose Instance is already null only clears its
		/// children.
		/// </summary>
		void DestroyMaptipNode (MaptipNode node)
		{
			if (node == null)
			{
				return;
			}

			if (node.Instance != null)
			{
				GameObject.Destroy(node.Instance.gameObject);
				node.Instance = null;
				node.PlacementInstance = null;
			}

			foreach (var child in node.Child)
			{
				DestroyMaptipNode(child);
			}
			node.Child.Clear();
		}

		/// <summary>
		/// Creates an inactive copy under stageRoot_. connectNode is the previous tile's exit
		/// transform, or null for the first tile. InstantiateCount is incremented before
		/// GetPlacementData, so the first copy of an ID passes 1. The placement copy is reset to
		/// local zero so it sits on the tile's origin.
		/// </summary>
		MaptipNode CreateMaptipNode (int id, MaptipCommon backMaptip = null, Transform connectNode = null)
		{
			var node = new MaptipNode(id);

			var copy = UnityEngine.GameObject.Instantiate(maptipTable_[id].Maptip.gameObject);
			maptipTable_[id].InstantiateCount++;
			copy.SetActive(false);
			copy.transform.SetParent(stageRoot_.transform);
			var copyScript = copy.GetComponent < MaptipScriptBase >();
			copyScript.SequenceCount = 1;
			if (backMaptip != null && copyScript.IsSequenceMaptip(backMaptip.ID))
			{
				copyScript.SequenceCount = backMaptip.GetComponent < MaptipScriptBase >().SequenceCount + 1;
			}
			node.Instance = copy.GetComponent < MaptipCommon>();
			node.Instance.ConnectedNode = connectNode;
			// プレースメント情報
			var script = node.Instance.GetComponent<MaptipScriptBase>();
			node.Placement = script.GetPlacementData(maptipTable_[id].Count, maptipTable_[id].InstantiateCount);
			if (node.Placement != null)
			{
				var placementInstance = GameObject.Instantiate(node.Placement.gameObject);
				placementInstance.SetActive(false);
				placementInstance.transform.SetParent(node.Instance.transform);
				placementInstance.transform.localPosition = Vector3.zero;
				placementInstance.transform.localRotation = Quaternion.identity;
				placementInstance.transform.localScale = Vector3.one;
				node.PlacementInstance = placementInstance;
			}
			return node;
		}

		/// <summary>
		/// Builds missing levels only. For a leaf, each exit gets the full chain from
		/// GetNextMaptips, linked by each tile's first route. If the chain is shorter than the
		/// remaining depth, building continues from the chain's end. Example: depth 3 becomes 2
		/// here; a chain of 1 leads to ReserveNextMaptip(end, 2 - 1 + 1 = 2), which gives that end
		/// its own children. A node that already has children just passes the depth on to them.
		/// </summary>
		void ReserveNextMaptip (MaptipNode node, int depth)
		{
			if ((depth = depth - 1) < 0)
			{
				return;
			}

			var backMaptip = node.Instance;
			var script = backMaptip.GetComponent<MaptipScriptBase>();

			// 　もうあるときは作らなくていいと思います
			if (node.Child.Count == 0)
			{
				// マプティップから見て
				// 　出口が幾つあるのかを回す
				var routeIndex = 0;
				foreach (var backMaptipRoute in backMaptip.Route)
				{
					// 　次のお題目は何かをゲット
					var maptips = script.GetNextMaptips(routeIndex,  maptipTable_[backMaptip.ID].Count);
					// 　親ノード情報
					var parentNode = backMaptipRoute.ConnectNode.transform;
					var parent = node;
					foreach (var maptip in maptips)
					{
						var child = CreateMaptipNode(maptip.ID, backMaptip, parentNode);
						parent.Child.Add(child);
						parent = child;
						parentNode = child.Instance.Route[0].ConnectNode.transform;
					}

					if (maptips.Length < depth)
					{
						var chainEnd = node.Child[routeIndex];
						for (; chainEnd.Child.Count != 0; chainEnd = chainEnd.Child[0])
						{
						}
						ReserveNextMaptip(chainEnd , depth - maptips.Length + 1);
					}
					routeIndex++;
				}
			}
			else
			{
				foreach (var child in node.Child)
				{
					ReserveNextMaptip (child , depth);
				}
			}
		}

		/// <summary>
		/// Places the root at the origin, since CorrectOrigin uses tile world positions to shift
		/// local positions under this root.
		/// </summary>
		void Start()
		{
			stageRoot_.transform.position = Vector3.zero;
		}

		void LateUpdate ()
		{
			UpdateColorAnimation();

			if (currentDistance_ > CorrectOriginDistance)
			{
				var offset = CorrectOrigin ();
				RaceController.Instance.RaceEventRaceiver.CorrectOrigin(ref offset);
				currentDistance_ = 0;
			}
		}

		#region// レースレベル関係
		/// <summary>
		/// Set through RequestChangeTimeSlot by CheckMaptipLevelUp, and applied only when
		/// OnLevelUpEnter runs.
		/// </summary>
		bool requestChangeTimeSlot_ = false;

		public void RequestChangeTimeSlot()
		{
			requestChangeTimeSlot_ = true;
		}

		public void OnLevelUpEnter()
		{
			if(requestChangeTimeSlot_)
			{
				requestChangeTimeSlot_ = false;
				if(this.skyboxColorAnimation_ != null)
				{
					this.skyboxColorAnimation_.GetComponent<StageColorAnimation>().ChangeTimeSlot();
				}
				if(this.maptipColorAnimation_ != null)
				{
					this.maptipColorAnimation_.GetComponent<StageColorAnimation>().ChangeTimeSlot();
				}
			}
		}

		/// <summary>
		/// True once every level-up entry has been passed. An empty entry array makes it true from
		/// the start, and it is false before Initialize.
		/// </summary>
		bool IsLevelMax
		{
			get
			{
				if(stageData_ == null)
				{
					return false;
				}
				return MaptipLevel == stageData_.LevelUpDataArray.Length;
			}
		}
		#region// 色変え
		/// <summary>
		/// After the last level, the time slot advances each ChangeTimeMilageStep past
		/// LastLevelUpMilage. Example: the last level-up is at 3000 and the step is 1000, so it
		/// changes past 4000, records 4000, and next changes past 5000. A step of zero or less
		/// never fires.
		/// </summary>
		void UpdateColorAnimation()
		{
			if(IsLevelMax)
			{
				var stageManager = RaceController.Instance.StageManager;
				var stageData = stageManager.StageDataObject;
				var raceStatus = Singleton<RaceData>.Instance.Status;
				var changeHereMilage = LastLevelUpMilage + stageData.ChangeTimeMilageStep;
				if (LastLevelUpMilage < changeHereMilage && raceStatus.Mileage > changeHereMilage)
				{
					LastLevelUpMilage = changeHereMilage;
					if(this.skyboxColorAnimation_ != null)
					{
						this.skyboxColorAnimation_.GetComponent<StageColorAnimation>().ChangeTimeSlot();
					}
					if(this.maptipColorAnimation_ != null)
					{
						this.maptipColorAnimation_.GetComponent<StageColorAnimation>().ChangeTimeSlot();
					}
				}
			}

		}

		/// <summary>
		/// Sends the tile colour to the MasterController on the application's character master
		/// object every LateUpdate.
		/// </summary>
		void OnChangeTimeSlotColor (Color color)
		{
			MasterController masterController = SingletonMonoBehaviour<ApplicationManager>.Instance.CharacterMasterObject.GetComponent<MasterController>();
			masterController.OnChangeTimeSlotColor(color);
		}
		
		/// <summary>
		/// Follows only the tile colour animation and returns false when it is absent.
		/// </summary>
		public bool IsNight()
		{
			if(this.maptipColorAnimation_ != null)
			{
				return this.maptipColorAnimation_.GetComponent < StageColorAnimation >().IsNight();
			}
			return false;
		}

		#endregion
		#endregion
		/// <summary>
		/// Restarts the copy count for one ID, which changes the InstantiateCount that later copies
		/// pass to PlacementData; an unknown ID throws.
		/// </summary>
		public void ClearInstantiateCount(int id)
		{
			maptipTable_[id].InstantiateCount = 0;
		}
	}
}
