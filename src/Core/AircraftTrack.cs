/*
 * Models placed aircraft tracks and the services around them. AircraftTrack holds one placement's
 * settings, which FromPlacing fills from a record, and UpdateManeuver keeps its guidance maneuver
 * in line with the wanted signal. ManeuverRegistry scans every placement by distance from the own
 * aircraft, updating the near ones and clearing guidance on the far ones. Maneuver constructors
 * and ClearManeuver raise and lower the registry's ActiveCount. VoiceAnnouncer speaks queued text
 * templates, one at a time, on a background task using Windows speech synthesis and NAudio
 * playback. BandPassSampleProvider filters audio samples as they are read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Media.SpeechSynthesis;
using IxveRia;
using App.SimObjects;
using NAudio.Dsp;
using NAudio.Wave;
using Windows.Storage.Streams;
using Task = System.Threading.Tasks.Task;

namespace Core
{
    /// <summary>
    /// One placed object and its settings. The owning form supplies lookups, logging and the
    /// maneuver registry.
    /// </summary>
    public class AircraftTrack
    {
        public  Form1                  Owner;
        public  uint                   Id;
        public  PlacementOrigin        Origin;
        public  WaypointList           Airport;
        private string              designation;
        private double              radius;
        private double              approachAngle;
        private bool                isHeadingLocked;
        private double              lockedHeading;
        private string              marker;
        private string              light;
        private string              signal;
        private string              callsign;
        private string              type;
        private bool                altitudeUnknown;
        public  bool                IsActive;
        public  AircraftProfile     Spot;
        public  Maneuver            CurrentManeuver;
        private DateTime?           cooldownStart;
        /// <summary>
        /// Shared counter for Id. The constructor reads it first and raises it last, so the first
        /// track gets 0 and the next gets 1.
        /// </summary>
        private static uint         nextId = 0;

        /// <summary>
        /// Position is written through its setters here. That works because its field initializer
        /// runs before this body. Spot and Airport start empty.
        /// </summary>
        public AircraftTrack(PlacementOrigin origin, string designation, double latitude, double longitude, double altitude, bool altitudeUnknown, double radius, double approachAngle, bool headingLocked, double lockedHeading, string marker, string light, string signal, string callsign, string type, Form1 owner, WaypointList airport)
        {
            Id              = nextId;
            Origin          = origin;
            Designation     = designation;
            Position.SetLatitude(latitude);
            Position.SetLongitude(longitude);
            Position.SetAltitude(altitude);
            AltitudeUnknown = altitudeUnknown;
            Radius          = radius;
            ApproachAngle   = approachAngle;
            IsHeadingLocked = headingLocked;
            LockedHeading   = lockedHeading;
            Marker          = marker;
            Light           = light;
            Signal          = signal;
            Callsign        = callsign;
            Type            = type;
            Owner           = owner;
            Airport         = airport;
            Spot            = null;
            nextId          = nextId + 1;
        }

        /// <summary>
        /// Builds a track from one placing record. Without a valid license, altitude, radius,
        /// approach angle, heading lock, marker and light ignore the record and take fixed
        /// defaults. Character and signal are honoured either way. The track starts with Origin
        /// File and no airport.
        /// </summary>
        public static AircraftTrack FromPlacing(MarshPlacingJ placing, Form1 form)
        {
            // A record without Alt, or any record when unlicensed, gets altitude 0 flagged as
            // unknown. ShowDetails then leaves the altitude line out.
            double altitude;
            bool altitudeUnknown;
            if (form.LicenseValid) {
                if (placing.Alt != null) {
                    altitude = placing.Alt.Value;
                    altitudeUnknown = false;
                }
                else {
                    altitude = 0;
                    altitudeUnknown = true;
                }
            }
            else {
                altitude = 0;
                altitudeUnknown = true;
            }
            string designation;
            if (placing.Character != null) {
                designation = form.GetModelIdByName(placing.Character);
            }
            else {
                designation = Phrases.Strings.bA();
            }

            // GetModelIdByName returned null for an unknown name, so the name is logged and the
            // bA() default is used instead.
            if (designation == null) {
                form.Log((Phrases.Strings.fU() + placing.Character + Phrases.Strings.fu()), Phrases.Strings.c());
                designation = Phrases.Strings.bA();
            }
            double radius;
            if (form.LicenseValid) {
                if (placing.Radius != null) {
                    // The record's value passes through GeoMath.Clamp with bounds 6 and 30. The
                    // default of 8 lies inside those bounds.
                    radius = GeoMath.Clamp(placing.Radius.Value, 6, 30);
                }
                else {
                    radius = 8;
                }
            }
            else {
                radius = 8;
            }
            double approachAngle;
            if (form.LicenseValid) {
                if (placing.ApproachAngle != null) {
                    // Passed through GeoMath.Clamp with bounds 10 and 40. The default of 12 lies
                    // inside them.
                    approachAngle = GeoMath.Clamp(placing.ApproachAngle.Value, 10, 40);
                }
                else {
                    approachAngle = 12;
                }
            }
            else {
                approachAngle = 12;
            }

            double lockedHeading;
            bool headingLocked;
            if (form.LicenseValid) {
                if (placing.LockedHeading != null) {
                    // Any heading in the record turns the lock on. Its value passes through
                    // GeoMath.Clamp with bounds 0 and 359.
                    headingLocked = true;
                    lockedHeading = GeoMath.Clamp(placing.LockedHeading.Value, 0, 359);
                }
                else {
                    headingLocked = false;
                    lockedHeading = 0;
                }
            }
            else {
                headingLocked = false;
                lockedHeading = 0;
            }
            string marker;
            if (form.LicenseValid && placing.Marker != null) {
                marker = form.GetMarkerIdByName(placing.Marker);
            }
            else {
                marker = Phrases.Strings.bL();
            }

            // A null lookup logs the record's marker name and falls back to bL(), the same value
            // used when no marker is given.
            if (marker == null) {
                form.Log((Phrases.Strings.fV() + placing.Marker + Phrases.Strings.fu()), Phrases.Strings.c());
                marker = Phrases.Strings.bL();
            }
            string light;
            if (form.LicenseValid && placing.Light != null) {
                light = form.GetLightIdByName(placing.Light);
            }
            else {
                light = Phrases.Strings.bL();
            }

            if (light == null) {
                form.Log((Phrases.Strings.fv() + placing.Light + Phrases.Strings.fu()), Phrases.Strings.c());
                light = Phrases.Strings.bL();
            }

            string signal;
            // Unlike marker and light, the signal lookup does not check the license.
            if (placing.Signal != null) {
                signal = form.GetSignalIdByName(placing.Signal);
            }
            else {
                signal = Phrases.Strings.bL();
            }

            if (signal == null) {
                form.Log((Phrases.Strings.fW() + placing.Signal + Phrases.Strings.fu()), Phrases.Strings.c());
                signal = Phrases.Strings.bL();
            }

            return new AircraftTrack(PlacementOrigin.File, designation, placing.Lat, placing.Lon, altitude, altitudeUnknown, radius, approachAngle, headingLocked, lockedHeading, marker, light, signal, placing.Callsign, placing.Type, form,
                         null);
        }

        public string Designation
        {
            get => designation;
            set => designation = value;
        }

        /// <summary>
        /// This initializer runs before the constructor body, which writes latitude, longitude and
        /// altitude through it.
        /// </summary>
        public GeoPoint Position = new GeoPoint();

        public double Radius
        {
            get => radius;
            set => radius = value;
        }

        public double ApproachAngle
        {
            get => approachAngle;
            set => approachAngle = value;
        }

        public bool IsHeadingLocked
        {
            get => isHeadingLocked;
            set => isHeadingLocked = value;
        }

        public double LockedHeading
        {
            get => lockedHeading;
            set => lockedHeading = value;
        }

        public string Marker
        {
            get => marker;
            set => marker = value;
        }

        public string Light
        {
            get => light;
            set => light = value;
        }

        public string Signal
        {
            get => signal;
            set => signal = value;
        }

        public string Callsign
        {
            get => callsign;
            set => callsign = value;
        }

        public string Type
        {
            get => type;
            set => type = value;
        }

        public bool AltitudeUnknown
        {
            get => altitudeUnknown;
            set => altitudeUnknown = value;
        }

        /// <summary>
        /// Writes nothing unless the owner's panel is visible. The altitude line is left out when
        /// altitude is unknown, and the heading line when heading is not locked. Light and signal
        /// are not logged.
        /// </summary>
        public void ShowDetails()
        {
            if (Owner.IsPanelVisible)
            {
                Owner.Log(Phrases.Strings.fw() + Id, Phrases.Strings.a());
                Owner.Log(Phrases.Strings.fX() + Owner.GetModelNameById(Designation) + Phrases.Strings.CW() + Designation + Phrases.Strings.r(), Phrases.Strings.a());
                Owner.Log(String.Format(Phrases.Strings.fx(), Position.GetLatitude()),  Phrases.Strings.a());
                Owner.Log(String.Format(Phrases.Strings.fY(), Position.GetLongitude()), Phrases.Strings.a());
                if (AltitudeUnknown == false)
                {
                    Owner.Log(String.Format(Phrases.Strings.fy(), Position.GetAltitude()), Phrases.Strings.a());
                }

                Owner.Log(String.Format(Phrases.Strings.fZ(), Radius),                 Phrases.Strings.a());
                Owner.Log(String.Format(Phrases.Strings.fz(), ApproachAngle),          Phrases.Strings.a());
                if (IsHeadingLocked)
                {
                    Owner.Log(String.Format(Phrases.Strings.GA(), LockedHeading), Phrases.Strings.a());
                }

                Owner.Log(Phrases.Strings.Ga() + Owner.GetMarkerNameById(Marker) + Phrases.Strings.CW() + Marker + Phrases.Strings.r(), Phrases.Strings.a());
            }
        }

        public string Title
        {
            get => String.Format(Phrases.Strings.GB(), Id, Owner.GetModelNameById(Designation));
        }

        public string Label
        {
            get => Phrases.Strings.Gb() + Owner.GetModelNameById(Designation);
        }

        /// <summary>
        /// Reconciles CurrentManeuver with the signal this track should show. With throttle set,
        /// calls within 0.2 s of StartCooldown return unchanged. For example, a call 0.1 s after
        /// the cooldown starts returns, while one at 0.3 s clears the cooldown and goes on. Without
        /// throttle the cooldown is skipped but left set.
        /// </summary>
        public void UpdateManeuver(bool throttle)
        {
            if (cooldownStart != null && throttle)
            {
                if ((DateTime.Now - cooldownStart.Value).TotalSeconds > 0.2)
                {
                    cooldownStart = null;
                }
                else
                {
                    return;
                }
            }
            // Only the track hosting the current marshaller gets it. Its signal then comes
            // from the UI selection.
            AircraftMarshaller marshaller = Owner.CurrentMarshaller?.host.Aircraft == this
                        ? Owner.CurrentMarshaller
                        : null;
            // With no marshaller, an existing maneuver wants its own name, so it is kept. The
            // stored Signal matters only when no maneuver exists.
            string wantedSignal = marshaller != null
                             ? Owner.SelectedSignalId
                             : CurrentManeuver != null
                                 ? CurrentManeuver.Name
                                 : Signal;
            // A change is needed when the current maneuver's name differs from the wanted one, or
            // when none exists and the wanted signal isn't bL().
            if ((CurrentManeuver != null && CurrentManeuver.Name != wantedSignal) || 
                (CurrentManeuver == null && Phrases.Strings.bL() != wantedSignal))
            {
                if (CurrentManeuver != null)
                {
                    ClearManeuver();
                }

                if (Phrases.Strings.bL() != wantedSignal)
                {
                    // Marshaller-kind signals need the marshaller. Without one, CurrentManeuver stays
                    // null after the clear above.
                    if (Maneuver.ParseKind(wantedSignal) == ManeuverKind.Marshaller)
                    {
                        if (marshaller != null)
                        {
                            // Always passes true for suppressRetry, whatever throttle is.
                            CurrentManeuver = OwnshipGuidance.Create(wantedSignal, marshaller, true);
                        }
                    }
                    else
                    {
                        // Create gives null for names it doesn't know. CurrentManeuver then stays
                        // null, so every later call tries to create it again.
                        CurrentManeuver = AircraftGuidance.Create(wantedSignal, this, throttle);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the start time that UpdateManeuver checks when it is called with throttle.
        /// </summary>
        public void StartCooldown()
        {
            cooldownStart = DateTime.Now;
        }

        /// <summary>
        /// Stops the maneuver, drops it and lowers ActiveCount, balancing the increase in the
        /// Maneuver constructor. When there is no maneuver, it does nothing, so a second call
        /// changes no count.
        /// </summary>
        public void ClearManeuver()
        {
            if (CurrentManeuver != null)
            {
                CurrentManeuver.Stop();
                CurrentManeuver = null;
                Owner.ManeuverRegistry.ActiveCount = Owner.ManeuverRegistry.ActiveCount - 1;
            }
        }

        /// <summary>
        /// True whenever Callsign differs from e(), including when it is null.
        /// </summary>
        public bool HasCallsign
        {
            get => Phrases.Strings.e() != Callsign;
        }
    }

    internal static class Program
    {
        /// <summary>
        ///     The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Setting the default cultures before Form1 is created makes every thread format and
            // parse numbers with the invariant culture, whose decimal separator is '.'.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture =
                System.Globalization.CultureInfo.InvariantCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture =
                System.Globalization.CultureInfo.InvariantCulture;
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.Run(new Form1());
        }
    }

    /// <summary>
    /// Wraps another sample provider and filters its samples as they are read.
    /// </summary>
    public class BandPassSampleProvider : ISampleProvider
    {
        private readonly ISampleProvider source;
        private BiQuadFilter             filter;

        public WaveFormat WaveFormat => source.WaveFormat;

        public BandPassSampleProvider(ISampleProvider source)
        {
            this.source = source;
        }

        /// <summary>
        /// Replaces any earlier filter, so the new one starts from a fresh BiQuadFilter state.
        /// </summary>
        public void SetBandPass(int sampleRate, float centreFrequency, float q)
        {
            filter = BiQuadFilter.BandPassFilterConstantPeakGain(sampleRate, centreFrequency, q);
        }

        /// <summary>
        /// Until SetBandPass is called, the filter is null and samples pass through unchanged.
        /// After that, each sample read is filtered in place through the one filter, whatever the
        /// channel layout.
        /// </summary>
        public int Read(float[] buffer, int offset, int count)
        {
            int samplesRead = source.Read(buffer, offset, count);
            if (filter != null)
            {
                for (int i = 0; i < samplesRead; i++)
                {
                    buffer[offset + i] = filter.Transform(buffer[offset + i]);
                }
            }
            return samplesRead;
        }
    }

    /// <summary>
    /// Speaks queued templates one at a time. Enqueue adds to a blocking queue that the background
    /// loop started in the constructor drains.
    /// </summary>
    public class VoiceAnnouncer
    {
        public  bool                                          IsSpeaking
        {
            get => isSpeaking;
            private set => isSpeaking = value;
        }
        private BlockingCollection<TextTemplate>              queue = new BlockingCollection<TextTemplate>();
        private Form1                                         owner;
        private Windows.Media.SpeechSynthesis.VoiceInformation maleVoice0;
        private Windows.Media.SpeechSynthesis.VoiceInformation femaleVoice1;
        private Windows.Media.SpeechSynthesis.VoiceInformation femaleVoice0;
        private Windows.Media.SpeechSynthesis.VoiceInformation maleVoice1;
        private Windows.Media.SpeechSynthesis.VoiceInformation maleVoice2;
        private SpeechSynthesizer                              synthesizer;
        private bool                                           isSpeaking;
        /// <summary>
        /// Looks up five voices by gender and position before starting the consumer task. FindVoice
        /// throws for a gender with no matching voice, because the modulo by a count of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public VoiceAnnouncer(Form1 owner)
        {
            this.owner   = owner;
            maleVoice0   = FindVoice(VoiceGender.Male,   0);
            femaleVoice1 = FindVoice(VoiceGender.Female, 1);
            femaleVoice0 = FindVoice(VoiceGender.Female, 0);
            maleVoice1   = FindVoice(VoiceGender.Male,   1);
            maleVoice2   = FindVoice(VoiceGender.Male,   2);
            synthesizer = new SpeechSynthesizer();
            synthesizer.Options.SpeakingRate = 1.1;
            Task.Run(() => RunQueueAsync());
        }

        public void Enqueue(TextTemplate template)
        {
            queue.Add(template);
        }

        /// <summary>
        /// Removes only items not yet taken. An item already being spoken finishes.
        /// </summary>
        public void ClearQueue()
        {
            TextTemplate removed;
            while (queue.TryTake(out removed))
            {

            }
        }

        public bool HasPending
        {
            get => queue.Count > 0;
        }

        /// <summary>
        /// True while items wait or one is being handled.
        /// </summary>
        public bool IsBusy
        {
            get => HasPending || IsSpeaking;
        }

        /// <summary>
        /// GetConsumingEnumerable blocks until an item arrives, so items are handled in order. An
        /// exception from one item is logged, IsSpeaking is reset in finally, and the loop goes on
        /// to the next item.
        /// </summary>
        private async Task RunQueueAsync()
        {
            foreach (var template in queue.GetConsumingEnumerable())
            {
                try
                {
                    IsSpeaking = true;
                    // Pause items are pauses of ResolveNumber milliseconds. Spoken items are
                    // followed by a fixed 750 ms gap.
                    if (template.IsPause())
                    {
                        await Task.Delay(template.ResolveNumber());
                    }
                    else
                    {
                        await SpeakAsync(template);
                        await Task.Delay(750);
                    }
                }
                catch (Exception ex)
                {
                    owner.Log((Phrases.Strings.HD() + ex.Message), Phrases.Strings.c());
                }
                finally
                {
                    IsSpeaking = false;
                }
            }
        }

        /// <summary>
        /// Expects the resolved text in the form "voice: text". It is split at the first colon, so
        /// "x : a:b" gives voice "x" and text "a:b". Text without a colon is logged and not spoken,
        /// and text equal to e() is skipped.
        /// </summary>
        private async Task SpeakAsync(TextTemplate template)
        {
            template.Resolve();
            string resolved = template.Resolved();
            if (Phrases.Strings.e() != resolved)
            {
                int separator = resolved.IndexOf(':');
                if (-1 == separator)
                {
                    owner.Log((Phrases.Strings.HB() + resolved + Phrases.Strings.Fr()), Phrases.Strings.c());
                }
                else
                {
                    string voiceName = resolved.Substring(0, separator).Trim();
                    string text = resolved.Substring(separator + 1).Trim();
                    Windows.Media.SpeechSynthesis.VoiceInformation voice = GetVoice(voiceName);
                    // The voice's Language is also written into the SSML, so the markup and the
                    // chosen voice agree.
                    synthesizer.Voice = voice;
                    string ssml = Phrases.Strings.Hb() + voice.Language + Phrases.Strings.HC() + text + Phrases.Strings.Hc();
                    using (SpeechSynthesisStream speech = await synthesizer.SynthesizeSsmlToStreamAsync(ssml))
                    {
                        // Play blocks until playback stops. Awaiting it keeps the next queued item
                        // from starting early.
                        await Task.Run(new StreamHolder { stream = speech.AsStreamForRead() }.Play);
                    }
                }
            }
        }

        private sealed class StreamHolder
        {
            public Stream stream;
            public StreamHolder()
            {
            }

            /// <summary>
            /// Polls every 10 ms while playing, then disposes the output and reader.
            /// </summary>
            internal void Play()
            {
                using (WaveFileReader reader = new WaveFileReader(stream))
                using (WaveOutEvent output = new WaveOutEvent())
                {
                    output.Init(reader);
                    output.Play();
                    while (output.PlaybackState == PlaybackState.Playing)
                    {
                        Thread.Sleep(10);
                    }
                }
            }
        }

        /// <summary>
        /// Returns without playing while the owner is Refreshing or VerboseLogging is set. The file
        /// is looked up next to the application, and each sound plays on its own thread without
        /// being awaited, so several sounds can overlap.
        /// </summary>
        public void PlaySound(string fileName)
        {
            SoundFilePlayer player = new SoundFilePlayer();
            if (owner.Refreshing || owner.VerboseLogging)
            {
                return;
            }

            player.path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (File.Exists(player.path))
            {
                new Thread(new ThreadStart(player.Play)).Start();
            }
            else
            {
                owner.Log((Phrases.Strings.GC() + player.path + Phrases.Strings.Gc()), Phrases.Strings.c());
            }
        }

        private sealed class SoundFilePlayer
        {
            public string path;
            public SoundFilePlayer()
            {
            }

            internal void Play()
            {
                using (AudioFileReader reader = new AudioFileReader(path))
                using (WaveOutEvent output = new WaveOutEvent())
                {
                    output.Init(reader);
                    output.Play();
                    while (output.PlaybackState == PlaybackState.Playing)
                    {
                        Thread.Sleep(10);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a voice name from the text to one of the five voices. An unknown name is logged and
        /// gets maleVoice0.
        /// </summary>
        private VoiceInformation GetVoice(string name)
        {
            if (name == Phrases.Strings.GD())
            {
                return femaleVoice1;
            }
            if (name == Phrases.Strings.Gd())
            {
                return maleVoice0;
            }
            if (name == Phrases.Strings.GE())
            {
                return femaleVoice0;
            }
            if (name == Phrases.Strings.Ge())
            {
                return maleVoice1;
            }
            if (name == Phrases.Strings.GF())
            {
                return maleVoice2;
            }
            owner.Log((Phrases.Strings.Gf() + name + Phrases.Strings.GG()), Phrases.Strings.c());
            return maleVoice0;
        }

        /// <summary>
        /// Lists voices of the given gender, those matching the HA() language prefix first and then
        /// those matching Ha(). The index wraps around: with two voices, index 2 gives the first.
        /// </summary>
        private VoiceInformation FindVoice(VoiceGender gender, int index)
        {
            VoiceGenderFilter filter = new VoiceGenderFilter();
            filter.Gender = gender;
            var primary = Windows.Media.SpeechSynthesis.SpeechSynthesizer.AllVoices
                              .Where<Windows.Media.SpeechSynthesis.VoiceInformation>(filter.MatchesPrimaryLanguage)
                              .ToList();
            var secondary = Windows.Media.SpeechSynthesis.SpeechSynthesizer.AllVoices
                              .Where<Windows.Media.SpeechSynthesis.VoiceInformation>(filter.MatchesSecondaryLanguage)
                              .ToList();
            var voices = primary.Concat<Windows.Media.SpeechSynthesis.VoiceInformation>(secondary).ToList();
            return voices.ElementAt(index % voices.Count);
        }

        private sealed class VoiceGenderFilter
        {
            public VoiceGender Gender;
            public VoiceGenderFilter()
            {
            }

            internal bool MatchesPrimaryLanguage(VoiceInformation voice)
            {
                return voice.Language.StartsWith(Phrases.Strings.HA()) && voice.Gender == Gender;
            }

            internal bool MatchesSecondaryLanguage(VoiceInformation voice)
            {
                // Voices matching the HA() prefix are excluded here, so no voice is listed twice.
                return voice.Language.StartsWith(Phrases.Strings.Ha()) && !voice.Language.StartsWith(Phrases.Strings.HA()) && voice.Gender == Gender;
            }
        }
    }

    public abstract class Maneuver
    {
        public ManeuverKind     Kind;
        public string           Name;
        /// <summary>
        /// Every construction adds one to the registry's ActiveCount. ClearManeuver takes it back
        /// off.
        /// </summary>
        public Maneuver(string name, ManeuverKind kind, ManeuverRegistry registry)
        {
            Kind = kind;
            Name = name;
            registry.ActiveCount = registry.ActiveCount + 1;
        }

        public abstract void Stop();
        public abstract void SetAltitude(double altitude);
        public abstract void Refresh();
        /// <summary>
        /// Only the bq() name maps to Marshaller. Any other value, including unknown names, maps to Track.
        /// </summary>
        public static ManeuverKind ParseKind(string name)
        {
            if (Phrases.Strings.bq() == name)
            {
                return ManeuverKind.Marshaller;
            }
            else
            {
                return ManeuverKind.Track;
            }
        }
    }

    public class ManeuverRegistry
    {
        private Form1    owner;
        private GeoPoint lastPosition;
        public uint ActiveCount;
        public ManeuverRegistry(Form1 owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Only does a full update on the first call, or after the own aircraft has moved more than
        /// 300 in DistanceTo units. A Clone() of the position is kept for the next check.
        /// </summary>
        public void RefreshPosition()
        {
            if (lastPosition == null || lastPosition.DistanceTo(owner.OwnAircraft.Position) > 300)
            {
                lastPosition = owner.OwnAircraft.Position.Clone();
                UpdateAll();
            }
        }

        /// <summary>
        /// Tracks farther than 10000 from the own aircraft lose their maneuver. Nearer tracks are
        /// updated with throttle false, so any cooldown is skipped.
        /// </summary>
        public void UpdateAll()
        {
            TrackedAircraft ownAircraft = owner.OwnAircraft;
            
            foreach (AircraftTrack track in owner.Placements)
            {
                if (track.Position.DistanceTo(ownAircraft.Position) > 10000)
                {
                    if (track.CurrentManeuver != null)
                    {
                        track.ClearManeuver();
                    }
                }
                else
                {
                    track.UpdateManeuver(false);
                }
            }
        }
    }
}
