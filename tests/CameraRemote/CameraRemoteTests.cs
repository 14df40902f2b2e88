using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lib.CameraRemote;
using Xunit;

namespace Tests.CameraRemote
{
    public class CameraRemoteTests
    {
        // A camera agent on 127.0.0.1 speaking [type:1][int32 LE length][payload]:
        // answers start_preview with a preview frame (type 2) and capture with a photo (type 3).
        static readonly byte[] Frame = { 1, 2, 3 };
        static readonly byte[] Photo = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();

        static void Write(Stream s, byte type, byte[] payload)
        {
            s.WriteByte(type);
            s.Write(BitConverter.GetBytes(payload.Length), 0, 4);
            s.Write(payload, 0, payload.Length);
        }

        static byte[] ReadExactly(Stream s, int n)
        {
            var b = new byte[n];
            for (int o = 0; o < n;) { int r = s.Read(b, o, n - o); if (r <= 0) return null; o += r; }
            return b;
        }

        [Fact]
        public void Connects_runs_live_preview_and_saves_a_capture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var commands = new BlockingCollection<string>();
            Task.Run(() =>
            {
                using (var c = listener.AcceptTcpClient())
                {
                    var s = c.GetStream();
                    byte[] h;
                    while ((h = ReadExactly(s, 5)) != null)
                    {
                        string cmd = Encoding.UTF8.GetString(ReadExactly(s, BitConverter.ToInt32(h, 1)) ?? new byte[0]);
                        if (h[0] != 1) continue;
                        commands.Add(cmd);
                        if (cmd == "start_preview") Write(s, 2, Frame);
                        if (cmd == "capture") Write(s, 3, Photo);
                    }
                }
            });
            var frames = new BlockingCollection<byte[]>();
            var photos = new BlockingCollection<string>();
            int connected = 0;
            try
            {
                CameraRemoteHelper.Init(photos.Add, frames.Add, null, () => Interlocked.Increment(ref connected), null);
                Assert.True(CameraRemoteHelper.Connect("127.0.0.1", port));
                Assert.True(CameraRemoteHelper.IsCommunicationOk);

                Assert.True(CameraRemoteHelper.do_start_live("127.0.0.1", port, 0));
                Assert.True(frames.TryTake(out var frame, 10000));
                Assert.Equal(Frame, frame);

                Assert.True(CameraRemoteHelper.pho_start("127.0.0.1", port, "", "", "", "", false));
                Assert.True(photos.TryTake(out var path, 10000));
                Assert.Contains("capture", path);
                Assert.Equal(Photo, File.ReadAllBytes(path));

                Assert.True(CameraRemoteHelper.do_stop_live());
                string cmd;
                do Assert.True(commands.TryTake(out cmd, 10000)); while (cmd != "stop_preview");
                Assert.True(connected >= 1);
            }
            finally
            {
                CameraRemoteHelper.Close();
                listener.Stop();
            }
        }

        [Fact]
        public void Init_after_Close_keeps_reconnecting_a_dropped_camera()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The camera is not up yet: this only sets the address the keep-alive loop uses.
            CameraRemoteHelper.Connect("127.0.0.1", port);
            CameraRemoteHelper.Init(null, null, null, null, null);
            CameraRemoteHelper.Close();
            CameraRemoteHelper.Init(null, null, null, null, null);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            int accepted = 0;
            // The camera drops its first link at once; the keep-alive loop has to connect again.
            Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        var c = listener.AcceptTcpClient();
                        if (Interlocked.Increment(ref accepted) == 1) c.Close();
                    }
                }
                catch (Exception) { }
            });
            try
            {
                CameraRemoteHelper.Connect("127.0.0.1", port);
                for (int i = 0; i < 100 && Volatile.Read(ref accepted) < 2; i++) Thread.Sleep(100);
                Assert.True(Volatile.Read(ref accepted) >= 2, "no reconnect after the camera dropped");
            }
            finally
            {
                CameraRemoteHelper.Close();
                listener.Stop();
            }
        }
    }
}
