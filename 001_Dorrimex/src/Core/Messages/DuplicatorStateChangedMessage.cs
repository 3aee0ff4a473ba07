/*
 * Message carrying a DuplicatorState, set once in the constructor and read-only afterwards.
 */
using Dorrimex.Enums;

namespace Dorrimex.Core.Messages
{
    internal class DuplicatorStateChangedMessage
    {
        public DuplicatorStateChangedMessage(DuplicatorState state)
        {
            DuplicatorState = state;
        }

        public DuplicatorState DuplicatorState { get; }
    }
}
