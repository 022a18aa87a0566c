using System.Collections.Generic;
using System.Collections;

namespace Priority_Queue
{
    /// <summary>
    /// An interface for a priority queue.
    /// </summary>
    /// <typeparam name="T">The values in the queue.</typeparam>
	public interface IPriorityQueue<T> : IEnumerable<T>
    {
        /// <summary>
        /// Enqueue a node to the priority queue.  Lower values are placed in front. Ties are broken by first-in-first-out.
        /// If the queue is full, the result is undefined.
        /// If the node is already enqueued, the result is undefined.
        /// O(log n)
        /// </summary>
        void Enqueue(T node, double priority);

        /// <summary>
        /// Remove the head from the queue.
		/// O(log n)
        /// </summary>
        /// <returns>the head</returns>
        T Dequeue();

        /// <summary>
        /// Resets the queue.
		/// O(1)
        /// </summary>
        void Clear();

        /// <summary>
        /// Returns whether the given node is in the queue.
		/// O(n)
        /// </summary>
        bool Contains(T node);

        /// <summary>
        /// Remove the given node from the queue, if it is in the queue.  O(n)
        /// </summary>
        void Remove(T node);

        /// <summary>
        /// Call this method to change the priority of a node.
		/// This is equivalent to calling Remove(node) followed by Enqueue(node, priority).
        /// </summary>
        void UpdatePriority(T node, double priority);

        /// <summary>
        /// Returns the head of the queue, without removing it (use Dequeue() for that).
        /// </summary>
        T First { get; }

        /// <summary>
        /// Returns the number of nodes in the queue.
		/// O(1)
        /// </summary>
        int Count { get; }
    }
}
