namespace MIRAVIK
{
	/// <summary>
	/// Time of day in a race; the value is the index of StageColorAnimation's animations.
	/// </summary>
	public enum TimeSlot
	{
		Daytime = 0,
		Evening,
		Night,
	}
}
