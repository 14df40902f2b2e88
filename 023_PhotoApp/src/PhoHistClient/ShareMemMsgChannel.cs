using Newtonsoft.Json;
using PhotoApp.Enums;
using System;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace PhotoApp.PhoHistClient
{
    /// <summary>
    /// One direction pair of named shared-memory regions between PhotoApp and a helper program
    /// (photo.hist, photo.face), in the way of Camera/ShareMemHelper: each region starts with an Int32
    /// DataStatus flag, then the Int32 length of the message, then the message: the object[] of the
    /// sender as UTF-8 JSON. The receiver polls its region every 10 ms on its own thread and hands the
    /// bytes to its callback.
    /// </summary>
    public class ShareMemMsgChannel
    {
        const int SHARED_MEMORY_SIZE = 16 * 1024 * 1024;
        const int HEAD_SIZE = sizeof(int) * 2;
        MemoryMappedFile sharedMemorySend;
        MemoryMappedFile sharedMemoryRead;
        Thread timer_read = null;
        readonly object send_locker = new object();

        public ShareMemMsgChannel(string name_send, string name_read)
        {
            sharedMemorySend = MemoryMappedFile.CreateOrOpen(name_send, SHARED_MEMORY_SIZE);
            sharedMemoryRead = MemoryMappedFile.CreateOrOpen(name_read, SHARED_MEMORY_SIZE);
        }

        /// <summary>Receives each message the other side wrote.</summary>
        protected Action<byte[]> OnReceive { get; set; }

        protected void StartTimer_Read()
        {
            if (timer_read != null) return;
            timer_read = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(10);
                    ReadTick();
                }
            });
            timer_read.IsBackground = true;
            timer_read.Start();
        }

        void ReadTick()
        {
            try
            {
                byte[] msgBs = null;
                using (var accessor = sharedMemoryRead.CreateViewAccessor())
                {
                    int state = accessor.ReadInt32(0);
                    if (state != (int)DataStatus.WriteDone) return;
                    accessor.Write(0, (int)DataStatus.ReadReady);
                    int len = accessor.ReadInt32(sizeof(int));
                    msgBs = new byte[len];
                    accessor.ReadArray(HEAD_SIZE, msgBs, 0, len);
                    accessor.Write(0, (int)DataStatus.ReadDone);
                }
                OnReceive?.Invoke(msgBs);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Writes the message once the other side has read the one before (waits up to 10 s for it;
        /// a message the other side never reads is then overwritten).
        /// </summary>
        protected void Send(object[] msg)
        {
            var settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
            byte[] msgBs = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(msg, settings));
            if (msgBs.Length > SHARED_MEMORY_SIZE - HEAD_SIZE)
                throw new InvalidOperationException("share-mem message too long: " + msgBs.Length);
            lock (send_locker)
            {
                using (var accessor = sharedMemorySend.CreateViewAccessor())
                {
                    var time_from = DateTime.Now;
                    while (accessor.ReadInt32(0) == (int)DataStatus.WriteDone && (DateTime.Now - time_from).TotalSeconds < 10)
                    {
                        Thread.Sleep(10);
                    }
                    accessor.Write(0, (int)DataStatus.WriteReady);
                    accessor.Write(sizeof(int), msgBs.Length);
                    accessor.WriteArray(HEAD_SIZE, msgBs, 0, msgBs.Length);
                    accessor.Write(0, (int)DataStatus.WriteDone);
                }
            }
        }

        /// <summary>
        /// Starts the helper program when no process of that name runs; with force_start a running
        /// one is ended first and started again.
        /// </summary>
        protected static void CheckProcessor(string pname, string exe_path, bool force_start, string args = "")
        {
            var processes = Process.GetProcessesByName(pname);
            if (force_start)
            {
                foreach (var process in processes)
                {
                    try
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }
                processes = new Process[0];
            }
            if (processes.Length > 0) return;
            if (!System.IO.File.Exists(exe_path))
            {
                Loger.error("缺少组件: " + exe_path);
                return;
            }
            Process.Start(exe_path, args);
        }
    }
}
