using UnityEngine;

namespace MIRAVIK
{
	/// <summary>
	/// A menu object that MenuInput hands the touch on to once it is pressed.
	/// </summary>
	public interface MenuInputTarget
	{
		void BeginInput(TouchInterfaceBase.InputInfo inputInfo, Vector2 screenSize, float inputScale);
		void UpdateInput(TouchInterfaceBase.InputInfo inputInfo, Vector2 screenSize, float inputScale);
	}
}
