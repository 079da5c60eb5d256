/*
 * Coin that is collected when the ball touches it: it adds coinAmount_ to the race, sends
 * OnCoinEnter and destroys itself. A pull-item collider instead makes it fly toward that
 * collider's object on each aggregated update. It joins the GimmickCoin update list in Awake only
 * if that list already exists, so a coin awakened earlier is never pulled.
 */
using UnityEngine;

namespace MIRAVIK
{
	//スライディングで取得する系、引き付けられてから取得するパターン
	public class GimmickCoin : MonoBehaviour, UpdateAggregator.IUpdater 
	{
		private State<CoinState> state_ = new State<CoinState>();
		private GameObject character_;
		
		[SerializeField]
		private int coinAmount_ = 1;
		[SerializeField]
		private float pullItemSpeed_ = 110f;

		private enum CoinState
		{
			Normal,
			Move
		}
		
		private void Awake()
		{
			if(UpdateAggregator.GenericUpdateList<GimmickCoin>.ExistInstance())
			{
				UpdateAggregator.GenericUpdateList<GimmickCoin>.Instance.Add(this);
			}
		}
		private void OnDestroy()
		{
			if(UpdateAggregator.GenericUpdateList<GimmickCoin>.ExistInstance())
			{
				UpdateAggregator.GenericUpdateList<GimmickCoin>.Instance.Remove(this);
			}
		}
		public void OnTriggerEnter(Collider other)
		{
			// After the in-game finish, neither pulling nor collecting happens.
			if(Singleton<RaceData>.Instance.Status.IsIngameFinish)return;

			if(MasterController.IsPullItemCollider(other))
			{
				character_ = other.gameObject;
				state_.SetState(CoinState.Move);
				return;
			}
			if(MasterController.IsBallCollider(other))
			{
				if(RaceController.Instance != null)
				{
					RaceController.Instance.RaceEventRaceiver.GetCoin(coinAmount_);
				}

				//コインを消す演出を追加する。
				SendMessageManager.Instance.SendMessage(this, "OnCoinEnter", null);
				
				//書くオブジェクトを消去する。
				Destroy(gameObject);
			}
		}

		private void StateMove()
		{
			// Moves at a constant pullItemSpeed_ straight toward the character, with no easing.
			transform.position += (character_.transform.position - transform.position).normalized * pullItemSpeed_ * TimeManager.DeltaTime;
		}

		public void AggregatedUpdate()
		{
			switch(state_.GetState())
			{
				case CoinState.Normal:
					break;
				case CoinState.Move:
					StateMove();
					break;
			}
		}
	}
}
