/*
 * Per-stage asset that StageManager and the tile scripts read. It holds the skybox, background and
 * colour-animation prefabs, the tile prefabs and which one starts, the listed goal mileages and
 * the step that follows them, the level-up thresholds, the time-change step used after the last
 * level-up, and boss settings. Every field is set in the inspector. Most fields are read-only,
 * except the two public boss prefabs.
 */
using System;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Serialization;

namespace MIRAVIK
{
	[CreateAssetMenu (menuName = "Stage/StageData")]
	public class StageDataObject: ScriptableObject
	{
		public Material Skybox
		{
			get { return skybox_; }
		}
		[SerializeField()]
		private Material skybox_;

		public GameObject Background
		{
			get { return background_; }
		}
		[SerializeField()]
		GameObject background_;

		public StageColorAnimation SkyboxColorAnimation
		{
			get { return skyboxColorAnimation_; }
		}
		[SerializeField()]
		StageColorAnimation skyboxColorAnimation_;

		public StageColorAnimation MaptipColorAnimation
		{
			get { return maptipColorAnimation_; }
		}
		[SerializeField()]
		StageColorAnimation maptipColorAnimation_;

		[SerializeField()]
		int firstMaptip_;

		/// <summary>
		/// firstMaptip_ indexes maps_, so it must be a valid index into that array.
		/// </summary>
		public MaptipCommon FirstMaptip
		{
			get { return maps_ [firstMaptip_]; }
		}

		[SerializeField()]
		MaptipCommon[] maps_;

		/// <summary>
		/// Each call wraps the same array in a new read-only view. StageManager keys its table by
		/// each tile's ID, so the IDs must be distinct for its Dictionary.Add calls.
		/// </summary>
		public ReadOnlyCollection<MaptipCommon> Maptips
		{
			get { return new ReadOnlyCollection<MaptipCommon> (maps_); }
		}

		[SerializeField()]
		double[] goalMilageArray_;

		/// <summary>
		/// Returns the stored array itself. CheckGoal treats its last element as the point after
		/// which step goals start.
		/// </summary>
		public double[] GoalMilageArray
		{
			get { return goalMilageArray_; }
		}

		/// <summary>
		/// Spacing of the repeating goals that follow the last listed goal.
		/// </summary>
		[SerializeField()]
		double goalMilageStep_ = 1000f;

		public double GoalMilageStep
		{
			get { return goalMilageStep_; }
		}

		/// <summary>
		/// Mileage is the threshold. Tunnel makes CheckMaptipLevelUp report Tunnel, and TimeChange
		/// makes it request a time-slot change.
		/// </summary>
		[Serializable]
		public class LevelUpData_
		{
			public	double	Mileage;

			public	bool	Tunnel;

			public	bool	TimeChange;
		}

		[SerializeField()]
		LevelUpData_[] levelUpDataArray_;

		public LevelUpData_[] LevelUpDataArray
		{
			get { return levelUpDataArray_; }
		}

		/// <summary>
		/// Used by StageManager.UpdateColorAnimation only once MaptipLevel equals the number of
		/// level-up entries.
		/// </summary>
		[SerializeField()]
		double	changeTimeMilageStep_ = 1000.0f;

		public double ChangeTimeMilageStep
		{
			get { return changeTimeMilageStep_; }
		}

		[SerializeField()]
		double	bossAttackMilageStep_ = 500f;

		public double BossAttackMilageStep
		{
			get { return bossAttackMilageStep_; }
		}

		[SerializeField()]
		int		bossHitPoint_ = 4;
		
		public int BossHitPoint
		{
			get { return bossHitPoint_; }
		}

		[Serializable]
		public class BossData_
		{
			public	double	Mileage;

			public	int		Bonus;

			public int		AttackCount;
			public	GameObject[] Attack;
		}

		[SerializeField()]
		BossData_[] bossDataArray_;

		public BossData_[] BossDataArray
		{
			get { return bossDataArray_; }
		}

		public GameObject	GimmickBossPrefab;

		public GameObject	BossOpeningToastPrefab;
	}
}
