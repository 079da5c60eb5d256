/*
 * Lists the two kinds a reward can be, coin or ball.
 */
namespace MIRAVIK
{
	public enum RewardType
	{
		Coin,
		Ball,
	}
}
