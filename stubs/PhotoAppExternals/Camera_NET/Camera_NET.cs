// Stand-in for Camera_Net (a DirectShow webcam library, not served): the device list and the
// resolution query PhotoApp's camera menu uses. USB cameras are devices: the list comes from the
// DirectShowLib stand-in, which finds none here.
using System.Collections.Generic;
using DirectShowLib;

namespace Camera_NET
{
    public class CameraChoice
    {
        public List<DsDevice> Devices { get; } = new List<DsDevice>();
        public void UpdateDeviceList()
        {
            Devices.Clear();
            Devices.AddRange(DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice));
        }
    }

    public class Resolution
    {
        public Resolution(int width, int height) { Width = width; Height = height; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class ResolutionList : List<Resolution> { }

    public class Camera
    {
        /// <summary>Resolutions the device's capture pin offers; a moniker of no device gives none.</summary>
        public static ResolutionList GetResolutionList(object moniker) { return new ResolutionList(); }
    }
}
