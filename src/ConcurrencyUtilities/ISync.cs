namespace ConcurrencyUtilities
{
    /// <summary>
    /// A synchronisation primitive that is acquired before and released after guarded work.
    /// </summary>
    public interface ISync
    {
        void Acquire();
        void Release();
    }
}
