using System;

namespace Dorrimex.Framework.Conditions
{
    /// <summary>
    /// Lets callers check targets without knowing the condition's type argument.
    /// A condition that compares equal to another can be deduplicated.
    /// </summary>
    internal interface ICondition : IEquatable<ICondition>
    {
        string Expression { get; }

        bool Check(object target);
    }
}
