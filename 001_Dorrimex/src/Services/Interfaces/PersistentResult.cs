namespace Dorrimex.Services.Interfaces
{
    /// <summary>
    /// The outcome of a read from the persistent store. On failure Value is the default of T, so a
    /// caller that reads Value without checking gets false, 0 or null.
    /// </summary>
    internal sealed class PersistentResult<T>
    {
        private PersistentResult(PersistentResultStatus status, T value)
        {
            Status = status;
            Value = value;
        }

        public PersistentResultStatus Status { get; }

        public T Value { get; }

        public bool IsSuccess => Status == PersistentResultStatus.Ok;

        public static PersistentResult<T> Success(T value)
        {
            return new PersistentResult<T>(PersistentResultStatus.Ok, value);
        }

        /// <summary>
        /// The store logs why a read failed; no caller reads the message, so it is not kept.
        /// </summary>
        public static PersistentResult<T> Failure(PersistentResultStatus status, string message)
        {
            return new PersistentResult<T>(status, default);
        }
    }
}
