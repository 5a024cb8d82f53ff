using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;

namespace NETCommon
{
	/// <summary>
	/// A thread safe queue that supports sync and async enqueue dequeue.
	/// </summary>
	/// <typeparam name="T">The data type</typeparam>
	public class ThreadSafeQueue<T> where T : class
	{
		private Queue<T> queue = new Queue<T>();
		private int timeout = 2000;

		private delegate void EnqueueDelegate(T t);

		/// <summary>
		/// Enqueue the specified data.
		/// </summary>
		/// <param name="t">The data.</param>
		/// <param name="async">if set to <c>true</c> enqueue in an asynchronous manner.</param>
		public void Enqueue(T t, bool async)
		{
			// With async set, the item is added later on a thread-pool thread, so its order
			// relative to other enqueues is not guaranteed.
			EnqueueDelegate del = new EnqueueDelegate(EnqueueFunction);
			if (async)
				del.BeginInvoke(t, del.EndInvoke, null);
			else
				del.Invoke(t);
		}

		private void EnqueueFunction(T t)
		{
			// If the lock is not taken within the timeout, the item is dropped without any error.
			if (AcquireLock())
			{
				try
				{
					queue.Enqueue(t);
				}
				finally
				{
					ReleaseLock();
				}
			}
		}

		private delegate T DequeueDelegate();
		/// <summary>
		/// Dequeues a value.
		/// </summary>
		/// <returns>The value</returns>
		public T Dequeue()
		{
			DequeueDelegate del = new DequeueDelegate(DequeueFunction);
			// The caller waits by spinning until the pool thread finishes, so this call is
			// synchronous in effect.
			IAsyncResult re = del.BeginInvoke(null, null);
			while (re.IsCompleted == false)
			{
				Thread.Sleep(0);
			}
			return del.EndInvoke(re);
		}

		private T DequeueFunction()
		{
			if (AcquireLock())
			{
				try
				{
					// An empty queue, or a timed-out lock, gives null; that is why T is restricted
					// to reference types.
					if (queue.Count > 0)
						return queue.Dequeue();
					else
						return null;
				}
				finally
				{
					ReleaseLock();
				}
			}
			else
			{
				return null;
			}
		}

		private bool AcquireLock()
		{
			try
			{
				// With a 2000 ms timeout this makes 200 tries of 10 ms each.
				int count = timeout / 10;
				while (count-- > 0)
				{
					if (Monitor.TryEnter(queue, 10)) return true;
					Thread.Sleep(0);
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		private void ReleaseLock()
		{
			try
			{
				Monitor.Exit(queue);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Find the specified value that match the predicate function.
		/// </summary>
		/// <param name="pred">The predicate function to match.</param>
		/// <returns>The matched T</returns>
		public T Find(Predicate<T> pred)
		{
			// The lock keeps a concurrent enqueue or dequeue from changing the queue during the walk.
			if (AcquireLock())
			{
				try
				{
					foreach (T t in queue)
					{
						if (pred(t)) return t;
					}
				}
				finally
				{
					ReleaseLock();
				}
			}
			return null;
		}
	}
}
