namespace MIRAVIK
{
	/// <summary>
	/// The stages, in the order of every per-stage array.
	/// </summary>
	public enum StageType
	{
		LittleRed = 0,
		Alice,
		HanselAndGretel,
	}
}
