/*
 * Checks the blocking rules of ConcurrencyUtilities' Semaphore and Mutex using real threads, short
 * sleeps and timeouts. The semaphore tests show that Acquire(n) waits until n tokens exist and
 * that TryAcquire gives up after its timeout. The mutex test shows that releasing an unheld mutex
 * throws, and that a mutex created held cannot be taken until it is released.
 */
using System;
using System.Threading;
using Xunit;

namespace InstantElevatorMusic.Tests
{
    public class ConcurrencyTests
    {
        [Fact]
        public void SemaphoreAcquireWaitsUntilEnoughTokensAreReleased()
        {
            ConcurrencyUtilities.Semaphore semaphore = new ConcurrencyUtilities.Semaphore(1);
            bool acquired = false;
            Thread taker = new Thread(() => { semaphore.Acquire(2); acquired = true; });
            taker.Start();
            Thread.Sleep(100);
            Assert.False(acquired);
            semaphore.Release();
            Assert.True(taker.Join(2000));
            Assert.True(acquired);
            // The semaphore started with 1 token and got 1 more from Release. The taker's
            // Acquire(2) used both, leaving 0, so a try with zero timeout fails.
            Assert.False(semaphore.TryAcquire(0));
        }

        [Fact]
        public void TryAcquireTimesOutThenSucceedsOnRelease()
        {
            ConcurrencyUtilities.Semaphore semaphore = new ConcurrencyUtilities.Semaphore(0);
            DateTime start = DateTime.Now;
            Assert.False(semaphore.TryAcquire(200));
            // A bound of 150 rather than 200 leaves room for coarse timers and clocks.
            Assert.True((DateTime.Now - start).TotalMilliseconds >= 150);

            new Thread(() => { Thread.Sleep(100); semaphore.Release(); }).Start();
            Assert.True(semaphore.TryAcquire(Timeout.Infinite));
        }

        [Fact]
        public void MutexRefusesReleaseWhenNotHeld()
        {
            ConcurrencyUtilities.Mutex mutex = new ConcurrencyUtilities.Mutex();
            Assert.Throws<InvalidOperationException>(() => mutex.Release());
            mutex.Acquire();
            mutex.Release();

            ConcurrencyUtilities.Mutex held = new ConcurrencyUtilities.Mutex(true);
            Assert.False(held.TryAcquire(0));
            held.Release();
            Assert.True(held.TryAcquire(0));
        }
    }
}
