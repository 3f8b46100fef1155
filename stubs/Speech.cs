// Stand-in for the Windows speech service (Windows.Media.SpeechSynthesis, Windows.Storage.Streams and
// the AsStreamForRead extension). The installed voices are a list this stand-in holds, empty until a test
// or a try sets it (SpeechSynthesizer.InstallVoices). Synthesis returns a PCM WAV (16 kHz, 16-bit, mono,
// a quiet tone) whose length follows the text, and is recorded (SpeechSynthesizer.Synthesized).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Windows.Media.SpeechSynthesis
{
    public enum VoiceGender
    {
        Male,
        Female,
    }

    /// <summary>One installed voice.</summary>
    public sealed class VoiceInformation
    {
        public VoiceInformation(string displayName, string language, VoiceGender gender)
        {
            DisplayName = displayName ?? throw new ArgumentNullException(nameof(displayName));
            Language    = language ?? throw new ArgumentNullException(nameof(language));
            Gender      = gender;
        }

        public string      DisplayName { get; }
        public string      Language    { get; }
        public VoiceGender Gender      { get; }

        public override string ToString() => DisplayName + " (" + Language + ", " + Gender + ")";
    }

    public sealed class SpeechSynthesizerOptions
    {
        private double speakingRate = 1.0;

        /// <summary>1.0 is the normal rate; accepted from 0.5 to 6.0. Higher rates give shorter audio.</summary>
        public double SpeakingRate
        {
            get => speakingRate;
            set
            {
                if (double.IsNaN(value) || value < 0.5 || value > 6.0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "SpeakingRate must be between 0.5 and 6.0.");
                }
                speakingRate = value;
            }
        }
    }

    /// <summary>One synthesis, as recorded for tests: the voice used, the SSML given, the spoken text
    /// (tags removed, entities decoded), the speaking rate and the length of the audio produced.</summary>
    public sealed class SynthesisRecord
    {
        internal SynthesisRecord(VoiceInformation voice, string ssml, string text, double speakingRate, TimeSpan duration)
        {
            Voice        = voice;
            Ssml         = ssml;
            Text         = text;
            SpeakingRate = speakingRate;
            Duration     = duration;
        }

        public VoiceInformation Voice        { get; }
        public string           Ssml         { get; }
        public string           Text         { get; }
        public double           SpeakingRate { get; }
        public TimeSpan         Duration     { get; }

        public override string ToString() => (Voice?.DisplayName ?? "(no voice)") + ": " + Text;
    }

    public sealed class SpeechSynthesizer
    {
        // Audio made per character of spoken text at rate 1.0.
        public const int MillisecondsPerCharacter = 70;

        private static readonly object                 gate      = new object();
        private static List<VoiceInformation>          installed = new List<VoiceInformation>();
        private static readonly List<SynthesisRecord>  records   = new List<SynthesisRecord>();

        // ---- machine side (for tests and tries) ----

        /// <summary>Replaces the machine's installed voices. No arguments: no voices installed.</summary>
        public static void InstallVoices(params VoiceInformation[] voices)
        {
            var list = new List<VoiceInformation>(voices ?? new VoiceInformation[0]);
            if (list.Contains(null))
            {
                throw new ArgumentException("A voice is null.", nameof(voices));
            }
            lock (gate)
            {
                installed = list;
            }
        }

        /// <summary>Every synthesis so far, oldest first (a snapshot).</summary>
        public static IReadOnlyList<SynthesisRecord> Synthesized
        {
            get
            {
                lock (gate)
                {
                    return records.ToArray();
                }
            }
        }

        public static void ClearSynthesized()
        {
            lock (gate)
            {
                records.Clear();
            }
        }

        // ---- the service ----

        /// <summary>The installed voices (a snapshot).</summary>
        public static IReadOnlyList<VoiceInformation> AllVoices
        {
            get
            {
                lock (gate)
                {
                    return installed.ToArray();
                }
            }
        }

        public SpeechSynthesizer()
        {
            Voice = AllVoices.FirstOrDefault();
        }

        /// <summary>The voice used by the next synthesis; at first the first installed voice, or null.</summary>
        public VoiceInformation Voice { get; set; }

        public SpeechSynthesizerOptions Options { get; } = new SpeechSynthesizerOptions();

        public Task<SpeechSynthesisStream> SynthesizeSsmlToStreamAsync(string ssml)
        {
            if (ssml == null)
            {
                throw new ArgumentNullException(nameof(ssml));
            }
            VoiceInformation voice = Voice;
            double           rate  = Options.SpeakingRate;
            return Task.Run(() =>
            {
                string   text     = SpokenText(ssml);
                int      samples  = (int)Math.Round(text.Length * MillisecondsPerCharacter / rate * WaveAudio.SampleRate / 1000.0);
                byte[]   wav      = WaveAudio.Tone(samples);
                TimeSpan duration = TimeSpan.FromSeconds((double)samples / WaveAudio.SampleRate);
                lock (gate)
                {
                    records.Add(new SynthesisRecord(voice, ssml, text, rate, duration));
                }
                return new SpeechSynthesisStream(wav);
            });
        }

        private static string SpokenText(string ssml)
        {
            string withoutTags = Regex.Replace(ssml, "<[^>]*>", " ");
            string decoded     = WebUtility.HtmlDecode(withoutTags);
            return Regex.Replace(decoded, @"\s+", " ").Trim();
        }
    }

    /// <summary>The synthesized audio: a WAV file held in memory. Streams taken from it with
    /// AsStreamForRead can no longer be read once it is disposed.</summary>
    public sealed class SpeechSynthesisStream : IDisposable
    {
        private readonly byte[]             wav;
        private readonly List<MemoryStream> handedOut = new List<MemoryStream>();
        private bool                        disposed;

        internal SpeechSynthesisStream(byte[] wav)
        {
            this.wav = wav;
        }

        internal Stream OpenRead()
        {
            lock (handedOut)
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(nameof(SpeechSynthesisStream));
                }
                var stream = new MemoryStream(wav, false);
                handedOut.Add(stream);
                return stream;
            }
        }

        public void Dispose()
        {
            lock (handedOut)
            {
                disposed = true;
                foreach (MemoryStream stream in handedOut)
                {
                    stream.Dispose();
                }
                handedOut.Clear();
            }
        }
    }

    internal static class WaveAudio
    {
        public const int SampleRate = 16000;
        private const int Bits      = 16;
        private const int Channels  = 1;

        /// <summary>A quiet 440 Hz tone of the given number of samples, as a PCM WAV file.</summary>
        public static byte[] Tone(int samples)
        {
            int blockAlign = Channels * Bits / 8;
            int dataBytes  = samples * blockAlign;
            using (var memory = new MemoryStream(44 + dataBytes))
            using (var writer = new BinaryWriter(memory, Encoding.ASCII))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + dataBytes);
                writer.Write(Encoding.ASCII.GetBytes("WAVE"));
                writer.Write(Encoding.ASCII.GetBytes("fmt "));
                writer.Write(16);
                writer.Write((short)1);                     // PCM
                writer.Write((short)Channels);
                writer.Write(SampleRate);
                writer.Write(SampleRate * blockAlign);      // bytes per second
                writer.Write((short)blockAlign);
                writer.Write((short)Bits);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(dataBytes);
                for (int i = 0; i < samples; i++)
                {
                    writer.Write((short)(1500 * Math.Sin(2 * Math.PI * 440 * i / SampleRate)));
                }
                writer.Flush();
                return memory.ToArray();
            }
        }
    }
}

namespace Windows.Storage.Streams
{
    using Windows.Media.SpeechSynthesis;

    public static class SpeechStreamExtensions
    {
        /// <summary>A readable .NET stream over the synthesized WAV.</summary>
        public static Stream AsStreamForRead(this SpeechSynthesisStream speech)
        {
            if (speech == null)
            {
                throw new ArgumentNullException(nameof(speech));
            }
            return speech.OpenRead();
        }
    }
}
