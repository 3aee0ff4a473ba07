using System;

namespace Dorrimex.Framework.Conditions
{
    /// <summary>
    /// Lets callers check targets without knowing the condition's type argument.
    /// </summary>
    interface ICondition : IEquatable<ICondition>
    {
        string Expression { get; }

        bool Check(object target);
    }
}
