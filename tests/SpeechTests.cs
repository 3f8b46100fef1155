using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Core;
using IxveRia;
using Windows.Media.SpeechSynthesis;
using Xunit;

namespace Tests
{
    /// <summary>Job 21: the announcer's queue, voices, synthesis, playback and sounds, through Form1's announcer.</summary>
    public class SpeechTests
    {
        // Installed out of order: a secondary-language male first, so the primary-first rule shows.
        static readonly VoiceInformation MaleSecondary = new VoiceInformation("m2", Phrases.Strings.Ha() + "-2", VoiceGender.Male);
        static readonly VoiceInformation FemalePrimary = new VoiceInformation("f1", Phrases.Strings.HA() + "-1", VoiceGender.Female);
        static readonly VoiceInformation MalePrimary = new VoiceInformation("m1", Phrases.Strings.HA() + "-1", VoiceGender.Male);
        static readonly VoiceInformation FemaleSecondary = new VoiceInformation("f2", Phrases.Strings.Ha() + "-2", VoiceGender.Female);

        [Fact]
        public void TwoLinesAndAPausePlayInOrderToTheEnd()
        {
            using (Harness h = Start())
            {
                VoiceAnnouncer announcer = h.Form.GetVoiceAnnouncer;
                Stopwatch clock = Stopwatch.StartNew();
                Speak(h, Line(Phrases.Strings.GD(), "hello one"), Pause(400), Line(Phrases.Strings.Ge(), "hello two"));
                Assert.True(announcer.IsBusy);
                // IsBusy is false for a moment between taking an item and starting it, so the count is waited for too.
                Assert.True(h.WaitFor(() => !announcer.IsBusy && SpeechSynthesizer.Synthesized.Count == 2, 20000), "the queue never ran empty");
                clock.Stop();

                var spoken = SpeechSynthesizer.Synthesized;
                Assert.Equal(2, spoken.Count);
                // GD is the second female voice: primary ones come first, then secondary.
                Assert.Same(FemaleSecondary, spoken[0].Voice);
                Assert.Contains("hello one", spoken[0].Text);
                Assert.Contains(FemaleSecondary.Language, spoken[0].Ssml);
                // Ge is the second male voice, the secondary one though it was installed first.
                Assert.Same(MaleSecondary, spoken[1].Voice);
                Assert.Contains("hello two", spoken[1].Text);
                // Each line played to its end and was followed by 750 ms; the pause waited its 400 ms.
                double least = spoken[0].Duration.TotalMilliseconds + spoken[1].Duration.TotalMilliseconds + 2 * 750 + 400;
                Assert.True(clock.ElapsedMilliseconds >= least, clock.ElapsedMilliseconds + " < " + least);
            }
        }

        [Fact]
        public void LinesWithoutAColonAndFailingItemsAreSkippedAndTheNextPlays()
        {
            using (Harness h = Start())
            {
                VoiceAnnouncer announcer = h.Form.GetVoiceAnnouncer;
                // A line without a colon; a pause whose number has no closing marker (it throws);
                // a line with an unknown voice name, which falls back to the first male voice.
                Speak(h, "hello one", Phrases.Strings.P() + Phrases.Strings.R() + "5" + Phrases.Strings.p(), Line("zz", "hello two"));
                Assert.True(h.WaitFor(() => !announcer.IsBusy && SpeechSynthesizer.Synthesized.Count > 0, 20000), "the last line never played");
                h.Pump(100);

                var spoken = SpeechSynthesizer.Synthesized;
                Assert.Single(spoken);
                Assert.Contains("hello two", spoken[0].Text);
                Assert.Same(MalePrimary, spoken[0].Voice);
            }
        }

        [Fact]
        public void ClearQueueLeavesThePlayingItem()
        {
            using (Harness h = Start())
            {
                VoiceAnnouncer announcer = h.Form.GetVoiceAnnouncer;
                Stopwatch clock = Stopwatch.StartNew();
                Speak(h, Line(Phrases.Strings.GF(), "hello one"), Line(Phrases.Strings.GE(), "hello two"), Pause(300));
                Assert.True(h.WaitFor(() => SpeechSynthesizer.Synthesized.Count == 1, 10000), "nothing was spoken");
                announcer.ClearQueue();
                Assert.False(announcer.HasPending);
                Assert.True(announcer.IsBusy);
                Assert.True(h.WaitFor(() => !announcer.IsBusy, 20000), "the playing item never ended");

                var spoken = SpeechSynthesizer.Synthesized;
                Assert.Single(spoken);
                // GF is the third male voice; with two installed the index wraps to the first.
                Assert.Same(MalePrimary, spoken[0].Voice);
                Assert.True(clock.ElapsedMilliseconds >= spoken[0].Duration.TotalMilliseconds + 750);
            }
        }

        [Fact]
        public void PlaySoundPlaysAFileOfTheApplicationFolderUnlessVerboseOrRefreshing()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "speech-test.wav");
            File.WriteAllBytes(path, Wav(8000, 600));
            try
            {
                using (Harness h = Start())
                {
                    VoiceAnnouncer announcer = h.Form.GetVoiceAnnouncer;
                    h.Form.VerboseLogging = true;
                    announcer.PlaySound(Path.GetFileName(path));
                    h.Form.VerboseLogging = false;
                    h.Form.Refreshing = true;
                    announcer.PlaySound(Path.GetFileName(path));
                    h.Form.Refreshing = false;
                    Assert.False(h.WaitFor(() => IsOpen(path), 500), "a skipped sound was played");

                    announcer.PlaySound(Path.GetFileName(path));
                    // While it plays, the reader holds the file open.
                    Assert.True(h.WaitFor(() => IsOpen(path), 2000), "the sound was not opened");
                    Assert.True(h.WaitFor(() => !IsOpen(path), 5000), "the sound never ended");
                    // A missing file is logged; nothing is thrown and nothing plays.
                    announcer.PlaySound("speech-test-missing.wav");
                    // A thread that threw would have ended the process here.
                    h.Pump(200);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        // ---- helpers ----

        static Harness Start()
        {
            SpeechSynthesizer.InstallVoices(MaleSecondary, FemalePrimary, MalePrimary, FemaleSecondary);
            Harness h = new Harness();
            SpeechSynthesizer.ClearSynthesized();
            return h;
        }

        /// <summary>Queues the lines the way a mission briefing does (MissionRunner.Start).</summary>
        static void Speak(Harness h, params string[] lines)
        {
            new DialogPresenter(Phrases.Strings.ed(), lines, new MissionDefJ { Form = h.Form }).Show();
        }

        static string Line(string voice, string text) => voice + ": " + text;

        static string Pause(int ms) => Phrases.Strings.P() + Phrases.Strings.R() + ms + Phrases.Strings.r() + Phrases.Strings.p();

        static bool IsOpen(string path)
        {
            try
            {
                using (File.Open(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    return false;
                }
            }
            catch (IOException)
            {
                return true;
            }
        }

        static byte[] Wav(int rate, int ms)
        {
            int data = rate * ms / 1000 * 2;
            using (var memory = new MemoryStream())
            using (var w = new BinaryWriter(memory, Encoding.ASCII))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data); w.Write(new byte[data]);
                w.Flush();
                return memory.ToArray();
            }
        }
    }
}
