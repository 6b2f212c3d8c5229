/*
 * Backed by a queue. Enqueue adds at the back and drops from the front until at most Capacity
 * items remain. Contains searches only the kept items.
 */
using System.Collections.Generic;

namespace ddNet.BaseLogic.Helpers
{
    /// <summary>Keeps the last Capacity items enqueued; the oldest falls out when it is full.</summary>
    public class LogRingBuffer<T>
    {
        private readonly Queue<T> items = new Queue<T>();

        public LogRingBuffer(int capacity)
        {
            Capacity = capacity;
        }

        public int Capacity { get; private set; }

        public int Count
        {
            get { return items.Count; }
        }

        public void Enqueue(T item)
        {
            items.Enqueue(item);
            // With capacity 3, enqueuing a, b, c and d leaves b, c and d. A capacity of zero or
            // less keeps nothing.
            while (items.Count > Capacity)
            {
                items.Dequeue();
            }
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }
    }
}
