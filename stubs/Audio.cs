// Stand-in for the audio output device: NAudio's WaveOutEvent needs winmm.dll, which Linux lacks.
// WaveOutEvent here "plays" by reading its provider to the end in real time (at the byte rate of the
// provider's wave format) on a background thread; nothing is heard. AudioFileReader hands on to
// NAudio.Core's WaveFileReader (WAV files only). Everything else comes from NAudio.Core.
using System;
using System.Diagnostics;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveOutEvent : IDisposable
    {
        private readonly object        gate = new object();
        private IWaveProvider          provider;
        private Thread                 thread;
        private volatile bool          stopRequested;
        private volatile PlaybackState state = PlaybackState.Stopped;

        public PlaybackState PlaybackState => state;

        public void Init(IWaveProvider waveProvider)
        {
            if (waveProvider == null)
            {
                throw new ArgumentNullException(nameof(waveProvider));
            }
            lock (gate)
            {
                if (state == PlaybackState.Playing)
                {
                    throw new InvalidOperationException("Cannot initialise during playback.");
                }
                provider = waveProvider;
            }
        }

        /// <summary>Returns at once; PlaybackState is Playing until the provider's audio has played to its end.</summary>
        public void Play()
        {
            lock (gate)
            {
                if (provider == null)
                {
                    throw new InvalidOperationException("Init must be called before Play.");
                }
                if (state == PlaybackState.Playing)
                {
                    return;
                }
                stopRequested = false;
                state         = PlaybackState.Playing;
                IWaveProvider source = provider;
                thread = new Thread(() => Run(source)) { IsBackground = true, Name = "WaveOutEvent stand-in" };
                thread.Start();
            }
        }

        private void Run(IWaveProvider source)
        {
            try
            {
                WaveFormat format         = source.WaveFormat;
                int        bytesPerSecond = format.AverageBytesPerSecond;
                int        blockAlign     = Math.Max(1, (int)format.BlockAlign);
                // About 100 ms per read, whole blocks.
                int        chunk          = Math.Max(blockAlign, bytesPerSecond / 10 / blockAlign * blockAlign);
                byte[]     buffer         = new byte[chunk];
                Stopwatch  clock          = Stopwatch.StartNew();
                long       played         = 0;
                while (!stopRequested)
                {
                    int read = source.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                    {
                        break;
                    }
                    played += read;
                    if (bytesPerSecond > 0)
                    {
                        // Wait until what has been read so far has had its playing time.
                        double endMs = played * 1000.0 / bytesPerSecond;
                        double remaining;
                        while (!stopRequested && (remaining = endMs - clock.Elapsed.TotalMilliseconds) > 0)
                        {
                            Thread.Sleep((int)Math.Ceiling(Math.Min(remaining, 10)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failing provider stops playback, as on a real device; it must not end the process.
                Console.Error.WriteLine("WaveOutEvent stand-in: playback stopped: " + ex.Message);
            }
            finally
            {
                state = PlaybackState.Stopped;
            }
        }

        /// <summary>Stops playback if it is still going and waits for the playing thread to finish.</summary>
        public void Dispose()
        {
            Thread running;
            lock (gate)
            {
                stopRequested = true;
                running       = thread;
                thread        = null;
            }
            if (running != null && running != Thread.CurrentThread)
            {
                running.Join();
            }
            state = PlaybackState.Stopped;
        }
    }

    /// <summary>Reads a WAV file through NAudio.Core's WaveFileReader, passing its audio on unchanged.</summary>
    public class AudioFileReader : IWaveProvider, IDisposable
    {
        private readonly WaveFileReader reader;

        public AudioFileReader(string fileName)
        {
            reader = new WaveFileReader(fileName);
        }

        public WaveFormat WaveFormat => reader.WaveFormat;

        public int Read(byte[] buffer, int offset, int count) => reader.Read(buffer, offset, count);

        public void Dispose() => reader.Dispose();
    }
}
