/*
 * Lets many objects share one MonoBehaviour Update. A subclass supplies a list of IUpdater targets
 * in Awake, and the aggregator calls AggregatedUpdate on each of them every frame, in the order
 * they were added. GenericUpdateList<T> is a static list per type, made once by CreateInstance and
 * reached through Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using MIRAVIK;

namespace MIRAVIK
{
    public abstract class UpdateAggregator : MonoBehaviour
    {
        public interface IUpdater
        {
            void AggregatedUpdate();
        }

        public class AbstractUpdaterList
        {
            List<IUpdater> targets_ = new List<IUpdater>();

            public void AddUpdater(IUpdater target)
            {
                targets_.Add(target);
            }

            public void RemoveUpdater(IUpdater target)
            {
                targets_.Remove(target);
            }

            public virtual void Execute()
            {
                // The count is read once before the loop, so an updater added during a pass waits
                // until the next frame.
                for (int i = 0, ii = targets_.Count; i < ii; ++i)
                {
                    targets_[i].AggregatedUpdate();
                }
            }
        };

        public class GenericUpdateList<T> : AbstractUpdaterList where T : IUpdater
        {
            /// <summary>
            /// Each closed generic type has its own static field, so each T keeps a separate list.
            /// </summary>
            private static GenericUpdateList<T> instance_ = null;

            public static GenericUpdateList<T> Instance
            {
                get { return instance_; }
            }

            public static void CreateInstance<ListType>() where ListType : GenericUpdateList<T>, new()
            {
                // Creates a list only if none exists; a later call with a different ListType keeps
                // the first instance.
                if (instance_ == null) { instance_ = new ListType(); }
            }

            public static void DestroyInstance()
            {
                instance_ = null;
            }

            public static bool ExistInstance()
            {
                return (instance_ != null);
            }

            public void Add(T target)
            {
                AddUpdater(target);
            }

            public void Remove(T target)
            {
                RemoveUpdater(target);
            }
        };

        private AbstractUpdaterList updaters_ = null;

        protected abstract AbstractUpdaterList CreateUpdaters();

        private void Awake()
        {
            updaters_ = CreateUpdaters();
        }

        private void Update()
        {
            updaters_.Execute();
        }
    } 
}
