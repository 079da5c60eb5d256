/*
 * Supplies the GimmickRotation update list as a subtype whose Execute advances the shared rotation
 * once before updating the objects.
 */
namespace MIRAVIK
{
	public sealed class GimmickRotationUpdateAggregator : UpdateAggregator
	{
		public class UpdateList : GenericUpdateList<GimmickRotation>
		{
			public override void Execute()
			{
				// Must come before base.Execute so that every object receives this frame's angle.
				GimmickRotation.Advance();
				base.Execute();
			}
		}

		protected sealed override AbstractUpdaterList CreateUpdaters()
		{
			if(!GenericUpdateList<GimmickRotation>.ExistInstance())
			{
				GenericUpdateList<GimmickRotation>.CreateInstance<UpdateList>();
			}

			return GenericUpdateList<GimmickRotation>.Instance;
		}
	}
}
