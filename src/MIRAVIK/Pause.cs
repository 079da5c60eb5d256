/*
 * Names the TimeManager pause attribute used for in-game pauses, User1.
 */
using MIRAVIK;

namespace MIRAVIK
{
	public static class Pause
	{
		public static TimeManager.PauseAttribute Ingame = TimeManager.PauseAttribute.User1;
	}
}
