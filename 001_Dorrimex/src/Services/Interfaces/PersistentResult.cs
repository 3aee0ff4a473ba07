namespace Dorrimex.Services.Interfaces
{
    /// <summary>
    /// The outcome of a read from the persistent store. On failure Value is the default of T, so a
    /// caller that reads Value without checking gets false, 0 or null.
    /// </summary>
    internal sealed class PersistentResult<T>
    {
        private PersistentResult(PersistentResultStatus status, T value, string message)
        {
            Status = status;
            Value = value;
            Message = message;
        }

        public PersistentResultStatus Status { get; }

        public T Value { get; }

        /// <summary>
        /// Why the read failed, when there is more to say than the status; null otherwise.
        /// </summary>
        public string Message { get; }

        public bool IsSuccess => Status == PersistentResultStatus.Ok;

        public static PersistentResult<T> Success(T value)
        {
            return new PersistentResult<T>(PersistentResultStatus.Ok, value, null);
        }

        public static PersistentResult<T> Failure(PersistentResultStatus status, string message)
        {
            return new PersistentResult<T>(status, default, message);
        }
    }
}
