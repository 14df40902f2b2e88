using System;

namespace PhotoApp.PhoHistClient
{
    /// <summary>
    /// PhotoApp's end of the shared-memory channel to the face-recognition helper photo.face (not in
    /// this repository): sends on "Renvelor_SharedFace_ToClient", reads "Renvelor_SharedFace_ToServer".
    /// </summary>
    public class Face_ShareMemHelper_Server : ShareMemMsgChannel
    {
        public Face_ShareMemHelper_Server() : base("Renvelor_SharedFace_ToClient", "Renvelor_SharedFace_ToServer")
        {
        }

        public Action<byte[]> OnReceiveClientMsg { get => OnReceive; set => OnReceive = value; }

        public void StartTimer_ReadFromClient() => StartTimer_Read();

        public void SendTaskToClient(object[] msg) => Send(msg);

        /// <summary>Starts photo.face.exe (next to PhotoApp) when it does not run.</summary>
        public void CheckProcessorValid(bool force_start_procee)
        {
            CheckProcessor("photo.face", AppDomain.CurrentDomain.BaseDirectory + "photo.face.exe", force_start_procee);
        }
    }
}
