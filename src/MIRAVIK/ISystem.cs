namespace MIRAVIK
{
	/// <summary>
	/// A resident system that ApplicationManager waits on at startup.
	/// </summary>
	public interface ISystem
	{
		bool IsInitialized();
	}
}
