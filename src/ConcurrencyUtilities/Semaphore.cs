/*
 * Provides a counting semaphore whose token count lives in _value and is guarded by the object's
 * own monitor. Acquire and TryAcquire block on Monitor.Wait until enough tokens exist, and Release
 * adds tokens and wakes every waiter so each rechecks its own condition. ForceRelease keeps
 * retrying a release through thread interrupts.
 */
using System;
using System.Threading;

namespace ConcurrencyUtilities
{
    public class Semaphore : ISync
    {
        /// <summary>
        /// Available tokens; this may start at any value given to the constructor.
        /// </summary>
        protected int _value;

        public Semaphore(int Tokens)
        {
            _value = Tokens;
        }

        public virtual void Acquire()
        {
            Acquire(1);
        }


        public void Acquire(int tokens)
        {
            lock (this)
            {
                // The loop rechecks after each wake-up, since PulseAll wakes every waiter. For
                // example, with 2 tokens, Acquire(3) waits; Release(1) raises the count to 3, and
                // the waiter then takes all 3, leaving 0.
                while (_value < tokens)
                    Monitor.Wait(this);
                _value -= tokens;
            }
        }

        public bool TryAcquire(int timeout)
        {
            lock (this)
            {
                // The remaining wait is recomputed each pass. Timeout.Infinite waits without
                // limit.
                DateTime deadline = DateTime.Now.AddMilliseconds(timeout);
                for (; ; )
                {
                    // Only a single token is ever taken here, whatever the caller's need.
                    if (_value > 0)
                    {
                        _value--;
                        return true;
                    }
                    if (timeout != Timeout.Infinite)
                    {
                        timeout = Convert.ToInt32((deadline - DateTime.Now).TotalMilliseconds);
                        if (timeout <= 0)
                            return false;
                    }
                    Monitor.Wait(this, timeout);

                }
            }
        }

        public virtual void Release()
        {
            Release(1);
        }

        public void Release(int tokens)
        {
            lock (this)
            {
                _value += tokens;
                // PulseAll rather than Pulse, because waiters may need different token counts and
                // a single woken thread might not be satisfied.
                Monitor.PulseAll(this);
            }
        }

        public void ForceRelease()
        {
            bool interrupted = false;
            bool success = false;
            while (!success)
            {
                try
                {
                    Release();
                    success = true;
                }
                catch (ThreadInterruptedException /*ignore*/)
                {
                    // The interrupt is remembered and re-raised on the current thread after the
                    // release succeeds, so the caller still sees it.
                    interrupted = true;
                    Thread.Sleep(0);
                }
            }
            if (interrupted)
                Thread.CurrentThread.Interrupt();
        }
    }
}
