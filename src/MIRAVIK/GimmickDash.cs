/*
 * Dash apple. When the ball touches it before the in-game finish, it sends OnDashCollision with a
 * table of its settings, counts one apple and destroys its parent.
 */
using System.Collections;
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickDash : GimmickAppleBase 
	{
		[SerializeField]
		private bool pullItem_;

		[SerializeField]
		private float dashFov_ = 140f;

		[SerializeField]
		private float dashDelay_ = 0.2f;

		[SerializeField]
		private float dashEndInvincibleTime_ = 1f;
		private Hashtable postData_ = new Hashtable();

		public void Awake()
		{
			// Values are copied once in Awake under fixed string keys, so later inspector changes
			// do not reach the table.
			postData_.Add("dashFov", dashFov_);
			postData_.Add("dashDelay", dashDelay_);
			postData_.Add("dashEndInvincibleTime", dashEndInvincibleTime_);
			postData_.Add("pullItem", pullItem_);
		}

		public void OnTriggerEnter(Collider other)
		{
			//フィニッシュしている場合、接触しても何もしない。
			if(Singleton<RaceData>.Instance.Status.IsIngameFinish)return;

			if(MasterController.IsBallCollider(other))
			{
				//効果を実行する
				SendMessageManager.Instance.SendMessage(this, "OnDashCollision", postData_);

				//リンゴを取得したのでカウントアップする。
				Singleton<RaceData>.Instance.Status.AppleNum++;
				
				//書くオブジェクトを消去する。
				Destroy(transform.parent.gameObject);
			}
		}
	}
}
