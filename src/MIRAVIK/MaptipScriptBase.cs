/*
 * Per-tile behaviour that sits beside MaptipCommon and tells StageManager what to build next.
 * StageManager calls GetNextMaptips to get the chain of tiles to attach at each exit and
 * GetPlacementData to get the prefab to place on a new copy. Subclasses choose the array indices
 * by overriding NextMaptipIndex and PlacementData; the base versions return 0, which picks the
 * first entry. The protected helpers draw from the shared ApplicationManager.RandomReproduce
 * generator, which includes a weighted pick. CheckGoal and CheckMaptipLevelUp compare race mileage
 * with stage thresholds and advance StageManager's LastGoalMilage, LastLevelUpMilage and
 * MaptipLevel, so each threshold is reported once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MIRAVIK
{
	[RequireComponent (typeof(MaptipCommon))]
	public abstract class MaptipScriptBase: MonoBehaviour
	{
		/// <summary>
		/// Set by StageManager.CreateMaptipNode: 1 for a fresh run, or the previous tile's value
		/// plus 1 when IsSequenceMaptip accepts the previous tile's ID.
		/// </summary>
		public int SequenceCount { get; set; }

		/// <summary>
		/// Arguments for NextMaptipIndex: which exit of this tile is being filled, and how many
		/// times the player has entered this tile's ID.
		/// </summary>
		protected class NextParam
		{
			public NextParam (int routeIndex, int passedCount)
			{
				RouteIndex = routeIndex;
				PassedCount = passedCount;
			}

			public int RouteIndex { get; private set;}

			public int PassedCount { get; private set;}
		}

		/// <summary>
		/// Arguments for PlacementData: passes into this tile ID, and how many copies of that ID
		/// exist since the table was rebuilt or ClearInstantiateCount ran, counting the copy being
		/// built.
		/// </summary>
		protected class PlacementParam
		{
			public PlacementParam (int passedCount, int instantiateCount)
			{
				PassedCount = passedCount;
				InstantiateCount = instantiateCount;
			}

			public int PassedCount { get; private set;}

			public int InstantiateCount { get; private set;}
		}

		/// <summary>
		/// One candidate chain. Its tiles are attached one after another along a single exit, each
		/// to the previous one's first route.
		/// </summary>
		[Serializable()]
		public class MaptipList
		{
			public MaptipCommon[] Maptips;
		}

		/// <summary>
		/// GetNextMaptips indexes this directly, so the index that NextMaptipIndex returns must lie
		/// inside this array.
		/// </summary>
		[SerializeField()]
		MaptipList[] NextMaptipSet_;

		/// <summary>
		/// May be null or empty, and then tiles get no placement.
		/// </summary>
		[SerializeField()]
		GameObject[] PlacementDataList_;

		/// <summary>
		/// Other tiles whose IDs continue this tile's sequence count; null entries are skipped.
		/// </summary>
		[SerializeField()]
		MaptipCommon[] SameMaptipList_;

		/// <summary>
		/// Result of CheckMaptipLevelUp: Normal when no level-up threshold was crossed, otherwise
		/// LevelUp, or Tunnel when the crossed entry has Tunnel set.
		/// </summary>
		public enum LevelUpNextTip
		{
			Normal,
			LevelUp,
			Tunnel,
		}

		public bool IsOpening { get { return RaceController.Instance.CurrentSceneStateId == (int)RaceController.StateId.Opening; } }

		protected RaceData.RaceStatus RaceStatus { get { return Singleton<RaceData>.Instance.Status; } }

		/// <summary>
		/// Both overloads take their values from ApplicationManager.RandomReproduce, so picks
		/// follow that generator's sequence.
		/// </summary>
		protected  int RandomValue (int min, int max)
		{
			return ApplicationManager.RandomReproduce.Range (min, max);
		}

		protected float RandomValue (float min, float max)
		{
			return ApplicationManager.RandomReproduce.Range (min, max);
		}

		/// <summary>
		/// Weights need not add up to 1. It draws a value up to their total, then subtracts the
		/// weights in turn until the value is below the current weight. Example {1, 3}: total 4,
		/// draw 2.5; 2.5 is not below 1, so it becomes 1.5 and the index becomes 1; 1.5 is below 3,
		/// so it returns 1. An empty array returns 0.
		/// </summary>
		protected int RandomWeightIndex (float[] probabilityArray)
		{
			float totalProbability = 0f;
			foreach (var probability in probabilityArray) {
				totalProbability += probability;
			}
			float randomVariable = RandomValue (0f, totalProbability);
			int index = 0;
			foreach (var probability in probabilityArray) {
				if (randomVariable < probability) {
					break;  // 抽選値を見つけた！
				}
				randomVariable -= probability;
				if (randomVariable < 0) {  // 念の為
					break;
				}
				index++;
			}
			return index;
		}

		/// <summary>
		/// Override to choose a chain from NextMaptipSet_; the base always returns 0.
		/// </summary>
		protected virtual int NextMaptipIndex (NextParam param)
		{
			return 0;
		}

		/// <summary>
		/// Override to choose from PlacementDataList_; the base always returns 0.
		/// </summary>
		protected virtual int PlacementData (PlacementParam param)
		{
			return 0;
		}

		/// <summary>
		/// Returns the chosen chain's own array, not a copy. StageManager creates a node for each
		/// tile in it, in order.
		/// </summary>
		public MaptipCommon[] GetNextMaptips (int routeIndex, int passedCount)
		{
			var param = new NextParam (routeIndex, passedCount);
			var index = NextMaptipIndex (param);
			return NextMaptipSet_ [index].Maptips;
		}

		/// <summary>
		/// Returns null when no placements are set; otherwise returns whatever element the override
		/// selects.
		/// </summary>
		public GameObject GetPlacementData (int passedCount, int instantiateCount)
		{
			GameObject data = null;
			if (PlacementDataList_ != null && PlacementDataList_.Length > 0) {
				var param = new PlacementParam (passedCount, instantiateCount);
				var index = PlacementData (param);
				data = PlacementDataList_ [index];
			}
			return data;
		}

		/// <summary>
		/// True when the ID belongs to this object's own MaptipCommon or to any entry in
		/// SameMaptipList_.
		/// </summary>
		public bool IsSequenceMaptip (int maptipID)
		{
			var maptipCommon = GetComponent<MaptipCommon> ();
			if (maptipCommon.ID == maptipID) {
				return true;
			}
			if (SameMaptipList_ != null) {
				foreach (var maptip in SameMaptipList_) {
					if (maptip != null && maptip.ID == maptipID) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true at most once per call. The first listed goal that is above LastGoalMilage
		/// and already passed is recorded and ends the check, so several goals crossed at once are
		/// reported over successive calls.
		/// </summary>
		protected bool CheckGoal ()
		{
			var stageManager = RaceController.Instance.StageManager;
			var stageData = stageManager.StageDataObject;
			var raceStatus = Singleton<RaceData>.Instance.Status;
			foreach (var mileage in stageData.GoalMilageArray) {
				if (stageManager.LastGoalMilage < mileage && raceStatus.Mileage > mileage) {
					stageManager.LastGoalMilage = mileage;
					return true;
				}
			}
			// Step goals come only once the last listed goal is passed.
			var goalArray = stageData.GoalMilageArray;
			// Example with goals {500, 1500} and step 1000: once LastGoalMilage reaches 1500, the
			// next goals are 2500, then 3500. A step of zero or less never fires.
			var stepGoalMileage = stageManager.LastGoalMilage + stageData.GoalMilageStep;
			if ((goalArray.Length == 0 || goalArray [goalArray.Length - 1] <= stageManager.LastGoalMilage)
				&& stageManager.LastGoalMilage < stepGoalMileage && raceStatus.Mileage > stepGoalMileage) {
				stageManager.LastGoalMilage = stepGoalMileage;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Handles at most one level per call and bumps MaptipLevel. A TimeChange entry only sets
		/// StageManager's request flag, which OnLevelUpEnter consumes later.
		/// </summary>
		protected LevelUpNextTip CheckMaptipLevelUp ()
		{
			var stageManager = RaceController.Instance.StageManager;
			var stageData = stageManager.StageDataObject;
			var raceStatus = Singleton<RaceData>.Instance.Status;
			foreach (var levelupdata in stageData.LevelUpDataArray) {
				if (stageManager.LastLevelUpMilage < levelupdata.Mileage && raceStatus.Mileage > levelupdata.Mileage) {
					stageManager.LastLevelUpMilage = levelupdata.Mileage;
					stageManager.MaptipLevel++;
					if (levelupdata.TimeChange) {
						stageManager.RequestChangeTimeSlot ();
					}
					if (levelupdata.Tunnel) {
						return LevelUpNextTip.Tunnel;
					}
					return LevelUpNextTip.LevelUp;
				}
			}
			return LevelUpNextTip.Normal;
		}

		/// <summary>
		/// Delegates to StageManager, which answers false when there is no tile colour animation.
		/// </summary>
		protected bool IsNight ()
		{
			var stageManager = RaceController.Instance.StageManager;
			return stageManager.IsNight ();
		}

		protected bool IsStartBoss ()
		{
			return RaceController.Instance.BossManager.IsStartBoss ();
		}
	}
}
