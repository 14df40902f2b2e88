// Stand-in for the parts of the main NAudio assembly that are not served (NAudio 2.2.1 needs
// NAudio.WinForms): WaveIn, WaveOut and AudioFileReader. Each hands on to the served NAudio.Core /
// NAudio.WinMM / NAudio.Wasapi classes that do the same work (WaveInEvent, WaveOutEvent, the file
// readers and SampleChannel), as NAudio's own AudioFileReader does.
using System;
using NAudio.Wave.SampleProviders;

namespace NAudio.Wave
{
    /// <summary>Audio capture devices (WaveInEvent without a window callback).</summary>
    public class WaveIn : WaveInEvent
    {
    }

    /// <summary>Playback through winmm (WaveOutEvent without a window callback).</summary>
    public class WaveOut : WaveOutEvent
    {
    }

    /// <summary>Reads .wav, .mp3, .aiff and (through Media Foundation) other files as 32-bit float samples with a volume.</summary>
    public class AudioFileReader : WaveStream, ISampleProvider
    {
        private WaveStream readerStream;
        private readonly SampleChannel sampleChannel;
        private readonly int destBytesPerSample;
        private readonly int sourceBytesPerSample;
        private readonly long length;
        private readonly object lockObject = new object();

        public AudioFileReader(string fileName)
        {
            FileName = fileName;
            CreateReaderStream(fileName);
            sourceBytesPerSample = readerStream.WaveFormat.BitsPerSample / 8 * readerStream.WaveFormat.Channels;
            sampleChannel = new SampleChannel(readerStream, false);
            destBytesPerSample = 4 * sampleChannel.WaveFormat.Channels;
            length = SourceToDest(readerStream.Length);
        }

        private void CreateReaderStream(string fileName)
        {
            string ext = System.IO.Path.GetExtension(fileName).ToLowerInvariant();
            if (ext == ".wav")
            {
                readerStream = new WaveFileReader(fileName);
                if (readerStream.WaveFormat.Encoding != WaveFormatEncoding.Pcm && readerStream.WaveFormat.Encoding != WaveFormatEncoding.IeeeFloat)
                {
                    readerStream = WaveFormatConversionStream.CreatePcmStream(readerStream);
                    readerStream = new BlockAlignReductionStream(readerStream);
                }
            }
            else if (ext == ".mp3")
            {
                readerStream = new Mp3FileReaderBase(fileName, wf => new AcmMp3FrameDecompressor(wf));
            }
            else if (ext == ".aiff" || ext == ".aif")
            {
                readerStream = new AiffFileReader(fileName);
            }
            else
            {
                readerStream = new MediaFoundationReader(fileName);
            }
        }

        public string FileName { get; }
        public override WaveFormat WaveFormat => sampleChannel.WaveFormat;
        public override long Length => length;

        public override long Position
        {
            get => SourceToDest(readerStream.Position);
            set { lock (lockObject) { readerStream.Position = DestToSource(value); } }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var waveBuffer = new WaveBuffer(buffer);
            int samplesRequired = count / 4;
            int samplesRead = Read(waveBuffer.FloatBuffer, offset / 4, samplesRequired);
            return samplesRead * 4;
        }

        public int Read(float[] buffer, int offset, int count)
        {
            lock (lockObject)
            {
                return sampleChannel.Read(buffer, offset, count);
            }
        }

        public float Volume
        {
            get => sampleChannel.Volume;
            set => sampleChannel.Volume = value;
        }

        private long SourceToDest(long sourceBytes) => destBytesPerSample * (sourceBytes / sourceBytesPerSample);
        private long DestToSource(long destBytes) => sourceBytesPerSample * (destBytes / destBytesPerSample);

        protected override void Dispose(bool disposing)
        {
            if (disposing && readerStream != null)
            {
                readerStream.Dispose();
                readerStream = null;
            }
            base.Dispose(disposing);
        }
    }
}
