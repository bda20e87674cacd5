/*
 * Wraps a concurrent queue with a manual-reset event so that one consumer can block until a
 * producer enqueues an item. Enqueue adds the item and sets the event. TryDequeue waits on the
 * event when the queue looks empty, and can run a callback on each timeout, then resets the event
 * and takes one item. Dispose sets the event to wake a waiting consumer, which then returns false.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace ElbeDex.SecurityCenter.Services.SecurityCenterProducts
{
    public class EventDrivenQueue<T> : IDisposable
    {
        private readonly ConcurrentQueue<T> _innerQueue = new ConcurrentQueue<T>();
        private readonly ManualResetEvent _itemEnquedEvent = new ManualResetEvent(false);
        private bool _disposed;
        public void Enqueue(T item)
        {
            if (_disposed)
            {
                return;
            }

            _innerQueue.Enqueue(item);
            _itemEnquedEvent.Set();
        }

        public bool TryDequeue(out T item, Action intervalAction = null, int intervalTimeout = 3000)
        {
            if (_innerQueue.IsEmpty)
            {
                if (intervalAction != null)
                {
                    // Each timeout with no item runs intervalAction once; with the default 3000
                    // ms, about six idle seconds call it twice.
                    while (!_itemEnquedEvent.WaitOne(intervalTimeout))
                    {
                        intervalAction();
                    }
                }
                else
                {
                    _itemEnquedEvent.WaitOne();
                }
            }

            if (_disposed)
            {
                item = default(T);
                return false;
            }

            // Resetting the event makes the next call on an empty queue wait again until another
            // Enqueue sets it; the dequeue itself still returns false if the queue is empty.
            _itemEnquedEvent.Reset();
            return _innerQueue.TryDequeue(out item);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _itemEnquedEvent?.Set();
            _itemEnquedEvent?.Dispose();
        }

        /// <summary>
        /// Items taken straight from this queue bypass the event.
        /// </summary>
        public ConcurrentQueue<T> GetQueue()
        {
            return _innerQueue;
        }
    }
}
