/*
 * Exchanges image frames with a separate helper process through two named memory-mapped regions,
 * one carrying tasks out and one carrying results back. Each region starts with a 4-byte state
 * word followed by the image bytes, and both sides step that word through a write/read handshake
 * so neither side reads a half-written frame. The constructor creates or opens both regions,
 * SendTask writes outgoing frames, and a background thread started by StartTimer_UpdateResult
 * polls the result region and passes each finished frame to OnReceiveImage. CheckProcessorValid
 * launches the helper executable when it is not running, and OnFormClosing stops polling, releases
 * the regions and ends that process.
 */
using System;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Threading;
using System.Windows.Forms;
using PhotoApp.Enums;

namespace PhotoApp.Camera
{
    class ShareMemHelper
    {
        private const string SHARED_MEMORY_NAME_TASK = "Renvelor_SharedImageMemoryTask";
        private const string SHARED_MEMORY_NAME_RESULT = "Renvelor_SharedImageMemoryResult";
        /// <summary>
        /// Each region holds the 4-byte state word at offset 0 and up to 1048572 payload bytes
        /// after it.
        /// </summary>
        private const int SHARED_MEMORY_SIZE = 1024 * 1024; // 1MB shared memory
        const bool limit_trans_state = true;
        private MemoryMappedFile sharedMemoryTask;
        private MemoryMappedFile sharedMemoryResult;
        /// <summary>
        /// Invoked on the polling thread, not the UI thread, so handlers that touch WinForms
        /// controls have to marshal back to it themselves.
        /// </summary>
        public Action<byte[]> OnReceiveImage {get;set;}
        /// <summary>
        /// The polling loop runs only while this field still refers to its own thread, so replacing
        /// or nulling it ends the loop after the current pass.
        /// </summary>
        Thread timer_UpdateReuslt = null;
        DateTime? Send_TimeFirst = null;
        DateTime? Send_TimeLast = null;
        int Send_FrameCount = 0;
        DateTime? Receive_TimeFirst = null;
        DateTime? Receive_TimeLast = null;
        int Receive_FrameCount = 0;
        public ShareMemHelper()
        {
            InitializeSharedMemory();
        }

        /// <summary>
        /// Acts only when the other side has marked the result region WriteDone. It claims the
        /// frame with ReadReady, copies the payload area and then marks ReadDone so the other side
        /// may write again. The array is always the full 1048572 bytes and no length is passed, so
        /// a shorter result arrives followed by whatever the rest of the region held. Any other
        /// state leaves the region untouched until a later tick.
        /// </summary>
        private void UpdateResultTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                using (var accessor = sharedMemoryResult.CreateViewAccessor())
                {
                    int state = accessor.ReadInt32(0);
                    bool isWriteDone = state == DataStatus.WriteDone.GetHashCode();
                    if (isWriteDone)
                    {
                        bool isReadReady = true;
                        accessor.Write(0, DataStatus.ReadReady.GetHashCode());
                        var imgBs = new byte[SHARED_MEMORY_SIZE - sizeof(int)];
                        accessor.ReadArray(sizeof(int), imgBs, 0, imgBs.Length);
                        bool isReadDone = true;
                        accessor.Write(0, DataStatus.ReadDone.GetHashCode());
                        //^ 以上代码请勿更改！！！
                        OnReceiveImage?.Invoke(imgBs);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(string.Format("更新图片时出错: {0}", ex));

            }
        }

        /// <summary>
        /// A frame is written only when the task region reads None or ReadDone, that is, when
        /// nothing was sent yet or the previous frame was consumed; otherwise the frame is dropped
        /// without notice. Because WriteDone is set only after the bytes, the reader never sees a
        /// partly copied frame as finished.
        /// </summary>
        internal void SendTask(byte[] imgBs)
        {
            try
            {
                // An image longer than the 1048572-byte payload is refused before the state is
                // touched, so the region stays free for later frames; the error shows in the box.
                if (imgBs.Length > SHARED_MEMORY_SIZE - sizeof(int)) throw new ArgumentException("image too long for shared memory: " + imgBs.Length);
                using (var accessor = sharedMemoryTask.CreateViewAccessor())
                {
                    int state = accessor.ReadInt32(0);
                    bool isReadyToWrite = (state == DataStatus.None.GetHashCode() || state == DataStatus.ReadDone.GetHashCode());
                    if (isReadyToWrite)
                    {
                        bool isWriteReady = true;
                        accessor.Write(0, DataStatus.WriteReady.GetHashCode());
                        accessor.WriteArray(sizeof(int), imgBs, 0, imgBs.Length);
                        bool isWriteDone = true;
                        accessor.Write(0, DataStatus.WriteDone.GetHashCode());
                        //^ 以上代码请勿更改！！！
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(PepeLang.trans("发送图片失败") + ": " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void button1_Click_1(object sender, EventArgs e)
        {
            CheckProcessorValid();
        }

        /// <summary>
        /// Creates each region, or opens it if the other process made it first, then resets its
        /// state word to None, which discards any frame left pending. If a call throws, any region
        /// not yet created stays null, and later sends and polls fail into their own catch blocks.
        /// </summary>
        private void InitializeSharedMemory()
        {
            try
            {
                sharedMemoryTask = MemoryMappedFile.CreateOrOpen(SHARED_MEMORY_NAME_TASK, SHARED_MEMORY_SIZE);
                using (var accessor = sharedMemoryTask.CreateViewAccessor())
                {
                    accessor.Write(0, DataStatus.None.GetHashCode()); // Initialize state
                }
                sharedMemoryResult = MemoryMappedFile.CreateOrOpen(SHARED_MEMORY_NAME_RESULT, SHARED_MEMORY_SIZE);
                using (var accessor = sharedMemoryResult.CreateViewAccessor())
                {
                    accessor.Write(0, DataStatus.None.GetHashCode()); // Initialize state
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(PepeLang.trans("初始化共享内存失败") + ": " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Nulling the field makes an earlier loop see that it is no longer current, so it exits.
        /// The field is assigned before Start so the new thread's first check matches itself, and
        /// IsBackground keeps the thread from holding the process open.
        /// </summary>
        internal void StartTimer_UpdateResult()
        {
            if(timer_UpdateReuslt != null)
            {
                timer_UpdateReuslt = null;
            }
            timer_UpdateReuslt = new Thread(() =>
            {
                while (timer_UpdateReuslt == Thread.CurrentThread)
                {
                    // The result region is polled every 10 ms on a dedicated thread, until
                    // another thread replaces it or the helper closes.
                    Thread.Sleep(10);
                    UpdateResultTimer_Tick(null, null);
                }
            });
            timer_UpdateReuslt.IsBackground = true;
            timer_UpdateReuslt.Start();
        }

        /// <summary>
        /// Does nothing when a process of that name is already running. Otherwise it starts the
        /// executable from the api subfolder of the application directory, waits one second, checks
        /// again and reports in a message box if the process is still missing.
        /// </summary>
        internal void CheckProcessorValid()
        {
            var processes = Process.GetProcessesByName("vdcutoutlib");
            if (processes.Length == 0)
            {
                try
                {
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + "api\\vdcutout\\vdcutoutlib.exe");
                    System.Threading.Thread.Sleep(1000); // Wait a bit to ensure the process starts
                    var processesAfterStart = Process.GetProcessesByName("vdcutoutlib");
                    if (processesAfterStart.Length == 0)
                    {
                        MessageBox.Show("无法启动进程'vdcutoutlib'，请确保程序存在且可执行。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(PepeLang.trans("启动进程时出错") + ": " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Clearing the thread field ends the polling loop at its next check. Every process with
        /// the helper's name is killed, including ones this instance did not start.
        /// </summary>
        protected void OnFormClosing()
        {
            try
            {
                timer_UpdateReuslt = null;
                sharedMemoryTask?.Dispose();
                sharedMemoryResult?.Dispose();
                var processes = Process.GetProcessesByName("vdcutoutlib");
                foreach (var process in processes)
                {
                    if (process != null && !process.HasExited)
                    {
                        process.Kill();
                        process.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
