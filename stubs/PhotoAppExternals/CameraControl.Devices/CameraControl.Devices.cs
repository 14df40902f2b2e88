// Stand-in for digiCamControl's CameraControl.Devices.dll (not on NuGet; it drives DSLRs through the
// vendors' native SDKs and WIA/PTP). Cameras are devices: this is a plain stand-in with the members
// PhotoApp calls. CameraDeviceManager finds no camera here, so ConnectedDevices stays empty and no
// capture event is raised.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CameraControl.Devices.Classes;

namespace CameraControl.Devices
{
    public delegate void CameraConnectedEventHandler(ICameraDevice cameraDevice);
    public delegate void CameraDisconnectedEventHandler(ICameraDevice cameraDevice);
    public delegate void PhotoCapturedEventHandler(object sender, PhotoCapturedEventArgs eventArgs);
    public delegate void DisconnectCameraEventHandler(object sender, DisconnectCameraEventArgs eventArgs);

    public interface ICameraDevice
    {
        string DeviceName { get; set; }
        bool IsBusy { get; set; }
        bool CaptureInSdRam { get; set; }
        uint TransferProgress { get; set; }
        PropertyValue<long> FocusMode { get; set; }
        event DisconnectCameraEventHandler CameraDisconnected;
        void StartLiveView();
        void StopLiveView();
        LiveViewData GetLiveViewImage();
        void CapturePhoto();
        void CapturePhotoNoAf();
        void AutoFocus();
        void StartRecordMovie();
        void StopRecordMovie();
        bool GetCapability(CapabilityEnum capabilityEnum);
        void TransferFile(object o, string filename);
        byte[] TransferFile(object o);
        void ReleaseResurce(object o);
        bool DeleteObject(DeviceObject deviceObject);
        AsyncObservableCollection<DeviceObject> GetObjects(object storageId, bool loadThumbs);
        void Close();
    }

    public class BaseCameraDevice : ICameraDevice
    {
        public string DeviceName { get; set; }
        public bool IsBusy { get; set; }
        public bool CaptureInSdRam { get; set; }
        public uint TransferProgress { get; set; }
        public PropertyValue<long> FocusMode { get; set; }
        public PropertyValue<long> Mode { get; set; }
        public PropertyValue<long> CompressionSetting { get; set; }
        public PropertyValue<long> IsoNumber { get; set; }
        public PropertyValue<long> ShutterSpeed { get; set; }
        public PropertyValue<long> FNumber { get; set; }
        public PropertyValue<long> WhiteBalance { get; set; }
        public PropertyValue<long> ExposureCompensation { get; set; }
        public PropertyValue<long> ExposureMeteringMode { get; set; }
        public AsyncObservableCollection<PropertyValue<long>> AdvancedProperties { get; set; } = new AsyncObservableCollection<PropertyValue<long>>();
        public event DisconnectCameraEventHandler CameraDisconnected;
        public virtual void StartLiveView() { }
        public virtual void StopLiveView() { }
        public virtual LiveViewData GetLiveViewImage() { return null; }
        public virtual void CapturePhoto() { throw new DeviceException("No camera connected"); }
        public virtual void CapturePhotoNoAf() { throw new DeviceException("No camera connected"); }
        public virtual void AutoFocus() { }
        public virtual void StartRecordMovie() { throw new DeviceException("No camera connected"); }
        public virtual void StopRecordMovie() { }
        public virtual bool GetCapability(CapabilityEnum capabilityEnum) { return false; }
        public virtual void TransferFile(object o, string filename) { throw new DeviceException("No camera connected"); }
        public virtual byte[] TransferFile(object o) { throw new DeviceException("No camera connected"); }
        public virtual void ReleaseResurce(object o) { }
        public virtual bool DeleteObject(DeviceObject deviceObject) { return false; }
        public virtual AsyncObservableCollection<DeviceObject> GetObjects(object storageId, bool loadThumbs) { return new AsyncObservableCollection<DeviceObject>(); }
        public virtual void Close() { }
        protected void OnCameraDisconnected(DisconnectCameraEventArgs e) { CameraDisconnected?.Invoke(this, e); }
    }

    public class DeviceException : Exception
    {
        public DeviceException(string message) : base(message) { }
    }

    public class PhotoCapturedEventArgs : EventArgs
    {
        public ICameraDevice CameraDevice { get; set; }
        public string FileName { get; set; }
        public object Handle { get; set; }
    }

    public class DisconnectCameraEventArgs : EventArgs
    {
        public ICameraDevice StillImageDevice { get; set; }
    }

    public class CameraDeviceManager
    {
        public CameraDeviceManager(string datafolder = null) { }
        public AsyncObservableCollection<ICameraDevice> ConnectedDevices { get; } = new AsyncObservableCollection<ICameraDevice>();
        public bool UseExperimentalDrivers { get; set; }
        public bool DisableNativeDrivers { get; set; }
        public event CameraConnectedEventHandler CameraConnected;
        public event CameraDisconnectedEventHandler CameraDisconnected;
        public event PhotoCapturedEventHandler PhotoCaptured;
        /// <summary>Looks for cameras; none can be reached here, so none is added.</summary>
        public bool ConnectToCamera() { return ConnectedDevices.Count > 0; }
    }
}

namespace CameraControl.Devices.Classes
{
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        public AsyncObservableCollection() { }
        public AsyncObservableCollection(IEnumerable<T> list) : base(list) { }
    }

    public class PropertyValue<T>
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public T NumericValue { get; set; }
        public List<string> Values { get; set; } = new List<string>();
        public List<T> NumericValues { get; set; } = new List<T>();
    }

    public class DeviceObject
    {
        public object Handle { get; set; }
        public string FileName { get; set; }
        public DateTime FileDate { get; set; }
    }

    public enum CapabilityEnum
    {
        LiveView,
        RecordMovie,
        CaptureInRam,
        CaptureNoAf,
        LiveViewStream,
    }

    public class LiveViewData
    {
        public byte[] ImageData { get; set; }
        public int ImageDataPosition { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        public int FocusX { get; set; }
        public int FocusY { get; set; }
    }
}

namespace CameraControl.Devices.Canon
{
    /// <summary>digiCamControl's Canon EDSDK driver; Camera is the EDSDK camera it wraps.</summary>
    public class CanonSDKBase : BaseCameraDevice
    {
        public global::Canon.Eos.Framework.EosCamera Camera { get; set; }
        /// <summary>Live-view frames received by the driver (read by the live-view frame-rate display).</summary>
        public static int live_frame_receive;
    }
}

namespace CameraControl.Devices.Others
{
    /// <summary>digiCamControl's driver for a webcam (DirectShow) shown as a camera device.</summary>
    public class WebCameraDevice : BaseCameraDevice
    {
    }
}
