using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;

namespace PhotoApp.Tool
{
    /// <summary>
    /// The microphone recorder behind CameraManager.video_wave: records from the device named in
    /// the local config (ar_audio_name, else the first one) and keeps every chunk, by the time it
    /// arrived, in CameraManager.video_wave_lst for the current shot index, so the frames-to-video
    /// step can take the audio of a video's time window and write it as a wav file.
    /// </summary>
    internal class VideoWaveRecorder
    {
        private WaveInEvent wave_in;
        private readonly WaveFormat format = new WaveFormat(44100, 16, 1);
        private bool recording;
        private readonly object locker = new object();
        private static readonly object chunks_locker = new object();

        /// <summary>Opens the configured recording device (again after the device was changed).</summary>
        internal void Init()
        {
            lock (locker)
            {
                try
                {
                    close();
                    int device = 0;
                    var name = GlobalInfo.curr_localcfg?.ar_audio_name;
                    for (int i = 0; i < WaveInEvent.DeviceCount; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(name) && WaveInEvent.GetCapabilities(i).ProductName == name) { device = i; break; }
                    }
                    if (WaveInEvent.DeviceCount == 0)
                    {
                        Loger.info("camera", "没有可用的录音设备");
                        return;
                    }
                    wave_in = new WaveInEvent { DeviceNumber = device, WaveFormat = format, BufferMilliseconds = 50 };
                    wave_in.DataAvailable += Wave_in_DataAvailable;
                }
                catch (Exception ex)
                {
                    wave_in = null;
                    Loger.error(ex);
                }
            }
        }

        private void Wave_in_DataAvailable(object sender, WaveInEventArgs e)
        {
            if (!recording || e.BytesRecorded <= 0) return;
            var chunk = new byte[e.BytesRecorded];
            Buffer.BlockCopy(e.Buffer, 0, chunk, 0, e.BytesRecorded);
            int idx = GlobalInfo.curr_pho_idx;
            lock (chunks_locker)
            {
                if (!CameraManager.video_wave_lst.TryGetValue(idx, out var map) || map == null)
                    CameraManager.video_wave_lst[idx] = map = new Dictionary<DateTime, byte[]>();
                map[DateTime.Now] = chunk;
            }
        }

        internal void StartRecording()
        {
            lock (locker)
            {
                if (wave_in == null) Init();
                if (wave_in == null || recording) return;
                try
                {
                    wave_in.StartRecording();
                    recording = true;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
        }

        internal void StopRecording()
        {
            lock (locker)
            {
                if (wave_in == null || !recording) return;
                recording = false;
                try { wave_in.StopRecording(); }
                catch (Exception ex) { Loger.error(ex); }
            }
        }

        /// <summary>Stops a running take; what it recorded is dropped by the caller with video_wave_lst.</summary>
        internal void CancelAndReset()
        {
            StopRecording();
        }

        /// <summary>Writes raw recorded samples as a wav file in the recorder's format.</summary>
        internal bool BytesToWaveFile(byte[] data, string path)
        {
            try
            {
                FileNameHelper.CheckDir(path);
                using (var writer = new WaveFileWriter(path, format))
                    writer.Write(data, 0, data.Length);
                return File.Exists(path);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        private void close()
        {
            if (wave_in == null) return;
            recording = false;
            try { wave_in.StopRecording(); } catch { }
            wave_in.DataAvailable -= Wave_in_DataAvailable;
            wave_in.Dispose();
            wave_in = null;
        }
    }
}
