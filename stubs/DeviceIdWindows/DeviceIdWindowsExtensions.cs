// Stand-in for the DeviceId components that DeviceId 6 moved out of its main package into DeviceId.Windows.Wmi (not
// served): the DeviceIdBuilder extension methods AddProcessorId, AddMotherboardSerialNumber and
// AddSystemDriveSerialNumber that DeviceId 5 had. Each adds a component that reads the value from WMI
// (System.Management) when the id is built, as those components do; off Windows, or when WMI fails, the value is
// empty, as DeviceId gives for a component it cannot read.
using System;
using System.Linq;
using System.Management;
using DeviceId.Components;

namespace DeviceId
{
    public static class DeviceIdWindowsExtensions
    {
        /// <summary>Adds the processor id (Win32_Processor.ProcessorId).</summary>
        public static DeviceIdBuilder AddProcessorId(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("ProcessorId", new WmiDeviceIdComponent("Win32_Processor", "ProcessorId"));
        }

        /// <summary>Adds the motherboard serial number (Win32_BaseBoard.SerialNumber).</summary>
        public static DeviceIdBuilder AddMotherboardSerialNumber(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("MotherboardSerialNumber", new WmiDeviceIdComponent("Win32_BaseBoard", "SerialNumber"));
        }

        /// <summary>Adds the serial number of the physical disk that holds the system drive.</summary>
        public static DeviceIdBuilder AddSystemDriveSerialNumber(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("SystemDriveSerialNumber", new SystemDriveSerialNumberDeviceIdComponent());
        }
    }

    /// <summary>The values of one property of every instance of a WMI class, joined with commas.</summary>
    public class WmiDeviceIdComponent : IDeviceIdComponent
    {
        readonly string _className;
        readonly string _propertyName;

        public WmiDeviceIdComponent(string className, string propertyName)
        {
            _className = className;
            _propertyName = propertyName;
        }

        public string GetValue()
        {
            if (!OperatingSystem.IsWindows()) return null;
            try
            {
                using (var searcher = new ManagementObjectSearcher($"SELECT {_propertyName} FROM {_className}"))
                {
                    var values = searcher.Get().Cast<ManagementObject>()
                        .Select(o => o[_propertyName]?.ToString()?.Trim())
                        .Where(v => !string.IsNullOrEmpty(v)).OrderBy(v => v).ToList();
                    return values.Count == 0 ? null : string.Join(",", values);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>System drive (e.g. "C:") → its partition → the disk drive, whose SerialNumber is the value.</summary>
    public class SystemDriveSerialNumberDeviceIdComponent : IDeviceIdComponent
    {
        public string GetValue()
        {
            if (!OperatingSystem.IsWindows()) return null;
            try
            {
                var drive = Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 2);
                using (var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_LogicalDisk WHERE DeviceID = '{drive}'"))
                {
                    foreach (ManagementObject disk in searcher.Get())
                        foreach (ManagementObject partition in disk.GetRelated("Win32_DiskPartition"))
                            foreach (ManagementObject physical in partition.GetRelated("Win32_DiskDrive"))
                            {
                                var serial = physical["SerialNumber"]?.ToString()?.Trim();
                                if (!string.IsNullOrEmpty(serial)) return serial;
                            }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
