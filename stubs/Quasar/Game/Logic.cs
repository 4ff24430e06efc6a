// Stand-in for the Quasar engine's game logic helpers: a pooled entity list with deferred removal, and a score counter.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Quasar.GameUtils.Logic
{
    /// <summary>An entity that a pool can hand out again once released.</summary>
    public partial interface IReusableEntity
    {
        bool Released { get; }
        void Release();
    }

    /// <summary>Creates new items for a pool.</summary>
    public partial interface ICreator<T>
    {
        T Create();
    }

    /// <summary>
    /// A list of live entities that reuses released ones. Removals are queued and applied by
    /// RemovePending, which raises OnItemRemoved for each.
    /// </summary>
    public partial class LazyPooledReusableEntityList<T> : IEnumerable<T> where T : class, IReusableEntity
    {
        private readonly ICreator<T> creator;
        private readonly List<T> items;
        private readonly List<T> pool;
        private readonly List<T> pending;

        public LazyPooledReusableEntityList(ICreator<T> creator, int capacity)
        {
            this.creator = creator;
            items = new List<T>(capacity);
            pool = new List<T>(capacity);
            pending = new List<T>(capacity);
        }

        public event Action<T> OnItemRemoved;

        /// <summary>The live items not queued for removal.</summary>
        public int EffectiveCount { get { return items.Count - pending.Count; } }

        /// <summary>Takes a released item from the pool, or creates one, and adds it.</summary>
        public T FetchAndAdd()
        {
            T item;
            if (pool.Count > 0)
            {
                item = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
            else
            {
                item = creator.Create();
            }
            items.Add(item);
            return item;
        }

        /// <summary>Queues an item for removal; an item is queued once.</summary>
        public void RemoveLater(T item)
        {
            if (items.Contains(item) && !pending.Contains(item))
                pending.Add(item);
        }

        public void RemoveAllLater()
        {
            foreach (T item in items)
                RemoveLater(item);
        }

        /// <summary>Removes the queued items, releases them back to the pool and raises OnItemRemoved.</summary>
        public void RemovePending()
        {
            while (pending.Count > 0)
            {
                T item = pending[0];
                pending.RemoveAt(0);
                items.Remove(item);
                if (!item.Released)
                    item.Release();
                pool.Add(item);
                if (OnItemRemoved != null)
                    OnItemRemoved(item);
            }
        }

        /// <summary>Enumerates a copy, so items may be queued or added while iterating.</summary>
        public IEnumerator<T> GetEnumerator()
        {
            return new List<T>(items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The running score of one player.</summary>
    public partial class SingleScoreManager
    {
        public long Score { get; private set; }

        public void AddScore(long score)
        {
            Score += score;
        }
    }
}
