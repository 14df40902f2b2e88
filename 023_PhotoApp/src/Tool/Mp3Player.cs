/*
 * Wraps NAudio to play one audio file at a time. Play tears down any previous output device and
 * reader before opening the new file, and Stop or Dispose releases both. Volume and time accessors
 * read through to the current reader and fall back to zero when nothing is loaded.
 */
using NAudio.Wave;
using System;

namespace PhotoApp.Tool
{
    public class Mp3Player : IDisposable
    {
        private IWavePlayer waveOutDevice;
        private AudioFileReader audioFileReader;

        public void Play(string mp3File)
        {
            // Without this, a second Play would leave the earlier WaveOut and reader undisposed.
            Stop(); // 先清理旧资源
            waveOutDevice = new WaveOut();
            audioFileReader = new AudioFileReader(mp3File);
            waveOutDevice.Init(audioFileReader);
            waveOutDevice.Play();
        }

        public void Pause() => waveOutDevice?.Pause();
        public void Resume() => waveOutDevice?.Play();
        public void Stop()
        {
            // Playback is stopped before disposal. Nulling both fields lets Stop run repeatedly
            // and turns Pause, Resume and the setters into no-ops until the next Play.
            waveOutDevice?.Stop();
            audioFileReader?.Dispose();
            audioFileReader = null;
            waveOutDevice?.Dispose();
            waveOutDevice = null;
        }

        // 实现IDisposable
        public void Dispose()
        {
            Stop();
        }

        // 属性示例
        public float Volume
        {
            get => audioFileReader?.Volume ?? 0;
            // A volume set before Play is ignored, and the new reader starts at its own default.
            set { if (audioFileReader != null) audioFileReader.Volume = value; }
        }
        public TimeSpan CurrentTime
        {
            get => audioFileReader?.CurrentTime ?? TimeSpan.Zero;
            set { if (audioFileReader != null) audioFileReader.CurrentTime = value; }
        }
        public TimeSpan TotalTime => audioFileReader?.TotalTime ?? TimeSpan.Zero;
    }
}
