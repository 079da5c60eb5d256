// The ball-select panel of the Menu scene.
using MIRAVIK;
using UnityEngine;

namespace Host
{
	public static class BallSelectPanel
	{
		public static GameObject Build(GameObject canvas, BallSelectState state)
		{
			var panel = Make.Panel<ContentBallSelectController>("BallSelect", canvas);
			var go = panel.gameObject;
			Make.Set(panel, "nameText_", Make.Text("Name", go), "descriptionText_", Make.Text("Description", go));
			return go;
		}
	}
}
