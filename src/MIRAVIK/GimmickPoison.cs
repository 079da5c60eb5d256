/*
 * Poison apple. When the ball touches it before the in-game finish, it sends OnPoisonCollision
 * with its slowRate, counts one apple and destroys its parent.
 */
using System.Collections;
using UnityEngine;

namespace MIRAVIK
{
	public class GimmickPoison : GimmickAppleBase 
	{
		[SerializeField]
		private float slowRate_ = 20f;
		private Hashtable postData_ = new Hashtable();

		public void Awake()
		{
			// Stored once in Awake, so later inspector changes do not reach the table.
			postData_.Add("slowRate", slowRate_);
		}

		public void OnTriggerEnter(Collider other)
		{
			//フィニッシュしている場合、接触しても何もしない。
			if(Singleton<RaceData>.Instance.Status.IsIngameFinish)return;

			if(MasterController.IsBallCollider(other))
			{
				//効果を実行する
				SendMessageManager.Instance.SendMessage(this, "OnPoisonCollision", postData_);

				//リンゴを取得したのでカウントアップする。
				Singleton<RaceData>.Instance.Status.AppleNum++;
				
				//書くオブジェクトを消去する。
				Destroy(transform.parent.gameObject);
			}
		}
	}
}
