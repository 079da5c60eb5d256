using UnityEngine;

namespace MIRAVIK
{
	public class StageBackground: MonoBehaviour
	{
		// 空の先っぽを見せない為にカメラの位置に追従する

		// 　カメラ
		[SerializeField()]
		Camera raceCamera_;

		// Update is called once per frame
		void Update ()
		{
			// Keeps the sky centred on the camera so its edge never comes into view.
			if (raceCamera_ != null)
				transform.position = raceCamera_.gameObject.transform.position;
		}
	}
}
