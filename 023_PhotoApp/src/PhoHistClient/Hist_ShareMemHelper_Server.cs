using System;
using System.Diagnostics;

namespace PhotoApp.PhoHistClient
{
    /// <summary>
    /// PhotoApp's end of the shared-memory channel to photo.hist (the history window, 022):
    /// sends on "Renvelor_SharedHist_ToClient", reads "Renvelor_SharedHist_ToServer".
    /// </summary>
    public class Hist_ShareMemHelper_Server : ShareMemMsgChannel
    {
        public Hist_ShareMemHelper_Server() : base(Hist_ShareMemHelper_Client.NAME_TO_CLIENT, Hist_ShareMemHelper_Client.NAME_TO_SERVER)
        {
        }

        public Action<byte[]> OnReceiveClientMsg { get => OnReceive; set => OnReceive = value; }

        public void StartTimer_ReadFromClient() => StartTimer_Read();

        public void SendTaskToClient(object[] msg) => Send(msg);

        /// <summary>Starts photo.hist.exe (next to PhotoApp) when it does not run.</summary>
        public void CheckProcessorValid(bool force_start_procee)
        {
            // photo.hist runs in host mode: it follows this process and exits with it (022 AppHist.OnStartup).
            CheckProcessor("photo.hist", AppDomain.CurrentDomain.BaseDirectory + "photo.hist.exe", force_start_procee, "pepehost " + Process.GetCurrentProcess().Id);
        }
    }
}
