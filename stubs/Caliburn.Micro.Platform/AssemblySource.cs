// Stand-in for the WPF half of Caliburn.Micro, written from the calls this program makes.
using System.Collections.Generic;
using System.Reflection;

namespace Caliburn.Micro
{
    /// <summary>
    /// The assemblies where views are looked for, filled by the bootstrapper.
    /// </summary>
    public static class AssemblySource
    {
        public static readonly List<Assembly> Instance = new List<Assembly>();
    }
}
