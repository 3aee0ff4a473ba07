// Stand-in for the hardware identifiers of the maker's client library, written from the calls this program makes.
using System;
using System.Management;
using System.Runtime.CompilerServices;

namespace Calnovik.Client.Licensing.MachineIdentifiers
{
    public sealed class CpuIdentifier : IMachineIdentifier
    {
        public string GetIdentifier() => Wmi.ReadFirst("Win32_Processor", "ProcessorId");
    }

    public sealed class UuidIdentifier : IMachineIdentifier
    {
        public string GetIdentifier() => Wmi.ReadFirst("Win32_ComputerSystemProduct", "UUID");
    }

    public sealed class MotherboardIdentifier : IMachineIdentifier
    {
        public string GetIdentifier() => Wmi.ReadFirst("Win32_BaseBoard", "SerialNumber");
    }

    internal static class Wmi
    {
        /// <summary>
        /// The first instance's property, or an empty string on any failure (also where there is no WMI:
        /// the query sits in its own method so that a missing System.Management fails inside the try).
        /// </summary>
        public static string ReadFirst(string className, string propertyName)
        {
            try
            {
                return Query(className, propertyName) ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Query(string className, string propertyName)
        {
            using (var searcher = new ManagementObjectSearcher($"SELECT {propertyName} FROM {className}"))
            using (ManagementObjectCollection results = searcher.Get())
            {
                foreach (ManagementBaseObject item in results)
                {
                    return item[propertyName]?.ToString().Trim();
                }
            }

            return null;
        }
    }
}
