/*
 * Runs the main window of a SimConnect client that follows the user's aircraft frame by frame and
 * places, cycles and removes a simulated marshaller object near it. Form1_Load checks the
 * executable's signature and the licence file, and then StartBehindChecks builds the helper
 * objects and starts a one-second timer that retries Connect until a SimConnect session opens.
 * Incoming SimConnect messages are pumped by WndProc; OnRecvOpen registers the data layouts and a
 * per-frame request for the user aircraft. HandleUserData then drives each frame: it ticks the
 * marshaller, sends queued spawn requests, picks and activates the nearest stored placement,
 * updates missions and refreshes the controls. Placements come from JSON files and from runtime
 * spawns, and spawning away from the ground runs an airport and facility search that picks the
 * closest point reported for nearby airports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using App.SimObjects;
using Core;
using Microsoft.FlightSimulator.SimConnect;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxveRia
{
    public class Form1 : Form
    {
        /// <summary>
        /// Window message id handed to the SimConnect constructor. SimConnect posts this message to
        /// the form's handle, and WndProc calls ReceiveMessage only when a message with this id
        /// arrives. 0x0402 is WM_USER (0x0400) plus 2.
        /// </summary>
        private const int WM_USER_SIMCONNECT = 0x0402;

        /// <summary>
        /// Null until Connect succeeds, and set back to null by Disconnect. CreateAiObject and
        /// RemoveAiObject reach it through ?. and so send nothing while it is null.
        /// </summary>
        public SimConnect Connection;

        /// <summary>
        /// Major application version taken from the open reply in OnRecvOpen.
        /// </summary>
        public uint SimVersion;

        /// <summary>
        /// Runs only while there is no session: Connect stops it on success and Disconnect starts
        /// it again, so a lost simulator is retried every second.
        /// </summary>
        private Timer connectTimer;

        /// <summary>
        /// Set true as soon as the SimConnect constructor returns, before the open reply has
        /// arrived, and set false by Disconnect. WndProc, the control colours and the spawn button
        /// all depend on it.
        /// </summary>
        private bool isConnected;

        /// <summary>
        /// The AircraftDataRequest built by the last ActivatePlacement. FindObjectForData routes
        /// matching data replies to it, and RefreshPanel saves the current control settings into
        /// its Aircraft.
        /// </summary>
        private AircraftDataRequest activeRequest;

        /// <summary>
        /// The marshaller now in the world, or null. This class reads it, ticks it each frame and
        /// clears it in RemoveCurrentMarshaller and Disconnect. Its presence decides which controls
        /// are enabled and which panel fields show values.
        /// </summary>
        public AircraftMarshaller CurrentMarshaller;

        /// <summary>
        /// Nearest stored placement from the last FindNextPlacement search, and the candidate that
        /// ActivateNextPlacement may switch to.
        /// </summary>
        public AircraftTrack NextPlacement;

        /// <summary>
        /// Placement that was activated last. ActivateNextPlacement compares NextPlacement with it
        /// by reference, so the same placement is not activated again on every frame. It is cleared
        /// when the marshaller is removed or the connection drops, which lets the nearest placement
        /// be activated anew.
        /// </summary>
        private AircraftTrack activePlacement;

        /// <summary>
        /// State of the user's aircraft, refreshed from each FullState frame in HandleUserData. Its
        /// Position is the reference point for every distance test in this class.
        /// </summary>
        public TrackedAircraft OwnAircraft;

        public ManeuverRegistry ManeuverRegistry;

        public MissionTaskLoader TaskLoader;

        public MissionLoader MissionSource;

        public MissionRunner MissionRunner;

        /// <summary>
        /// Created lazily by GetVoiceAnnouncer, so nothing is built until the first key press or
        /// mission code asks for it.
        /// </summary>
        public VoiceAnnouncer voiceAnnouncer;

        /// <summary>
        /// Receives the licence signature line as a side effect of VerifyLicense.
        /// </summary>
        public string Signature = Phrases.Strings.e();

        /// <summary>
        /// Text that UpdateControls copies into statusTextBox on every refresh. SetStatusText only
        /// stores it, so it appears on the next refresh.
        /// </summary>
        public string StatusMessage = Phrases.Strings.e();

        /// <summary>
        /// Heading-lock flag, flipped by the lock button. It is saved into and loaded from
        /// placements, and it decides whether lockedHeadingUpDown is enabled.
        /// </summary>
        public bool HeadingEnabled;

        /// <summary>
        /// Phase for which the phase combo list was last built. UpdatePhaseCombo compares it with
        /// the marshaller's phase so the list is rebuilt only on change.
        /// </summary>
        public Phase CurrentPhase;

        public string MachineName = Phrases.Strings.e();

        /// <summary>
        /// Re-entry guard for HandleUserData. A frame that arrives while it is set is dropped, not
        /// queued, and counted in skippedDataCount.
        /// </summary>
        public bool DataBusy;

        /// <summary>
        /// Number of dropped user-data frames, shown in the tasks text of the details panel.
        /// </summary>
        private uint skippedDataCount;

        /// <summary>
        /// Result of the most recent VerifySignature. The executable check and the licence check
        /// both write it, so it reflects whichever ran last.
        /// </summary>
        public bool SignatureValid;

        /// <summary>
        /// Placement built at start from an empty MarshPlacingJ and then filled from the controls.
        /// User-triggered activations save the current settings into it, and HandleUserData
        /// restores them from it when the marshaller is removed for being too far away.
        /// </summary>
        public AircraftTrack StartPlacement;

        /// <summary>
        /// True only while RefreshPanel reloads the lists. FindNextPlacement and
        /// ActivateNextPlacement do nothing while it is set.
        /// </summary>
        public bool Refreshing;

        /// <summary>
        /// When false, Log passes only messages at the level returned by Phrases.Strings.c().
        /// SetPanelVisible keeps it true while the details panel is shown.
        /// </summary>
        public bool VerboseLogging;

        /// <summary>
        /// Window size saved by TogglePanel before it enlarges the window; it is restored when the
        /// panel is hidden.
        /// </summary>
        private int savedWidth;

        private int savedHeight;

        /// <summary>
        /// Glide-path manager. UpdatePatternManager creates it while the glide-path box is checked
        /// and drops it when the box is cleared; Disconnect also drops it.
        /// </summary>
        public PatternManager ActiveGlidePath;

        /// <summary>
        /// Number of facility-data requests whose end event has not yet arrived. The closest spot
        /// is chosen when it drops to zero.
        /// </summary>
        private long pendingFacilityCount;

        /// <summary>
        /// Airports of the current search that lie closer than 5000.0 by DistanceTo from the user's
        /// aircraft. Each one collects its points as waypoints while facility data arrives.
        /// </summary>
        private List<WaypointList> nearbyAirports;

        /// <summary>
        /// Airport whose facility data is arriving. A FacilityRecord reply sets it, each end event
        /// clears it, and points that arrive while it is null are dropped.
        /// </summary>
        private WaypointList currentAirport;

        /// <summary>
        /// Count of airport-list packets received in the current search. The search continues only
        /// once it equals the packet's dwOutOf.
        /// </summary>
        private long receivedAirportBatches;

        /// <summary>
        /// True from RequestNearbyAirports until OnAirportSearchCompleted. UpdateControls keeps the
        /// spawn button disabled while it is set.
        /// </summary>
        private bool airportSearchRunning;

        /// <summary>
        /// Pending SimConnect requests. They are looked up by request id, send id, host or received
        /// object id, and ProcessTasks sends at most one of them per frame.
        /// </summary>
        private List<RequestBase> tasks = new List<RequestBase>();

        /// <summary>
        /// RSA public key in XML form. VerifySignature uses it for both the executable signature
        /// and the licence signature.
        /// </summary>
        private string publicKeyXml = Phrases.Strings.BZ();

        public bool LicenseValid;

        public List<AircraftTrack> Placements = new List<AircraftTrack>();

        /// <summary>
        /// Aircraft position at the last nearest-placement search. Null forces a search on the next
        /// frame.
        /// </summary>
        private GeoPoint lastSearchPosition;

        /// <summary>
        /// Time of the last SetBusy(true). IsBusyNow treats the form as busy until SetBusy(false)
        /// or until ten seconds have passed.
        /// </summary>
        public DateTime? BusySince;

        private IContainer components;

        private TextBox distanceTextBox;
        private Label distanceLabel;
        private Label heightLabel;
        private TextBox heightTextBox;
        private TextBox windDirectionTextBox;
        private Label windDirectionLabel;
        private TextBox speedTextBox;
        private Label speedLabel;
        private TextBox headingTextBox;
        private Label headingLabel;
        private TextBox rollTextBox;
        private Label rollLabel;
        private Label marshallerHeaderLabel;
        private Label geometryHeaderLabel;
        private TextBox bearingTextBox;
        private Label bearingLabel;
        private TextBox approachErrorTextBox;
        private Label approachErrorLabel;
        private TextBox animationOffsetTextBox;
        private Label animationOffsetLabel;
        private TextBox animationTextBox;
        private Label animationLabel;
        private Label extraUnitLabel;
        private Label speedUnitLabel;
        private Label animationOffsetUnitLabel;
        private Label windDirectionUnitLabel;
        private Label headingUnitLabel;
        private Label bearingUnitLabel;
        private Label approachErrorUnitLabel;
        private Label distanceUnitLabel;
        private Label heightUnitLabel;
        private Panel detailsPanel;
        private Label simStatusLabel;
        private Label marshallerStatusLabel;
        private Label animationStatusLabel;
        private Panel simStatusPanel;
        private Panel marshallerStatusPanel;
        private Panel animationStatusPanel;
        private Label approachAngleLabel;
        private Label radiusLabel;
        private Label approachAngleUnitLabel;
        private Label radiusUnitLabel;
        private TextBox hiddenTextBox;
        private Button spawnButton;
        private Button cycleButton;
        private RadioButton onGroundRadioButton;
        private RadioButton currentAltitudeRadioButton;
        private TextBox statusTextBox;
        private CheckBox validatedCheckBox;
        private NumericUpDown lockedHeadingUpDown;
        private Label lockedHeadingLabel;
        private Button headingLockButton;
        private CheckBox glidePathCheckBox;
        private NumericUpDown stepSizeUpDown;
        private Label stepSizeLabel;
        private ValidatingNumericUpDown radiusUpDown;
        private NumericUpDown approachAngleUpDown;
        private Label lockedHeadingUnitLabel;
        private ComboBox modelComboBox;
        private Label modelLabel;
        private ComboBox phaseComboBox;
        private Label phaseLabel;
        private Label placementsLabel;
        private TextBox placementsTextBox;
        private TextBox tasksTextBox;
        private Label tasksLabel;
        private Label rollUnitLabel;
        private ComboBox markerComboBox;
        private Label markerLabel;
        private ComboBox lightComboBox;
        private Label lightLabel;
        private ComboBox signalComboBox;
        private Label signalLabel;
        private Label currentTaskLabel;
        private TextBox currentTaskTextBox;
        private Label missionLabel;
        private ComboBox missionComboBox;
        private Button dialogButton;
        private TextBox missionStatusTextBox;
        private Button startButton;
        private Button stopButton;
        private Label taskHeaderLabel;
        private Label previousTaskLabel;
        private TextBox previousTaskTextBox;

        public Form1()
        {
            // InitializeComponent must run first, because every later line changes controls that
            // it creates.
            this.InitializeComponent();
            // Only the top strip of controls is shown at first; TogglePanel later widens the
            // window to the details panel.
            this.Width = 369;

            // Height minus ClientSize.Height is the title bar and border, so adding it to
            // detailsPanel.Top makes the client area end exactly where the hidden details panel
            // begins.
            this.Height = this.detailsPanel.Top + (this.Height - this.ClientSize.Height);

            // Custom wheel handlers replace the default step, so one wheel event moves the control
            // by one Increment and never past its limits.
            this.stepSizeUpDown.MouseWheel += this.MouseWheel_NumericUpDownStepSizeInt;

            this.lockedHeadingUpDown.MouseWheel += this.MouseWheel_NumericUpDownHeadingInt;

            this.radiusUpDown.MouseWheel += this.MouseWheel_NumericUpDownRadiusInt;

            this.approachAngleUpDown.MouseWheel += this.MouseWheel_NumericUpDownAngleInt;
            // These ranges run after InitializeComponent and so override the designer values. For
            // example, the designer gives radiusUpDown 8 to 40, and it ends up at 6 to 30 with
            // value 8.
            this.lockedHeadingUpDown.Minimum = 0M;

            this.lockedHeadingUpDown.Maximum = 359M;
            this.approachAngleUpDown.Minimum = 10M;

            this.approachAngleUpDown.Maximum = 40M;
            this.approachAngleUpDown.Value = 12M;
            // The range 6 to 30 matches the mapping in GetRadiusFactor, which turns 6 into 5.5 and
            // 30 into about 10.83.
            this.radiusUpDown.Minimum = 6M;

            this.radiusUpDown.Maximum = 30M;
            this.radiusUpDown.Value = 8M;

            // Setting each DataSource raises the combo's SelectedIndexChanged handler. Those
            // handlers act only on CurrentMarshaller, which is still null here, so filling the
            // combos has no side effects.
            this.MarshallerTypePicker();

            this.MarkerTypePicker();

            this.LightStatePicker();

            this.SignalStatePicker();
        }

        /// <summary>
        /// Fills the model combo with ten text and model-id pairs and selects the first by its id.
        /// GetModelIdByName and GetModelNameById search this same list, so renaming an entry
        /// changes what placement files must contain.
        /// </summary>
        private void MarshallerTypePicker()
        {
            List<ComboItemMarshaller> comboBoxDataSource = new List<ComboItemMarshaller>
            {
                new ComboItemMarshaller(Phrases.Strings.Bz(), Phrases.Strings.bA()),
                new ComboItemMarshaller(Phrases.Strings.ba(), Phrases.Strings.bB()),
                new ComboItemMarshaller(Phrases.Strings.bb(), Phrases.Strings.bC()),
                new ComboItemMarshaller(Phrases.Strings.bc(), Phrases.Strings.bD()),
                new ComboItemMarshaller(Phrases.Strings.bd(), Phrases.Strings.bE()),
                new ComboItemMarshaller(Phrases.Strings.be(), Phrases.Strings.bF()),
                new ComboItemMarshaller(Phrases.Strings.bf(), Phrases.Strings.bG()),
                new ComboItemMarshaller(Phrases.Strings.bg(), Phrases.Strings.bH()),
                new ComboItemMarshaller(Phrases.Strings.bh(), Phrases.Strings.bI()),
                new ComboItemMarshaller(Phrases.Strings.bi(), Phrases.Strings.bJ())
            };
            this.modelComboBox.DisplayMember = nameof(ComboItemMarshaller.Text);
            this.modelComboBox.ValueMember = nameof(ComboItemMarshaller.ModelID);
            this.modelComboBox.DataSource = comboBoxDataSource;
            // bA() is the ModelID of the first entry, so the first model is selected by default.
            // DropDownList then stops free typing, so SelectedValue is always one of the listed
            // ids.
            this.modelComboBox.SelectedValue = Phrases.Strings.bA();
            this.modelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Fills the marker combo with seven entries. Only the first has a different display text
        /// and id; the other six use one string for both. The first entry's id is selected by
        /// default.
        /// </summary>
        private void MarkerTypePicker()
        {
            List<ComboItemMarker> comboBoxDataSource = new List<ComboItemMarker>
            {
                new ComboItemMarker(Phrases.Strings.bk(), Phrases.Strings.bL()),
                new ComboItemMarker(Phrases.Strings.bl(), Phrases.Strings.bl()),
                new ComboItemMarker(Phrases.Strings.bM(), Phrases.Strings.bM()),
                new ComboItemMarker(Phrases.Strings.bm(), Phrases.Strings.bm()),
                new ComboItemMarker(Phrases.Strings.bN(), Phrases.Strings.bN()),
                new ComboItemMarker(Phrases.Strings.bn(), Phrases.Strings.bn()),
                new ComboItemMarker(Phrases.Strings.bO(), Phrases.Strings.bO())
            };
            this.markerComboBox.DisplayMember = nameof(ComboItemMarker.Text);
            this.markerComboBox.ValueMember = nameof(ComboItemMarker.MarkerID);
            this.markerComboBox.DataSource = comboBoxDataSource;
            this.markerComboBox.SelectedValue = Phrases.Strings.bL();
            this.markerComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// The light combo has two entries and the signal combo three, and both start with the same
        /// text and id pair as the marker list; that first id is selected by default.
        /// </summary>
        private void LightStatePicker()
        {
            List<ComboItemLight> comboBoxDataSource = new List<ComboItemLight>
            {
                new ComboItemLight(Phrases.Strings.bk(), Phrases.Strings.bL()),
                new ComboItemLight(Phrases.Strings.bP(), Phrases.Strings.bP())
            };
            this.lightComboBox.DisplayMember = nameof(ComboItemLight.Text);
            this.lightComboBox.ValueMember = nameof(ComboItemLight.LightID);
            this.lightComboBox.DataSource = comboBoxDataSource;
            this.lightComboBox.SelectedValue = Phrases.Strings.bL();
            this.lightComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        private void SignalStatePicker()
        {
            List<ComboItemSignal> comboBoxDataSource = new List<ComboItemSignal>
            {
                new ComboItemSignal(Phrases.Strings.bk(), Phrases.Strings.bL()),
                new ComboItemSignal(Phrases.Strings.bQ(), Phrases.Strings.bQ()),
                new ComboItemSignal(Phrases.Strings.bq(), Phrases.Strings.bq())
            };
            this.signalComboBox.DisplayMember = nameof(ComboItemSignal.Text);
            this.signalComboBox.ValueMember = nameof(ComboItemSignal.SignalID);
            this.signalComboBox.DataSource = comboBoxDataSource;
            this.signalComboBox.SelectedValue = Phrases.Strings.bL();
            this.signalComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Rebuilds the mission combo: a first entry with index -1 stands for no mission, and each
        /// active mission is listed with its index in GetActiveMissions. GetActiveMissions is
        /// called again for every entry, and IndexOf returns the first equal entry, so a mission
        /// listed twice gets the lower index both times.
        /// </summary>
        public void LoadMissionCombo()
        {
            List<ComboItemMissionDef> comboBoxDataSource = new List<ComboItemMissionDef>();
            comboBoxDataSource.Add(new ComboItemMissionDef(Phrases.Strings.bk(), -1));
            foreach (MissionDefJ missionDef in this.MissionSource.GetActiveMissions())
            {
                int index = this.MissionSource.GetActiveMissions().IndexOf(missionDef);
                comboBoxDataSource.Add(new ComboItemMissionDef(missionDef.Name, index));
            }

            this.missionComboBox.DisplayMember = nameof(ComboItemMissionDef.Text);
            this.missionComboBox.ValueMember = nameof(ComboItemMissionDef.Index);
            this.missionComboBox.DataSource = comboBoxDataSource;
            this.missionComboBox.SelectedValue = -1;
            this.missionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Unboxes the selected ComboItemMissionDef.Index, which is -1 for the no-mission entry.
        /// </summary>
        public int SelectedMissionIndex => (int) this.missionComboBox.SelectedValue;

        private void ButtonPressed_Dialog(object sender, EventArgs e)
        {
            this.MissionRunner.DismissDialog();
        }

        private void ButtonPressed_Start(object sender, EventArgs e)
        {
            this.MissionRunner.Start();
        }

        private void ButtonPressed_Stop(object sender, EventArgs e)
        {
            this.MissionRunner.Stop();
        }

        /// <summary>
        /// Order matters: a failed executable check is fatal and ends the application, while a
        /// failed licence check only leaves LicenseValid false and starts in limited mode.
        /// StartBehindChecks runs in every case except the fatal one.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                this.VerifyExecutable();
            }
            catch (Exception exc)
            {
                // Application.Exit does not stop this method, so the return is needed to skip the
                // licence check and the start.
                MessageBox.Show(Phrases.Strings.bS() + exc.Message);
                Application.Exit();
                return;
            }

            try
            {
                this.ValidateLicense();
                this.LicenseValid = true;
            }
            catch (Exception exc)
            {
                this.LicenseValid = false;

                // The text shown adds the board serial read through WMI to the error message, so
                // the serial this machine reports is visible in the dialog.
                TextViewerForm textViewerForm = new TextViewerForm();
                textViewerForm.ShowText(exc.Message + Phrases.Strings.bs() + this.GetBoardSerial() + Phrases.Strings.bT());
                textViewerForm.ShowDialog();
            }

            this.StartBehindChecks();
        }

        /// <summary>
        /// The rest of the start, run with the outcome of the executable and licence checks.
        /// </summary>
        public void StartBehindChecks()
        {
            // A valid licence checks the validated box. Without one the box is unchecked and
            // disabled, and UpdateControls keeps it that way.
            if (this.LicenseValid)
            {
                this.validatedCheckBox.Checked = true;
            }
            else
            {
                this.validatedCheckBox.Checked = false;
                this.validatedCheckBox.Enabled = false;
            }

            this.OwnAircraft = new TrackedAircraft(this);
            // StartPlacement starts from an empty MarshPlacingJ and is filled from the current
            // control values at once, so it holds the default settings to fall back to.
            this.StartPlacement = AircraftTrack.FromPlacing(
                new MarshPlacingJ(),
                this);
            this.SavePlacementSettings(this.StartPlacement);
            this.LoadPlacements();
            this.TaskLoader = new MissionTaskLoader(this);
            this.TaskLoader.LoadMissionTasks();
            // MissionRunner must exist before UpdateLabelAndButtonColor, because that path
            // calls into it. The timer starts last so that its first tick finds every object
            // created.
            this.MissionRunner = new MissionRunner(this);
            this.MissionSource = new MissionLoader(this);
            this.MissionSource.Load();
            this.ManeuverRegistry = new ManeuverRegistry(this);
            this.UpdateLabelAndButtonColor();
            // The first tick comes one second after start; the timer keeps ticking until Connect
            // succeeds.
            this.connectTimer = new Timer();
            this.connectTimer.Interval = 1000;
            this.connectTimer.Tick += this.ConnectTimer_Tick;
            this.connectTimer.Start();
            this.Log(Phrases.Strings.bt(), Phrases.Strings.a());
        }

        /// <summary>
        /// Lazily creates the announcer on first use and returns the same instance afterwards.
        /// </summary>
        public VoiceAnnouncer GetVoiceAnnouncer
        {
            get
            {
                if (this.voiceAnnouncer == null)
                {
                    this.voiceAnnouncer = new VoiceAnnouncer(this);
                }

                return this.voiceAnnouncer;
            }
        }

        public bool IsPanelVisible => this.detailsPanel.Visible;

        /// <summary>
        /// Verbose logging is on for exactly as long as the panel is visible. It is switched on
        /// before the show message and switched off only after the hide work, so both messages are
        /// written. Showing runs a full RefreshPanel, and hiding only calls
        /// MissionSource.Refresh(true).
        /// </summary>
        public void SetPanelVisible(bool visible)
        {
            if (visible)
            {
                this.VerboseLogging = true;
            }

            if (!visible)
            {
                this.Log(Phrases.Strings.bU(), Phrases.Strings.a());
            }

            this.detailsPanel.Visible = visible;
            if (visible)
            {
                this.Log(Phrases.Strings.bu(), Phrases.Strings.a());
                this.RefreshPanel();
            }
            else
            {
                this.MissionSource.Refresh(true);
            }

            if (!visible)
            {
                this.VerboseLogging = false;
            }
        }

        /// <summary>
        /// Refreshing stops placement search and activation while the lists are reloaded. The
        /// current marshaller's settings are saved into its placement before the marshaller is removed.
        /// </summary>
        private void RefreshPanel()
        {
            this.Refreshing = true;
            if (this.CurrentMarshaller != null)
            {
                // Saves the settings into the placement of the active request, so edits made in
                // the controls are not lost when the marshaller is removed.
                this.SavePlacementSettings(this.activeRequest.Aircraft);

                // The same text is passed as reason and detail, so RemoveCurrentMarshaller writes
                // both of its log lines.
                this.RemoveCurrentMarshaller(
                    Phrases.Strings.bV(),
                    Phrases.Strings.bV());
            }

            this.LoadPlacements();
            this.TaskLoader.LoadMissionTasks();
            this.MissionSource.Load();
            if (this.ManeuverRegistry != null)
            {
                this.ManeuverRegistry.UpdateAll();
            }

            // Clearing the search position makes the next frame recompute the nearest placement
            // from the reloaded list, even if the aircraft has not moved.
            this.ResetPlacementSearch();
            this.Refreshing = false;
        }

        /// <summary>
        /// Sends text to Logger only when verbose logging is on or the level equals
        /// Phrases.Strings.c(). That level is the one this class passes for exceptions and
        /// failures, so those are written even while the panel is hidden.
        /// </summary>
        public void Log(string text, string level = "INF")
        {
            if (this.VerboseLogging || Phrases.Strings.c() == level)
            {
                Logger.Log(text, level);
            }
        }

        /// <summary>
        /// Writes the same line as LogPlainLine. It is called before a spawn, cycle, airport search
        /// or activation, so each of these starts its own section in the log.
        /// </summary>
        private void MarkLogSection()
        {
            this.LogPlainLine();
        }

        public void LogPlainLine()
        {
            this.Log(Phrases.Strings.bv(), Phrases.Strings.a());
        }

        /// <summary>
        /// Acts only while disconnected. MissionRunner.Update is also called here because
        /// HandleUserData, which normally updates missions every frame, runs only once a session
        /// delivers data.
        /// </summary>
        private void ConnectTimer_Tick(object sender, EventArgs e)
        {
            if (!this.isConnected)
            {
                this.Connect();

                if (this.LicenseValid)
                {
                    this.MissionRunner.Update();
                }
            }
        }

        /// <summary>
        /// The SimConnect constructor throws when no simulator is reachable; the catch logs the
        /// error and the timer retries on its next tick. Handlers are attached after the
        /// constructor, which is in time because replies are read only later, in WndProc, on this
        /// same UI thread.
        /// </summary>
        private void Connect()
        {
            try
            {
                this.Connection = new SimConnect(
                    Phrases.Strings.bW(),
                    this.Handle,
                    WM_USER_SIMCONNECT,
                    null,
                    0);

                this.isConnected = true;
                this.connectTimer.Stop();
                this.Connection.OnRecvOpen += new SimConnect.RecvOpenEventHandler(this.OnRecvOpen);
                this.Connection.OnRecvQuit += new SimConnect.RecvQuitEventHandler(this.OnRecvQuit);
                this.Connection.OnRecvException += new SimConnect.RecvExceptionEventHandler(this.OnRecvException);
                this.Log(Phrases.Strings.bw(), Phrases.Strings.a());
            }
            catch (Exception exc)
            {
                this.Log(exc, Phrases.Strings.bX());
            }
            finally
            {
                // Runs on success and on failure, so the status colours always match isConnected.
                this.UpdateLabelAndButtonColor();
            }
        }

        /// <summary>
        /// Registers every data layout, the per-frame user request and the facility layout once the
        /// session is open. SimConnect fills a registered struct field by field in the order of the
        /// AddToDataDefinition calls, so each group must list its variables in exactly the order
        /// and type of its struct. For example, PrimaryState has 19 entries, 16 FLOAT64 values,
        /// three INT32 values and two STRING64 values, which match FullState's 19 fields one by
        /// one.
        /// </summary>
        private void OnRecvOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
        {
            try
            {
                this.SimVersion = data.dwApplicationVersionMajor;
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.bx(), Phrases.Strings.bY(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.by(), Phrases.Strings.bY(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.bZ(), Phrases.Strings.bz(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.CA(), Phrases.Strings.bz(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.Ca(), Phrases.Strings.bz(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.CB(), Phrases.Strings.Cb(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.CC(), Phrases.Strings.bY(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.Cc(), Phrases.Strings.bY(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.CD(), Phrases.Strings.bY(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.Cd(), Phrases.Strings.CE(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.Ce(), Phrases.Strings.CF(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.Cf(), Phrases.Strings.CG(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.Cg(), Phrases.Strings.CF(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.CH(), Phrases.Strings.Ch(), SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.CI(), Phrases.Strings.Ch(), SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.Ci(), Phrases.Strings.CJ(), SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.Cj(), Phrases.Strings.CK(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.Ck(), null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PrimaryState, Phrases.Strings.CL(), null, SIMCONNECT_DATATYPE.STRING64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.RegisterDataDefineStruct<FullState>(DataDefinition.PrimaryState);

                // Eight FLOAT64 entries in the same order as PlaneState's eight doubles.
                this.Connection.AddToDataDefinition(DataDefinition.SecondaryState, Phrases.Strings.Cl(), Phrases.Strings.Cb(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.SecondaryState, Phrases.Strings.CM(), Phrases.Strings.Cb(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.SecondaryState, Phrases.Strings.Cm(), Phrases.Strings.Cb(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.SecondaryState, Phrases.Strings.CN(), Phrases.Strings.Cb(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.SecondaryState, Phrases.Strings.Cn(), Phrases.Strings.Cb(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.SecondaryState, Phrases.Strings.CO(), Phrases.Strings.Cb(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.SecondaryState, Phrases.Strings.Co(), Phrases.Strings.Cb(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.SecondaryState, Phrases.Strings.CP(), Phrases.Strings.Cb(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.RegisterDataDefineStruct<PlaneState>(DataDefinition.SecondaryState);

                // PositionState and PositionStateAlt reuse the variables of the first three and
                // the seventh PrimaryState entries, each as four doubles in GroundPosition and
                // LocationRecord order.
                this.Connection.AddToDataDefinition(DataDefinition.PositionState, Phrases.Strings.bx(), Phrases.Strings.bY(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PositionState, Phrases.Strings.by(), Phrases.Strings.bY(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PositionState, Phrases.Strings.bZ(), Phrases.Strings.bz(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PositionState, Phrases.Strings.CC(), Phrases.Strings.bY(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.RegisterDataDefineStruct<GroundPosition>(DataDefinition.PositionState);

                this.Connection.AddToDataDefinition(DataDefinition.PositionStateAlt, Phrases.Strings.bx(), Phrases.Strings.bY(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PositionStateAlt, Phrases.Strings.by(), Phrases.Strings.bY(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PositionStateAlt, Phrases.Strings.bZ(), Phrases.Strings.bz(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.AddToDataDefinition(DataDefinition.PositionStateAlt, Phrases.Strings.CC(), Phrases.Strings.bY(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.RegisterDataDefineStruct<LocationRecord>(DataDefinition.PositionStateAlt);

                // Nothing is registered for InitPositionDefinition because INITPOSITION is written to the
                // sim, not received.
                this.Connection.AddToDataDefinition(DataDefinition.InitPositionDefinition, Phrases.Strings.Cp(), null, SIMCONNECT_DATATYPE.INITPOSITION, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // A single FLOAT64 read into HeadingValue.
                this.Connection.AddToDataDefinition(DataDefinition.HeadingDefinition, Phrases.Strings.CQ(), Phrases.Strings.Cq(), SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                this.Connection.RegisterDataDefineStruct<HeadingValue>(DataDefinition.HeadingDefinition);

                this.Connection.OnRecvSimobjectData += new SimConnect.RecvSimobjectDataEventHandler(this.OnRecvSimobjectData);
                this.Connection.OnRecvAirportList += new SimConnect.RecvAirportListEventHandler(this.OnRecvAirportList);
                this.Connection.OnRecvAssignedObjectId += new SimConnect.RecvAssignedObjectIdEventHandler(this.OnRecvAssignedObjectId);
                // Requests the user aircraft's PrimaryState on every visual frame under
                // UserStateRequest. OnRecvSimobjectData uses that id to send the data to
                // HandleUserData, which makes this the heartbeat of the whole form.
                this.Connection.RequestDataOnSimObject(
                    RequestId.UserStateRequest,
                    DataDefinition.PrimaryState,
                    SimConnect.SIMCONNECT_OBJECT_ID_USER,
                    SIMCONNECT_PERIOD.VISUAL_FRAME,
                    SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT,
                    0,
                    0,
                    0);

                // The nine facility fields make up the layout that each RequestFacilityData reply
                // follows. The two RegisterFacilityDataDefineStruct calls that follow make the
                // wrapper turn AIRPORT records into FacilityRecord and HELIPAD records into
                // AirportPoint, the two types that OnRecvFacilityData tests for.
                this.Connection.AddToFacilityDefinition(DataDefinition.FacilityDefinition, Phrases.Strings.CR());
                this.Connection.AddToFacilityDefinition(DataDefinition.FacilityDefinition, Phrases.Strings.Cr());
                this.Connection.AddToFacilityDefinition(DataDefinition.FacilityDefinition, Phrases.Strings.CS());
                this.Connection.AddToFacilityDefinition(DataDefinition.FacilityDefinition, Phrases.Strings.Cs());
                this.Connection.AddToFacilityDefinition(DataDefinition.FacilityDefinition, Phrases.Strings.CT());
                this.Connection.AddToFacilityDefinition(DataDefinition.FacilityDefinition, Phrases.Strings.Ct());
                this.Connection.AddToFacilityDefinition(DataDefinition.FacilityDefinition, Phrases.Strings.CU());
                this.Connection.AddToFacilityDefinition(DataDefinition.FacilityDefinition, Phrases.Strings.Cu());
                this.Connection.AddToFacilityDefinition(DataDefinition.FacilityDefinition, Phrases.Strings.CV());

                this.Connection.RegisterFacilityDataDefineStruct<FacilityRecord>(
                    SIMCONNECT_FACILITY_DATA_TYPE.AIRPORT);

                this.Connection.RegisterFacilityDataDefineStruct<AirportPoint>(
                    SIMCONNECT_FACILITY_DATA_TYPE.HELIPAD);

                this.Connection.OnRecvFacilityData += new SimConnect.RecvFacilityDataEventHandler(this.OnRecvFacilityData);
                this.Connection.OnRecvFacilityDataEnd += new SimConnect.RecvFacilityDataEndEventHandler(this.OnRecvFacilityDataEnd);
            }
            catch (Exception exc)
            {
                // A failure here is only logged. The session stays open with whatever definitions
                // were registered before the failing call.
                this.Log(exc, Phrases.Strings.Cv());
            }
        }

        /// <summary>
        /// Writes one line for the outer exception and one numbered line for each inner exception,
        /// all at the failure level. For example, an exception with two nested inner exceptions
        /// gives three lines, and the inner ones are numbered 1 and 2.
        /// </summary>
        private void Log(Exception exc, string message)
        {
            List<string> errorMessages = new List<string>();
            errorMessages.Add(message + Phrases.Strings.CW() + exc.Message + Phrases.Strings.r());
            exc = exc.InnerException;
            long count = 1;

            // Adds all inner exception messages to the log.
            while (exc != null)
            {
                errorMessages.Add(String.Format(Phrases.Strings.Cw(), count, exc.Message));

                exc = exc.InnerException;
                count++;
            }

            foreach (string errorMessage in errorMessages)
            {
                this.Log(errorMessage, Phrases.Strings.c());
            }
        }

        /// <summary>
        /// Matches the request id that SimConnect echoes in assigned-object-id replies. If more
        /// tasks share an id, the one registered first wins.
        /// </summary>
        private RequestBase FindTaskByRequestId(uint requestId)
        {
            return this.tasks.FirstOrDefault(task =>
                task.RequestId == requestId);
        }

        /// <summary>
        /// Matches SentPacketId against the dwSendID carried by SimConnect exception replies, which
        /// ties an error to the call that caused it.
        /// </summary>
        private RequestBase FindTaskBySendId(uint sendId)
        {
            return this.tasks.FirstOrDefault(task =>
                task.SentPacketId == sendId);
        }

        public RequestBase FindTaskByHost(AircraftPosition host)
        {
            return this.tasks.FirstOrDefault(task =>
                task.Host == host);
        }

        /// <summary>
        /// A match needs both the request id and the object id. The current marshaller is checked
        /// before the pending request. When either one is null, the lifted comparison is false.
        /// </summary>
        private AircraftPosition FindObjectForData(SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            if (
                data.dwRequestID == this.CurrentMarshaller?.DataRequestId &&
                data.dwObjectID == this.CurrentMarshaller?.ObjectId)
            {
                return this.CurrentMarshaller;
            }

            if (
                data.dwRequestID == this.activeRequest?.DataRequestId &&
                data.dwObjectID == this.activeRequest?.ObjectId)
            {
                return this.activeRequest;
            }

            return null;
        }

        /// <summary>
        /// Logs the request and asks SimConnect to create the object. The new object id comes back
        /// later through OnRecvAssignedObjectId, matched by requestID. Without a connection the log
        /// line is still written, but nothing is sent.
        /// </summary>
        public void CreateAiObject(
            string title,
            SIMCONNECT_DATA_INITPOSITION initialPosition,
            RequestId requestID)
        {
            this.Log(
                String.Format(
                    Phrases.Strings.CX(),
                    title,
                    initialPosition.Latitude,
                    initialPosition.Longitude,
                    (uint) requestID),
                Phrases.Strings.a());

            this.Connection?.AICreateSimulatedObject(
                title,
                initialPosition,
                requestID);
        }

        /// <summary>
        /// Logs and asks SimConnect to remove the object; with no connection only the log line is
        /// written.
        /// </summary>
        public void RemoveAiObject(uint objectID, RequestId requestID)
        {
            this.Log(
                String.Format(
                    Phrases.Strings.Cx(),
                    objectID,
                    (uint) requestID),
                Phrases.Strings.a());

            this.Connection?.AIRemoveObject(objectID, requestID);
        }

        public void SetActiveRequest(AircraftDataRequest request)
        {
            this.activeRequest = request;
        }

        private void OnRecvAssignedObjectId(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data)
        {
            // Passes the new object id to the task that sent the matching request. A reply whose
            // request id matches no task is dropped.
            this.FindTaskByRequestId(data.dwRequestID)?.OnReplyReceived(data.dwObjectID);
        }

        /// <summary>
        /// Replies for spawned objects are routed first. Only data that matches no spawned object
        /// and carries UserStateRequest reaches the user-state handler.
        /// </summary>
        private void OnRecvSimobjectData(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            AircraftPosition target = this.FindObjectForData(data);

            if (target != null)
            {
                target.OnDataReceived(data);
                return;
            }

            if (data.dwRequestID == (uint) RequestId.UserStateRequest)
            {
                this.HandleUserData(data);
            }
        }

        /// <summary>
        /// Runs once per simulator frame for the user aircraft and drives all per-frame work in a
        /// fixed order. The DataBusy flag is cleared in the finally block, so an exception costs
        /// only the rest of the current frame.
        /// </summary>
        private void HandleUserData(SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            if (this.DataBusy)
            {
                // Counts the dropped frame, and wraps to 0 instead of overflowing at
                // uint.MaxValue.
                this.skippedDataCount = this.skippedDataCount < uint.MaxValue
                    ? this.skippedDataCount + 1
                    : 0;
                return;
            }

            this.DataBusy = true;

            try
            {
                // The unboxing to FullState works because PrimaryState was registered with
                // RegisterDataDefineStruct<FullState>.
                FullState state = (FullState) data.dwData[0];

                this.OwnAircraft.ApplyState(state);

                // A marshaller farther than 5000.0 by DistanceTo is removed. The StartPlacement
                // settings are loaded back into the controls before the removal.
                if (this.CurrentMarshaller != null &&
                    this.CurrentMarshaller.Position.DistanceTo(this.OwnAircraft.Position) > 5000.0)
                {
                    this.LoadPlacementSettings(this.StartPlacement);
                    string info = String.Format(Phrases.Strings.CY(), 5000L);
                    this.RemoveCurrentMarshaller(info, info);
                }

                // This check runs again because the block above may just have removed the marshaller.
                if (this.CurrentMarshaller != null)
                {
                    this.CurrentMarshaller.Tick();
                    this.UpdatePatternManager();
                }

                // ProcessTasks sends at most one request per frame. FindNextPlacement runs before
                // ActivateNextPlacement so activation uses the freshly chosen nearest placement.
                this.ProcessTasks();
                this.FindNextPlacement();
                this.ActivateNextPlacement();
                this.MissionSource.Refresh(false);
                this.ManeuverRegistry.RefreshPosition();

                if (this.LicenseValid)
                {
                    this.MissionRunner.Update();
                }

                this.UpdateLabelAndButtonColor();
            }
            catch (Exception exc)
            {
                // Only the top-level message is logged here, not the inner exceptions.
                this.Log(exc.Message, Phrases.Strings.c());
            }
            finally
            {
                this.DataBusy = false;
            }
        }

        /// <summary>
        /// Exceptions caused by a task's own packet go to that task, which handles the error
        /// itself. All others are logged by name.
        /// </summary>
        private void OnRecvException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
        {
            RequestBase task = this.FindTaskBySendId(data.dwSendID);
            if (task != null)
            {
                task.OnError(sender, data);
                return;
            }

            this.Log(
                Phrases.Strings.Cy() +
                GeoMath.GetExceptionName(data),
                Phrases.Strings.c());
        }

        /// <summary>
        /// The simulator has closed. Disconnect tidies up the state and restarts the timer, so the
        /// form reconnects when the simulator comes back.
        /// </summary>
        private void OnRecvQuit(SimConnect sender, SIMCONNECT_RECV data)
        {
            this.Log(Phrases.Strings.CZ(), Phrases.Strings.c());
            this.Disconnect();
        }

        /// <summary>
        /// The connection is disposed before the marshaller reference is cleared. RemoveCurrentMarshaller
        /// requires a live connection, so it is not used here.
        /// </summary>
        private void Disconnect()
        {
            this.isConnected = false;
            if (this.Connection != null)
            {
                this.Connection.Dispose();
                this.Connection = null;
            }

            this.CurrentMarshaller = null;
            this.activePlacement = null;
            this.ActiveGlidePath = null;
            // The airport search flag is reset because replies cannot arrive on the disposed
            // session, and the spawn button would otherwise stay disabled. The task list and
            // Placements are kept.
            this.airportSearchRunning = false;

            this.UpdateLabelAndButtonColor();

            this.connectTimer.Start();
        }

        protected override void WndProc(ref Message m)
        {
            // ReceiveMessage runs the matching OnRecv handlers at once on the UI thread. If it
            // throws, the session is torn down and the timer takes over reconnecting.
            if (m.Msg == WM_USER_SIMCONNECT && this.isConnected && this.Connection != null)
            {
                try
                {
                    this.Connection.ReceiveMessage();
                }
                catch (Exception exc)
                {
                    this.Log(exc, Phrases.Strings.Cz());
                    this.Disconnect();
                }
            }

            // Every message, including the SimConnect one, is still passed to the base window
            // procedure.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Tasks in state New are served first, oldest StartedAt first. Only when none is waiting
        /// is a RetryRequest in RetryWaiting resent: the one with the oldest LastRetryTime among
        /// those last tried more than 1.0 s ago. For example, with retries 0.4 s and 1.5 s old, the
        /// 1.5 s one is sent and the other waits.
        /// </summary>
        private void ProcessTasks()
        {
            RequestBase next = this.tasks.Where(
                    task => task.State == RequestState.New).
                OrderBy(task =>
                    task.StartedAt).
                FirstOrDefault();

            if (next != null)
            {
                next.SendInitPosition();
                return;
            }

            RetryRequest retry = this.tasks.OfType<RetryRequest>().Where(
                    task => RequestState.RetryWaiting == task.State).
                OrderBy(task =>
                    task.LastRetryTime.Value).
                FirstOrDefault(task =>
                    (DateTime.Now - task.LastRetryTime.Value).TotalSeconds > 1.0);

            if (retry != null)
            {
                retry.SendInitPosition();
            }
        }

        /// <summary>
        /// State of the validated box. UpdateControls clears it whenever there is no valid licence.
        /// </summary>
        public bool IsValidated => this.validatedCheckBox.Checked;

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so these shortcuts reach the form before the
        /// focused control. Ctrl+D toggles the details panel, and Ctrl+N and Ctrl+P move a running
        /// mission forward or back. The key is consumed even when no mission is active.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Control)
            {
                return;
            }

            if (e.KeyCode == Keys.D)
            {
                this.TogglePanel();
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }

            if (e.KeyCode == Keys.N)
            {
                if (this.MissionRunner.IsActive())
                {
                    // The voice queue is cleared before the task changes, so announcements queued
                    // for the old task are dropped.
                    this.GetVoiceAnnouncer.ClearQueue();
                    this.MissionRunner.AdvanceTask();
                }

                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }

            if (e.KeyCode == Keys.P)
            {
                if (this.MissionRunner.IsActive())
                {
                    this.GetVoiceAnnouncer.ClearQueue();
                    this.MissionRunner.RewindTask();
                }

                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Showing calls SetPanelVisible before the resize, saves the current size and grows the
        /// window so the client area fits the whole details panel plus its top offset. Hiding
        /// restores the saved size.
        /// </summary>
        private void TogglePanel()
        {
            if (!this.IsPanelVisible)
            {
                this.SetPanelVisible(true);
                this.savedHeight = this.Height;
                this.savedWidth = this.Width;
                this.Width = this.detailsPanel.Width + (this.Width - this.ClientSize.Width);
                this.Height = this.detailsPanel.Height + this.detailsPanel.Top + (this.Height - this.ClientSize.Height);
                return;
            }

            this.SetPanelVisible(false);
            this.Width = this.savedWidth;
            this.Height = this.savedHeight;
        }

        /// <summary>
        /// The change handlers only flag the marshaller or its placement. The new value is read
        /// later through the matching Selected…Id property.
        /// </summary>
        private void ModelSelected(object sender, EventArgs e)
        {
            if (this.CurrentMarshaller != null)
            {
                this.CurrentMarshaller.MarkStatusCheck();
            }
        }

        /// <summary>
        /// Returns the selected model id as a string; it throws if nothing is selected.
        /// </summary>
        public string SelectedModelId => this.modelComboBox.SelectedValue.ToString();

        private void MarkerSelected(object sender, EventArgs e)
        {
            if (this.CurrentMarshaller != null)
            {
                this.CurrentMarshaller.MarkMarkerCheck();
            }
        }

        public string SelectedMarkerId => this.markerComboBox.SelectedValue.ToString();

        private void LightSelected(object sender, EventArgs e)
        {
            if (this.CurrentMarshaller != null)
            {
                this.CurrentMarshaller.MarkLightCheck();
            }
        }

        public string SelectedLightId => this.lightComboBox.SelectedValue.ToString();

        private void SignalSelected(object sender, EventArgs e)
        {
            if (this.CurrentMarshaller != null)
            {
                this.CurrentMarshaller.host.Aircraft.StartCooldown();
            }
        }

        public string SelectedSignalId => this.signalComboBox.SelectedValue.ToString();

        /// <summary>
        /// Item IDs are Phase names written by UpdatePhaseCombo, so Enum.Parse turns them back into
        /// a Phase. SetPhase is called only when the phase really changes, so rebinding the list in
        /// UpdatePhaseCombo does not reset the marshaller.
        /// </summary>
        private void PhaseSelected(object sender, EventArgs e)
        {
            if (this.CurrentMarshaller == null)
            {
                return;
            }

            Phase phase = (Phase) Enum.Parse(
                typeof(Phase),
                ((ComboItemPhase) this.phaseComboBox.SelectedItem).ID);

            if (phase != this.CurrentMarshaller.Phase())
            {
                this.CurrentMarshaller.SetPhase(phase);
            }
        }

        /// <summary>
        /// Ready means OwnAircraft.Mode equals 1.
        /// </summary>
        public bool IsOwnAircraftReady => 1 == this.OwnAircraft.Mode;

        public double GetApproachAngleValue => (double) this.approachAngleUpDown.Value;

        private void MouseWheel_NumericUpDownAngleInt(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs) e).Handled = true;
            // One wheel event moves the value by exactly one Increment in the wheel's direction,
            // whatever the Delta size. At a limit the value stays, because NumericUpDown throws
            // when Value is set outside Minimum and Maximum. For example, at 40 a wheel-up leaves
            // 40.
            NumericUpDown numericUpDown = (NumericUpDown) sender;
            if (e.Delta > 0)
            {
                if (numericUpDown.Value + numericUpDown.Increment <= numericUpDown.Maximum)
                {
                    numericUpDown.Value += numericUpDown.Increment;
                }
            }
            else if (e.Delta < 0 && numericUpDown.Value - numericUpDown.Increment >= numericUpDown.Minimum)
            {
                numericUpDown.Value -= numericUpDown.Increment;
            }
        }

        /// <summary>
        /// A change to the approach angle makes the glide-path manager start a cooldown.
        /// </summary>
        private void ApproachAngleChanged(object sender, EventArgs e)
        {
            if (this.ActiveGlidePath != null)
            {
                this.ActiveGlidePath.StartCooldown();
            }
        }

        public long GetRadiusValue => (long) this.radiusUpDown.Value;

        /// <summary>
        /// Maps the radius range 6 to 30 linearly onto 5.5 to about 10.83. For example, radius 18
        /// gives fraction (18 − 6) / 24 = 0.5 and a result of 5.5 + 2.6667 = 8.1667.
        /// </summary>
        public double GetRadiusFactor
        {
            get
            {
                double fraction = (this.GetRadiusValue - 6.0) / 24.0;
                return 5.5 + 5.333333333333333 * fraction;
            }
        }

        private void MouseWheel_NumericUpDownRadiusInt(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs) e).Handled = true;
            NumericUpDown numericUpDown = (NumericUpDown) sender;

            if (e.Delta > 0)
            {
                if (numericUpDown.Value + numericUpDown.Increment <= numericUpDown.Maximum)
                {
                    numericUpDown.Value += numericUpDown.Increment;
                }
            }
            else if (
                e.Delta < 0
                && numericUpDown.Value - numericUpDown.Increment >= numericUpDown.Minimum)
            {
                numericUpDown.Value -= numericUpDown.Increment;
            }
        }

        /// <summary>
        /// Only flips the flag; the button text and the heading field's enabled state follow on the
        /// next UpdateControls.
        /// </summary>
        private void ButtonPressed_ToggleHeading(object sender, EventArgs e)
        {
            this.HeadingEnabled = !this.HeadingEnabled;
        }

        public double GetHeadingValue => (double) this.lockedHeadingUpDown.Value;

        /// <summary>
        /// Unlike the other wheel handlers, this one wraps around: stepping up from 359 gives 0,
        /// and stepping down from 0 gives 359, so the heading can turn through north.
        /// </summary>
        private void MouseWheel_NumericUpDownHeadingInt(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs) e).Handled = true;
            NumericUpDown numericUpDown = (NumericUpDown) sender;

            if (e.Delta > 0)
            {
                if (numericUpDown.Value + numericUpDown.Increment <= numericUpDown.Maximum)
                {
                    numericUpDown.Value += numericUpDown.Increment;
                }
                else
                {
                    numericUpDown.Value = numericUpDown.Minimum;
                }
            }
            else if (e.Delta < 0)
            {
                if (numericUpDown.Value - numericUpDown.Increment >= numericUpDown.Minimum)
                {
                    numericUpDown.Value -= numericUpDown.Increment;
                }
                else
                {
                    numericUpDown.Value = numericUpDown.Maximum;
                }
            }
        }

        /// <summary>
        /// Runs only while a marshaller exists. The manager is created on first need, and its
        /// Update is skipped while the form is busy with an activation. Clearing the check box
        /// removes its targets and drops the manager, so checking the box again starts from a new
        /// one.
        /// </summary>
        private void UpdatePatternManager()
        {
            if (this.IsGlidePathEnabled)
            {
                if (this.ActiveGlidePath == null)
                {
                    this.ActiveGlidePath = new PatternManager(this);
                }

                if (this.CurrentMarshaller != null && !this.IsBusyNow)
                {
                    this.ActiveGlidePath.Update();
                }
            }
            else if (this.ActiveGlidePath != null)
            {
                this.ActiveGlidePath.ClearTargets();
                this.ActiveGlidePath = null;
            }
        }

        public bool IsGlidePathEnabled => this.glidePathCheckBox.Checked;

        /// <summary>
        /// Turns the stepper positions 1 to 5 into 0.1, 0.5, 1.0, 5.0 and 10.0. Any other value
        /// gives 1.0. For example, the designer default 3 gives 1.0, and 4 gives 5.0.
        /// </summary>
        public double GetStepSize
        {
            get
            {
                switch ((int) this.stepSizeUpDown.Value)
                {
                    case 1:
                        return 0.1;
                    case 2:
                        return 0.5;
                    case 3:
                        return 1.0;
                    case 4:
                        return 5.0;
                    case 5:
                        return 10.0;
                    default:
                        return 1.0;
                }
            }
        }

        /// <summary>
        /// A change to the step size makes the glide-path manager start a cooldown.
        /// </summary>
        private void StepSizeChanged(object sender, EventArgs e)
        {
            if (this.ActiveGlidePath != null)
            {
                this.ActiveGlidePath.StartCooldown();
            }
        }

        private void MouseWheel_NumericUpDownStepSizeInt(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs) e).Handled = true;
            NumericUpDown numericUpDown = (NumericUpDown) sender;
            if (e.Delta > 0)
            {
                if (numericUpDown.Value + numericUpDown.Increment <= numericUpDown.Maximum)
                {
                    numericUpDown.Value += numericUpDown.Increment;
                }
            }
            else if (e.Delta < 0 && numericUpDown.Value - numericUpDown.Increment >= numericUpDown.Minimum)
            {
                numericUpDown.Value -= numericUpDown.Increment;
            }
        }

        /// <summary>
        /// With the aircraft on the ground, the marshaller is spawned at its position. Otherwise an
        /// airport search starts and picks a spot near the aircraft. Both need a live session.
        /// </summary>
        private void ButtonPressed_SpawnMarshaller(object sender, EventArgs e)
        {
            if (this.isConnected)
            {
                if (this.Readiness == ReadinessState.Ready)
                {
                    this.SpawnAtOwnPosition();
                    return;
                }

                this.RequestNearbyAirports();
            }
        }

        private void ButtonPressed_CycleMarshaler(object sender, EventArgs e)
        {
            this.CycleMarshaler();
        }

        /// <summary>
        /// Moves the marshaller to the next spot of its airport and wraps at the end. For example,
        /// with three spots and the current at index 2, the next is index 0. If the spot is not
        /// found, IndexOfWaypoint's result is raised by one, so a result of −1 also lands on index
        /// 0. The settings are saved into the placement before ApplyParkingSpot activates it again.
        /// </summary>
        private void CycleMarshaler()
        {
            if (this.CanCycle)
            {
                this.MarkLogSection();
                this.Log(Phrases.Strings.cA(), Phrases.Strings.a());
                AircraftTrack placement = this.CurrentMarshaller.host.Aircraft;
                WaypointList airport = placement.Airport;

                int index = airport.IndexOfWaypoint(placement.Spot);

                if (index < airport.Waypoints.Count - 1)
                {
                    index++;
                }
                else
                {
                    index = 0;
                }

                this.SavePlacementSettings(placement);

                this.ApplyParkingSpot(placement, airport.Waypoints[index]);
            }
        }

        /// <summary>
        /// Cycling only makes sense with an airport list of at least two spots. A spawn at
        /// the aircraft's own position has no airport and never qualifies.
        /// </summary>
        private bool CanCycle =>
            this.CurrentMarshaller?.host?.Aircraft?.Airport != null &&
            this.CurrentMarshaller.host.Aircraft.Airport.Waypoints.Count > 1;

        /// <summary>
        /// Only replies to FacilityListRequest count. Entry 0 starts a new search with an empty
        /// list. Airports closer than 5000.0 by DistanceTo are kept, and once the packet count
        /// equals dwOutOf one facility request goes out for each kept airport. For example, with
        /// dwOutOf 3, packets 0, 1 and 2 raise the count to 1, 2 and 3, and the requests go out
        /// after the third.
        /// </summary>
        private void OnRecvAirportList(SimConnect sender, SIMCONNECT_RECV_AIRPORT_LIST data)
        {
            if ((uint) RequestId.FacilityListRequest != data.dwRequestID)
            {
                return;
            }

            if (data.dwEntryNumber == 0)
            {
                this.receivedAirportBatches = 1L;
                this.nearbyAirports = new List<WaypointList>();
            }
            else
            {
                this.receivedAirportBatches++;
            }

            foreach (SIMCONNECT_DATA_FACILITY_AIRPORT airport in data.rgData)
            {
                GeoPoint point = new GeoPoint();
                point.SetLatitude(airport.Latitude);
                point.SetLongitude(airport.Longitude);
                point.SetAltitude(airport.Altitude);
                if (this.OwnAircraft.Position.DistanceTo(point) < 5000.0)
                {
                    WaypointList waypointList = new WaypointList();
                    waypointList.Position = point;
                    waypointList.Label = airport.Ident;
                    this.nearbyAirports.Add(waypointList);
                }
            }

            if (this.receivedAirportBatches == data.dwOutOf)
            {
                // One end event is expected for each request. If the list is empty, the search
                // ends at once with no airport.
                this.pendingFacilityCount = this.nearbyAirports.Count;

                if (this.nearbyAirports.Count == 0)
                {
                    this.OnAirportSearchCompleted(null);
                    return;
                }

                foreach (WaypointList waypointList in this.nearbyAirports)
                {
                    this.Connection.RequestFacilityData(
                        DataDefinition.FacilityDefinition,
                        RequestId.FacilityDataRequest,
                        waypointList.Label,
                        Phrases.Strings.e());
                }
            }
        }

        /// <summary>
        /// A FacilityRecord reply selects the nearby airport with the same ident. The AirportPoint
        /// replies that follow become numbered waypoints of that airport. Replies for other request
        /// ids or with no data are ignored.
        /// </summary>
        private void OnRecvFacilityData(SimConnect sender, SIMCONNECT_RECV_FACILITY_DATA data)
        {
            object[] items = data.Data;
            if (data.UserRequestId != (uint) RequestId.FacilityDataRequest || items == null || items.Length == 0)
            {
                return;
            }

            object obj = items[0];
            if (obj is FacilityRecord)
            {
                FacilityRecord record = (FacilityRecord) obj;
                this.currentAirport = this.nearbyAirports.Find(airport =>
                    airport.Label == record.Ident);
                return;
            }

            if (obj is AirportPoint)
            {
                AirportPoint airportPoint = (AirportPoint) obj;
                if (this.currentAirport == null)
                {
                    return;
                }

                GeoPoint point = new GeoPoint();
                point.SetLatitude(airportPoint.Latitude);
                point.SetLongitude(airportPoint.Longitude);
                point.SetAltitude(airportPoint.Altitude);

                AircraftProfile profile = new AircraftProfile();
                profile.Position = point;
                profile.Airport = this.currentAirport;
                // Callsigns are numbered from 1 in arrival order: the first point of an airport
                // takes its format argument as 1.
                profile.Callsign =
                    String.Format(Phrases.Strings.ca(), this.currentAirport.Waypoints.Count + 1);

                this.currentAirport.Waypoints.Add(profile);
            }
        }

        /// <summary>
        /// Each end event for FacilityDataRequest closes one airport. When none is pending, every
        /// spot of every kept airport is compared, and the airport holding the spot closest to the
        /// aircraft wins. The first spot seen sets the starting best. Airports without spots are
        /// never chosen, and if no spot exists at all the search ends with null.
        /// </summary>
        private void OnRecvFacilityDataEnd(SimConnect sender, SIMCONNECT_RECV_FACILITY_DATA_END data)
        {
            if ((uint) RequestId.FacilityDataRequest == data.RequestId)
            {
                this.pendingFacilityCount--;
                this.currentAirport = null;
            }

            if (this.pendingFacilityCount != 0L)
            {
                return;
            }

            WaypointList bestAirport = null;
            AircraftProfile bestSpot = null;
            double bestDistance = 0.0;

            foreach (WaypointList airport in this.nearbyAirports)
            {
                foreach (AircraftProfile spot in airport.Waypoints)
                {
                    double distance = this.OwnAircraft.Position.DistanceTo(spot.Position);
                    if (bestSpot == null || distance < bestDistance)
                    {
                        bestAirport = airport;
                        bestSpot = spot;
                        bestDistance = distance;
                    }
                }
            }

            this.OnAirportSearchCompleted(bestAirport);
        }

        /// <summary>
        /// Disables the spawn button and marks the search as running until
        /// OnAirportSearchCompleted. The reply arrives in OnRecvAirportList under
        /// FacilityListRequest.
        /// </summary>
        private void RequestNearbyAirports()
        {
            this.MarkLogSection();
            this.Log(Phrases.Strings.cB(), Phrases.Strings.a());
            this.spawnButton.Enabled = false;
            this.airportSearchRunning = true;
            this.Connection.RequestFacilitiesList(
                SIMCONNECT_FACILITY_LIST_TYPE.AIRPORT,
                RequestId.FacilityListRequest);
        }

        /// <summary>
        /// On success the airport's spots are sorted by distance from the aircraft, so index 0 is
        /// the nearest and cycling then walks outward. The new placement starts at position 0, 0,
        /// 0, and ApplyParkingSpot fills in the spot's position. Both outcomes re-enable the spawn
        /// button.
        /// </summary>
        private void OnAirportSearchCompleted(WaypointList airport)
        {
            if (airport != null)
            {
                this.Log(
                    Phrases.Strings.cb() + airport.Label,
                    Phrases.Strings.a());
                airport.Waypoints = airport.Waypoints
                    .OrderBy(waypoint => this.DistanceToProfile(waypoint)).
                    ToList();
                AircraftProfile spot = airport.Waypoints[0];
                AircraftTrack placement = new AircraftTrack(
                    PlacementOrigin.Spawned,
                    this.modelComboBox.SelectedValue.ToString(),
                    0.0,
                    0.0,
                    0.0,
                    this.onGroundRadioButton.Checked,
                    (double) this.radiusUpDown.Value,
                    (double) this.approachAngleUpDown.Value,
                    this.HeadingEnabled,
                    (double) this.lockedHeadingUpDown.Value,
                    this.markerComboBox.SelectedValue.ToString(),
                    this.lightComboBox.SelectedValue.ToString(),
                    this.signalComboBox.SelectedValue.ToString(),
                    Phrases.Strings.e(),
                    Phrases.Strings.cC(),
                    this,
                    airport);
                this.ApplyParkingSpot(placement, spot);
            }
            else
            {
                string text = String.Format(Phrases.Strings.cc(), 5000L);
                this.SetStatusText(text);
                this.Log(text, Phrases.Strings.a());
            }

            this.spawnButton.Enabled = true;
            this.airportSearchRunning = false;
        }

        /// <summary>
        /// Moves the placement to the spot. The altitude becomes 0 when the placement's
        /// AltitudeUnknown is set. The status text shows a 1-based index, so the first of four
        /// spots reads as 1 of 4. The placement is then activated as user-triggered.
        /// </summary>
        private void ApplyParkingSpot(AircraftTrack placement, AircraftProfile spot)
        {
            WaypointList airport = placement.Airport;
            placement.Spot = spot;
            placement.Position.SetLatitude(spot.Position.GetLatitude());
            placement.Position.SetLongitude(spot.Position.GetLongitude());
            placement.Position.SetAltitude(placement.AltitudeUnknown
                ? 0.0
                : spot.Position.GetAltitude());

            string text = String.Format(
                Phrases.Strings.cD(),
                airport.Label,
                spot.Callsign,
                airport.IndexOfWaypoint(spot) + 1,
                airport.Waypoints.Count);

            this.ActivatePlacement(placement, true, text);
        }

        /// <summary>
        /// Choosing "on ground" spawns at altitude 0. Airport is null, so this placement cannot be
        /// cycled.
        /// </summary>
        private void SpawnAtOwnPosition()
        {
            this.MarkLogSection();
            AircraftTrack placement = new AircraftTrack(
                PlacementOrigin.Spawned,
                this.modelComboBox.SelectedValue.ToString(),
                this.OwnAircraft.Position.GetLatitude(),
                this.OwnAircraft.Position.GetLongitude(),
                this.onGroundRadioButton.Checked ? 0.0 : this.OwnAircraft.Position.GetAltitude(),
                this.onGroundRadioButton.Checked,
                (double) this.radiusUpDown.Value,
                (double) this.approachAngleUpDown.Value,
                this.HeadingEnabled,
                (double) this.lockedHeadingUpDown.Value,
                this.markerComboBox.SelectedValue.ToString(),
                this.lightComboBox.SelectedValue.ToString(),
                this.signalComboBox.SelectedValue.ToString(),
                Phrases.Strings.e(),
                Phrases.Strings.cC(),
                this,
                null);

            this.ActivatePlacement(placement, true, Phrases.Strings.cd());
        }

        /// <summary>
        /// SetBusy(true) stops automatic activation and glide-path updates until it is cleared or
        /// ten seconds pass. The placeholder Phrases.Strings.cE() in the text is filled with the
        /// placement's Label for the status line and its Title for the log. Only user-triggered
        /// calls save the settings into StartPlacement. A placement already in the list is not
        /// added twice; both branches remove other placements within 500.0 of it.
        /// </summary>
        private void ActivatePlacement(AircraftTrack placement, bool resetStartPlacement, string text)
        {
            this.SetBusy(true);

            this.SetStatusText(text.Replace(Phrases.Strings.cE(), placement.Label));
            this.Log(text.Replace(Phrases.Strings.cE(), placement.Title), Phrases.Strings.a());

            if (resetStartPlacement)
            {
                this.SavePlacementSettings(this.StartPlacement);
            }

            if (this.CurrentMarshaller != null)
            {
                // An existing marshaller is removed first with only a reason line, because the
                // detail is passed as null.
                this.RemoveCurrentMarshaller(Phrases.Strings.ce(), null);
            }

            if (!this.Placements.Contains(placement))
            {
                this.AddPlacement(placement);
            }
            else
            {
                this.RemoveNearbyPlacements(placement);
            }

            // The UI is switched to this placement's settings before the request is built, because
            // later reads of the controls go to the new marshaller.
            this.LoadPlacementSettings(placement);
            this.activePlacement = placement;

            this.SetActiveRequest(new AircraftDataRequest(
                placement,
                resetStartPlacement,
                this));
        }

        /// <summary>
        /// Nothing happens unless there is a live connection and a current marshaller. Glide-path
        /// targets are cleared before the marshaller is released.
        /// </summary>
        private void RemoveCurrentMarshaller(string reason, string detail)
        {
            if (this.Connection != null && this.isConnected && this.CurrentMarshaller != null)
            {
                // The reason and the detail each produce a log line only when they are not null.
                if (reason != null)
                {
                    this.Log(
                        Phrases.Strings.cF() + this.CurrentMarshaller.Describe() + Phrases.Strings.CW() + reason + Phrases.Strings.C(),
                        Phrases.Strings.a());
                }

                if (detail != null)
                {
                    this.Log(Phrases.Strings.cF() + this.CurrentMarshaller.DescribeSelf() + Phrases.Strings.CW() + detail + Phrases.Strings.C());
                }

                if (this.ActiveGlidePath != null)
                {
                    this.ActiveGlidePath.ClearTargets();
                }

                this.CurrentMarshaller.Remove();
                this.activePlacement = null;
                this.CurrentMarshaller = null;
            }
        }

        /// <summary>
        /// On the ground counts as Ready, anything else as NotReady. This chooses between spawning
        /// at the aircraft and an airport search, and it also sets the text of the current-altitude
        /// radio button.
        /// </summary>
        private ReadinessState Readiness =>
            this.OwnAircraft.IsOnGround()
                ? ReadinessState.Ready
                : ReadinessState.NotReady;

        /// <summary>
        /// Drops the first task whose ReceivedId equals the object id; nothing happens when none
        /// matches.
        /// </summary>
        public void RemoveTaskByObjectId(uint objectId)
        {
            RequestBase task = this.tasks.FirstOrDefault(candidate =>
                candidate.ReceivedId == objectId);
            if (task != null)
            {
                this.UnregisterTask(task);
            }
        }

        public void UnregisterTask(RequestBase task)
        {
            this.tasks.Remove(task);
        }

        public void RegisterTask(RequestBase task)
        {
            this.tasks.Add(task);
        }

        /// <summary>
        /// Runs every frame and on connection changes. The panel text is rebuilt only while the
        /// panel is shown.
        /// </summary>
        private void UpdateLabelAndButtonColor()
        {
            this.UpdateControls();

            if (this.IsPanelVisible)
            {
                this.UpdatePanelText();
            }
        }

        /// <summary>
        /// Sets every control's colour, text and enabled state from the connection, the licence and
        /// the marshaller. Model, signal and the spawn button need only a connection; the other
        /// settings also need a valid licence; phase and heading also need a marshaller.
        /// </summary>
        private void UpdateControls()
        {
            this.simStatusPanel.BackColor = this.isConnected
                ? Color.Lime
                : Color.Tomato;

            this.marshallerStatusPanel.BackColor = this.isConnected && this.CurrentMarshaller != null
                ? Color.Lime
                : Color.Tomato;

            this.animationStatusPanel.BackColor = this.isConnected && this.CurrentMarshaller != null && this.CurrentMarshaller.IsAnimating()
                ? Color.Lime
                : Color.Tomato;

            // The label ends with one of two texts, chosen by whether the marshaller's placement
            // came from a file, and with Phrases.Strings.e() when there is no marshaller.
            this.marshallerStatusLabel.Text = Phrases.Strings.cf() + (this.CurrentMarshaller != null
                ? this.CurrentMarshaller.host.Aircraft.Origin == PlacementOrigin.File
                    ? Phrases.Strings.cg()
                    : Phrases.Strings.cG()
                : Phrases.Strings.e());

            bool connected = this.isConnected;
            bool licensed = connected && this.LicenseValid;
            // The spawn button stays disabled during an airport search, so only one search runs at
            // a time.
            this.spawnButton.Enabled = connected && !this.airportSearchRunning;
            this.spawnButton.BackColor = connected ? Color.Lime : Color.Tomato;
            this.cycleButton.Enabled = licensed && this.CanCycle;
            this.onGroundRadioButton.Enabled = licensed;
            this.currentAltitudeRadioButton.Enabled = licensed;
            this.currentAltitudeRadioButton.Text = this.Readiness == ReadinessState.Ready
                ? Phrases.Strings.ch()
                : Phrases.Strings.cH();

            bool validationEnabled = this.isConnected && this.LicenseValid;
            this.validatedCheckBox.Enabled = validationEnabled;
            // Even if something checked the box, it is cleared again without a valid licence.
            if (this.validatedCheckBox.Checked && !this.LicenseValid)
            {
                this.validatedCheckBox.Checked = false;
            }

            bool phaseEnabled = this.isConnected && this.LicenseValid && this.CurrentMarshaller != null;
            this.SetLabelEnabled(this.phaseLabel, phaseEnabled);
            this.phaseComboBox.Enabled = phaseEnabled;
            if (this.CurrentMarshaller != null)
            {
                this.UpdatePhaseCombo();
            }

            bool modelEnabled = this.isConnected;
            this.SetLabelEnabled(this.modelLabel, modelEnabled);
            this.modelComboBox.Enabled = modelEnabled;

            bool approachEnabled = this.isConnected && this.LicenseValid;
            this.approachAngleUpDown.Enabled = approachEnabled;
            this.SetLabelEnabled(this.approachAngleLabel, approachEnabled);
            this.SetLabelEnabled(this.approachAngleUnitLabel, approachEnabled);

            bool radiusEnabled = this.isConnected && this.LicenseValid;
            this.radiusUpDown.Enabled = radiusEnabled;
            this.SetLabelEnabled(this.radiusLabel, radiusEnabled);
            this.SetLabelEnabled(this.radiusUnitLabel, radiusEnabled);

            bool headingEnabled = this.isConnected && this.LicenseValid && this.CurrentMarshaller != null;
            // The heading field accepts input only while the heading lock is on.
            this.lockedHeadingUpDown.Enabled = headingEnabled && this.HeadingEnabled;
            this.SetLabelEnabled(this.lockedHeadingLabel, headingEnabled);
            this.SetLabelEnabled(this.lockedHeadingUnitLabel, headingEnabled);
            this.headingLockButton.Text = this.HeadingEnabled
                ? Phrases.Strings.ci()
                : Phrases.Strings.cI();
            this.headingLockButton.Enabled = headingEnabled;

            bool markerEnabled = this.isConnected && this.LicenseValid;
            this.SetLabelEnabled(this.markerLabel, markerEnabled);
            this.markerComboBox.Enabled = markerEnabled;

            bool lightEnabled = this.isConnected && this.LicenseValid;
            this.SetLabelEnabled(this.lightLabel, lightEnabled);
            this.lightComboBox.Enabled = lightEnabled;

            bool signalEnabled = this.isConnected;
            this.SetLabelEnabled(this.signalLabel, signalEnabled);
            this.signalComboBox.Enabled = signalEnabled;

            // This runs on every frame while a marshaller exists, so the field follows the marshaller's
            // heading. Rounding can give 360, so Normalize360 must return 0 to 359, because
            // Maximum is 359 and a larger value would throw.
            if (this.CurrentMarshaller != null)
            {
                this.lockedHeadingUpDown.Value = (decimal) GeoMath.Normalize360(
                    Math.Round(this.CurrentMarshaller.Heading));
            }

            bool glidePathEnabled = this.isConnected && this.LicenseValid;
            this.glidePathCheckBox.Enabled = glidePathEnabled;
            this.SetLabelEnabled(this.stepSizeLabel, glidePathEnabled);
            this.stepSizeUpDown.Enabled = glidePathEnabled;

            this.statusTextBox.Text = this.StatusMessage;

            this.UpdateMissionControls();
        }

        private void UpdateMissionControls()
        {
            // The mission can be chosen only while the runner is idle; start and stop follow the
            // runner's own state.
            this.SetLabelEnabled(this.missionLabel, this.MissionRunner.IsIdle());
            this.missionComboBox.Enabled = this.MissionRunner.IsIdle();
            this.startButton.Enabled = this.MissionRunner.CanStart();
            this.stopButton.Enabled = this.MissionRunner.IsRunning();

            // The dialog button takes the text of the runner's open dialog and is disabled when
            // there is none.
            if (this.MissionRunner.ActiveDialog != null)
            {
                this.dialogButton.Enabled = true;
                this.dialogButton.Text = this.MissionRunner.ActiveDialog.Text;
            }
            else
            {
                this.dialogButton.Enabled = false;
                this.dialogButton.Text = Phrases.Strings.cJ();
            }

            this.missionStatusTextBox.Text = this.MissionRunner.GetStatusText();
        }

        /// <summary>
        /// Shows a label as disabled by greying its text; the label's Enabled property is left
        /// unchanged.
        /// </summary>
        private void SetLabelEnabled(Label label, bool enabled)
        {
            label.ForeColor = enabled ? SystemColors.ControlText : SystemColors.GrayText;
        }

        /// <summary>
        /// The list is rebuilt only when the marshaller's phase changes, so the selection is not reset
        /// every frame. Setting DataSource raises SelectedIndexChanged, and PhaseSelected ignores
        /// it when the phase is unchanged.
        /// </summary>
        private void UpdatePhaseCombo()
        {
            if (this.phaseComboBox.DataSource == null || this.CurrentPhase != this.CurrentMarshaller.Phase())
            {
                List<ComboItemPhase> comboBoxDataSource = new List<ComboItemPhase>();
                foreach (Phase phase in this.CurrentMarshaller.GetNextPhases())
                {
                    comboBoxDataSource.Add(new ComboItemPhase(phase.ToString()));
                }

                this.phaseComboBox.DisplayMember = nameof(ComboItemPhase.Text);
                this.phaseComboBox.ValueMember = nameof(ComboItemPhase.ID);
                this.phaseComboBox.DataSource = comboBoxDataSource;
                // SelectedValue matches the ID strings, which are Phase names, so the marshaller's
                // current phase is selected.
                this.phaseComboBox.SelectedValue = this.CurrentMarshaller.Phase().ToString();
                this.CurrentPhase = this.CurrentMarshaller.Phase();
            }
        }

        /// <summary>
        /// Fills the details panel. Fields that need a session or a marshaller show
        /// Phrases.Strings.co() when it is missing. Roll is shown with 100.0 added to the
        /// marshaller's RollOffset, and the aircraft's Speed is shown multiplied by 100.0.
        /// </summary>
        private void UpdatePanelText()
        {
            if (this.isConnected)
            {
                this.windDirectionTextBox.Text = String.Format(
                    Phrases.Strings.cK(),
                    this.OwnAircraft.WindDirection);

                this.placementsTextBox.Text = String.Format(
                    Phrases.Strings.ck(),
                    this.Placements.FindAll(placement =>
                            placement.Origin == PlacementOrigin.File)
                        .Count,
                    this.Placements.FindAll(placement =>
                            placement.Origin == PlacementOrigin.Spawned)
                        .Count);

                // One line made of the number of requests ever created, the number of tasks in
                // each state, the dropped frames and the active maneuvers.
                this.tasksTextBox.Text =
                    String.Format(Phrases.Strings.cL(), RequestBase.CreatedCount) +
                    String.Format(Phrases.Strings.cl(), this.tasks.Count(task =>
                        task.State == RequestState.New)) +
                    String.Format(Phrases.Strings.cM(), this.tasks.Count(task =>
                        RequestState.Sent == task.State)) +
                    String.Format(Phrases.Strings.cm(), this.tasks.Count(task =>
                        RequestState.RetryWaiting == task.State)) +
                    String.Format(Phrases.Strings.cN(), this.tasks.Count(task =>
                        RequestState.Cancelled == task.State)) +
                    String.Format(Phrases.Strings.cn(), this.skippedDataCount) +
                    String.Format(Phrases.Strings.cO(), this.ManeuverRegistry.ActiveCount);
            }
            else
            {
                this.windDirectionTextBox.Text = Phrases.Strings.co();
                this.placementsTextBox.Text = Phrases.Strings.co();
                this.tasksTextBox.Text = Phrases.Strings.co();
            }

            if (this.isConnected && this.CurrentMarshaller != null)
            {
                this.rollTextBox.Text = String.Format(Phrases.Strings.cK(), this.CurrentMarshaller.RollOffset + 100.0);
                this.animationTextBox.Text = this.CurrentMarshaller.CurrentAnimation.ToString();
                this.animationOffsetTextBox.Text = String.Format(Phrases.Strings.cK(), this.CurrentMarshaller.GetAnimationOffset());
            }
            else
            {
                this.rollTextBox.Text = Phrases.Strings.co();
                this.animationTextBox.Text = Phrases.Strings.co();
                this.animationOffsetTextBox.Text = Phrases.Strings.co();
            }

            if (this.isConnected)
            {
                this.speedTextBox.Text = String.Format(Phrases.Strings.cK(), this.OwnAircraft.Speed * 100.0);
                this.headingTextBox.Text = String.Format(Phrases.Strings.cK(), this.OwnAircraft.Position.GetHeading());
                this.currentTaskTextBox.Text =
                    this.MissionRunner.IsActive()
                        ? this.MissionRunner.GetCurrentTask().GetStateInfo()
                        : Phrases.Strings.co();
                this.previousTaskTextBox.Text =
                    this.MissionRunner.IsActive() &&
                    this.MissionRunner.GetCurrentTask().PrevTask != null
                        ? this.MissionRunner.GetCurrentTask().PrevTask.GetStateInfo()
                        : Phrases.Strings.co();
            }
            else
            {
                this.speedTextBox.Text = Phrases.Strings.co();
                this.headingTextBox.Text = Phrases.Strings.co();
                this.currentTaskTextBox.Text = Phrases.Strings.co();
            }

            if (this.isConnected && this.CurrentMarshaller != null)
            {
                this.distanceTextBox.Text = this.CurrentMarshaller.Position.DistanceTo(this.OwnAircraft.Position).ToString(Phrases.Strings.cP());
                this.heightTextBox.Text = String.Format(Phrases.Strings.cp(), this.CurrentMarshaller.HeightAboveGround());
                this.bearingTextBox.Text = String.Format(Phrases.Strings.cK(), this.CurrentMarshaller.RelativeBearing());
                this.approachErrorTextBox.Text = String.Format(Phrases.Strings.cK(), this.CurrentMarshaller.ApproachAngleError());
                return;
            }

            this.distanceTextBox.Text = Phrases.Strings.co();
            this.heightTextBox.Text = Phrases.Strings.co();
            this.bearingTextBox.Text = Phrases.Strings.co();
            this.approachErrorTextBox.Text = Phrases.Strings.co();
        }

        public void SetStatusText(string message)
        {
            this.StatusMessage = message;
        }

        /// <summary>
        /// Needs a licence file of exactly three lines: a licensee, a comma-separated list of
        /// machine ids and a hex signature. Any id that matches the machine name or the board
        /// serial, compared in upper case, authorizes the machine. The lines are not trimmed, so an
        /// id with a leading space never matches. The signature must then verify over
        /// CombineLicenseData(licensee, machines). Each failure throws, and Form1_Load turns that
        /// into limited mode.
        /// </summary>
        private void ValidateLicense()
        {
            string machineName = this.GetMachineName().ToUpperInvariant();
            string boardSerial = this.GetBoardSerial().ToUpperInvariant();
            if (!File.Exists(Phrases.Strings.cQ()))
            {
                throw new Exception(Phrases.Strings.cq());
            }

            string[] lines = File.ReadAllLines(
                Phrases.Strings.cQ(),
                new UTF8Encoding(false));

            if (lines.Length != 3)
            {
                throw new Exception(String.Format(Phrases.Strings.cR(), lines.Length));
            }

            string licensee = lines[0];
            string machines = lines[1];
            string signature = lines[2];
            string[] machineIds = machines.Split(',');

            bool authorized = false;
            foreach (string machineId in machineIds)
            {
                if (machineId.ToUpperInvariant() == machineName || machineId.ToUpperInvariant() == boardSerial)
                {
                    authorized = true;
                    break;
                }
            }

            if (!authorized)
            {
                throw new Exception(Phrases.Strings.cr() + machines + Phrases.Strings.cS() + boardSerial);
            }

            string licenseData = this.CombineLicenseData(licensee, machines);
            try
            {
                this.VerifyLicense(licenseData, signature);
            }
            catch (Exception exc)
            {
                // A verification error is rethrown with a prefix, and its message is kept in the
                // new text.
                throw new Exception(Phrases.Strings.cs() + exc.Message);
            }
        }

        /// <summary>
        /// Returns the first non-empty serial number from the WMI query. It never throws: on error
        /// it returns a prefix plus the error message, and with no result it returns
        /// Phrases.Strings.e().
        /// </summary>
        private string GetBoardSerial()
        {
            try
            {
                using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(Phrases.Strings.cT()))
                {
                    using (ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get())
                    {
                        foreach (ManagementBaseObject managementObject in managementObjectCollection)
                        {
                            string serialNumber = managementObject[Phrases.Strings.ct()]?.ToString();
                            if (!string.IsNullOrEmpty(serialNumber))
                            {
                                return serialNumber;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return Phrases.Strings.cU() + ex.Message;
            }

            return Phrases.Strings.e();
        }

        /// <summary>
        /// Signs over the UTF-8 bytes of the combined text; the signature line is also stored in
        /// Signature.
        /// </summary>
        private void VerifyLicense(string licenseData, string signature)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(licenseData);
            this.VerifySignature(bytes, this.Signature = signature);
        }

        /// <summary>
        /// Hashes the data with SHA-256 and checks the RSA signature with PKCS#1 v1.5 padding
        /// against publicKeyXml. A mismatch sets SignatureValid to false and throws; a signature
        /// with non-hex characters makes HexToBytes throw first.
        /// </summary>
        private void VerifySignature(byte[] data, string signatureHex)
        {
            byte[] hash = this.ComputeSha256(data);
            using (RSA rsa = RSA.Create())
            {
                rsa.FromXmlString(this.publicKeyXml);
                byte[] signature = this.HexToBytes(signatureHex);
                this.SignatureValid = rsa.VerifyHash(hash, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

                if (!this.SignatureValid)
                {
                    throw new Exception(Phrases.Strings.cu());
                }
            }
        }

        private byte[] ComputeSha256(byte[] data)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(data);
            }
        }

        /// <summary>
        /// Stores the name in MachineName as well as returning it.
        /// </summary>
        private string GetMachineName()
        {
            return this.MachineName = Environment.MachineName;
        }

        /// <summary>
        /// Must rebuild exactly the text that was signed, the licensee and the machines line joined
        /// by Phrases.Strings.BM(). Any change to the joiner or the order makes every existing
        /// licence fail.
        /// </summary>
        private string CombineLicenseData(string licensee, string machines)
        {
            return licensee + Phrases.Strings.BM() + machines;
        }

        /// <summary>
        /// Checks the bytes of the running entry assembly file. A missing signature file makes
        /// File.ReadAllLines throw, which Form1_Load treats as fatal.
        /// </summary>
        private void VerifyExecutable()
        {
            byte[] executable = File.ReadAllBytes(Assembly.GetEntryAssembly().Location);
            this.VerifyExecutableSignature(executable);
        }

        private void VerifyExecutableSignature(byte[] executable)
        {
            string[] lines = File.ReadAllLines(
                Phrases.Strings.cV(),
                new UTF8Encoding(false));

            // The file must have exactly two lines; only the second, the hex signature, is used.
            if (lines.Length != 2)
            {
                throw new Exception(String.Format(Phrases.Strings.cv(), lines.Length));
            }

            string signature = lines[1];
            this.VerifySignature(executable, signature);
        }

        /// <summary>
        /// Turns each pair of hex digits into one byte. For example, "0AFF" gives 0x0A and 0xFF.
        /// Null or empty input gives an empty array, and an odd length throws ArgumentException.
        /// </summary>
        private byte[] HexToBytes(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return new byte[0];
            }

            if (hex.Length % 2 != 0)
            {
                throw new ArgumentException(Phrases.Strings.cW(), Phrases.Strings.cw());
            }

            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            return bytes;
        }

        /// <summary>
        /// Reading this property has a side effect: if the busy mark is more than 10.0 s old, it is
        /// logged and cleared, and false is returned. For example, after SetBusy(true) at t = 0, a
        /// read at 10.5 s clears the mark.
        /// </summary>
        public bool IsBusyNow
        {
            get
            {
                if (!this.BusySince.HasValue)
                {
                    return false;
                }

                if ((DateTime.Now - this.BusySince.Value).TotalSeconds > 10.0)
                {
                    this.Log(Phrases.Strings.cx(), Phrases.Strings.c());
                    this.BusySince = null;
                }

                return this.BusySince.HasValue;
            }
        }

        public void SetBusy(bool busy)
        {
            if (busy)
            {
                this.BusySince = DateTime.Now;
                return;
            }

            this.BusySince = null;
        }

        /// <summary>
        /// Adding a placement removes every other placement within 500.0 of it. Since files load in
        /// name order, a later entry replaces an earlier one nearby; for example, entries 300 apart
        /// leave only the second.
        /// </summary>
        private void AddPlacement(AircraftTrack placement)
        {
            this.Log(Phrases.Strings.cY(), Phrases.Strings.a());
            placement.ShowDetails();
            this.Placements.Add(placement);
            this.RemoveNearbyPlacements(placement);
        }

        private void RemovePlacement(AircraftTrack placement, string reason)
        {
            this.Log(
                Phrases.Strings.cy() + placement.Title + Phrases.Strings.CW() + reason + Phrases.Strings.C(),
                Phrases.Strings.a());
            this.Placements.Remove(placement);
        }

        /// <summary>
        /// FindAll returns a new list, so placements can be removed from Placements while it is
        /// looped over. The placement itself is excluded by reference.
        /// </summary>
        private void RemoveNearbyPlacements(AircraftTrack placement)
        {
            foreach (AircraftTrack other in this.Placements.FindAll(candidate =>
                         !ReferenceEquals(candidate, placement) &&
                         candidate.Position.DistanceTo(placement.Position) < 500.0))
            {
                this.RemovePlacement(other, Phrases.Strings.cZ());
            }
        }

        public void ResetPlacementSearch()
        {
            this.lastSearchPosition = null;
        }

        private void FindNextPlacement()
        {
            if (!this.IsBusyNow && !this.Refreshing && this.Placements.Count > 0)
            {
                // The nearest placement is recomputed only after the aircraft has moved more than
                // 200 m since the last search. ResetPlacementSearch forces a search on the next
                // frame.
                if (this.lastSearchPosition == null ||
                    this.lastSearchPosition.DistanceTo(this.OwnAircraft.Position) > 200.0)
                {
                    this.lastSearchPosition = this.OwnAircraft.Position.Clone();
                    this.NextPlacement = this.Placements
                        .OrderBy(placement => this.DistanceToPlacement(placement))
                        .FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Activates the nearest placement only when the form is not busy or refreshing, the
        /// placement is not the active one and it lies closer than 5000.0 by DistanceTo. The log
        /// prefix depends on whether the placement is already active. SetBusy inside
        /// ActivatePlacement then blocks another switch until the spawn finishes or ten seconds
        /// pass.
        /// </summary>
        private void ActivateNextPlacement()
        {
            if (!this.IsBusyNow &&
                !this.Refreshing &&
                this.NextPlacement != null &&
                !ReferenceEquals(this.NextPlacement, this.activePlacement) &&
                this.NextPlacement.Position.DistanceTo(this.OwnAircraft.Position) < 5000.0)
            {
                this.MarkLogSection();
                string text = (this.NextPlacement.IsActive
                    ? Phrases.Strings.DA()
                    : Phrases.Strings.cz()) + Phrases.Strings.Da();
                this.ActivatePlacement(this.NextPlacement, false, text);
            }
        }

        /// <summary>
        /// Copies a placement's settings into the controls, which fires their change handlers.
        /// Radius, angle and heading must lie inside the control ranges (radius 6 to 30, approach
        /// angle 10 to 40, heading 0 to 359), or NumericUpDown throws. The heading field is set
        /// only for a locked placement.
        /// </summary>
        private void LoadPlacementSettings(AircraftTrack placement)
        {
            this.Log(Phrases.Strings.DB() + placement.Title + Phrases.Strings.Db(), Phrases.Strings.a());
            this.modelComboBox.SelectedValue = placement.Designation;
            this.radiusUpDown.Value = (decimal) placement.Radius;
            this.approachAngleUpDown.Value = (decimal) placement.ApproachAngle;
            this.HeadingEnabled = placement.IsHeadingLocked;
            if (placement.IsHeadingLocked)
            {
                this.lockedHeadingUpDown.Value = (decimal) placement.LockedHeading;
            }

            this.markerComboBox.SelectedValue = placement.Marker;
            this.lightComboBox.SelectedValue = placement.Light;
            this.signalComboBox.SelectedValue = placement.Signal;
        }

        /// <summary>
        /// Copies the control values into the placement; the reverse of LoadPlacementSettings. When
        /// the heading lock is off, the placement keeps its earlier LockedHeading and only the lock
        /// flag is cleared.
        /// </summary>
        public void SavePlacementSettings(AircraftTrack placement)
        {
            this.Log(Phrases.Strings.DC() + placement.Title + Phrases.Strings.aT(), Phrases.Strings.a());
            placement.Designation = this.modelComboBox.SelectedValue.ToString();
            placement.Radius = (double) this.radiusUpDown.Value;
            placement.ApproachAngle = (double) this.approachAngleUpDown.Value;
            placement.IsHeadingLocked = this.HeadingEnabled;
            if (this.HeadingEnabled)
            {
                placement.LockedHeading = (double) this.lockedHeadingUpDown.Value;
            }
            else
            {
                placement.IsHeadingLocked = false;
            }

            placement.Marker = this.markerComboBox.SelectedValue.ToString();
            placement.Light = this.lightComboBox.SelectedValue.ToString();
            placement.Signal = this.signalComboBox.SelectedValue.ToString();
        }

        /// <summary>
        /// Files load in case-insensitive name order, so the order is stable, which matters because
        /// later placements replace nearby earlier ones. The same string names the folder and the
        /// JSON array key inside each file. Any error in listing the folder is logged and ends the
        /// loading, and the placements that were already loaded are kept.
        /// </summary>
        private void LoadPlacements()
        {
            try
            {
                // Only placements with Origin == PlacementOrigin.File are dropped and reloaded from files.
                // Spawned placements created at runtime survive a reload.
                this.Placements.RemoveAll(placement =>
                {
                    if (placement.Origin == PlacementOrigin.File)
                    {
                        placement.ClearManeuver();
                        return true;
                    }

                    return false;
                });

                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Phrases.Strings.Dc());
                this.Log(Phrases.Strings.DD() + path + Phrases.Strings.aP(), Phrases.Strings.a());

                if (Directory.Exists(path))
                {
                    foreach (string file in Directory.EnumerateFiles(path).
                                 OrderBy(fileName =>
                                     fileName, StringComparer.OrdinalIgnoreCase))
                    {
                        this.LoadPlacementFile(file);
                    }
                }
            }
            catch (Exception exc)
            {
                this.Log(Phrases.Strings.Dd() + exc.Message, Phrases.Strings.c());
            }
        }

        /// <summary>
        /// A file that is not valid JSON is skipped as a whole and logged with its line number.
        /// Inside a valid file, an entry that fails to deserialize is logged with its 1-based
        /// position and line and skipped, and the other entries still load. A key that is present
        /// but not an array throws on the cast and is caught by the last catch.
        /// </summary>
        private void LoadPlacementFile(string placementFile)
        {
            this.LogPlainLine();
            this.Log(Phrases.Strings.DE() + placementFile + Phrases.Strings.aP(), Phrases.Strings.a());

            try
            {
                string json = File.ReadAllText(
                    placementFile,
                    Encoding.UTF8);

                JArray jarray = (JArray) JObject.Parse(json)[Phrases.Strings.Dc()];
                if (jarray != null)
                {
                    for (int i = 0; i < jarray.Count; i++)
                    {
                        JToken placementToken = jarray[i];
                        try
                        {
                            AircraftTrack placement = AircraftTrack.FromPlacing(
                                placementToken.ToObject<MarshPlacingJ>(),
                                this);

                            // FromPlacing may return null, and then the entry is skipped without a
                            // message.
                            if (placement != null)
                            {
                                this.AddPlacement(placement);
                            }
                        }
                        catch (JsonSerializationException jsonEx)
                        {
                            IJsonLineInfo lineInfo = placementToken;
                            int lineNumber = lineInfo.HasLineInfo() ? lineInfo.LineNumber : 0;
                            this.Log(
                                String.Format(Phrases.Strings.De(), i + 1, lineNumber, jsonEx.Message),
                                Phrases.Strings.c());
                        }
                    }
                }
                else
                {
                    this.Log(Phrases.Strings.DF(), Phrases.Strings.a());
                }
            }
            catch (JsonReaderException jsonEx)
            {
                this.Log(String.Format(Phrases.Strings.Df(), jsonEx.LineNumber, jsonEx.Message), Phrases.Strings.c());
            }
            catch (Exception exc)
            {
                this.Log(Phrases.Strings.DG() + exc.Message, Phrases.Strings.c());
            }
        }

        /// <summary>
        /// Searches the combo's own data list. The text must match exactly, case included, and null
        /// is returned when nothing matches. The other lookups below work the same way on their own
        /// lists.
        /// </summary>
        public string GetModelIdByName(string modelName)
        {
            ComboItemMarshaller item =
                ((List<ComboItemMarshaller>) this.modelComboBox.DataSource).FirstOrDefault(entry =>
                    entry.Text == modelName);
            return item?.ModelID;
        }

        public string GetModelNameById(string modelId)
        {
            ComboItemMarshaller item =
                ((List<ComboItemMarshaller>) this.modelComboBox.DataSource).FirstOrDefault(entry =>
                    entry.ModelID == modelId);
            return item?.Text;
        }

        public string GetMarkerIdByName(string markerName)
        {
            ComboItemMarker item =
                ((List<ComboItemMarker>) this.markerComboBox.DataSource).FirstOrDefault(entry =>
                    entry.Text == markerName);
            return item?.MarkerID;
        }

        public string GetLightIdByName(string lightName)
        {
            ComboItemLight item =
                ((List<ComboItemLight>) this.lightComboBox.DataSource).FirstOrDefault(entry =>
                    entry.Text == lightName);
            return item?.LightID;
        }

        public string GetSignalIdByName(string signalName)
        {
            ComboItemSignal item =
                ((List<ComboItemSignal>) this.signalComboBox.DataSource).FirstOrDefault(entry =>
                    entry.Text == signalName);
            return item?.SignalID;
        }

        public string GetMarkerNameById(string markerId)
        {
            ComboItemMarker item =
                ((List<ComboItemMarker>) this.markerComboBox.DataSource).FirstOrDefault(entry =>
                    entry.MarkerID == markerId);
            return item?.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout generated by the Windows Forms designer. The constructor overrides some of these
        /// values afterwards, such as the radius range and the window size.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            this.distanceTextBox = new System.Windows.Forms.TextBox();
            this.distanceLabel = new System.Windows.Forms.Label();
            this.heightLabel = new System.Windows.Forms.Label();
            this.heightTextBox = new System.Windows.Forms.TextBox();
            this.windDirectionTextBox = new System.Windows.Forms.TextBox();
            this.windDirectionLabel = new System.Windows.Forms.Label();
            this.speedTextBox = new System.Windows.Forms.TextBox();
            this.speedLabel = new System.Windows.Forms.Label();
            this.headingTextBox = new System.Windows.Forms.TextBox();
            this.headingLabel = new System.Windows.Forms.Label();
            this.rollTextBox = new System.Windows.Forms.TextBox();
            this.rollLabel = new System.Windows.Forms.Label();
            this.marshallerHeaderLabel = new System.Windows.Forms.Label();
            this.geometryHeaderLabel = new System.Windows.Forms.Label();
            this.bearingTextBox = new System.Windows.Forms.TextBox();
            this.bearingLabel = new System.Windows.Forms.Label();
            this.approachErrorTextBox = new System.Windows.Forms.TextBox();
            this.approachErrorLabel = new System.Windows.Forms.Label();
            this.animationOffsetTextBox = new System.Windows.Forms.TextBox();
            this.animationOffsetLabel = new System.Windows.Forms.Label();
            this.animationTextBox = new System.Windows.Forms.TextBox();
            this.animationLabel = new System.Windows.Forms.Label();
            this.extraUnitLabel = new System.Windows.Forms.Label();
            this.speedUnitLabel = new System.Windows.Forms.Label();
            this.animationOffsetUnitLabel = new System.Windows.Forms.Label();
            this.windDirectionUnitLabel = new System.Windows.Forms.Label();
            this.headingUnitLabel = new System.Windows.Forms.Label();
            this.bearingUnitLabel = new System.Windows.Forms.Label();
            this.approachErrorUnitLabel = new System.Windows.Forms.Label();
            this.distanceUnitLabel = new System.Windows.Forms.Label();
            this.heightUnitLabel = new System.Windows.Forms.Label();
            this.detailsPanel = new System.Windows.Forms.Panel();
            this.previousTaskLabel = new System.Windows.Forms.Label();
            this.previousTaskTextBox = new System.Windows.Forms.TextBox();
            this.taskHeaderLabel = new System.Windows.Forms.Label();
            this.currentTaskLabel = new System.Windows.Forms.Label();
            this.currentTaskTextBox = new System.Windows.Forms.TextBox();
            this.rollUnitLabel = new System.Windows.Forms.Label();
            this.tasksTextBox = new System.Windows.Forms.TextBox();
            this.tasksLabel = new System.Windows.Forms.Label();
            this.placementsTextBox = new System.Windows.Forms.TextBox();
            this.placementsLabel = new System.Windows.Forms.Label();
            this.spawnButton = new System.Windows.Forms.Button();
            this.simStatusLabel = new System.Windows.Forms.Label();
            this.marshallerStatusLabel = new System.Windows.Forms.Label();
            this.animationStatusLabel = new System.Windows.Forms.Label();
            this.simStatusPanel = new System.Windows.Forms.Panel();
            this.marshallerStatusPanel = new System.Windows.Forms.Panel();
            this.animationStatusPanel = new System.Windows.Forms.Panel();
            this.approachAngleLabel = new System.Windows.Forms.Label();
            this.radiusLabel = new System.Windows.Forms.Label();
            this.approachAngleUnitLabel = new System.Windows.Forms.Label();
            this.radiusUnitLabel = new System.Windows.Forms.Label();
            this.hiddenTextBox = new System.Windows.Forms.TextBox();
            this.cycleButton = new System.Windows.Forms.Button();
            this.onGroundRadioButton = new System.Windows.Forms.RadioButton();
            this.currentAltitudeRadioButton = new System.Windows.Forms.RadioButton();
            this.statusTextBox = new System.Windows.Forms.TextBox();
            this.validatedCheckBox = new System.Windows.Forms.CheckBox();
            this.lockedHeadingUpDown = new System.Windows.Forms.NumericUpDown();
            this.lockedHeadingLabel = new System.Windows.Forms.Label();
            this.headingLockButton = new System.Windows.Forms.Button();
            this.glidePathCheckBox = new System.Windows.Forms.CheckBox();
            this.stepSizeUpDown = new System.Windows.Forms.NumericUpDown();
            this.stepSizeLabel = new System.Windows.Forms.Label();
            this.approachAngleUpDown = new System.Windows.Forms.NumericUpDown();
            this.lockedHeadingUnitLabel = new System.Windows.Forms.Label();
            this.modelComboBox = new System.Windows.Forms.ComboBox();
            this.modelLabel = new System.Windows.Forms.Label();
            this.phaseComboBox = new System.Windows.Forms.ComboBox();
            this.phaseLabel = new System.Windows.Forms.Label();
            this.markerComboBox = new System.Windows.Forms.ComboBox();
            this.markerLabel = new System.Windows.Forms.Label();
            this.lightComboBox = new System.Windows.Forms.ComboBox();
            this.lightLabel = new System.Windows.Forms.Label();
            this.signalComboBox = new System.Windows.Forms.ComboBox();
            this.signalLabel = new System.Windows.Forms.Label();
            this.missionLabel = new System.Windows.Forms.Label();
            this.missionComboBox = new System.Windows.Forms.ComboBox();
            this.dialogButton = new System.Windows.Forms.Button();
            this.missionStatusTextBox = new System.Windows.Forms.TextBox();
            this.startButton = new System.Windows.Forms.Button();
            this.stopButton = new System.Windows.Forms.Button();
            this.radiusUpDown = new Core.ValidatingNumericUpDown();
            this.detailsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.lockedHeadingUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.stepSizeUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.approachAngleUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.radiusUpDown)).BeginInit();
            this.SuspendLayout();

            this.distanceTextBox.Enabled = false;
            this.distanceTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.distanceTextBox.Location = new System.Drawing.Point(240, 204);
            this.distanceTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.distanceTextBox.Name = Phrases.Strings.DH();
            this.distanceTextBox.Size = new System.Drawing.Size(256, 24);
            this.distanceTextBox.TabIndex = 2;
            this.distanceTextBox.Text = Phrases.Strings.co();
            this.distanceTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.distanceLabel.AutoSize = true;
            this.distanceLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.distanceLabel.Location = new System.Drawing.Point(25, 207);
            this.distanceLabel.Name = Phrases.Strings.DI();
            this.distanceLabel.Size = new System.Drawing.Size(123, 19);
            this.distanceLabel.TabIndex = 0;
            this.distanceLabel.Text = Phrases.Strings.Di();
            this.distanceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.heightLabel.AutoSize = true;
            this.heightLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.heightLabel.Location = new System.Drawing.Point(25, 235);
            this.heightLabel.Name = Phrases.Strings.DJ();
            this.heightLabel.Size = new System.Drawing.Size(135, 19);
            this.heightLabel.TabIndex = 6;
            this.heightLabel.Text = Phrases.Strings.Dj();
            this.heightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.heightTextBox.Enabled = false;
            this.heightTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.heightTextBox.Location = new System.Drawing.Point(240, 231);
            this.heightTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.heightTextBox.Name = Phrases.Strings.DK();
            this.heightTextBox.Size = new System.Drawing.Size(256, 24);
            this.heightTextBox.TabIndex = 7;
            this.heightTextBox.Text = Phrases.Strings.co();
            this.heightTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.windDirectionTextBox.Enabled = false;
            this.windDirectionTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.windDirectionTextBox.Location = new System.Drawing.Point(240, 5);
            this.windDirectionTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.windDirectionTextBox.Name = Phrases.Strings.Dk();
            this.windDirectionTextBox.Size = new System.Drawing.Size(256, 24);
            this.windDirectionTextBox.TabIndex = 10;
            this.windDirectionTextBox.Text = Phrases.Strings.co();
            this.windDirectionTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.windDirectionLabel.AutoSize = true;
            this.windDirectionLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.windDirectionLabel.Location = new System.Drawing.Point(25, 6);
            this.windDirectionLabel.Name = Phrases.Strings.DL();
            this.windDirectionLabel.Size = new System.Drawing.Size(48, 19);
            this.windDirectionLabel.TabIndex = 11;
            this.windDirectionLabel.Text = Phrases.Strings.Dl();
            this.windDirectionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.speedTextBox.Enabled = false;
            this.speedTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.speedTextBox.Location = new System.Drawing.Point(240, 258);
            this.speedTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.speedTextBox.Name = Phrases.Strings.DM();
            this.speedTextBox.Size = new System.Drawing.Size(256, 24);
            this.speedTextBox.TabIndex = 12;
            this.speedTextBox.Text = Phrases.Strings.co();
            this.speedTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.speedLabel.AutoSize = true;
            this.speedLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.speedLabel.Location = new System.Drawing.Point(25, 258);
            this.speedLabel.Name = Phrases.Strings.Dm();
            this.speedLabel.Size = new System.Drawing.Size(78, 19);
            this.speedLabel.TabIndex = 13;
            this.speedLabel.Text = Phrases.Strings.DN();
            this.speedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.headingTextBox.Enabled = false;
            this.headingTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.headingTextBox.Location = new System.Drawing.Point(240, 286);
            this.headingTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.headingTextBox.Name = Phrases.Strings.Dn();
            this.headingTextBox.Size = new System.Drawing.Size(256, 24);
            this.headingTextBox.TabIndex = 14;
            this.headingTextBox.Text = Phrases.Strings.co();
            this.headingTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.headingLabel.AutoSize = true;
            this.headingLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.headingLabel.Location = new System.Drawing.Point(25, 284);
            this.headingLabel.Name = Phrases.Strings.DO();
            this.headingLabel.Size = new System.Drawing.Size(69, 19);
            this.headingLabel.TabIndex = 15;
            this.headingLabel.Text = Phrases.Strings.Do();
            this.headingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.rollTextBox.Enabled = false;
            this.rollTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.rollTextBox.Location = new System.Drawing.Point(240, 106);
            this.rollTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.rollTextBox.Name = Phrases.Strings.DP();
            this.rollTextBox.Size = new System.Drawing.Size(256, 24);
            this.rollTextBox.TabIndex = 16;
            this.rollTextBox.Text = Phrases.Strings.co();
            this.rollTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.rollLabel.AutoSize = true;
            this.rollLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.rollLabel.Location = new System.Drawing.Point(27, 107);
            this.rollLabel.Name = Phrases.Strings.Dp();
            this.rollLabel.Size = new System.Drawing.Size(50, 19);
            this.rollLabel.TabIndex = 17;
            this.rollLabel.Text = Phrases.Strings.DQ();
            this.rollLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.marshallerHeaderLabel.AutoSize = true;
            this.marshallerHeaderLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.marshallerHeaderLabel.Location = new System.Drawing.Point(27, 86);
            this.marshallerHeaderLabel.Name = Phrases.Strings.Dq();
            this.marshallerHeaderLabel.Size = new System.Drawing.Size(90, 19);
            this.marshallerHeaderLabel.TabIndex = 18;
            this.marshallerHeaderLabel.Text = Phrases.Strings.cf();
            this.marshallerHeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.geometryHeaderLabel.AutoSize = true;
            this.geometryHeaderLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.geometryHeaderLabel.Location = new System.Drawing.Point(27, 185);
            this.geometryHeaderLabel.Name = Phrases.Strings.DR();
            this.geometryHeaderLabel.Size = new System.Drawing.Size(89, 19);
            this.geometryHeaderLabel.TabIndex = 19;
            this.geometryHeaderLabel.Text = Phrases.Strings.Dr();
            this.geometryHeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.bearingTextBox.Enabled = false;
            this.bearingTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.bearingTextBox.Location = new System.Drawing.Point(240, 313);
            this.bearingTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.bearingTextBox.Name = Phrases.Strings.DS();
            this.bearingTextBox.Size = new System.Drawing.Size(256, 24);
            this.bearingTextBox.TabIndex = 20;
            this.bearingTextBox.Text = Phrases.Strings.co();
            this.bearingTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.bearingLabel.AutoSize = true;
            this.bearingLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.bearingLabel.Location = new System.Drawing.Point(25, 313);
            this.bearingLabel.Name = Phrases.Strings.Ds();
            this.bearingLabel.Size = new System.Drawing.Size(127, 19);
            this.bearingLabel.TabIndex = 21;
            this.bearingLabel.Text = Phrases.Strings.DT();
            this.bearingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.approachErrorTextBox.Enabled = false;
            this.approachErrorTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.approachErrorTextBox.Location = new System.Drawing.Point(240, 340);
            this.approachErrorTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.approachErrorTextBox.Name = Phrases.Strings.Dt();
            this.approachErrorTextBox.Size = new System.Drawing.Size(256, 24);
            this.approachErrorTextBox.TabIndex = 22;
            this.approachErrorTextBox.Text = Phrases.Strings.co();
            this.approachErrorTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.approachErrorLabel.AutoSize = true;
            this.approachErrorLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.approachErrorLabel.Location = new System.Drawing.Point(25, 341);
            this.approachErrorLabel.Name = Phrases.Strings.DU();
            this.approachErrorLabel.Size = new System.Drawing.Size(132, 19);
            this.approachErrorLabel.TabIndex = 23;
            this.approachErrorLabel.Text = Phrases.Strings.Du();
            this.approachErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.animationOffsetTextBox.Enabled = false;
            this.animationOffsetTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.animationOffsetTextBox.Location = new System.Drawing.Point(240, 160);
            this.animationOffsetTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.animationOffsetTextBox.Name = Phrases.Strings.DV();
            this.animationOffsetTextBox.Size = new System.Drawing.Size(256, 24);
            this.animationOffsetTextBox.TabIndex = 24;
            this.animationOffsetTextBox.Text = Phrases.Strings.co();
            this.animationOffsetTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.animationOffsetLabel.AutoSize = true;
            this.animationOffsetLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.animationOffsetLabel.Location = new System.Drawing.Point(27, 161);
            this.animationOffsetLabel.Name = Phrases.Strings.Dv();
            this.animationOffsetLabel.Size = new System.Drawing.Size(144, 19);
            this.animationOffsetLabel.TabIndex = 25;
            this.animationOffsetLabel.Text = Phrases.Strings.DW();
            this.animationOffsetLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.animationTextBox.Enabled = false;
            this.animationTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.animationTextBox.Location = new System.Drawing.Point(240, 133);
            this.animationTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.animationTextBox.Name = Phrases.Strings.Dw();
            this.animationTextBox.Size = new System.Drawing.Size(256, 24);
            this.animationTextBox.TabIndex = 26;
            this.animationTextBox.Text = Phrases.Strings.co();
            this.animationTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.animationLabel.AutoSize = true;
            this.animationLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.animationLabel.Location = new System.Drawing.Point(27, 134);
            this.animationLabel.Name = Phrases.Strings.DX();
            this.animationLabel.Size = new System.Drawing.Size(81, 19);
            this.animationLabel.TabIndex = 27;
            this.animationLabel.Text = Phrases.Strings.Dx();
            this.animationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.extraUnitLabel.AutoSize = true;
            this.extraUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.extraUnitLabel.Location = new System.Drawing.Point(620, 146);
            this.extraUnitLabel.Name = Phrases.Strings.DY();
            this.extraUnitLabel.Size = new System.Drawing.Size(18, 17);
            this.extraUnitLabel.TabIndex = 28;
            this.extraUnitLabel.Text = Phrases.Strings.Dy();
            this.extraUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.speedUnitLabel.AutoSize = true;
            this.speedUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.speedUnitLabel.Location = new System.Drawing.Point(501, 260);
            this.speedUnitLabel.Name = Phrases.Strings.DZ();
            this.speedUnitLabel.Size = new System.Drawing.Size(18, 17);
            this.speedUnitLabel.TabIndex = 29;
            this.speedUnitLabel.Text = Phrases.Strings.Dy();
            this.speedUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.animationOffsetUnitLabel.AutoSize = true;
            this.animationOffsetUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.animationOffsetUnitLabel.Location = new System.Drawing.Point(501, 160);
            this.animationOffsetUnitLabel.Name = Phrases.Strings.Dz();
            this.animationOffsetUnitLabel.Size = new System.Drawing.Size(18, 17);
            this.animationOffsetUnitLabel.TabIndex = 30;
            this.animationOffsetUnitLabel.Text = Phrases.Strings.Dy();
            this.animationOffsetUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.windDirectionUnitLabel.AutoSize = true;
            this.windDirectionUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.windDirectionUnitLabel.Location = new System.Drawing.Point(501, 5);
            this.windDirectionUnitLabel.Name = Phrases.Strings.dA();
            this.windDirectionUnitLabel.Size = new System.Drawing.Size(18, 17);
            this.windDirectionUnitLabel.TabIndex = 31;
            this.windDirectionUnitLabel.Text = Phrases.Strings.da();
            this.windDirectionUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.headingUnitLabel.AutoSize = true;
            this.headingUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.headingUnitLabel.Location = new System.Drawing.Point(501, 287);
            this.headingUnitLabel.Name = Phrases.Strings.dB();
            this.headingUnitLabel.Size = new System.Drawing.Size(18, 17);
            this.headingUnitLabel.TabIndex = 33;
            this.headingUnitLabel.Text = Phrases.Strings.da();
            this.headingUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.bearingUnitLabel.AutoSize = true;
            this.bearingUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.bearingUnitLabel.Location = new System.Drawing.Point(501, 315);
            this.bearingUnitLabel.Name = Phrases.Strings.db();
            this.bearingUnitLabel.Size = new System.Drawing.Size(18, 17);
            this.bearingUnitLabel.TabIndex = 34;
            this.bearingUnitLabel.Text = Phrases.Strings.da();
            this.bearingUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.approachErrorUnitLabel.AutoSize = true;
            this.approachErrorUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.approachErrorUnitLabel.Location = new System.Drawing.Point(501, 341);
            this.approachErrorUnitLabel.Name = Phrases.Strings.dC();
            this.approachErrorUnitLabel.Size = new System.Drawing.Size(18, 17);
            this.approachErrorUnitLabel.TabIndex = 35;
            this.approachErrorUnitLabel.Text = Phrases.Strings.da();
            this.approachErrorUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.distanceUnitLabel.AutoSize = true;
            this.distanceUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.distanceUnitLabel.Location = new System.Drawing.Point(501, 206);
            this.distanceUnitLabel.Name = Phrases.Strings.dc();
            this.distanceUnitLabel.Size = new System.Drawing.Size(18, 17);
            this.distanceUnitLabel.TabIndex = 36;
            this.distanceUnitLabel.Text = Phrases.Strings.dD();
            this.distanceUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.heightUnitLabel.AutoSize = true;
            this.heightUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.heightUnitLabel.Location = new System.Drawing.Point(501, 234);
            this.heightUnitLabel.Name = Phrases.Strings.dd();
            this.heightUnitLabel.Size = new System.Drawing.Size(18, 17);
            this.heightUnitLabel.TabIndex = 37;
            this.heightUnitLabel.Text = Phrases.Strings.dD();
            this.heightUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.detailsPanel.Controls.Add(this.previousTaskLabel);
            this.detailsPanel.Controls.Add(this.previousTaskTextBox);
            this.detailsPanel.Controls.Add(this.taskHeaderLabel);
            this.detailsPanel.Controls.Add(this.currentTaskLabel);
            this.detailsPanel.Controls.Add(this.currentTaskTextBox);
            this.detailsPanel.Controls.Add(this.rollUnitLabel);
            this.detailsPanel.Controls.Add(this.tasksTextBox);
            this.detailsPanel.Controls.Add(this.tasksLabel);
            this.detailsPanel.Controls.Add(this.placementsTextBox);
            this.detailsPanel.Controls.Add(this.placementsLabel);
            this.detailsPanel.Controls.Add(this.distanceTextBox);
            this.detailsPanel.Controls.Add(this.heightUnitLabel);
            this.detailsPanel.Controls.Add(this.distanceUnitLabel);
            this.detailsPanel.Controls.Add(this.distanceLabel);
            this.detailsPanel.Controls.Add(this.approachErrorUnitLabel);
            this.detailsPanel.Controls.Add(this.bearingUnitLabel);
            this.detailsPanel.Controls.Add(this.headingUnitLabel);
            this.detailsPanel.Controls.Add(this.heightLabel);
            this.detailsPanel.Controls.Add(this.windDirectionUnitLabel);
            this.detailsPanel.Controls.Add(this.heightTextBox);
            this.detailsPanel.Controls.Add(this.animationOffsetUnitLabel);
            this.detailsPanel.Controls.Add(this.speedUnitLabel);
            this.detailsPanel.Controls.Add(this.extraUnitLabel);
            this.detailsPanel.Controls.Add(this.windDirectionTextBox);
            this.detailsPanel.Controls.Add(this.animationLabel);
            this.detailsPanel.Controls.Add(this.windDirectionLabel);
            this.detailsPanel.Controls.Add(this.animationTextBox);
            this.detailsPanel.Controls.Add(this.speedTextBox);
            this.detailsPanel.Controls.Add(this.animationOffsetLabel);
            this.detailsPanel.Controls.Add(this.speedLabel);
            this.detailsPanel.Controls.Add(this.animationOffsetTextBox);
            this.detailsPanel.Controls.Add(this.headingTextBox);
            this.detailsPanel.Controls.Add(this.approachErrorLabel);
            this.detailsPanel.Controls.Add(this.headingLabel);
            this.detailsPanel.Controls.Add(this.approachErrorTextBox);
            this.detailsPanel.Controls.Add(this.rollTextBox);
            this.detailsPanel.Controls.Add(this.bearingLabel);
            this.detailsPanel.Controls.Add(this.rollLabel);
            this.detailsPanel.Controls.Add(this.bearingTextBox);
            this.detailsPanel.Controls.Add(this.marshallerHeaderLabel);
            this.detailsPanel.Controls.Add(this.geometryHeaderLabel);
            this.detailsPanel.Location = new System.Drawing.Point(0, 596);
            this.detailsPanel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.detailsPanel.Name = Phrases.Strings.dE();
            this.detailsPanel.Size = new System.Drawing.Size(540, 453);
            this.detailsPanel.TabIndex = 38;
            this.detailsPanel.Visible = false;

            this.previousTaskLabel.AutoSize = true;
            this.previousTaskLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.previousTaskLabel.Location = new System.Drawing.Point(27, 414);
            this.previousTaskLabel.Name = Phrases.Strings.de();
            this.previousTaskLabel.Size = new System.Drawing.Size(121, 19);
            this.previousTaskLabel.TabIndex = 80;
            this.previousTaskLabel.Text = Phrases.Strings.dF();
            this.previousTaskLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.previousTaskTextBox.Enabled = false;
            this.previousTaskTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.previousTaskTextBox.Location = new System.Drawing.Point(240, 411);
            this.previousTaskTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.previousTaskTextBox.Name = Phrases.Strings.df();
            this.previousTaskTextBox.Size = new System.Drawing.Size(256, 24);
            this.previousTaskTextBox.TabIndex = 79;
            this.previousTaskTextBox.Text = Phrases.Strings.co();
            this.previousTaskTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.taskHeaderLabel.AutoSize = true;
            this.taskHeaderLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.taskHeaderLabel.Location = new System.Drawing.Point(27, 367);
            this.taskHeaderLabel.Name = Phrases.Strings.dG();
            this.taskHeaderLabel.Size = new System.Drawing.Size(68, 19);
            this.taskHeaderLabel.TabIndex = 78;
            this.taskHeaderLabel.Text = Phrases.Strings.dg();
            this.taskHeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.currentTaskLabel.AutoSize = true;
            this.currentTaskLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.currentTaskLabel.Location = new System.Drawing.Point(25, 389);
            this.currentTaskLabel.Name = Phrases.Strings.dH();
            this.currentTaskLabel.Size = new System.Drawing.Size(132, 19);
            this.currentTaskLabel.TabIndex = 77;
            this.currentTaskLabel.Text = Phrases.Strings.dh();
            this.currentTaskLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.currentTaskTextBox.Enabled = false;
            this.currentTaskTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.currentTaskTextBox.Location = new System.Drawing.Point(240, 384);
            this.currentTaskTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.currentTaskTextBox.Name = Phrases.Strings.dI();
            this.currentTaskTextBox.Size = new System.Drawing.Size(256, 24);
            this.currentTaskTextBox.TabIndex = 43;
            this.currentTaskTextBox.Text = Phrases.Strings.co();
            this.currentTaskTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.rollUnitLabel.AutoSize = true;
            this.rollUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.rollUnitLabel.Location = new System.Drawing.Point(500, 110);
            this.rollUnitLabel.Name = Phrases.Strings.di();
            this.rollUnitLabel.Size = new System.Drawing.Size(18, 17);
            this.rollUnitLabel.TabIndex = 42;
            this.rollUnitLabel.Text = Phrases.Strings.Dy();
            this.rollUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.tasksTextBox.Enabled = false;
            this.tasksTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.tasksTextBox.Location = new System.Drawing.Point(100, 59);
            this.tasksTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tasksTextBox.Name = Phrases.Strings.dJ();
            this.tasksTextBox.Size = new System.Drawing.Size(396, 24);
            this.tasksTextBox.TabIndex = 41;
            this.tasksTextBox.Text = Phrases.Strings.co();
            this.tasksTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.tasksLabel.AutoSize = true;
            this.tasksLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.tasksLabel.Location = new System.Drawing.Point(27, 59);
            this.tasksLabel.Name = Phrases.Strings.dj();
            this.tasksLabel.Size = new System.Drawing.Size(62, 19);
            this.tasksLabel.TabIndex = 40;
            this.tasksLabel.Text = Phrases.Strings.dK();
            this.tasksLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.placementsTextBox.Enabled = false;
            this.placementsTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dg(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.placementsTextBox.Location = new System.Drawing.Point(240, 32);
            this.placementsTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.placementsTextBox.Name = Phrases.Strings.dk();
            this.placementsTextBox.Size = new System.Drawing.Size(256, 24);
            this.placementsTextBox.TabIndex = 39;
            this.placementsTextBox.Text = Phrases.Strings.co();
            this.placementsTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.placementsLabel.AutoSize = true;
            this.placementsLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.placementsLabel.Location = new System.Drawing.Point(27, 32);
            this.placementsLabel.Name = Phrases.Strings.dL();
            this.placementsLabel.Size = new System.Drawing.Size(92, 19);
            this.placementsLabel.TabIndex = 38;
            this.placementsLabel.Text = Phrases.Strings.Dc();
            this.placementsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.spawnButton.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.spawnButton.Location = new System.Drawing.Point(13, 106);
            this.spawnButton.Margin = new System.Windows.Forms.Padding(4);
            this.spawnButton.Name = Phrases.Strings.dl();
            this.spawnButton.Size = new System.Drawing.Size(87, 28);
            this.spawnButton.TabIndex = 38;
            this.spawnButton.Text = Phrases.Strings.dM();
            this.spawnButton.UseVisualStyleBackColor = true;
            this.spawnButton.Click += new System.EventHandler(this.ButtonPressed_SpawnMarshaller);

            this.simStatusLabel.AutoSize = true;
            this.simStatusLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.simStatusLabel.Location = new System.Drawing.Point(20, 11);
            this.simStatusLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.simStatusLabel.Name = Phrases.Strings.dm();
            this.simStatusLabel.Size = new System.Drawing.Size(141, 19);
            this.simStatusLabel.TabIndex = 0;
            this.simStatusLabel.Text = Phrases.Strings.dN();
            this.simStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.marshallerStatusLabel.AutoSize = true;
            this.marshallerStatusLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.marshallerStatusLabel.Location = new System.Drawing.Point(20, 42);
            this.marshallerStatusLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.marshallerStatusLabel.Name = Phrases.Strings.dn();
            this.marshallerStatusLabel.Size = new System.Drawing.Size(90, 19);
            this.marshallerStatusLabel.TabIndex = 40;
            this.marshallerStatusLabel.Text = Phrases.Strings.cf();

            this.animationStatusLabel.AutoSize = true;
            this.animationStatusLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.animationStatusLabel.Location = new System.Drawing.Point(20, 74);
            this.animationStatusLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.animationStatusLabel.Name = Phrases.Strings.dO();
            this.animationStatusLabel.Size = new System.Drawing.Size(98, 19);
            this.animationStatusLabel.TabIndex = 41;
            this.animationStatusLabel.Text = Phrases.Strings.@do();

            this.simStatusPanel.BackColor = System.Drawing.Color.Tomato;
            this.simStatusPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.simStatusPanel.Location = new System.Drawing.Point(240, 7);
            this.simStatusPanel.Margin = new System.Windows.Forms.Padding(5);
            this.simStatusPanel.Name = Phrases.Strings.dP();
            this.simStatusPanel.Size = new System.Drawing.Size(26, 24);
            this.simStatusPanel.TabIndex = 42;

            this.marshallerStatusPanel.BackColor = System.Drawing.Color.Tomato;
            this.marshallerStatusPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.marshallerStatusPanel.Location = new System.Drawing.Point(240, 39);
            this.marshallerStatusPanel.Margin = new System.Windows.Forms.Padding(5);
            this.marshallerStatusPanel.Name = Phrases.Strings.dp();
            this.marshallerStatusPanel.Size = new System.Drawing.Size(26, 24);
            this.marshallerStatusPanel.TabIndex = 43;

            this.animationStatusPanel.BackColor = System.Drawing.Color.Tomato;
            this.animationStatusPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.animationStatusPanel.Location = new System.Drawing.Point(240, 71);
            this.animationStatusPanel.Margin = new System.Windows.Forms.Padding(5);
            this.animationStatusPanel.Name = Phrases.Strings.dQ();
            this.animationStatusPanel.Size = new System.Drawing.Size(26, 24);
            this.animationStatusPanel.TabIndex = 44;

            this.approachAngleLabel.AutoSize = true;
            this.approachAngleLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.approachAngleLabel.Location = new System.Drawing.Point(20, 251);
            this.approachAngleLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.approachAngleLabel.Name = Phrases.Strings.dq();
            this.approachAngleLabel.Size = new System.Drawing.Size(132, 19);
            this.approachAngleLabel.TabIndex = 45;
            this.approachAngleLabel.Text = Phrases.Strings.dR();
            this.approachAngleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.radiusLabel.AutoSize = true;
            this.radiusLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.radiusLabel.Location = new System.Drawing.Point(20, 183);
            this.radiusLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.radiusLabel.Name = Phrases.Strings.dr();
            this.radiusLabel.Size = new System.Drawing.Size(63, 19);
            this.radiusLabel.TabIndex = 46;
            this.radiusLabel.Text = Phrases.Strings.dS();
            this.radiusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.approachAngleUnitLabel.AutoSize = true;
            this.approachAngleUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.approachAngleUnitLabel.Location = new System.Drawing.Point(320, 249);
            this.approachAngleUnitLabel.Name = Phrases.Strings.ds();
            this.approachAngleUnitLabel.Size = new System.Drawing.Size(16, 19);
            this.approachAngleUnitLabel.TabIndex = 49;
            this.approachAngleUnitLabel.Text = Phrases.Strings.da();
            this.approachAngleUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.radiusUnitLabel.AutoSize = true;
            this.radiusUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.radiusUnitLabel.Location = new System.Drawing.Point(320, 182);
            this.radiusUnitLabel.Name = Phrases.Strings.dT();
            this.radiusUnitLabel.Size = new System.Drawing.Size(23, 19);
            this.radiusUnitLabel.TabIndex = 50;
            this.radiusUnitLabel.Text = Phrases.Strings.dD();
            this.radiusUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.hiddenTextBox.Location = new System.Drawing.Point(27, 834);
            this.hiddenTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.hiddenTextBox.Name = Phrases.Strings.dt();
            this.hiddenTextBox.Size = new System.Drawing.Size(0, 22);
            this.hiddenTextBox.TabIndex = 0;

            this.cycleButton.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.cycleButton.Location = new System.Drawing.Point(360, 106);
            this.cycleButton.Margin = new System.Windows.Forms.Padding(4);
            this.cycleButton.Name = Phrases.Strings.dU();
            this.cycleButton.Size = new System.Drawing.Size(87, 28);
            this.cycleButton.TabIndex = 51;
            this.cycleButton.Text = Phrases.Strings.du();
            this.cycleButton.UseVisualStyleBackColor = true;
            this.cycleButton.Click += new System.EventHandler(this.ButtonPressed_CycleMarshaler);

            this.onGroundRadioButton.AutoSize = true;
            this.onGroundRadioButton.Checked = true;
            this.onGroundRadioButton.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.onGroundRadioButton.Location = new System.Drawing.Point(113, 106);
            this.onGroundRadioButton.Margin = new System.Windows.Forms.Padding(4);
            this.onGroundRadioButton.Name = Phrases.Strings.dV();
            this.onGroundRadioButton.Size = new System.Drawing.Size(89, 23);
            this.onGroundRadioButton.TabIndex = 52;
            this.onGroundRadioButton.TabStop = true;
            this.onGroundRadioButton.Text = Phrases.Strings.dv();
            this.onGroundRadioButton.UseVisualStyleBackColor = true;

            this.currentAltitudeRadioButton.AutoSize = true;
            this.currentAltitudeRadioButton.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.currentAltitudeRadioButton.Location = new System.Drawing.Point(213, 106);
            this.currentAltitudeRadioButton.Margin = new System.Windows.Forms.Padding(4);
            this.currentAltitudeRadioButton.Name = Phrases.Strings.dW();
            this.currentAltitudeRadioButton.Size = new System.Drawing.Size(121, 23);
            this.currentAltitudeRadioButton.TabIndex = 53;
            this.currentAltitudeRadioButton.Text = Phrases.Strings.dw();
            this.currentAltitudeRadioButton.UseVisualStyleBackColor = true;

            this.statusTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.statusTextBox.Location = new System.Drawing.Point(20, 460);
            this.statusTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.statusTextBox.Name = Phrases.Strings.dX();
            this.statusTextBox.ReadOnly = true;
            this.statusTextBox.Size = new System.Drawing.Size(425, 26);
            this.statusTextBox.TabIndex = 54;

            this.validatedCheckBox.AutoSize = true;
            this.validatedCheckBox.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.validatedCheckBox.Location = new System.Drawing.Point(287, 71);
            this.validatedCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.validatedCheckBox.Name = Phrases.Strings.dx();
            this.validatedCheckBox.Size = new System.Drawing.Size(112, 26);
            this.validatedCheckBox.TabIndex = 55;
            this.validatedCheckBox.Text = Phrases.Strings.dY();
            this.validatedCheckBox.UseVisualStyleBackColor = true;

            this.lockedHeadingUpDown.Enabled = false;
            this.lockedHeadingUpDown.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lockedHeadingUpDown.Location = new System.Drawing.Point(240, 212);
            this.lockedHeadingUpDown.Margin = new System.Windows.Forms.Padding(4);
            this.lockedHeadingUpDown.Maximum = new decimal(new int[] {359, 0, 0, 0});
            this.lockedHeadingUpDown.Name = Phrases.Strings.dy();
            this.lockedHeadingUpDown.Size = new System.Drawing.Size(73, 26);
            this.lockedHeadingUpDown.TabIndex = 56;

            this.lockedHeadingLabel.AutoSize = true;
            this.lockedHeadingLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lockedHeadingLabel.Location = new System.Drawing.Point(20, 218);
            this.lockedHeadingLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.lockedHeadingLabel.Name = Phrases.Strings.dZ();
            this.lockedHeadingLabel.Size = new System.Drawing.Size(73, 19);
            this.lockedHeadingLabel.TabIndex = 57;
            this.lockedHeadingLabel.Text = Phrases.Strings.Do();
            this.lockedHeadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.headingLockButton.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.headingLockButton.Location = new System.Drawing.Point(360, 212);
            this.headingLockButton.Margin = new System.Windows.Forms.Padding(4);
            this.headingLockButton.Name = Phrases.Strings.dz();
            this.headingLockButton.Size = new System.Drawing.Size(87, 28);
            this.headingLockButton.TabIndex = 58;
            this.headingLockButton.Text = Phrases.Strings.cI();
            this.headingLockButton.UseVisualStyleBackColor = true;
            this.headingLockButton.Click += new System.EventHandler(this.ButtonPressed_ToggleHeading);

            this.glidePathCheckBox.AutoSize = true;
            this.glidePathCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.glidePathCheckBox.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.glidePathCheckBox.Location = new System.Drawing.Point(20, 391);
            this.glidePathCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.glidePathCheckBox.Name = Phrases.Strings.EA();
            this.glidePathCheckBox.Size = new System.Drawing.Size(76, 26);
            this.glidePathCheckBox.TabIndex = 59;
            this.glidePathCheckBox.Text = Phrases.Strings.Ea();
            this.glidePathCheckBox.UseVisualStyleBackColor = true;

            this.stepSizeUpDown.Enabled = false;
            this.stepSizeUpDown.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.stepSizeUpDown.Location = new System.Drawing.Point(240, 390);
            this.stepSizeUpDown.Margin = new System.Windows.Forms.Padding(4);
            this.stepSizeUpDown.Maximum = new decimal(new int[] {5, 0, 0, 0});
            this.stepSizeUpDown.Minimum = new decimal(new int[] {1, 0, 0, 0});
            this.stepSizeUpDown.Name = Phrases.Strings.EB();
            this.stepSizeUpDown.Size = new System.Drawing.Size(73, 26);
            this.stepSizeUpDown.TabIndex = 60;
            this.stepSizeUpDown.Value = new decimal(new int[] {3, 0, 0, 0});
            this.stepSizeUpDown.ValueChanged += new System.EventHandler(this.StepSizeChanged);

            this.stepSizeLabel.AutoSize = true;
            this.stepSizeLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.stepSizeLabel.Location = new System.Drawing.Point(187, 394);
            this.stepSizeLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.stepSizeLabel.Name = Phrases.Strings.Eb();
            this.stepSizeLabel.Size = new System.Drawing.Size(43, 19);
            this.stepSizeLabel.TabIndex = 61;
            this.stepSizeLabel.Text = Phrases.Strings.EC();
            this.stepSizeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.approachAngleUpDown.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.approachAngleUpDown.Location = new System.Drawing.Point(240, 246);
            this.approachAngleUpDown.Margin = new System.Windows.Forms.Padding(4);
            this.approachAngleUpDown.Maximum = new decimal(new int[] {40, 0, 0, 0});
            this.approachAngleUpDown.Minimum = new decimal(new int[] {10, 0, 0, 0});
            this.approachAngleUpDown.Name = Phrases.Strings.Ec();
            this.approachAngleUpDown.Size = new System.Drawing.Size(73, 26);
            this.approachAngleUpDown.TabIndex = 63;
            this.approachAngleUpDown.Value = new decimal(new int[] {12, 0, 0, 0});
            this.approachAngleUpDown.ValueChanged += new System.EventHandler(this.ApproachAngleChanged);

            this.lockedHeadingUnitLabel.AutoSize = true;
            this.lockedHeadingUnitLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lockedHeadingUnitLabel.Location = new System.Drawing.Point(320, 215);
            this.lockedHeadingUnitLabel.Name = Phrases.Strings.ED();
            this.lockedHeadingUnitLabel.Size = new System.Drawing.Size(16, 19);
            this.lockedHeadingUnitLabel.TabIndex = 65;
            this.lockedHeadingUnitLabel.Text = Phrases.Strings.da();
            this.lockedHeadingUnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.modelComboBox.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.modelComboBox.FormattingEnabled = true;
            this.modelComboBox.Location = new System.Drawing.Point(240, 140);
            this.modelComboBox.Margin = new System.Windows.Forms.Padding(4);
            this.modelComboBox.Name = Phrases.Strings.Ed();
            this.modelComboBox.Size = new System.Drawing.Size(152, 27);
            this.modelComboBox.TabIndex = 66;
            this.modelComboBox.SelectedIndexChanged += new System.EventHandler(this.ModelSelected);

            this.modelLabel.AutoSize = true;
            this.modelLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.modelLabel.Location = new System.Drawing.Point(20, 148);
            this.modelLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.modelLabel.Name = Phrases.Strings.EE();
            this.modelLabel.Size = new System.Drawing.Size(87, 19);
            this.modelLabel.TabIndex = 67;
            this.modelLabel.Text = Phrases.Strings.Ee();
            this.modelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.phaseComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.phaseComboBox.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.phaseComboBox.FormattingEnabled = true;
            this.phaseComboBox.Location = new System.Drawing.Point(240, 423);
            this.phaseComboBox.Margin = new System.Windows.Forms.Padding(4);
            this.phaseComboBox.Name = Phrases.Strings.EF();
            this.phaseComboBox.Size = new System.Drawing.Size(152, 27);
            this.phaseComboBox.TabIndex = 68;
            this.phaseComboBox.SelectedIndexChanged += new System.EventHandler(this.PhaseSelected);

            this.phaseLabel.AutoSize = true;
            this.phaseLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.phaseLabel.Location = new System.Drawing.Point(20, 430);
            this.phaseLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.phaseLabel.Name = Phrases.Strings.Ef();
            this.phaseLabel.Size = new System.Drawing.Size(105, 19);
            this.phaseLabel.TabIndex = 69;
            this.phaseLabel.Text = Phrases.Strings.EG();
            this.phaseLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.markerComboBox.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.markerComboBox.FormattingEnabled = true;
            this.markerComboBox.Location = new System.Drawing.Point(240, 281);
            this.markerComboBox.Margin = new System.Windows.Forms.Padding(4);
            this.markerComboBox.Name = Phrases.Strings.Eg();
            this.markerComboBox.Size = new System.Drawing.Size(152, 27);
            this.markerComboBox.TabIndex = 71;
            this.markerComboBox.SelectedIndexChanged += new System.EventHandler(this.MarkerSelected);

            this.markerLabel.AutoSize = true;
            this.markerLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.markerLabel.Location = new System.Drawing.Point(20, 286);
            this.markerLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.markerLabel.Name = Phrases.Strings.EH();
            this.markerLabel.Size = new System.Drawing.Size(63, 19);
            this.markerLabel.TabIndex = 72;
            this.markerLabel.Text = Phrases.Strings.Eh();
            this.markerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.lightComboBox.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lightComboBox.FormattingEnabled = true;
            this.lightComboBox.Location = new System.Drawing.Point(240, 318);
            this.lightComboBox.Margin = new System.Windows.Forms.Padding(4);
            this.lightComboBox.Name = Phrases.Strings.EI();
            this.lightComboBox.Size = new System.Drawing.Size(152, 27);
            this.lightComboBox.TabIndex = 73;
            this.lightComboBox.SelectedIndexChanged += new System.EventHandler(this.LightSelected);

            this.lightLabel.AutoSize = true;
            this.lightLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lightLabel.Location = new System.Drawing.Point(20, 322);
            this.lightLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.lightLabel.Name = Phrases.Strings.Ei();
            this.lightLabel.Size = new System.Drawing.Size(49, 19);
            this.lightLabel.TabIndex = 74;
            this.lightLabel.Text = Phrases.Strings.EJ();
            this.lightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.signalComboBox.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.signalComboBox.FormattingEnabled = true;
            this.signalComboBox.Location = new System.Drawing.Point(240, 354);
            this.signalComboBox.Margin = new System.Windows.Forms.Padding(4);
            this.signalComboBox.Name = Phrases.Strings.Ej();
            this.signalComboBox.Size = new System.Drawing.Size(152, 27);
            this.signalComboBox.TabIndex = 75;
            this.signalComboBox.SelectedIndexChanged += new System.EventHandler(this.SignalSelected);

            this.signalLabel.AutoSize = true;
            this.signalLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.signalLabel.Location = new System.Drawing.Point(20, 359);
            this.signalLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.signalLabel.Name = Phrases.Strings.EK();
            this.signalLabel.Size = new System.Drawing.Size(57, 19);
            this.signalLabel.TabIndex = 76;
            this.signalLabel.Text = Phrases.Strings.Ek();
            this.signalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.missionLabel.AutoSize = true;
            this.missionLabel.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.missionLabel.Location = new System.Drawing.Point(20, 497);
            this.missionLabel.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            this.missionLabel.Name = Phrases.Strings.EL();
            this.missionLabel.Size = new System.Drawing.Size(68, 19);
            this.missionLabel.TabIndex = 78;
            this.missionLabel.Text = Phrases.Strings.dg();
            this.missionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.missionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.missionComboBox.Enabled = false;
            this.missionComboBox.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.missionComboBox.FormattingEnabled = true;
            this.missionComboBox.Location = new System.Drawing.Point(113, 492);
            this.missionComboBox.Margin = new System.Windows.Forms.Padding(4);
            this.missionComboBox.Name = Phrases.Strings.El();
            this.missionComboBox.Size = new System.Drawing.Size(332, 27);
            this.missionComboBox.TabIndex = 79;

            this.dialogButton.Enabled = false;
            this.dialogButton.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.dialogButton.Location = new System.Drawing.Point(167, 527);
            this.dialogButton.Margin = new System.Windows.Forms.Padding(4);
            this.dialogButton.Name = Phrases.Strings.EM();
            this.dialogButton.Size = new System.Drawing.Size(278, 32);
            this.dialogButton.TabIndex = 80;
            this.dialogButton.Text = Phrases.Strings.cJ();
            this.dialogButton.UseVisualStyleBackColor = true;
            this.dialogButton.Click += new System.EventHandler(this.ButtonPressed_Dialog);

            this.missionStatusTextBox.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.missionStatusTextBox.Location = new System.Drawing.Point(20, 566);
            this.missionStatusTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.missionStatusTextBox.Name = Phrases.Strings.Em();
            this.missionStatusTextBox.ReadOnly = true;
            this.missionStatusTextBox.Size = new System.Drawing.Size(425, 26);
            this.missionStatusTextBox.TabIndex = 81;

            this.startButton.Enabled = false;
            this.startButton.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.startButton.Location = new System.Drawing.Point(13, 527);
            this.startButton.Margin = new System.Windows.Forms.Padding(4);
            this.startButton.Name = Phrases.Strings.EN();
            this.startButton.Size = new System.Drawing.Size(73, 32);
            this.startButton.TabIndex = 82;
            this.startButton.Text = Phrases.Strings.En();
            this.startButton.UseVisualStyleBackColor = true;
            this.startButton.Click += new System.EventHandler(this.ButtonPressed_Start);

            this.stopButton.Enabled = false;
            this.stopButton.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.stopButton.Location = new System.Drawing.Point(93, 527);
            this.stopButton.Margin = new System.Windows.Forms.Padding(4);
            this.stopButton.Name = Phrases.Strings.EO();
            this.stopButton.Size = new System.Drawing.Size(73, 32);
            this.stopButton.TabIndex = 83;
            this.stopButton.Text = Phrases.Strings.Eo();
            this.stopButton.UseVisualStyleBackColor = true;
            this.stopButton.Click += new System.EventHandler(this.ButtonPressed_Stop);

            this.radiusUpDown.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.radiusUpDown.Location = new System.Drawing.Point(240, 177);
            this.radiusUpDown.Margin = new System.Windows.Forms.Padding(4);
            this.radiusUpDown.Maximum = new decimal(new int[] {40, 0, 0, 0});
            this.radiusUpDown.Minimum = new decimal(new int[] {8, 0, 0, 0});
            this.radiusUpDown.Name = Phrases.Strings.EP();
            this.radiusUpDown.Size = new System.Drawing.Size(73, 26);
            this.radiusUpDown.TabIndex = 62;
            this.radiusUpDown.Value = new decimal(new int[] {8, 0, 0, 0});

            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1036, 1122);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.missionStatusTextBox);
            this.Controls.Add(this.dialogButton);
            this.Controls.Add(this.missionComboBox);
            this.Controls.Add(this.missionLabel);
            this.Controls.Add(this.signalLabel);
            this.Controls.Add(this.signalComboBox);
            this.Controls.Add(this.lightLabel);
            this.Controls.Add(this.lightComboBox);
            this.Controls.Add(this.markerLabel);
            this.Controls.Add(this.markerComboBox);
            this.Controls.Add(this.phaseLabel);
            this.Controls.Add(this.phaseComboBox);
            this.Controls.Add(this.modelLabel);
            this.Controls.Add(this.modelComboBox);
            this.Controls.Add(this.lockedHeadingUnitLabel);
            this.Controls.Add(this.approachAngleUpDown);
            this.Controls.Add(this.radiusUpDown);
            this.Controls.Add(this.stepSizeLabel);
            this.Controls.Add(this.stepSizeUpDown);
            this.Controls.Add(this.glidePathCheckBox);
            this.Controls.Add(this.headingLockButton);
            this.Controls.Add(this.lockedHeadingLabel);
            this.Controls.Add(this.lockedHeadingUpDown);
            this.Controls.Add(this.validatedCheckBox);
            this.Controls.Add(this.statusTextBox);
            this.Controls.Add(this.currentAltitudeRadioButton);
            this.Controls.Add(this.onGroundRadioButton);
            this.Controls.Add(this.cycleButton);
            this.Controls.Add(this.spawnButton);
            this.Controls.Add(this.hiddenTextBox);
            this.Controls.Add(this.radiusUnitLabel);
            this.Controls.Add(this.approachAngleUnitLabel);
            this.Controls.Add(this.radiusLabel);
            this.Controls.Add(this.approachAngleLabel);
            this.Controls.Add(this.animationStatusPanel);
            this.Controls.Add(this.marshallerStatusPanel);
            this.Controls.Add(this.simStatusPanel);
            this.Controls.Add(this.animationStatusLabel);
            this.Controls.Add(this.marshallerStatusLabel);
            this.Controls.Add(this.simStatusLabel);
            this.Controls.Add(this.detailsPanel);
            this.Icon = ((System.Drawing.Icon) (resources.GetObject(Phrases.Strings.Ep())));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = Phrases.Strings.EQ();
            this.Text = Phrases.Strings.Eq();
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.detailsPanel.ResumeLayout(false);
            this.detailsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.lockedHeadingUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.stepSizeUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.approachAngleUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.radiusUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Distance from the aircraft to a spot, used to sort an airport's spots nearest first.
        /// </summary>
        private double DistanceToProfile(AircraftProfile spot)
        {
            return this.OwnAircraft.Position.DistanceTo(spot.Position);
        }

        /// <summary>
        /// Distance from a placement to the aircraft, used to choose the nearest placement.
        /// </summary>
        private double DistanceToPlacement(AircraftTrack placement)
        {
            return placement.Position.DistanceTo(this.OwnAircraft.Position);
        }

        /// <summary>
        /// Ids of the data definitions registered in OnRecvOpen. Each value must stay distinct
        /// within one session, because SimConnect keys both the definitions and the struct
        /// registrations by it.
        /// </summary>
        public enum DataDefinition
        {
            PrimaryState = 0,
            SecondaryState = 1,
            PositionState = 2,
            PositionStateAlt = 3,
            FacilityDefinition = 4,
            InitPositionDefinition = 5,
            HeadingDefinition = 6,
        }

        private enum ReadinessState
        {
            Ready = 0,
            NotReady = 1,
        }

        /// <summary>
        /// Pack = 1 matches SimConnect's packed data with no padding. The eight doubles must stay
        /// in the order of the SecondaryState registration.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PlaneState
        {
            public double Latitude;
            public double Longitude;
            public double Animation;
            public double AnimationOffset;
            public double Pitch;
            public double StepSize;
            public double PanelVisible;
            public double RollOffset;
        }

        /// <summary>
        /// Filled from the four PositionState entries in order: three position values, then the
        /// heading variable.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GroundPosition
        {
            public double Latitude;
            public double Longitude;
            public double Altitude;
            public double Heading;
        }

        /// <summary>
        /// Receives the AIRPORT records of facility data. Ident is a fixed 8-character string and
        /// is compared with the idents from the airport list.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FacilityRecord
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string Ident;
            public ushort Region;
        }

        /// <summary>
        /// Request ids sent with SimConnect calls and echoed in replies. UserStateRequest marks the
        /// per-frame user data, and FacilityListRequest and FacilityDataRequest filter the search
        /// replies.
        /// </summary>
        public enum RequestId
        {
            UserRequest = 0,
            UserStateRequest = 1,
            ObjectPositionRequest = 2,
            ObjectAltitudeRequest = 3,
            FacilityListRequest = 4,
            FacilityDataRequest = 5,
            AiDefinition = 6,
            AiDelete = 7,
            ExtraRequestA = 8,
            ExtraRequestB = 9,
            ExtraRequestC = 10,
        }

        /// <summary>
        /// Matches the 19 PrimaryState entries in order: thirteen doubles, three INT32 values, one
        /// more double, then two 64-character strings. Adding, removing or moving a field here
        /// needs the same change in OnRecvOpen.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FullState
        {
            public double Latitude;
            public double Longitude;
            public double Altitude;
            public double AltitudeAboveGround;
            public double Bank;
            public double Speed;
            public double Heading;
            public double ReferenceHeading;
            public double WindDirection;
            public double WindSpeed;
            public double GroundSpeed;
            public double VerticalSpeed;
            public double Airspeed;
            public int OnGround;
            public int EngineRunning;
            public int Ready;
            public double ZuluTime;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Title;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string ModelName;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct LocationRecord
        {
            public double Latitude;
            public double Longitude;
            public double Altitude;
            public double Heading;
        }

        /// <summary>
        /// Receives the HELIPAD records of facility data, each turned into one waypoint by
        /// OnRecvFacilityData.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AirportPoint
        {
            public double Latitude;
            public double Longitude;
            public double Altitude;
        }

        /// <summary>
        /// The single FLOAT64 of HeadingDefinition.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HeadingValue
        {
            public double Heading;
        }
    }
}
