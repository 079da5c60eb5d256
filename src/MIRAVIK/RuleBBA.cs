namespace MIRAVIK
{
	/// <summary>
	/// The race is lost when the pursuer catches the ball, that is when its gap reaches 0.
	/// BBAController keeps the gap at 0 or more, so a catch reads exactly 0.
	/// </summary>
	public class RuleBBA : Rule
	{
		public override void Update()
		{
			RaceData raceData = Singleton<RaceData>.Instance;
			if( raceData == null || raceData.Status == null )
			{
				return;
			}

			// 鬼に捕まったら失敗.
			if( raceData.Status.BBADistance <= 0.0f )
			{
				Finish(Result.Failed);
			}
		}
	}
}
