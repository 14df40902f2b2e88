// Stand-in for the WebcamWithOpenCV sample library (not a package): USB webcam streaming with OpenCV.
// WebcamStreaming reads frames with the served OpenCvSharp4 VideoCapture and hands each to the
// callback as a System.Drawing.Bitmap and a frozen WPF BitmapSource; the camera list comes from the
// DirectShowLib stand-in (no devices here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DirectShowLib;
using OpenCvSharp;
using OpenCvSharp.Extensions;

namespace WebcamWithOpenCV
{
    public class CameraDevice
    {
        public CameraDevice(int openCvId, string name, string deviceId) { OpenCvId = openCvId; Name = name; DeviceId = deviceId; }
        public int OpenCvId { get; }
        public string Name { get; }
        public string DeviceId { get; }
    }

    public static class CameraDevicesEnumerator
    {
        /// <summary>The video input devices in DirectShow order, which is OpenCV's index order.</summary>
        public static List<CameraDevice> GetAllConnectedCameras()
        {
            return DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice)
                .Select((d, i) => new CameraDevice(i, d.Name, d.DevicePath)).ToList();
        }
    }

    public class WebcamStreaming : IDisposable
    {
        private CancellationTokenSource cts;
        private Task loop;

        public WebcamStreaming(int cameraDeviceId, string cameraName = null)
        {
            CameraDeviceId = cameraDeviceId;
            CameraName = cameraName;
        }

        public int CameraDeviceId { get; }
        public string CameraName { get; }
        public Action<System.Drawing.Bitmap, BitmapSource> action_live_framecome;

        /// <summary>Opens the camera and reads a frame every frameIntervalMs until Stop/Dispose.</summary>
        public async Task Start(int frameIntervalMs, int frameWidth, int frameHeight)
        {
            if (loop != null && !loop.IsCompleted) return;
            var capture = new VideoCapture(CameraDeviceId);
            if (!capture.IsOpened())
            {
                capture.Dispose();
                throw new ApplicationException("Cannot connect to camera " + CameraDeviceId);
            }
            if (frameWidth > 0) capture.Set(VideoCaptureProperties.FrameWidth, frameWidth);
            if (frameHeight > 0) capture.Set(VideoCaptureProperties.FrameHeight, frameHeight);
            cts = new CancellationTokenSource();
            CancellationToken token = cts.Token;
            loop = Task.Run(async () =>
            {
                using (capture)
                using (var frame = new Mat())
                {
                    while (!token.IsCancellationRequested)
                    {
                        if (capture.Read(frame) && !frame.Empty())
                        {
                            var bmp = frame.ToBitmap();
                            BitmapSource src = ToBitmapSource(frame);
                            action_live_framecome?.Invoke(bmp, src);
                        }
                        try { await Task.Delay(Math.Max(1, frameIntervalMs), token); } catch (TaskCanceledException) { }
                    }
                }
            }, token);
            await Task.CompletedTask;
        }

        private static BitmapSource ToBitmapSource(Mat frame)
        {
            PixelFormat pf = frame.Channels() == 4 ? PixelFormats.Bgra32 : frame.Channels() == 1 ? PixelFormats.Gray8 : PixelFormats.Bgr24;
            int stride = frame.Width * frame.ElemSize();
            int height = frame.Height;
            var data = new byte[stride * height];
            for (int y = 0; y < height; y++)
                System.Runtime.InteropServices.Marshal.Copy(frame.Ptr(y), data, y * stride, stride);
            var bs = BitmapSource.Create(frame.Width, frame.Height, 96, 96, pf, null, data, stride);
            bs.Freeze();
            return bs;
        }

        public async Task Stop()
        {
            cts?.Cancel();
            if (loop != null) { try { await loop; } catch (Exception) { } }
        }

        public void Dispose()
        {
            cts?.Cancel();
            cts?.Dispose();
            cts = null;
        }
    }
}
