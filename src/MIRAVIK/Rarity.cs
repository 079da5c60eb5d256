namespace MIRAVIK
{
	/// <summary>
	/// Gacha rarity; the value is the row of GachaTable. Num means in no row.
	/// </summary>
	public enum Rarity
	{
		Normal = 0,
		Rare,
		SuperRare,
		Num,
	}
}
