// Stand-in for the hardware identifiers of the maker's client library, written from the calls this program makes.
using System.Management;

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
        /// The first instance's property, or an empty string when there is no instance or no value.
        /// </summary>
        public static string ReadFirst(string className, string propertyName)
        {
            using (var searcher = new ManagementObjectSearcher($"SELECT {propertyName} FROM {className}"))
            using (ManagementObjectCollection results = searcher.Get())
            {
                foreach (ManagementBaseObject item in results)
                {
                    return item[propertyName]?.ToString().Trim() ?? string.Empty;
                }
            }

            return string.Empty;
        }
    }
}
