// Stand-in for DirectShowLib (the .NET DirectShow interop library, not served): device enumeration by
// filter category. DirectShow is Windows-only; here no capture device exists, so the lists are empty.
using System;
using System.Collections.Generic;

namespace DirectShowLib
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
        public static readonly Guid AudioInputDevice = new Guid("33D9A762-90C8-11d0-BD43-00A0C911CE86");
    }

    public class DsDevice
    {
        public DsDevice(object moniker, string name, string devicePath) { Mon = moniker; Name = name; DevicePath = devicePath; }
        public object Mon { get; }
        public string Name { get; }
        public string DevicePath { get; }
        public static DsDevice[] GetDevicesOfCat(Guid filterCategory) { return new DsDevice[0]; }
    }
}
