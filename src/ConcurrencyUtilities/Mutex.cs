using System;
using System.Threading;
namespace ConcurrencyUtilities
{
    /// <summary>
    /// A mutex is used to synchronize access to a resource. Only one thread at time can
    /// have access to the mutex and hence the synchronized resource being guarded.
    /// </summary>
    public class Mutex : Semaphore
    {
        public Mutex() : base(1) { }
        /// <summary>
        /// True creates the mutex already held, with a count of 0.
        /// </summary>
        public Mutex(bool held) : base(held ? 0 : 1) { }

        /// <summary>
        /// Releases the lock on the mutex.
        /// <exception cref="System.InvalidOperationException">
        /// This exception is thrown when the mutex has already been released.
        /// </exception>
        /// </summary>
        public override void Release()
        {
            lock (this)
            {
                // Releasing an unheld mutex throws, so the count never exceeds 1.
                if (_value >= 1)
                    throw new InvalidOperationException();

                _value++;
                Monitor.PulseAll(this);
            }
        }
    }
}
