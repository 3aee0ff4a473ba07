using System;

namespace Dorrimex.Framework
{
    /// <summary>
    /// Wraps a value for a list, with the text it is shown with; Body may be null for an item that
    /// stands for "none of these".
    /// </summary>
    public sealed class ListItem<T>
    {
        private readonly Func<T, string> _getText;

        public ListItem(T body, Func<T, string> getText)
        {
            Body = body;
            _getText = getText;
        }

        public T Body { get; }

        public override string ToString() => _getText(Body);
    }
}
