using System;

namespace PhotoApp.PhoHistClient
{
    /// <summary>
    /// photo.hist's end of the shared-memory channel to PhotoApp (see Hist_ShareMemHelper_Server).
    /// </summary>
    public class Hist_ShareMemHelper_Client : ShareMemMsgChannel
    {
        internal const string NAME_TO_CLIENT = "Renvelor_SharedHist_ToClient";
        internal const string NAME_TO_SERVER = "Renvelor_SharedHist_ToServer";

        public Hist_ShareMemHelper_Client() : base(NAME_TO_SERVER, NAME_TO_CLIENT)
        {
        }

        public Action<byte[]> OnReceiveServerMsg { get => OnReceive; set => OnReceive = value; }

        public void StartTimer_ReadFromServer() => StartTimer_Read();

        public void SendTaskToServer(object[] msg) => Send(msg);
    }
}
