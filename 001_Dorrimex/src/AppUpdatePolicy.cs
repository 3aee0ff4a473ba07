using System;

// Marks this build as a stable release: Global.CodeLevel is read from here, and with it the update
// channels offered and whether usage data is sent by default.
[assembly: Dorrimex.AppUpdatePolicy(Dorrimex.CodeLevel.Stable)]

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
