/*
 * Throws a prefab from a given origin to this object's position along a cubic Bezier arc and
 * leaves it at the target. ThrowGimmick spawns the instance under this transform, records four
 * control points and switches to Move. Update then advances it along the curve each frame. A new
 * throw replaces the tracked instance, and any earlier instance stops where it is.
 */
using UnityEngine;

namespace MIRAVIK
{
	[ExecuteInEditMode]
	public class GimmickBossThrowGimmick : MonoBehaviour 
	{
		[SerializeField]
		private GameObject throwGimmick;
		private GameObject instance_;

		private float time_;
		private Vector3 p0, p1, p2, p3;

		private enum ThrowState
		{
			Normal,
			Move,
		}
		private ThrowState _state = ThrowState.Normal;
		
		public void SetPrefab(GameObject prefab)
		{
			throwGimmick = prefab;
		}

		public void ThrowGimmick(Transform origin)
		{
			//生成して親を設定する。
			instance_ = Instantiate(throwGimmick);
			instance_.transform.SetParent(transform, false);

			//向きと座標を設定する。
			instance_.transform.position = origin.position;
			instance_.transform.rotation = origin.rotation;
			TrailRenderer trailRenderer = instance_.GetComponentInChildren<TrailRenderer>();
			if(trailRenderer != null)trailRenderer.enabled = true;

			//移動に必要なパラメータを設定する。
			time_ = 0f;
			p0 = origin.position;
			// Both inner control points sit 10 units above their ends. With start and end both at
			// height 0, the arc peaks at 7.5 at t = 0.5.
			p1 = origin.position + new Vector3(0f, 10f, 0f);
			p2 = transform.position + new Vector3(0f, 10f, 0f);
			p3 = transform.position;
			
			//ステートを移動に変える。
			_state = ThrowState.Move;
		}
		public void Update()
		{
			switch(_state)
			{
				case ThrowState.Normal:
					break;
				case ThrowState.Move:
					instance_.transform.position = GimmickUtil.CalculateBezierPoint(time_, p0, p1, p2, p3);
					// At 3 per unit of TimeManager.DeltaTime the flight takes a third of that
					// unit, for example 20 frames at a delta of 1/60.
					time_ += TimeManager.DeltaTime * 3f;
					
					if(time_ >= 1f)
					{
						//最終地点に移動させて残像消去
						instance_.transform.position = transform.position;
						TrailRenderer trailRenderer = instance_.GetComponentInChildren<TrailRenderer>();
						if(trailRenderer != null)trailRenderer.enabled = false;
						_state = ThrowState.Normal;
					}								
					break;
			}
		}
	}
}
