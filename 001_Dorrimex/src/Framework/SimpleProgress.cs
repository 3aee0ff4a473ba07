using System;

namespace Dorrimex.Framework
{
    /// <summary>
    /// Progress that calls its handler on the reporting thread, at once, unlike
    /// <see cref="Progress{T}"/> which posts to the captured context.
    /// </summary>
    internal class SimpleProgress<T> : IProgress<T>
    {
        private readonly Action<T> _handler;

        public SimpleProgress(Action<T> handler)
        {
            _handler = handler;
        }

        public void Report(T value)
        {
            _handler(value);
        }
    }
}
