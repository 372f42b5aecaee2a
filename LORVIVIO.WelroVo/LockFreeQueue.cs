/*
 * Singly linked queue with a dummy head node: the head never holds a live item, and the front item
 * sits in head.Next. Dequeue moves head forward with compare-and-swap, retrying when head changed
 * under it, and advances a lagging tail.
 */
using System.Threading;

namespace LORVIVIO.WelroVo {
    public class LockFreeQueue<T>
    {
        private SingleLinkNode<T> head;
        private SingleLinkNode<T> tail;

        public LockFreeQueue()
        {
            head = new SingleLinkNode<T>();
            tail = head;
        }

        /// <summary>
        /// Links the new node after the current tail and makes it the tail.
        /// </summary>
        public void Enqueue(T item)
        {
            SingleLinkNode<T> newNode = new SingleLinkNode<T>();
            newNode.Item = item;

            tail.Next = newNode;
            tail = newNode;
        }

        public T Dequeue()
        {
            T item = default(T);
            bool itemRemoved = false;

            while (!itemRemoved)
            {
                SingleLinkNode<T> oldHead = head;
                SingleLinkNode<T> oldTail = tail;
                SingleLinkNode<T> oldHeadNext = oldHead.Next;

                if (oldHead == head)
                {
                    // Head equal to tail but with a next node means tail lags behind an enqueue;
                    // tail is advanced and the loop retries.
                    if (oldHead == oldTail)
                    {
                        // An empty queue returns default(T), which can't be told apart from a
                        // stored default value.
                        if (oldHeadNext == null) return default(T);
                        else SyncMethods.CAS(ref tail, oldTail, oldHeadNext);
                    }
                    else
                    {
                        // The dequeued node becomes the new dummy head. Its Item is read before
                        // the swap and is returned only when this thread's CAS wins.
                        item = oldHeadNext.Item;
                        itemRemoved = SyncMethods.CAS(ref head, oldHead,
                            oldHeadNext);
                    }
                }
            }
            return item;
        }
    }

    public class DatabaseQueue : LockFreeQueue<SourceFile>
    {
    }

    internal class SingleLinkNode<T>
    {
        public SingleLinkNode<T> Next;
        public T Item;
    }

    public static class SyncMethods
    {
        /// <summary>
        /// True when location held comparand, compared by reference, and now holds newValue.
        /// </summary>
        public static bool CAS<T>(ref T location, T comparand, T newValue) where T : class
        {
            return comparand == Interlocked.CompareExchange(ref location,
              newValue, comparand);
        }
    }
}
