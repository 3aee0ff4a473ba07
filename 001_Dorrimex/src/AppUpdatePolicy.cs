using System;

namespace Dorrimex
{
    /// <summary>
    /// Assembly-level attribute carrying a CodeLevel that is fixed at construction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    internal class AppUpdatePolicy : Attribute
    {
        public AppUpdatePolicy(CodeLevel codeLevel)
        {
            CodeLevel = codeLevel;
        }

        public CodeLevel CodeLevel { get; }
    }
}
