using System.Collections.Generic;
using System.Threading;

namespace Bible.Common
{
    /// <summary>
    /// A queue shared between threads; Dequeue waits for an item.
    /// </summary>
    public class SyncQueue<T>
    {
        private readonly Queue<T> _queue = new Queue<T>();

        public int Count
        {
            get { lock (_queue) return _queue.Count; }
        }

        public void Enqueue(T item)
        {
            lock (_queue)
            {
                _queue.Enqueue(item);
                Monitor.Pulse(_queue);
            }
        }

        /// <summary>
        /// Waits up to timeoutMs (-1 for ever) for an item; default(T) when none came.
        /// </summary>
        public T Dequeue(int timeoutMs)
        {
            lock (_queue)
            {
                while (_queue.Count == 0)
                {
                    if (!Monitor.Wait(_queue, timeoutMs))
                        return default(T);
                }
                return _queue.Dequeue();
            }
        }
    }
}
