/*
 * Supplies the update list that AnimationBitmapNumber instances register with. The first call
 * creates the shared instance through the concrete UpdateList subclass, and later calls return
 * that same instance.
 */
namespace MIRAVIK
{
    public sealed class AnimationBitmapNumberUpdateAggregator : UpdateAggregator
    {
        public class UpdateList : GenericUpdateList<AnimationBitmapNumber>
        {
        }

        protected override AbstractUpdaterList CreateUpdaters()
        {
            if (!GenericUpdateList<AnimationBitmapNumber>.ExistInstance())
            {
                GenericUpdateList<AnimationBitmapNumber>.
                    CreateInstance<UpdateList>();
            }

            return GenericUpdateList<AnimationBitmapNumber>.Instance;
        }
    }
}
