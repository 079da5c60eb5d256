using System.Collections.Generic;
using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// Runs the stage's boss areas; it sits beside RaceController. The stage's boss data are used
	/// in order: once the mileage passes the next entry, the route asks for the boss tile
	/// (IsStartBoss), the tile's switch creates the boss (CreateBossObject), and the boss ends the
	/// fight through OnFinish or OnFailed. The boss tile repeats until IsFinishBoss says so.
	/// </summary>
	public class BossManager : MonoBehaviour
	{
		private enum BossState
		{
			None,
			Request,	// the route has turned into the boss tile; the switch is ahead
			Battle,
			Finish,
		}

		/// <summary>
		/// BossBonusController toast shown when a boss is finished.
		/// </summary>
		[SerializeField]
		private GameObject bossBonusToastPrefab_;
		/// <summary>
		/// Where the bonus toast is placed (the race UI canvas).
		/// </summary>
		[SerializeField]
		private Transform bossBonusToastParent_;
		[SerializeField]
		private float bgmFadeOutSec_ = 1.0f;
		[SerializeField]
		private float bgmFadeInSec_ = 1.0f;

		private StageDataObject stageData_;

		private BossState state_ = BossState.None;
		// Next entry of the stage's boss data.
		private int bossIndex_ = 0;
		private StageDataObject.BossData_ bossData_;
		private int attackIndex_ = 0;

		// The boss prefab is placed under this root, which GimmickBossBase moves ahead of the ball.
		private GameObject bossRoot_;
		private GimmickBossBase boss_;
		// Throwers of the current (or last) fight, so they can be cleared later.
		private List<GameObject> attackObjects_ = new List<GameObject>();

		/// <summary>
		/// True during a fight, from the switch until the boss is finished or gone. The pursuer
		/// runs at its boss-area speed and the boss BGM is kept meanwhile.
		/// </summary>
		public bool IsBoss { get { return state_ == BossState.Battle; } }

		public void Initialize(StageDataObject stageData)
		{
			stageData_ = stageData;
		}

		/// <summary>
		/// Also used by Retry: the boss of the last race, its throws and its BGM go away.
		/// </summary>
		public void ReadyForStart()
		{
			if( IsBoss && RaceController.Instance != null )
			{
				RaceController.Instance.StopBossBgm();
			}
			DestroyBoss();
			ClearAttackObjects();

			state_ = BossState.None;
			bossIndex_ = 0;
			bossData_ = null;
			attackIndex_ = 0;
		}

		/// <summary>
		/// True when the route should turn into the boss tile: the mileage has passed the next
		/// boss data entry and no fight is on. It stays true until the switch starts the boss, so
		/// every branch gets the boss tile. The mileage is checked each time, so a state left from
		/// the last race does not count at the start of a retry (StageManager builds the first
		/// tiles before ReadyForStart here runs).
		/// </summary>
		public bool IsStartBoss()
		{
			if( state_ == BossState.Battle )
			{
				return false;
			}
			StageDataObject.BossData_ data = GetBossData(bossIndex_);
			if( data == null )
			{
				return false;
			}
			RaceData raceData = Singleton<RaceData>.Instance;
			if( raceData == null || raceData.Status == null )
			{
				return false;
			}
			if( raceData.Status.Mileage > data.Mileage )
			{
				// Until the switch, the boss tile keeps coming (IsFinishBoss is false).
				state_ = BossState.Request;
				return true;
			}
			return false;
		}

		/// <summary>
		/// True once this area's boss is finished (beaten or gone): the boss tile then leads out.
		/// The tile's spawn count is cleared, so the first boss tile of the next area carries the
		/// switch again (see HandG_boss_Script.PlacementData).
		/// </summary>
		public bool IsFinishBoss(MaptipScriptBase maptip)
		{
			if( state_ != BossState.Finish )
			{
				return false;
			}

			MaptipCommon common = maptip.GetComponent<MaptipCommon>();
			StageManager stageManager = RaceController.Instance.StageManager;
			if( common != null && stageManager != null )
			{
				stageManager.ClearInstantiateCount(common.ID);
			}
			return true;
		}

		/// <summary>
		/// Called by the boss tile's switch. Instantiates the stage's boss prefab at the switch and
		/// starts it with the attack count of the next boss data entry; the boss BGM starts.
		/// </summary>
		public void CreateBossObject(Transform parent)
		{
			if( state_ == BossState.Battle )
			{
				return;
			}
			StageDataObject.BossData_ data = GetBossData(bossIndex_);
			if( data == null || stageData_.GimmickBossPrefab == null )
			{
				return;
			}

			// Throws of an earlier fight are far behind by now.
			ClearAttackObjects();

			bossData_ = data;
			bossIndex_++;
			attackIndex_ = 0;

			// The switch hides itself right after this call, so the boss is not placed under it.
			bossRoot_ = new GameObject("Boss");
			bossRoot_.transform.SetParent(transform, false);
			bossRoot_.transform.position = parent.position;
			bossRoot_.transform.rotation = parent.rotation;

			GameObject boss = Instantiate(stageData_.GimmickBossPrefab);
			boss.transform.SetParent(bossRoot_.transform, false);
			boss_ = boss.GetComponentInChildren<GimmickBossBase>();
			if( boss_ != null )
			{
				boss_.Init(bossData_.AttackCount);
			}

			state_ = BossState.Battle;

			RaceController.Instance.CrossFadeBossBgm(bgmFadeOutSec_, bgmFadeInSec_);
		}

		/// <summary>
		/// Red Queen's attack: throws the next attack prefab down in front of the ball.
		/// </summary>
		public void CreateAttackObject()
		{
			ThrowAttackObject();
		}

		/// <summary>
		/// Witch's attack: the throw, and the ball fires back at her (OnGimmickAttack, received by
		/// MasterController, shoots a GimmickBullet at the GimmickAttackPoint of the target). Her
		/// bullet hits are what can beat her.
		/// </summary>
		public void BossWitch_CreateAttackObject()
		{
			if( !ThrowAttackObject() )
			{
				return;
			}
			// No shot once the race has ended (game over).
			if( Singleton<RaceData>.Instance.Status.IsIngameFinish )
			{
				return;
			}
			SendMessageManager.Instance.SendMessage(this, "OnGimmickAttack", bossRoot_);
		}

		/// <summary>
		/// The boss is finished (Red Queen: attacks used up, Witch: beaten). Called every frame
		/// once the end clip has played, so it acts once: bonus coins and toast, the boss count
		/// for the result, then the stage BGM again.
		/// </summary>
		public void OnFinish()
		{
			if( state_ != BossState.Battle )
			{
				return;
			}

			int bonus = bossData_ != null ? bossData_.Bonus : 0;
			RaceData.RaceStatus status = Singleton<RaceData>.Instance.Status;
			status.Coin += bonus;
			status.BossFinishNum++;

			ShowBonusToast(bonus);
			AudioManager.PlaySe(AudioIndex.Se.JingleBossClear, 0f, false);

			EndBoss();
		}

		/// <summary>
		/// The boss got away (Red Queen: the ball stopped, Witch: attacks used up). Acts once, with
		/// no bonus and no count.
		/// </summary>
		public void OnFailed()
		{
			if( state_ != BossState.Battle )
			{
				return;
			}

			AudioManager.PlaySe(AudioIndex.Se.JingleBossGameOver, 0f, false);

			EndBoss();
		}

		private StageDataObject.BossData_ GetBossData(int index)
		{
			if( stageData_ == null || stageData_.BossDataArray == null )
			{
				return null;
			}
			if( index < 0 || index >= stageData_.BossDataArray.Length )
			{
				return null;
			}
			return stageData_.BossDataArray[index];
		}

		/// <summary>
		/// Throws the attack prefabs in turn from the boss to the ground under it, which the ball
		/// reaches later. The thrower goes under the stage root, so it shifts with the stage.
		/// </summary>
		private bool ThrowAttackObject()
		{
			if( state_ != BossState.Battle || boss_ == null || bossData_ == null )
			{
				return false;
			}
			GameObject[] attacks = bossData_.Attack;
			if( attacks == null || attacks.Length == 0 )
			{
				return false;
			}
			GameObject prefab = attacks[attackIndex_ % attacks.Length];
			attackIndex_++;
			if( prefab == null )
			{
				return false;
			}

			GameObject thrower = new GameObject("BossThrowGimmick");
			StageManager stageManager = RaceController.Instance.StageManager;
			if( stageManager != null && stageManager.CurrentMaptip != null )
			{
				thrower.transform.SetParent(stageManager.CurrentMaptip.transform.parent, false);
			}
			thrower.transform.position = bossRoot_.transform.position;
			thrower.transform.rotation = bossRoot_.transform.rotation;

			GimmickBossThrowGimmick throwGimmick = thrower.AddComponent<GimmickBossThrowGimmick>();
			throwGimmick.SetPrefab(prefab);
			throwGimmick.ThrowGimmick(boss_.transform);

			attackObjects_.Add(thrower);
			return true;
		}

		private void ShowBonusToast(int bonus)
		{
			if( bossBonusToastPrefab_ == null )
			{
				return;
			}
			GameObject toast = Instantiate(bossBonusToastPrefab_);
			if( bossBonusToastParent_ != null )
			{
				toast.transform.SetParent(bossBonusToastParent_, false);
			}
			BossBonusController controller = toast.GetComponent<BossBonusController>();
			if( controller != null )
			{
				controller.Play(bonus);
			}
		}

		/// <summary>
		/// Ends the fight once: the boss goes, the boss tile may lead out, the stage BGM returns.
		/// </summary>
		private void EndBoss()
		{
			state_ = BossState.Finish;
			bossData_ = null;
			DestroyBoss();

			RaceController.Instance.StopBossBgm();
			RaceController.Instance.ResumeStageBgm(bgmFadeInSec_);
		}

		private void DestroyBoss()
		{
			if( bossRoot_ != null )
			{
				Destroy(bossRoot_);
			}
			bossRoot_ = null;
			boss_ = null;
		}

		private void ClearAttackObjects()
		{
			foreach( GameObject attack in attackObjects_ )
			{
				if( attack != null )
				{
					Destroy(attack);
				}
			}
			attackObjects_.Clear();
		}
	}
}
