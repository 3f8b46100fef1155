/*
 * Exercises three parts of Form1's start and logging through the Harness: licence refusals, the
 * error window that opens when a spawn request fails, and the session log's level filter. The
 * licence test calls ValidateLicense by reflection inside a throwaway working directory and reads
 * each refusal from the wrapped exception. The log test points the log into a temporary folder
 * with TempLog. The Harness or form is disposed before the working directory or environment is
 * restored.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Core;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;

namespace Tests
{
    public class ChecksTests
    {
        [Fact]
        public void LicenceRefusalsLeaveTheProgramUnlicensed()
        {
            // Saved so the finally block can restore it. The licence file is written under a
            // relative name, so the test moves into an empty random folder first.
            string cwd = Directory.GetCurrentDirectory();
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                // licensed: false makes the Harness mark the signature and licence invalid before
                // StartBehindChecks runs.
                using (Harness h = new Harness(licensed: false))
                {
                    // Changed only after the Harness is built, so the program's start still runs
                    // from the original directory.
                    Directory.SetCurrentDirectory(dir);
                    string file = Phrases.Strings.cQ();

                    // With no file in the folder, ValidateLicense refuses with the cq() message.
                    Assert.Equal(Phrases.Strings.cq(), Refusal(h));

                    // A two-line file gets the cR() refusal formatted with 2.
                    File.WriteAllLines(file, new[] { "licensee", Environment.MachineName });
                    Assert.Equal(string.Format(Phrases.Strings.cR(), 2), Refusal(h));

                    // The refusal quotes the second line as written, followed by the board serial
                    // in upper case.
                    File.WriteAllLines(file, new[] { "licensee", "OTHER, " + Environment.MachineName, "00" });
                    // Upper-cased here because the refusal message carries the serial that way.
                    string serial = ((string)h.Call("GetBoardSerial")).ToUpperInvariant();
                    Assert.Equal(Phrases.Strings.cr() + "OTHER, " + Environment.MachineName + Phrases.Strings.cS() + serial, Refusal(h));

                    // A lower-case machine line with no space after the comma gets a refusal
                    // starting with cs() instead, and SignatureValid stays false.
                    File.WriteAllLines(file, new[] { "licensee", "other," + Environment.MachineName.ToLowerInvariant(), "00ff" });
                    Assert.StartsWith(Phrases.Strings.cs(), Refusal(h));
                    Assert.False(h.Form.SignatureValid);

                    // as Form1_Load goes on after a refusal: unlicensed
                    Assert.False(h.Form.LicenseValid);
                    // A refusal leaves the licence box unchecked and locked, disables the listed
                    // controls, keeps spawning available and loads no missions.
                    Assert.False(h.Get<CheckBox>("validatedCheckBox").Checked);
                    Assert.False(h.Get<CheckBox>("validatedCheckBox").Enabled);
                    foreach (string control in new[] { "cycleButton", "onGroundRadioButton", "markerComboBox", "lightComboBox", "radiusUpDown", "glidePathCheckBox", "missionComboBox", "startButton" })
                    {
                        Assert.False(h.Get<Control>(control).Enabled, control);
                    }
                    Assert.True(h.Get<Button>("spawnButton").Enabled);
                    Assert.Empty(h.Form.MissionSource.GetAllMissions());
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AFailedRequestOpensTheErrorWindowAndItsButtonClosesIt()
        {
            using (Harness h = new Harness())
            {
                h.Show();
                h.Frame(Harness.State(47.5, 8.5, 400));
                // Set to 1 just before the spawn click, so the request that click makes is the one
                // that fails.
                Simulator.FailNextCreates = 1;
                h.Get<Button>("spawnButton").PerformClick();
                h.Frame(Harness.State(47.5, 8.5, 400));

                BriefingForm error = null;
                // The assignment inside the lambda keeps the window that was found for the asserts
                // below. WaitFor pumps messages between checks.
                Assert.True(h.WaitFor(() => (error = Application.OpenForms.OfType<BriefingForm>().FirstOrDefault()) != null), "no error window");
                // The window is not modal, so the test thread goes on pumping messages while it is
                // open.
                Assert.False(error.Modal);
                string text = Field<TextBox>(error, "textBox").Text;
                Assert.StartsWith(Phrases.Strings.B(), text);
                Assert.EndsWith(Phrases.Strings.D(), text);

                Field<Button>(error, "okButton").PerformClick();
                Assert.True(h.WaitFor(() => !Application.OpenForms.OfType<BriefingForm>().Any()));
            }
        }

        [Fact]
        public void TheSessionLogKeepsErrorsAndInfoOnlyWhenVerbose()
        {
            // TempLog comes first so the logger already points at the temporary folder when the
            // form is built.
            using (TempLog log = new TempLog())
            using (IxveRia.Form1 form = new IxveRia.Form1())
            {
                Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    Phrases.Strings.ET(), Phrases.Strings.Et(), Phrases.Strings.EU()), log.File);
                // A leftover from an earlier session: Logger.Initialize deletes it, so each
                // session starts with no log file.
                File.WriteAllText(log.File, "last session\n");
                Logger.Initialize();
                Assert.False(File.Exists(log.File));

                form.Log("error", Phrases.Strings.c());
                Assert.Equal(1, log.Lines);
                // The level is written upper-cased and followed by the message, after a timestamp
                // that includes the year.
                Assert.EndsWith(" " + Phrases.Strings.c().ToUpper() + " error", File.ReadAllText(log.File).TrimEnd());
                Assert.Contains(DateTime.Now.Year.ToString(), File.ReadAllText(log.File));
                // Neither an info line nor a line without a level is written while VerboseLogging
                // is off, so the count stays at 1.
                form.Log("info", Phrases.Strings.a());
                form.Log("default level");
                Assert.Equal(1, log.Lines);

                // Once verbose, the same info line is written: 2 lines.
                form.VerboseLogging = true;
                form.Log("info", Phrases.Strings.a());
                Assert.Equal(2, log.Lines);
            }
        }

        private static string Refusal(Harness h)
        {
            // Reflection wraps whatever ValidateLicense throws in a TargetInvocationException, so
            // the refusal text is the inner exception's message.
            TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => h.Call("ValidateLicense"));
            return e.InnerException.Message;
        }

        /// <summary>
        /// Reads a private instance field by name, for controls the window does not expose.
        /// </summary>
        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    /// <summary>
    /// Points the user's local application-data folder (XDG_DATA_HOME under Mono) at a temporary
    /// folder and starts a log session there; afterwards the logger goes back to the user's folder.
    /// </summary>
    public sealed class TempLog : IDisposable
    {
        /// <summary>
        /// Read when TempLog is built, before the constructor changes it, so Dispose can put it
        /// back. A null value removes the variable again.
        /// </summary>
        private readonly string old = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public TempLog()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            // Restarts the log session so the logger picks up the new folder.
            Logger.Initialize();
        }

        public string File => Path.Combine(dir, Phrases.Strings.ET(), Phrases.Strings.Et(), Phrases.Strings.EU());

        /// <summary>
        /// 0 when nothing has been logged yet and the file does not exist.
        /// </summary>
        public int Lines => System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File).Length : 0;

        public void Dispose()
        {
            // The variable is restored and the logger reinitialised before the folder is deleted,
            // so later logging goes back to the user's folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", old);
            Logger.Initialize();
            Directory.Delete(dir, true);
        }
    }
}
