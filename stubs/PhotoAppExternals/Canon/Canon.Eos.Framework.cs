// Stand-in for Canon.Eos.Framework (the .NET wrapper over Canon's native EDSDK.dll that digiCamControl
// uses). Edsdk keeps the wrapper's shape: the calls are P/Invoke declarations into EDSDK.dll, which is
// Canon's and only present on a Windows station with the SDK installed; EosCamera holds the EDSDK
// camera reference.
using System;
using System.Runtime.InteropServices;

namespace Canon.Eos.Framework
{
    public class EosCamera
    {
        public IntPtr Handle { get; set; }
    }
}

namespace Canon.Eos.Framework.Internal.SDK
{
    public static class Edsdk
    {
        const string Dll = "EDSDK.dll";

        /// <summary>EDSDK's success code.</summary>
        public const uint EDS_ERR_OK = 0;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EdsDirectoryItemInfo
        {
            public UInt64 Size;
            public int isFolder;
            public UInt32 GroupID;
            public UInt32 Option;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szFileName;
            public UInt32 format;
            public UInt32 dateTime;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EdsVolumeInfo
        {
            public UInt32 StorageType;
            public UInt32 Access;
            public UInt64 MaxCapacity;
            public UInt64 FreeSpaceInBytes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szVolumeLabel;
        }

        [DllImport(Dll)] public static extern uint EdsGetChildCount(IntPtr inRef, out int outCount);
        [DllImport(Dll)] public static extern uint EdsGetChildAtIndex(IntPtr inRef, int inIndex, out IntPtr outRef);
        [DllImport(Dll)] public static extern uint EdsGetDirectoryItemInfo(IntPtr inDirItemRef, out EdsDirectoryItemInfo outDirItemInfo);
        [DllImport(Dll)] public static extern uint EdsGetVolumeInfo(IntPtr inCameraRef, out EdsVolumeInfo outVolumeInfo);
        [DllImport(Dll)] public static extern uint EdsDeleteDirectoryItem(IntPtr inDirItemRef);
        [DllImport(Dll)] public static extern uint EdsRelease(IntPtr inRef);
        [DllImport(Dll)] public static extern uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, int inPropertySize, IntPtr outPropertyData);
        [DllImport(Dll)] public static extern uint EdsSetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, int inPropertySize, [In] ref uint inPropertyData);
        public static uint EdsSetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, int inPropertySize, uint inPropertyData)
        {
            return EdsSetPropertyData(inRef, inPropertyID, inParam, inPropertySize, ref inPropertyData);
        }
    }
}
