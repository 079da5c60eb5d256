/*
 * Makes sure the shared GimmickCoin update list exists, creating it as the UpdateList subtype on
 * first use, and returns it for the base class to run.
 */
using UnityEngine;

namespace MIRAVIK
{
	public sealed class GimmickCoinUpdateAggregator : UpdateAggregator
	{
		public class UpdateList : GenericUpdateList<GimmickCoin>
		{

		}

		protected sealed override AbstractUpdaterList CreateUpdaters()
		{
			if(!GenericUpdateList<GimmickCoin>.ExistInstance())
			{
				GenericUpdateList<GimmickCoin>.CreateInstance<UpdateList>();
			}

			return GenericUpdateList<GimmickCoin>.Instance;
		}
	}
}
