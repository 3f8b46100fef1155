/*
 * Runs the main window of a SimConnect client that follows the user aircraft and spawns a placed
 * object, such as a marshaller with a marker, light and signal, either at the aircraft or at the
 * nearest helipad of a nearby airport. A one-second timer retries the connection until it
 * succeeds. When the connection opens, its handler registers the data and facility definitions and
 * asks for the user aircraft on every visual frame. Each frame updates FlightModel, drops the
 * active object when it is too far away, drives guidance, sends at most one queued request from
 * the shared request list and may activate the nearest stored placement. Placements come from JSON
 * files and from the Place button, and the controls' values are copied into and out of each
 * placement. At load time an executable signature check and a license check run first; the license
 * result gates most controls.
 */
using Core;
using Maneuvers;
using Microsoft.FlightSimulator.SimConnect;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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
using Strings = StringCatalog.Strings;

namespace IxveRia
{
    /// <summary>
    /// All connection, request and placement state lives here. SimConnect messages are pumped from
    /// WndProc, so every Sim_On handler runs on the window's message thread, in turn with the UI
    /// events.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Ids of the data and facility definitions registered in Sim_OnRecvOpen. SimConnect keys
        /// each definition by this number, so the values must stay distinct.
        /// </summary>
        public enum DataDefinitionId
        {
            AircraftDefinition = 0,
            PlacementDefinition = 1,
            PositionDefinition = 2,
            LocationDefinition = 3,
            FacilityDefinition = 4,
            InitPositionDefinition = 5,
            DistanceDefinition = 6
        }

        /// <summary>
        /// Request ids passed to SimConnect. Incoming data is routed by comparing them with
        /// dwRequestID or UserRequestId: Initial is the per-frame user aircraft stream, Airport the
        /// facility list, and Facility the per-airport facility data.
        /// </summary>
        public enum RequestId
        {
            Default = 0,
            Initial = 1,
            Aircraft = 2,
            Object = 3,
            Airport = 4,
            Facility = 5,
            Status = 6,
            Position = 7,
            Light = 8,
            Signal = 9,
            Marker = 10
        }

        /// <summary>
        /// Result of CurrentSimState, taken from FlightModel.IsRunning. It decides whether Place
        /// spawns at the aircraft or searches nearby airports.
        /// </summary>
        private enum SimState
        {
            Running = 0,
            Stopped = 1
        }

        /// <summary>
        /// Receives AircraftDefinition data. SimConnect fills it byte for byte, so the fields must
        /// match, in order and type, the fourteen AddToDataDefinition calls in Sim_OnRecvOpen:
        /// eleven FLOAT64 values then three INT32, packed with no padding, which makes 88 + 12 =
        /// 100 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AircraftData
        {
            public double Latitude;
            public double LatitudeDelta;
            public double Longitude;
            public double LongitudeDelta;
            public double Altitude;
            public double AltitudeDelta;
            public double Pitch;
            public double Bank;
            public double Heading;
            public double HeadingDelta;
            public double GroundSpeed;
            public int ParkingState;
            public int OnGround;
            public int Flags;
        }

        /// <summary>
        /// Matches the eight FLOAT64 entries added to PlacementDefinition, 64 bytes in all. Any
        /// field added here needs an AddToDataDefinition call at the same position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PlacementData
        {
            public double Latitude;
            public double Longitude;
            public double Animation;
            public double AnimationOffset;
            public double Bank;
            public double StepSize;
            public double DetailsVisible;
            public double LateralOffset;
        }

        /// <summary>
        /// Four doubles (32 bytes). Sim_OnRecvOpen registers this struct for LocationDefinition,
        /// not PositionDefinition, so a change to this layout changes how LocationDefinition data
        /// is read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PositionData
        {
            public double Latitude;
            public double Longitude;
            public double Altitude;
            public double Heading;
        }

        /// <summary>
        /// Same four-double layout as PositionData. It is registered for PositionDefinition, so
        /// both structs must keep identical field order for either definition to decode correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct LocationData
        {
            public double Latitude;
            public double Longitude;
            public double Altitude;
            public double Heading;
        }

        /// <summary>
        /// Registered for helipad facility data. Each helipad record received during a Facility
        /// request arrives as these three doubles and becomes one SpotEntry in
        /// Sim_OnRecvFacilityData.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FacilityPosition
        {
            public double Latitude;
            public double Longitude;
            public double Altitude;
        }

        /// <summary>
        /// Registered for airport facility data. Ident is marshalled from a fixed 8-character field
        /// and Flags follows with no padding. Sim_OnRecvFacilityData uses Ident to decide which
        /// nearby airport the following helipad records belong to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FacilityIdentStruct
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string Ident;
            public ushort Flags;
        }

        /// <summary>
        /// Single FLOAT64 matching the one entry of DistanceDefinition.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DistanceValue
        {
            public double Distance;
        }

        /// <summary>
        /// Window message id handed to the SimConnect constructor. WndProc pumps SimConnect only
        /// when this message arrives. 1026 is WM_USER (1024) plus 2.
        /// </summary>
        private const int WM_USER_SIMCONNECT = 1026;

        /// <summary>
        /// Null until Connect succeeds and again after Disconnect. CreateAiObject and
        /// RemoveAiObject check for null before calling it.
        /// </summary>
        public SimConnect Connection;
        private System.Windows.Forms.Timer connectTimer;
        /// <summary>
        /// Set as soon as the SimConnect constructor returns, before the open event. It stops the
        /// timer's retries and lets WndProc pump messages.
        /// </summary>
        private bool connected;
        /// <summary>
        /// Set by SetActiveRequest. FindSimObject sends frames that match its data request id and
        /// object id to it.
        /// </summary>
        private DataRequest activeRequest;
        /// <summary>
        /// The spawned object currently followed. RemoveActiveAircraft and Disconnect clear it, and
        /// most per-frame work and many controls depend on it being non-null.
        /// </summary>
        public AircraftSession ActiveAircraft;
        public FlightModel FlightModel;
        public MarkerTracker Sequencer;
        public bool HeadingLocked;
        public Phase LastPhase;
        /// <summary>
        /// Guards HandleAircraftData against re-entry. A frame that arrives while it is true only
        /// increments skippedFrames.
        /// </summary>
        public bool Processing;
        /// <summary>
        /// Counts frames dropped because the previous frame was still being processed. It wraps to
        /// 0 after uint.MaxValue instead of overflowing.
        /// </summary>
        private uint skippedFrames;
        public bool SignatureValid;
        public MarkerPlacement DefaultPlacement;
        /// <summary>
        /// True only while RefreshDetails runs, so CheckAutoPlacement does not activate a placement
        /// while the list is being rebuilt.
        /// </summary>
        private bool refreshing;
        /// <summary>
        /// Window size before Ctrl+D enlarged it, restored when the details panel is hidden again.
        /// </summary>
        private int savedWidth;
        private int savedHeight;
        public Navigator Navigator;
        /// <summary>
        /// Number of facility data requests still waiting for their end message. The nearest spot
        /// is chosen when this reaches zero.
        /// </summary>
        private long pendingFacilityRequests;
        /// <summary>
        /// Keeps the Place button disabled while an airport search is under way. PlaceAtAirport and
        /// Disconnect clear it.
        /// </summary>
        private bool airportSearchRunning;
        /// <summary>
        /// Rebuilt when the first page of an airport list arrives. Holds the airports within 5000
        /// of the aircraft and collects their helipad spots.
        /// </summary>
        private List<ItemCollection> nearbyAirports;
        /// <summary>
        /// Airport whose helipad records are arriving now. An airport ident record sets it, and
        /// each facility data end message clears it.
        /// </summary>
        private ItemCollection currentAirport;
        /// <summary>
        /// Number of airport list pages seen so far, compared with dwOutOf to detect the last page.
        /// </summary>
        private long airportListPages;
        public bool Validated;
        /// <summary>
        /// Aircraft position at the last auto-placement check. Null forces a check on the next
        /// frame.
        /// </summary>
        private PlanarPosition lastCheckPosition;
        /// <summary>
        /// Set true by StartPlacement. While true, CheckAutoPlacement does nothing and
        /// UpdateGuidance does not update the Navigator.
        /// </summary>
        public bool ManualPlacement;

        /// <summary>
        /// Overwritten with the license file's signature line during VerifyLicense.
        /// </summary>
        public string ExpectedHash = Strings.d();
        /// <summary>
        /// Copied into statusTextBox on every RefreshControls; SetStatusText only stores it.
        /// </summary>
        public string StatusText = Strings.d();
        public string MachineName = Strings.d();
        /// <summary>
        /// Outstanding SimConnect requests. ProcessRequests sends from it, the receive handlers
        /// look entries up by request id, packet id or owner, and AddRequest and RemoveRequest
        /// change it.
        /// </summary>
        private List<RequestBase> requests = new List<RequestBase>();
        /// <summary>
        /// RSA public key in XML form. VerifySignature uses it for both the executable check and
        /// the license check.
        /// </summary>
        private string publicKeyXml = Strings.E();
        /// <summary>
        /// Every known placement: Origin File ones from the placement folder, Spawned ones from
        /// Place. Adding or re-placing one removes any other within 500 of it.
        /// </summary>
        public List<MarkerPlacement> Placements = new List<MarkerPlacement>();
        /// <summary>
        /// Label of the file being loaded, used as the prefix of every load error message.
        /// </summary>
        public string CurrentFile = Strings.d();

        private IContainer components;
        private TextBox distanceTextBox;
        private Label distanceLabel;
        private Label stopDistanceLabel;
        private TextBox stopDistanceTextBox;
        private TextBox bankTextBox;
        private Label bankLabel;
        private TextBox throttleTextBox;
        private Label throttleLabel;
        private TextBox headingTextBox;
        private Label headingLabel;
        private TextBox progressTextBox;
        private Label progressLabel;
        private Label aircraftHeaderLabel;
        private Label marshallerHeaderLabel;
        private TextBox lateralAngleTextBox;
        private Label lateralAngleLabel;
        private TextBox bearingTextBox;
        private Label bearingLabel;
        private TextBox completionTextBox;
        private Label completionLabel;
        private TextBox stageTextBox;
        private Label stageLabel;
        private Label extraPercentUnitLabel;
        private Label throttleUnitLabel;
        private Label completionUnitLabel;
        private Label bankUnitLabel;
        private Label headingUnitLabel;
        private Label lateralAngleUnitLabel;
        private Label bearingUnitLabel;
        private Label distanceUnitLabel;
        private Label stopDistanceUnitLabel;
        private Panel detailsPanel;
        private Label simulatorLabel;
        private Label aircraftLabel;
        private Label readyLabel;
        private Panel simulatorPanel;
        private Panel aircraftPanel;
        private Panel readyPanel;
        private Label angleLabel;
        private Label radiusLabel;
        private Label angleUnitLabel;
        private Label radiusUnitLabel;
        private TextBox focusTextBox;
        private Button placeButton;
        private Button nextSpotButton;
        private RadioButton groundRadioButton;
        private RadioButton heightRadioButton;
        private TextBox statusTextBox;
        private CheckBox validatedCheckBox;
        private NumericUpDown headingUpDown;
        private Label headingValueLabel;
        private Button lockHeadingButton;
        private CheckBox guidanceCheckBox;
        private NumericUpDown stepUpDown;
        private Label stepLabel;
        private CommitNumericUpDown radiusUpDown;
        private NumericUpDown angleUpDown;
        private Label headingValueUnitLabel;
        private ComboBox modelComboBox;
        private Label modelLabel;
        private ComboBox phaseComboBox;
        private Label phaseLabel;
        private Label aircraftStateLabel;
        private Label placementsLabel;
        private TextBox placementsTextBox;
        private TextBox requestsTextBox;
        private Label requestsLabel;
        private Label progressUnitLabel;
        private ComboBox markerComboBox;
        private Label markerLabel;
        private ComboBox lightComboBox;
        private Label lightLabel;
        private ComboBox signalComboBox;
        private Label signalLabel;

        /// <summary>
        /// Builds the controls, then shrinks the window so only the area above detailsPanel shows.
        /// The height formula sets the client height to detailsPanel.Top, e.g. 497 with the layout
        /// below. It then hooks the wheel handlers and fills the four lists.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            Width = 369;
            Height = detailsPanel.Top + (Height - ClientSize.Height);
            // The wheel is handled in code so that each notch moves exactly one Increment and
            // never leaves the range. Each handler marks the event handled to suppress the
            // control's own wheel step.
            stepUpDown.MouseWheel += new MouseEventHandler(StepUpDown_MouseWheel);
            headingUpDown.MouseWheel += new MouseEventHandler(HeadingUpDown_MouseWheel);
            radiusUpDown.MouseWheel += new MouseEventHandler(RadiusUpDown_MouseWheel);
            angleUpDown.MouseWheel += new MouseEventHandler(AngleUpDown_MouseWheel);
            // These ranges replace those set in InitializeComponent: radius becomes 6 to 30 and
            // heading 0 to 359. RadiusScale assumes the 6 to 30 radius range.
            headingUpDown.Minimum = decimal.Zero;
            headingUpDown.Maximum = new decimal(359);
            angleUpDown.Minimum = new decimal(10);
            angleUpDown.Maximum = new decimal(40);
            angleUpDown.Value = new decimal(12);
            radiusUpDown.Minimum = new decimal(6);
            radiusUpDown.Maximum = new decimal(30);
            radiusUpDown.Value = new decimal(8);
            // The lists must be bound before Form1_Load runs, because SavePlacement reads
            // SelectedValue from each of them.
            InitModelList();
            InitMarkerList();
            InitLightList();
            InitSignalList();
        }

        /// <summary>
        /// Binds ten model entries. DisplayMember and ValueMember name the item properties to show
        /// and to return. SelectedValue is set to the same string passed second to the first item,
        /// so that item starts selected. DropDownList stops free typing, so SelectedValue always
        /// comes from one of the items and the ToString callers get a bound value.
        /// </summary>
        private void InitModelList()
        {
            List<ComboItemMarshaller> items = new List<ComboItemMarshaller>();
            items.Add(new ComboItemMarshaller(Strings.e(), Strings.F()));
            items.Add(new ComboItemMarshaller(Strings.f(), Strings.G()));
            items.Add(new ComboItemMarshaller(Strings.g(), Strings.H()));
            items.Add(new ComboItemMarshaller(Strings.h(), Strings.I()));
            items.Add(new ComboItemMarshaller(Strings.i(), Strings.J()));
            items.Add(new ComboItemMarshaller(Strings.j(), Strings.K()));
            items.Add(new ComboItemMarshaller(Strings.k(), Strings.L()));
            items.Add(new ComboItemMarshaller(Strings.l(), Strings.M()));
            items.Add(new ComboItemMarshaller(Strings.m(), Strings.N()));
            items.Add(new ComboItemMarshaller(Strings.n(), Strings.O()));
            modelComboBox.DisplayMember = Strings.o();
            modelComboBox.ValueMember = Strings.P();
            modelComboBox.DataSource = items;
            modelComboBox.SelectedValue = Strings.F();
            modelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Binds six marker entries. All but the first pass the same catalog string as both
        /// arguments. The preselected value is the first item's second argument.
        /// </summary>
        private void InitMarkerList()
        {
            List<ComboItemMarker> items = new List<ComboItemMarker>();
            items.Add(new ComboItemMarker(Strings.p(), Strings.Q()));
            items.Add(new ComboItemMarker(Strings.q(), Strings.q()));
            items.Add(new ComboItemMarker(Strings.R(), Strings.R()));
            items.Add(new ComboItemMarker(Strings.r(), Strings.r()));
            items.Add(new ComboItemMarker(Strings.S(), Strings.S()));
            items.Add(new ComboItemMarker(Strings.s(), Strings.s()));
            markerComboBox.DisplayMember = Strings.o();
            markerComboBox.ValueMember = Strings.T();
            markerComboBox.DataSource = items;
            markerComboBox.SelectedValue = Strings.Q();
            markerComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Binds two light entries. The first uses the same pair of strings as the marker list's
        /// first entry and starts selected.
        /// </summary>
        private void InitLightList()
        {
            List<ComboItemLight> items = new List<ComboItemLight>();
            items.Add(new ComboItemLight(Strings.p(), Strings.Q()));
            items.Add(new ComboItemLight(Strings.t(), Strings.t()));
            lightComboBox.DisplayMember = Strings.o();
            lightComboBox.ValueMember = Strings.U();
            lightComboBox.DataSource = items;
            lightComboBox.SelectedValue = Strings.Q();
            lightComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Binds three signal entries. The first uses the same pair as the other lists' first entry
        /// and starts selected.
        /// </summary>
        private void InitSignalList()
        {
            List<ComboItemSignal> items = new List<ComboItemSignal>();
            items.Add(new ComboItemSignal(Strings.p(), Strings.Q()));
            items.Add(new ComboItemSignal(Strings.u(), Strings.u()));
            items.Add(new ComboItemSignal(Strings.V(), Strings.V()));
            signalComboBox.DisplayMember = Strings.o();
            signalComboBox.ValueMember = Strings.v();
            signalComboBox.DataSource = items;
            signalComboBox.SelectedValue = Strings.Q();
            signalComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Startup order: executable integrity check, license check, then flight model, default
        /// placement, placement files, sequencer, first UI refresh and finally the connect timer.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                VerifyIntegrity();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Strings.W() + ex.Message);
                Application.Exit();
            }

            // A license failure is not fatal. Validated stays false, a viewer shows the reason
            // together with the machine GUID, and every control gated on Validated stays disabled.
            try
            {
                ValidateLicense();
                Validated = true;
            }
            catch (Exception ex)
            {
                Validated = false;
                ViewerForm viewer = new ViewerForm();
                viewer.ShowText(ex.Message + Strings.w() + GetMachineGuid() + Strings.X());
                viewer.ShowDialog();
            }

            // Validated only sets the checkbox's initial state. IsValidated reads the checkbox,
            // which the user can still clear while it is enabled.
            if (Validated)
            {
                validatedCheckBox.Checked = true;
            }
            else
            {
                validatedCheckBox.Checked = false;
                validatedCheckBox.Enabled = false;
            }

            // FlightModel must exist before any frame arrives, because HandleAircraftData and
            // CurrentSimState use it. No frame can arrive before the timer below starts the
            // connection.
            FlightModel = new FlightModel(this);
            // DefaultPlacement is built from a default-constructed MarshPlacingJ and is
            // immediately overwritten with the current control values by SavePlacement.
            DefaultPlacement = MarkerPlacement.Create(new MarshPlacingJ(), this);
            SavePlacement(DefaultPlacement);
            LoadPlacements();
            Sequencer = new MarkerTracker(this);
            RefreshUi();

            // Polls once a second until Connect succeeds. Connect stops it and Disconnect starts
            // it again.
            connectTimer = new System.Windows.Forms.Timer();
            connectTimer.Interval = 1000;
            connectTimer.Tick += new EventHandler(ConnectTimer_Tick);
            connectTimer.Start();

            Log(Strings.x(), Strings.a(), false);
        }

        /// <summary>
        /// Log is gated on this property, so the hide message is written while the panel is still
        /// visible and the show message after it becomes visible. In the opposite order, neither
        /// message would pass the check in Log. Showing the panel also reloads the placements.
        /// </summary>
        public bool DetailsVisible
        {
            get { return detailsPanel.Visible; }
            set
            {
                if (!value)
                {
                    Log(Strings.Y(), Strings.a(), false);
                }

                detailsPanel.Visible = value;

                if (value)
                {
                    Log(Strings.y(), Strings.a(), false);
                    RefreshDetails();
                }
            }
        }

        /// <summary>
        /// Runs when the details panel opens. The active object's control settings are saved into
        /// the active request's placement and the object is removed. File placements are then
        /// reloaded, markers updated and the distance cache cleared, so the next frame checks the
        /// nearest placement again. refreshing blocks auto-placement for the duration.
        /// </summary>
        private void RefreshDetails()
        {
            refreshing = true;
            if (ActiveAircraft != null)
            {
                SavePlacement(activeRequest.Placement);
                RemoveActiveAircraft(Strings.Z(), Strings.Z());
            }

            LoadPlacements();
            Sequencer.UpdateMarkers();
            ResetDistanceCache();
            refreshing = false;
        }

        /// <summary>
        /// Writes only when the details panel is visible or force is true, so routine messages are
        /// dropped in the compact view. Errors that must always appear pass force.
        /// </summary>
        public void Log(string message, string level = "INF", bool force = false)
        {
            if (DetailsVisible | force)
            {
                Logger.Write(message, level);
            }
        }

        /// <summary>
        /// Marks the start of each user or automatic action in the log with a divider line.
        /// </summary>
        private void StartAction()
        {
            LogDivider();
        }

        private void LogDivider()
        {
            Log(Strings.z(), Strings.a(), false);
        }

        private void ConnectTimer_Tick(object sender, EventArgs e)
        {
            if (!connected)
            {
                Connect();
            }
        }

        /// <summary>
        /// The constructor succeeds only when the simulator accepts the connection. On failure the
        /// exception is logged, only when details are visible because force is false, and the timer
        /// tries again a second later. The open event can only be delivered later through WndProc
        /// on this thread, so handlers attached after the constructor miss nothing.
        /// </summary>
        private void Connect()
        {
            try
            {
                Connection = new SimConnect(Strings.aA(), Handle, WM_USER_SIMCONNECT, null, 0);
                connected = true;
                connectTimer.Stop();
                Connection.OnRecvOpen += new SimConnect.RecvOpenEventHandler(Sim_OnRecvOpen);
                Connection.OnRecvQuit += new SimConnect.RecvQuitEventHandler(Sim_OnRecvQuit);
                Connection.OnRecvException += new SimConnect.RecvExceptionEventHandler(Sim_OnRecvException);
                Log(Strings.aa(), Strings.a(), false);
                RefreshUi();
            }
            catch (Exception ex)
            {
                LogException(ex, Strings.aB(), Strings.c(), true, false);
            }
        }

        /// <summary>
        /// Registers every definition once the connection is open, then starts the per-frame user
        /// aircraft stream under RequestId.Initial. Each RegisterDataDefineStruct must come after
        /// the AddToDataDefinition calls for its id, and their number and types must match the
        /// struct. Any failure is forced into the log.
        /// </summary>
        private void Sim_OnRecvOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
        {
            try
            {
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.ab(),
                    Strings.aC(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.ac(),
                    Strings.aC(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.aD(),
                    Strings.ad(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.aE(),
                    Strings.ad(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.ae(),
                    Strings.ad(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.aF(),
                    Strings.af(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.aG(),
                    Strings.aC(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.ag(),
                    Strings.aC(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.aH(),
                    Strings.ah(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.aI(),
                    Strings.ai(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.aJ(),
                    Strings.ah(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.aj(),
                    Strings.aK(), SIMCONNECT_DATATYPE.INT32, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.ak(),
                    Strings.aK(), SIMCONNECT_DATATYPE.INT32, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.AircraftDefinition, Strings.aL(),
                    Strings.al(), SIMCONNECT_DATATYPE.INT32, 0f, SimConnect.SIMCONNECT_UNUSED);
                // Registered after all fourteen entries, so SimConnect delivers the 100-byte block
                // as an AircraftData value.
                Connection.RegisterDataDefineStruct<AircraftData>(DataDefinitionId.AircraftDefinition);

                Connection.AddToDataDefinition(DataDefinitionId.PlacementDefinition, Strings.aM(),
                    Strings.af(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.PlacementDefinition, Strings.am(),
                    Strings.af(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.PlacementDefinition, Strings.aN(),
                    Strings.af(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.PlacementDefinition, Strings.an(),
                    Strings.af(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.PlacementDefinition, Strings.aO(),
                    Strings.af(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.PlacementDefinition, Strings.ao(),
                    Strings.af(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.PlacementDefinition, Strings.aP(),
                    Strings.af(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.PlacementDefinition, Strings.ap(),
                    Strings.af(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.RegisterDataDefineStruct<PlacementData>(DataDefinitionId.PlacementDefinition);

                // PositionDefinition and LocationDefinition list the same four variables in the
                // same order; only the struct each is registered with differs.
                Connection.AddToDataDefinition(DataDefinitionId.PositionDefinition, Strings.ab(),
                    Strings.aC(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.PositionDefinition, Strings.ac(),
                    Strings.aC(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.PositionDefinition, Strings.aD(),
                    Strings.ad(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.PositionDefinition, Strings.aG(),
                    Strings.aC(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.RegisterDataDefineStruct<LocationData>(DataDefinitionId.PositionDefinition);

                Connection.AddToDataDefinition(DataDefinitionId.LocationDefinition, Strings.ab(),
                    Strings.aC(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.LocationDefinition, Strings.ac(),
                    Strings.aC(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.LocationDefinition, Strings.aD(),
                    Strings.ad(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.AddToDataDefinition(DataDefinitionId.LocationDefinition, Strings.aG(),
                    Strings.aC(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.RegisterDataDefineStruct<PositionData>(DataDefinitionId.LocationDefinition);

                // INITPOSITION carries a whole SIMCONNECT_DATA_INITPOSITION, so this definition
                // has no unit and no struct registration.
                Connection.AddToDataDefinition(DataDefinitionId.InitPositionDefinition, Strings.aQ(),
                    null, SIMCONNECT_DATATYPE.INITPOSITION, 0f, SimConnect.SIMCONNECT_UNUSED);

                Connection.AddToDataDefinition(DataDefinitionId.DistanceDefinition, Strings.aq(),
                    Strings.aR(), SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                Connection.RegisterDataDefineStruct<DistanceValue>(DataDefinitionId.DistanceDefinition);

                Connection.OnRecvSimobjectData += new SimConnect.RecvSimobjectDataEventHandler(Sim_OnRecvSimobjectData);
                Connection.OnRecvAirportList += new SimConnect.RecvAirportListEventHandler(Sim_OnRecvAirportList);
                Connection.OnRecvAssignedObjectId += new SimConnect.RecvAssignedObjectIdEventHandler(Sim_OnRecvAssignedObjectId);
                // VISUAL_FRAME delivers the user aircraft once per rendered frame.
                // HandleAircraftData drops frames that arrive while the previous one is still
                // being processed.
                Connection.RequestDataOnSimObject(RequestId.Initial, DataDefinitionId.AircraftDefinition,
                    SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.VISUAL_FRAME,
                    SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

                // The nine fields of the facility definition. The airport and helipad structs
                // registered below must match the fields that this list yields for their facility
                // types.
                Connection.AddToFacilityDefinition(DataDefinitionId.FacilityDefinition, Strings.ar());
                Connection.AddToFacilityDefinition(DataDefinitionId.FacilityDefinition, Strings.aS());
                Connection.AddToFacilityDefinition(DataDefinitionId.FacilityDefinition, Strings.@as());
                Connection.AddToFacilityDefinition(DataDefinitionId.FacilityDefinition, Strings.aT());
                Connection.AddToFacilityDefinition(DataDefinitionId.FacilityDefinition, Strings.at());
                Connection.AddToFacilityDefinition(DataDefinitionId.FacilityDefinition, Strings.aU());
                Connection.AddToFacilityDefinition(DataDefinitionId.FacilityDefinition, Strings.au());
                Connection.AddToFacilityDefinition(DataDefinitionId.FacilityDefinition, Strings.aV());
                Connection.AddToFacilityDefinition(DataDefinitionId.FacilityDefinition, Strings.av());

                Connection.RegisterFacilityDataDefineStruct<FacilityIdentStruct>(SIMCONNECT_FACILITY_DATA_TYPE.AIRPORT);
                Connection.RegisterFacilityDataDefineStruct<FacilityPosition>(SIMCONNECT_FACILITY_DATA_TYPE.HELIPAD);

                Connection.OnRecvFacilityData += new SimConnect.RecvFacilityDataEventHandler(Sim_OnRecvFacilityData);
                Connection.OnRecvFacilityDataEnd += new SimConnect.RecvFacilityDataEndEventHandler(Sim_OnRecvFacilityDataEnd);
            }
            catch (Exception ex)
            {
                LogException(ex, Strings.aW(), Strings.c(), true, true);
            }
        }

        /// <summary>
        /// Logs the message of ex and, when includeInner is set, each nested InnerException
        /// numbered from 1. For an exception wrapping two others, this writes the top message
        /// followed by lines numbered 1 and 2.
        /// </summary>
        private void LogException(Exception ex, string title, string level, bool includeInner, bool force)
        {
            if (DetailsVisible | force)
            {
                Log(title + Strings.aw() + ex.Message + Strings.aX(), level, force);

                if (includeInner)
                {
                    ex = ex.InnerException;
                    long number = 1;
                    for (; ex != null; ex = ex.InnerException)
                    {
                        Log(string.Format(Strings.ax(), number, ex.Message), level, force);
                        number++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first request with that SimConnect request id. When several share an id,
        /// only the earliest added is found.
        /// </summary>
        private RequestBase FindByRequestId(uint id)
        {
            return requests.FirstOrDefault(request => request.requestId == id);
        }

        /// <summary>
        /// Finds the request whose last sent packet has this id; Sim_OnRecvException uses it to
        /// route SimConnect errors.
        /// </summary>
        private RequestBase FindByPacketId(uint id)
        {
            return requests.FirstOrDefault(request => request.lastPacketId == id);
        }

        /// <summary>
        /// Compares owners by reference and returns the first request tied to the given object, or
        /// null.
        /// </summary>
        public RequestBase FindObjectByOwner(SimObject simObject)
        {
            return requests.FirstOrDefault(request => request.owner == simObject);
        }

        /// <summary>
        /// Routes a data packet to the active aircraft or to the active request when both the
        /// request id and the object id match; the aircraft is tested first. Null means the packet
        /// belongs to the user aircraft stream or to nothing known.
        /// </summary>
        private SimObject FindSimObject(SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            if (ActiveAircraft != null && data.dwRequestID == ActiveAircraft.DataRequestId &&
                data.dwObjectID == ActiveAircraft.ObjectId)
            {
                return ActiveAircraft;
            }

            if (activeRequest != null && data.dwRequestID == activeRequest.DataRequestId &&
                data.dwObjectID == activeRequest.ObjectId)
            {
                return activeRequest;
            }

            return null;
        }

        /// <summary>
        /// Logs the request even without a connection; the create call itself is skipped when
        /// Connection is null. The assigned object id comes back later through
        /// Sim_OnRecvAssignedObjectId under the same request id.
        /// </summary>
        public void CreateAiObject(string title, SIMCONNECT_DATA_INITPOSITION position, RequestId requestId)
        {
            Log(string.Format(Strings.aY(), title, position.Latitude, position.Longitude, (uint)requestId), Strings.a(), false);
            if (Connection != null)
            {
                Connection.AICreateSimulatedObject(title, position, requestId);
            }
        }

        /// <summary>
        /// Logs the removal, then asks SimConnect to remove the object only when a connection
        /// exists.
        /// </summary>
        public void RemoveAiObject(uint objectId, RequestId requestId)
        {
            Log(string.Format(Strings.ay(), objectId, (uint)requestId), Strings.a(), false);
            if (Connection != null)
            {
                Connection.AIRemoveObject(objectId, requestId);
            }
        }

        public void SetActiveRequest(DataRequest request)
        {
            activeRequest = request;
        }

        /// <summary>
        /// Hands the new object id to the queued request with the same request id. An id with no
        /// matching request is ignored.
        /// </summary>
        private void Sim_OnRecvAssignedObjectId(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data)
        {
            RequestBase request = FindByRequestId(data.dwRequestID);
            if (request != null)
            {
                request.Complete(data.dwObjectID);
            }
        }

        /// <summary>
        /// Packets for tracked objects go to that object's OnObjectData. Otherwise only the user
        /// aircraft stream is processed, and any other packet is dropped.
        /// </summary>
        private void Sim_OnRecvSimobjectData(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            SimObject simObject = FindSimObject(data);
            if (simObject != null)
            {
                simObject.OnObjectData(data);
                return;
            }

            if (data.dwRequestID == (uint)RequestId.Initial)
            {
                HandleAircraftData(data);
            }
        }

        /// <summary>
        /// Per-frame work, in this order: update the flight model, drop the active object if it is
        /// too far, let it update and drive guidance, send one queued request, check
        /// auto-placement, refresh the marker reference and repaint. Every later step reads
        /// FlightModel.Position, so the update must come first.
        /// </summary>
        private void HandleAircraftData(SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            if (!Processing)
            {
                Processing = true;
                try
                {
                    // dwData[0] holds an AircraftData because AircraftDefinition was registered
                    // with that struct.
                    AircraftData aircraftData = (AircraftData)data.dwData[0];
                    FlightModel.Update(aircraftData);

                    // The limit is 5000 in whatever unit DistanceTo returns. An object 5200 away
                    // is removed with a message that shows the limit, 5000, after the controls
                    // have been loaded from DefaultPlacement.
                    if (ActiveAircraft != null && ActiveAircraft.Position.DistanceTo(FlightModel.Position) > 5000d)
                    {
                        LoadPlacementSettings(DefaultPlacement);
                        string message = string.Format(Strings.aZ(), 5000L);
                        RemoveActiveAircraft(message, message);
                    }

                    if (ActiveAircraft != null)
                    {
                        ActiveAircraft.Update();
                        UpdateGuidance();
                    }

                    ProcessRequests();
                    CheckAutoPlacement();
                    Sequencer.RefreshReference();
                    RefreshUi();
                }
                catch (Exception ex)
                {
                    // Errors are forced into the log. The finally block clears Processing, so one
                    // failing frame does not block the frames after it.
                    Log(ex.Message, Strings.c(), true);
                }
                finally
                {
                    Processing = false;
                }
            }
            else
            {
                skippedFrames = skippedFrames < uint.MaxValue ? skippedFrames + 1 : 0;
            }
        }

        /// <summary>
        /// SimConnect identifies the failed call by its packet send id. A request whose last packet
        /// has that id handles the error itself; otherwise the exception is only logged.
        /// </summary>
        private void Sim_OnRecvException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
        {
            RequestBase request = FindByPacketId(data.dwSendID);
            if (request != null)
            {
                request.HandleException(sender, data);
                return;
            }

            Log(Strings.az() + Units.Describe(data), Strings.c(), false);
        }

        private void Sim_OnRecvQuit(SimConnect sender, SIMCONNECT_RECV data)
        {
            Log(Strings.BA(), Strings.c(), false);
            Disconnect();
        }

        /// <summary>
        /// Drops the connection and the objects tied to it, then restarts the timer so Connect
        /// retries every second. ActiveAircraft is cleared directly, without the Resync that
        /// RemoveActiveAircraft performs.
        /// </summary>
        private void Disconnect()
        {
            connected = false;
            if (Connection != null)
            {
                Connection.Dispose();
                Connection = null;
            }

            ActiveAircraft = null;
            Navigator = null;
            airportSearchRunning = false;
            RefreshUi();
            connectTimer.Start();
        }

        /// <summary>
        /// Pumps SimConnect when its user message arrives, which runs the Sim_On handlers on this
        /// thread. A failure while receiving is logged and treated as a lost connection.
        /// base.WndProc runs for every message, including this one.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_USER_SIMCONNECT && connected && Connection != null)
            {
                try
                {
                    Connection.ReceiveMessage();
                }
                catch (Exception ex)
                {
                    LogException(ex, Strings.Ba(), Strings.c(), true, false);
                    Disconnect();
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// At most one request is sent per frame. The oldest New request always goes first.
        /// Otherwise the RetryWaiting retry with the oldest last attempt is sent, but only if that
        /// attempt was more than 1 second ago.
        /// </summary>
        private void ProcessRequests()
        {
            RequestBase pending = requests
                .Where(request => request.state == LaneCode.New)
                .OrderBy(request => request.createdAt)
                .FirstOrDefault();
            if (pending != null)
            {
                pending.Send();
                return;
            }

            // Every RetryWaiting request is assumed to be a RetryingRequest with lastRetryTime set; a
            // null value would throw from .Value here.
            RetryingRequest retry = requests.OfType<RetryingRequest>()
                .Where(request => LaneCode.RetryWaiting == request.state)
                .OrderBy(request => request.lastRetryTime.Value)
                .FirstOrDefault(request => (DateTime.Now - request.lastRetryTime.Value).TotalSeconds > 1d);
            if (retry != null)
            {
                retry.Send();
            }
        }

        public bool IsValidated
        {
            get { return validatedCheckBox.Checked; }
        }

        /// <summary>
        /// Ctrl+D toggles the details panel. Opening saves the current size and sizes the client
        /// area to the panel: with the panel at top 497 and 498 high, the client becomes 995 high
        /// and 560 wide. Closing restores the saved size. KeyPreview lets the form see the key even
        /// when a control has focus.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.D)
            {
                if (!DetailsVisible)
                {
                    DetailsVisible = true;
                    savedHeight = Height;
                    savedWidth = Width;
                    Width = detailsPanel.Width + (Width - ClientSize.Width);
                    Height = detailsPanel.Height + detailsPanel.Top + (Height - ClientSize.Height);
                    return;
                }

                DetailsVisible = false;
                Width = savedWidth;
                Height = savedHeight;
            }
        }

        /// <summary>
        /// A model change matters only while an object is active; ChangeModel applies the new
        /// selection to it.
        /// </summary>
        private void ModelComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ActiveAircraft != null)
            {
                ActiveAircraft.ChangeModel();
            }
        }

        public string SelectedModel
        {
            get { return modelComboBox.SelectedValue.ToString(); }
        }

        private void MarkerComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ActiveAircraft != null)
            {
                ActiveAircraft.ChangeMarker();
            }
        }

        public string SelectedMarker
        {
            get { return markerComboBox.SelectedValue.ToString(); }
        }

        private void LightComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ActiveAircraft != null)
            {
                ActiveAircraft.ChangeLight();
            }
        }

        public string SelectedLight
        {
            get { return lightComboBox.SelectedValue.ToString(); }
        }

        /// <summary>
        /// A signal change does not call the aircraft directly. It marks the active placement as
        /// pending so the new value is applied through the placement.
        /// </summary>
        private void SignalComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ActiveAircraft != null)
            {
                ActiveAircraft.Request.Placement.MarkPending();
            }
        }

        public string SelectedSignal
        {
            get { return signalComboBox.SelectedValue.ToString(); }
        }

        /// <summary>
        /// Parses the selected item's ID as a Phase. The comparison skips SetPhase when
        /// RefreshPhaseList rebinds the list and the event fires with the current phase.
        /// </summary>
        private void PhaseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ActiveAircraft != null)
            {
                Phase newPhase = (Phase)Enum.Parse(typeof(Phase), ((ComboItemPhase)phaseComboBox.SelectedItem).ID);
                if (newPhase != ActiveAircraft.CurrentPhase())
                {
                    ActiveAircraft.SetPhase(newPhase);
                }
            }
        }

        /// <summary>
        /// True only when FlightModel reports flight state 1.
        /// </summary>
        public bool IsFlying
        {
            get { return 1 == FlightModel.FlightState; }
        }

        public double ApproachAngle
        {
            get { return (double)angleUpDown.Value; }
        }

        /// <summary>
        /// Moves one Increment per notch whatever the wheel delta, and ignores a step that would
        /// leave the range: at 40 a further up-notch does nothing, at 10 a down-notch does nothing.
        /// </summary>
        private void AngleUpDown_MouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
            NumericUpDown upDown = (NumericUpDown)sender;
            if (e.Delta > 0)
            {
                if (upDown.Value + upDown.Increment <= upDown.Maximum)
                {
                    upDown.Value += upDown.Increment;
                }
            }
            else if (e.Delta < 0 && upDown.Value - upDown.Increment >= upDown.Minimum)
            {
                upDown.Value -= upDown.Increment;
            }
        }

        /// <summary>
        /// Guidance depends on the approach angle, so an existing Navigator is refreshed at once.
        /// </summary>
        private void AngleUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (Navigator != null)
            {
                Navigator.Refresh();
            }
        }

        /// <summary>
        /// Truncates the decimal value to a whole number.
        /// </summary>
        public long Radius
        {
            get { return (long)radiusUpDown.Value; }
        }

        /// <summary>
        /// Maps a radius of 6..30 linearly to 5.5..10.833. Radius 8: (8 - 6) / 24 = 0.0833, and 5.5
        /// + 5.3333 × 0.0833 ≈ 5.944. Radius 30 gives 5.5 + 5.3333 = 10.833.
        /// </summary>
        public double RadiusScale
        {
            get
            {
                double fraction = (Radius - 6d) / 24d;
                return 5.5 + 5.333333333333333 * fraction;
            }
        }

        /// <summary>
        /// Same one-Increment-per-notch rule as the angle box, clamped to the 6..30 radius range.
        /// </summary>
        private void RadiusUpDown_MouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
            NumericUpDown upDown = (NumericUpDown)sender;
            if (e.Delta > 0)
            {
                if (upDown.Value + upDown.Increment <= upDown.Maximum)
                {
                    upDown.Value += upDown.Increment;
                }
            }
            else if (e.Delta < 0 && upDown.Value - upDown.Increment >= upDown.Minimum)
            {
                upDown.Value -= upDown.Increment;
            }
        }

        /// <summary>
        /// Only flips the flag. The next RefreshControls updates the button text and enables or
        /// disables the heading box.
        /// </summary>
        private void LockHeadingButton_Click(object sender, EventArgs e)
        {
            HeadingLocked = !HeadingLocked;
        }

        public double HeadingValue
        {
            get { return (double)headingUpDown.Value; }
        }

        /// <summary>
        /// Unlike the other boxes, heading wraps around. With the 0..359 range and an Increment of
        /// 1, an up-notch at 359 gives 0 and a down-notch at 0 gives 359.
        /// </summary>
        private void HeadingUpDown_MouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
            NumericUpDown upDown = (NumericUpDown)sender;
            if (e.Delta > 0)
            {
                if (upDown.Value + upDown.Increment <= upDown.Maximum)
                {
                    upDown.Value += upDown.Increment;
                    return;
                }

                upDown.Value = upDown.Minimum;
                return;
            }

            if (e.Delta < 0)
            {
                if (upDown.Value - upDown.Increment >= upDown.Minimum)
                {
                    upDown.Value -= upDown.Increment;
                    return;
                }

                upDown.Value = upDown.Maximum;
            }
        }

        /// <summary>
        /// Creates the Navigator the first time guidance is on and stops and drops it when guidance
        /// is switched off. Updates run only for an automatically activated placement, never while
        /// ManualPlacement is set.
        /// </summary>
        private void UpdateGuidance()
        {
            if (IsGuidanceEnabled)
            {
                if (Navigator == null)
                {
                    Navigator = new Navigator(this);
                }

                if (ActiveAircraft != null && !ManualPlacement)
                {
                    Navigator.Update();
                }
            }
            else if (Navigator != null)
            {
                Navigator.Stop();
                Navigator = null;
            }
        }

        public bool IsGuidanceEnabled
        {
            get { return guidanceCheckBox.Checked; }
        }

        /// <summary>
        /// Maps the step box value 1..5 to 0.1, 0.5, 1, 5 and 10. Any other value gives 1, the same
        /// as the initial value 3.
        /// </summary>
        public double StepSize
        {
            get
            {
                switch ((uint)stepUpDown.Value)
                {
                    case 1:
                        return 0.1;
                    case 2:
                        return 0.5;
                    case 3:
                        return 1d;
                    case 4:
                        return 5d;
                    case 5:
                        return 10d;
                    default:
                        return 1d;
                }
            }
        }

        private void StepUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (Navigator != null)
            {
                Navigator.Refresh();
            }
        }

        private void StepUpDown_MouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
            NumericUpDown upDown = (NumericUpDown)sender;
            if (e.Delta > 0)
            {
                if (upDown.Value + upDown.Increment <= upDown.Maximum)
                {
                    upDown.Value += upDown.Increment;
                }
            }
            else if (e.Delta < 0 && upDown.Value - upDown.Increment >= upDown.Minimum)
            {
                upDown.Value -= upDown.Increment;
            }
        }

        /// <summary>
        /// Does nothing while disconnected. When FlightModel reports running, it places at the
        /// aircraft; otherwise it starts the airport search, which ends in PlaceAtAirport.
        /// </summary>
        private void PlaceButton_Click(object sender, EventArgs e)
        {
            if (connected)
            {
                if (CurrentSimState == SimState.Running)
                {
                    PlaceAtAircraft();
                    return;
                }

                RequestNearbyAirports();
            }
        }

        private void NextSpotButton_Click(object sender, EventArgs e)
        {
            CycleSpot();
        }

        /// <summary>
        /// Advances to the next spot of the placement's source and wraps from the last to the
        /// first: with 3 spots at index 2, the next index is 0. The current control values are
        /// saved into the placement before it moves.
        /// </summary>
        private void CycleSpot()
        {
            if (CanCyclePlacement)
            {
                StartAction();
                Log(Strings.BB(), Strings.a(), false);
                MarkerPlacement placement = ActiveAircraft.Request.Placement;
                ItemCollection source = placement.Source;
                int index = source.IndexOfItem(placement.Spot);
                if (index < source.Items.Count - 1)
                {
                    index++;
                }
                else
                {
                    index = 0;
                }

                SavePlacement(placement);
                MoveToSpot(placement, source.Items[index]);
            }
        }

        /// <summary>
        /// Cycling needs a placement with a source that holds at least two spots. Placements made
        /// at the aircraft have no source.
        /// </summary>
        private bool CanCyclePlacement
        {
            get
            {
                return ActiveAircraft?.Request?.Placement?.Source != null &&
                       ActiveAircraft.Request.Placement.Source.Items.Count > 1;
            }
        }

        /// <summary>
        /// Airport list pages arrive as separate messages, and entry number 0 starts a new
        /// collection. Only airports within 5000 of the aircraft are kept. With dwOutOf 3, the
        /// pages are counted 1, 2, 3 and the third triggers one facility request per kept airport.
        /// With none kept, PlaceAtAirport(null) reports that nothing was found.
        /// </summary>
        private void Sim_OnRecvAirportList(SimConnect sender, SIMCONNECT_RECV_AIRPORT_LIST data)
        {
            if ((uint)RequestId.Airport == data.dwRequestID)
            {
                if (data.dwEntryNumber == 0)
                {
                    airportListPages = 1;
                    nearbyAirports = new List<ItemCollection>();
                }
                else
                {
                    airportListPages++;
                }

                foreach (SIMCONNECT_DATA_FACILITY_AIRPORT airport in data.rgData)
                {
                    PlanarPosition position = new PlanarPosition();
                    position.Latitude = airport.Latitude;
                    position.Longitude = airport.Longitude;
                    position.Altitude = airport.Altitude;

                    if (FlightModel.Position.DistanceTo(position) < 5000d)
                    {
                        ItemCollection airportItem = new ItemCollection();
                        airportItem.Position = position;
                        airportItem.Title = airport.Ident;
                        nearbyAirports.Add(airportItem);
                    }
                }

                if (airportListPages == data.dwOutOf)
                {
                    pendingFacilityRequests = nearbyAirports.Count;
                    if (nearbyAirports.Count != 0)
                    {
                        foreach (ItemCollection airportItem in nearbyAirports)
                        {
                            // Every request shares RequestId.Facility, so the answers are told
                            // apart only by the airport ident record that precedes each airport's
                            // helipad records.
                            Connection.RequestFacilityData(DataDefinitionId.FacilityDefinition, RequestId.Facility,
                                airportItem.Title, Strings.d());
                        }
                    }
                    else
                    {
                        PlaceAtAirport(null);
                    }
                }
            }
        }

        /// <summary>
        /// Facility data arrives as a stream of records. An airport record selects the matching
        /// nearby airport by ident, and each following helipad record becomes a SpotEntry of that
        /// airport. Helipad records that arrive with no matched airport are dropped.
        /// </summary>
        private void Sim_OnRecvFacilityData(SimConnect sender, SIMCONNECT_RECV_FACILITY_DATA data)
        {
            if (data.UserRequestId == (uint)RequestId.Facility && data.Data != null && data.Data.Length != 0)
            {
                object value = data.Data[0];
                if (value is FacilityIdentStruct)
                {
                    FacilityIdentStruct ident = (FacilityIdentStruct)value;
                    currentAirport = nearbyAirports.Find(airport => airport.Title == ident.Ident);
                    return;
                }

                if (value is FacilityPosition)
                {
                    FacilityPosition facilityPosition = (FacilityPosition)value;
                    if (currentAirport != null)
                    {
                        PlanarPosition position = new PlanarPosition();
                        position.Latitude = facilityPosition.Latitude;
                        position.Longitude = facilityPosition.Longitude;
                        position.Altitude = facilityPosition.Altitude;
                        SpotEntry spot = new SpotEntry();
                        spot.Position = position;
                        spot.Parent = currentAirport;
                        // Labels are numbered from 1 in arrival order; the third helipad of an
                        // airport gets 3.
                        spot.Label = string.Format(Strings.Bb(), currentAirport.Items.Count + 1);
                        currentAirport.Items.Add(spot);
                    }
                }
            }
        }

        /// <summary>
        /// Each end message for a Facility request lowers the pending count and clears
        /// currentAirport. At zero, the spot nearest the aircraft across all airports picks the
        /// airport. If no airport has spots, null is passed and the not-found message is shown.
        /// </summary>
        private void Sim_OnRecvFacilityDataEnd(SimConnect sender, SIMCONNECT_RECV_FACILITY_DATA_END data)
        {
            if ((uint)RequestId.Facility == data.RequestId)
            {
                pendingFacilityRequests--;
                currentAirport = null;
            }

            if (pendingFacilityRequests == 0)
            {
                ItemCollection nearestAirport = null;
                SpotEntry nearestSpot = null;
                // The starting distance of 0 is never compared first, because the null test always
                // takes the first spot.
                double nearestDistance = 0d;
                foreach (ItemCollection airport in nearbyAirports)
                {
                    foreach (SpotEntry spot in airport.Items)
                    {
                        double distance = FlightModel.Position.DistanceTo(spot.Position);
                        if (nearestSpot == null || distance < nearestDistance)
                        {
                            nearestAirport = airport;
                            nearestSpot = spot;
                            nearestDistance = distance;
                        }
                    }
                }

                PlaceAtAirport(nearestAirport);
            }
        }

        /// <summary>
        /// Disables Place and sets the search flag; PlaceAtAirport restores both once the results
        /// are in.
        /// </summary>
        private void RequestNearbyAirports()
        {
            StartAction();
            Log(Strings.BC(), Strings.a(), false);
            placeButton.Enabled = false;
            airportSearchRunning = true;
            Connection.RequestFacilitiesList(SIMCONNECT_FACILITY_LIST_TYPE.AIRPORT, RequestId.Airport);
        }

        /// <summary>
        /// Sorts the airport's spots by distance from the aircraft and places a new Spawned
        /// placement on the nearest one, using the current control values. The zero coordinates are
        /// overwritten by MoveToSpot. In either branch, Place is enabled again and the search flag
        /// is cleared.
        /// </summary>
        private void PlaceAtAirport(ItemCollection airport)
        {
            if (airport != null)
            {
                Log(Strings.Bc() + airport.Title, Strings.a(), false);
                airport.Items = airport.Items.OrderBy(DistanceToSpot).ToList();
                SpotEntry spot = airport.Items[0];
                MarkerPlacement placement = new MarkerPlacement(ReadyState.Spawned, modelComboBox.SelectedValue.ToString(),
                    0d, 0d, 0d, groundRadioButton.Checked, (double)radiusUpDown.Value, (double)angleUpDown.Value,
                    HeadingLocked, (double)headingUpDown.Value, markerComboBox.SelectedValue.ToString(),
                    lightComboBox.SelectedValue.ToString(), signalComboBox.SelectedValue.ToString(), this, airport);
                MoveToSpot(placement, spot);
            }
            else
            {
                string message = string.Format(Strings.BD(), 5000L);
                SetStatusText(message);
                Log(message, Strings.a(), false);
            }

            placeButton.Enabled = true;
            airportSearchRunning = false;
        }

        /// <summary>
        /// Copies the spot's coordinates into the placement, with altitude 0 for ground placements,
        /// and shows the source title, spot label and a 1-based position such as 2 of 5.
        /// </summary>
        private void MoveToSpot(MarkerPlacement placement, SpotEntry spot)
        {
            ItemCollection source = placement.Source;
            placement.Spot = spot;
            placement.Position.Latitude = spot.Position.Latitude;
            placement.Position.Longitude = spot.Position.Longitude;
            placement.Position.Altitude = placement.IsOnGround ? 0d : spot.Position.Altitude;
            string message = string.Format(Strings.Bd(), source.Title, spot.Label, source.IndexOfItem(spot) + 1, source.Items.Count);
            StartPlacement(placement, true, message);
        }

        /// <summary>
        /// Creates a Spawned placement at the aircraft's position, with altitude 0 when Ground is
        /// selected. It has no source, so Next stays disabled for it.
        /// </summary>
        private void PlaceAtAircraft()
        {
            StartAction();
            MarkerPlacement placement = new MarkerPlacement(ReadyState.Spawned, modelComboBox.SelectedValue.ToString(),
                FlightModel.Position.Latitude, FlightModel.Position.Longitude,
                groundRadioButton.Checked ? 0d : FlightModel.Position.Altitude, groundRadioButton.Checked,
                (double)radiusUpDown.Value, (double)angleUpDown.Value, HeadingLocked, (double)headingUpDown.Value,
                markerComboBox.SelectedValue.ToString(), lightComboBox.SelectedValue.ToString(),
                signalComboBox.SelectedValue.ToString(), this, null);
            StartPlacement(placement, true, Strings.BE());
        }

        /// <summary>
        /// Common path for every placement. It sets manual placement and replaces the Strings.Be()
        /// text in the message with the caption for the status and with the title for the log. It
        /// optionally stores the controls into DefaultPlacement, removes the current object, then
        /// adds or de-duplicates the placement. Finally it loads the placement's settings and makes
        /// a new DataRequest the active request.
        /// </summary>
        private void StartPlacement(MarkerPlacement placement, bool saveDefault, string message)
        {
            ManualPlacement = true;
            SetStatusText(message.Replace(Strings.Be(), placement.Caption));
            Log(message.Replace(Strings.Be(), placement.Title), Strings.a(), false);
            if (saveDefault)
            {
                SavePlacement(DefaultPlacement);
            }

            if (ActiveAircraft != null)
            {
                // Only the log line is written here; the status keeps the message just set above.
                RemoveActiveAircraft(Strings.BF(), null);
            }

            // A placement already in the list, such as a cycled or auto-activated one, is not
            // added twice; only its neighbours within 500 are removed.
            if (!Placements.Contains(placement))
            {
                AddPlacement(placement);
            }
            else
            {
                RemoveNearbyPlacements(placement);
            }

            // The active object was removed above, so the combo change events fired here find no
            // ActiveAircraft to update.
            LoadPlacementSettings(placement);
            SetActiveRequest(new DataRequest(placement, saveDefault, this));
        }

        /// <summary>
        /// Does nothing unless connected with an active object. A null logText or statusText skips
        /// that message. The Navigator is stopped but kept, and the object is resynced before the
        /// reference is dropped.
        /// </summary>
        private void RemoveActiveAircraft(string logText, string statusText)
        {
            if (Connection != null && connected && ActiveAircraft != null)
            {
                if (logText != null)
                {
                    Log(Strings.Bf() + ActiveAircraft.Describe() + Strings.aw() + logText + Strings.C(), Strings.a(), false);
                }

                if (statusText != null)
                {
                    SetStatusText(Strings.Bf() + ActiveAircraft.Summary() + Strings.aw() + statusText + Strings.C());
                }

                if (Navigator != null)
                {
                    Navigator.Stop();
                }

                ActiveAircraft.Resync();
                ActiveAircraft = null;
            }
        }

        private SimState CurrentSimState
        {
            get
            {
                if (!FlightModel.IsRunning())
                {
                    return SimState.Stopped;
                }

                return SimState.Running;
            }
        }

        /// <summary>
        /// Removes the first request whose received object id equals the id. Nothing happens if none
        /// matches.
        /// </summary>
        public void RemoveRequestByReceivedId(uint id)
        {
            RequestBase request = requests.FirstOrDefault(item => item.receivedObjectId == id);
            if (request != null)
            {
                RemoveRequest(request);
            }
        }

        /// <summary>
        /// Removes by reference; a request not in the list leaves it unchanged.
        /// </summary>
        public void RemoveRequest(RequestBase request)
        {
            requests.Remove(request);
        }

        public void AddRequest(RequestBase request)
        {
            requests.Add(request);
        }

        /// <summary>
        /// The details fields are refreshed only while their panel is visible.
        /// </summary>
        private void RefreshUi()
        {
            RefreshControls();
            if (DetailsVisible)
            {
                RefreshDetailFields();
            }
        }

        /// <summary>
        /// Recomputes colours, enabled states and texts from connected, Validated, ActiveAircraft
        /// and HeadingLocked. It runs every frame, so the controls follow the state without
        /// separate event wiring. Place needs only a connection and no running search; the other
        /// placement controls also need Validated.
        /// </summary>
        private void RefreshControls()
        {
            simulatorPanel.BackColor = connected ? Color.Lime : Color.Tomato;
            aircraftPanel.BackColor = connected && ActiveAircraft != null ? Color.Lime : Color.Tomato;
            readyPanel.BackColor = connected && ActiveAircraft != null && ActiveAircraft.IsReady() ? Color.Lime : Color.Tomato;

            string stateText;
            if (ActiveAircraft?.Request == null)
            {
                stateText = Strings.d();
            }
            else
            {
                stateText = ActiveAircraft.Request.Placement.Origin == ReadyState.File ? Strings.Bg() : Strings.BG();
            }

            aircraftStateLabel.Text = stateText;

            bool simEnabled = connected;
            bool placeEnabled = simEnabled && Validated;
            placeButton.Enabled = simEnabled && !airportSearchRunning;
            placeButton.BackColor = simEnabled ? Color.Lime : Color.Tomato;
            nextSpotButton.Enabled = placeEnabled && CanCyclePlacement;
            groundRadioButton.Enabled = placeEnabled;
            heightRadioButton.Enabled = placeEnabled;
            heightRadioButton.Text = CurrentSimState == SimState.Running ? Strings.Bh() : Strings.BH();

            bool validatedEnabled = connected && Validated;
            validatedCheckBox.Enabled = validatedEnabled;
            // The user can clear the checkbox but never keep it checked once Validated is false.
            if (validatedCheckBox.Checked && !Validated)
            {
                validatedCheckBox.Checked = false;
            }

            bool phaseEnabled = connected && Validated && ActiveAircraft != null;
            SetLabelEnabled(phaseLabel, phaseEnabled);
            phaseComboBox.Enabled = phaseEnabled;
            if (ActiveAircraft != null)
            {
                RefreshPhaseList();
            }

            bool modelEnabled = connected;
            SetLabelEnabled(modelLabel, modelEnabled);
            modelComboBox.Enabled = modelEnabled;

            bool angleEnabled = connected && Validated;
            angleUpDown.Enabled = angleEnabled;
            SetLabelEnabled(angleLabel, angleEnabled);
            SetLabelEnabled(angleUnitLabel, angleEnabled);

            bool radiusEnabled = connected && Validated;
            radiusUpDown.Enabled = radiusEnabled;
            SetLabelEnabled(radiusLabel, radiusEnabled);
            SetLabelEnabled(radiusUnitLabel, radiusEnabled);

            bool headingEnabled = connected && Validated && ActiveAircraft != null;
            // The heading box can be edited only while the heading is locked, even though its
            // label is active whenever an object exists.
            headingUpDown.Enabled = headingEnabled && HeadingLocked;
            SetLabelEnabled(headingValueLabel, headingEnabled);
            SetLabelEnabled(headingValueUnitLabel, headingEnabled);
            lockHeadingButton.Text = HeadingLocked ? Strings.Bi() : Strings.BI();
            lockHeadingButton.Enabled = headingEnabled;

            bool markerEnabled = connected && Validated;
            SetLabelEnabled(markerLabel, markerEnabled);
            markerComboBox.Enabled = markerEnabled;

            bool lightEnabled = connected && Validated;
            SetLabelEnabled(lightLabel, lightEnabled);
            lightComboBox.Enabled = lightEnabled;

            bool signalEnabled = connected && Validated;
            SetLabelEnabled(signalLabel, signalEnabled);
            signalComboBox.Enabled = signalEnabled;

            if (ActiveAircraft != null)
            {
                // The box follows the object's target heading, rounded and passed through
                // Units.NormalizeDegrees. Assigning a value outside 0..359 would make the
                // NumericUpDown throw.
                headingUpDown.Value = (decimal)Units.NormalizeDegrees(Math.Round(ActiveAircraft.TargetHeading));
            }

            bool guidanceEnabled = connected && Validated;
            guidanceCheckBox.Enabled = guidanceEnabled;
            SetLabelEnabled(stepLabel, guidanceEnabled);
            stepUpDown.Enabled = guidanceEnabled;

            statusTextBox.Text = StatusText;
        }

        /// <summary>
        /// Labels are greyed by colour rather than by Enabled.
        /// </summary>
        private void SetLabelEnabled(Label label, bool enabled)
        {
            label.ForeColor = enabled ? SystemColors.ControlText : SystemColors.GrayText;
        }

        /// <summary>
        /// Rebinds only on first use or when the object's phase differs from the last rebind, so
        /// the list is not rebuilt every frame. Setting SelectedValue fires
        /// PhaseComboBox_SelectedIndexChanged, which then sees the current phase and does nothing.
        /// </summary>
        private void RefreshPhaseList()
        {
            if (phaseComboBox.DataSource == null || LastPhase != ActiveAircraft.CurrentPhase())
            {
                List<ComboItemPhase> phaseItems = new List<ComboItemPhase>();
                foreach (Phase phase in ActiveAircraft.GetPhases())
                {
                    phaseItems.Add(new ComboItemPhase(phase.ToString()));
                }

                phaseComboBox.DisplayMember = Strings.o();
                phaseComboBox.ValueMember = Strings.BJ();
                phaseComboBox.DataSource = phaseItems;
                phaseComboBox.SelectedValue = ActiveAircraft.CurrentPhase().ToString();
                LastPhase = ActiveAircraft.CurrentPhase();
            }
        }

        /// <summary>
        /// Fills the diagnostic fields, showing a fixed text wherever there is no connection or no
        /// active object.
        /// </summary>
        private void RefreshDetailFields()
        {
            if (connected)
            {
                bankTextBox.Text = string.Format(Strings.Bj(), FlightModel.BankAngle);
                placementsTextBox.Text = string.Format(Strings.BK(),
                    Placements.FindAll(placement => placement.Origin == ReadyState.File).Count,
                    Placements.FindAll(placement => placement.Origin == ReadyState.Spawned).Count);
                // Shows the total created count, then how many queued requests are in each state,
                // the skipped frames and the sequencer's active count.
                requestsTextBox.Text = string.Format(Strings.Bk(), RequestBase.CreatedCount)
                    + string.Format(Strings.BL(), requests.Where(request => request.state == LaneCode.New).Count())
                    + string.Format(Strings.Bl(), requests.Where(request => LaneCode.Sent == request.state).Count())
                    + string.Format(Strings.BM(), requests.Where(request => LaneCode.RetryWaiting == request.state).Count())
                    + string.Format(Strings.Bm(), requests.Where(request => LaneCode.Cancelled == request.state).Count())
                    + string.Format(Strings.BN(), skippedFrames)
                    + string.Format(Strings.Bn(), Sequencer.ActiveCount);
            }
            else
            {
                bankTextBox.Text = Strings.BO();
                placementsTextBox.Text = Strings.BO();
                requestsTextBox.Text = Strings.BO();
            }

            if (connected && ActiveAircraft != null)
            {
                // Progress is shown offset by 100: a Progress of -25 is displayed as 75.
                progressTextBox.Text = string.Format(Strings.Bj(), ActiveAircraft.Progress + 100d);
                stageTextBox.Text = ActiveAircraft.Stage.ToString();
                completionTextBox.Text = string.Format(Strings.Bj(), ActiveAircraft.CompletionPercent());
            }
            else
            {
                progressTextBox.Text = Strings.BO();
                stageTextBox.Text = Strings.BO();
                completionTextBox.Text = Strings.BO();
            }

            if (connected)
            {
                throttleTextBox.Text = string.Format(Strings.Bj(), FlightModel.Throttle * 100d);
                headingTextBox.Text = string.Format(Strings.Bj(), FlightModel.Position.Heading);
            }
            else
            {
                throttleTextBox.Text = Strings.BO();
                headingTextBox.Text = Strings.BO();
            }

            if (connected && ActiveAircraft != null)
            {
                distanceTextBox.Text = ActiveAircraft.Position.DistanceTo(FlightModel.Position).ToString(Strings.Bo());
                stopDistanceTextBox.Text = string.Format(Strings.BP(), ActiveAircraft.StopDistance());
                lateralAngleTextBox.Text = string.Format(Strings.Bj(), ActiveAircraft.LateralAngle());
                bearingTextBox.Text = string.Format(Strings.Bj(), ActiveAircraft.RelativeBearing());
                return;
            }

            distanceTextBox.Text = Strings.BO();
            stopDistanceTextBox.Text = Strings.BO();
            lateralAngleTextBox.Text = Strings.BO();
            bearingTextBox.Text = Strings.BO();
        }

        public void SetStatusText(string text)
        {
            StatusText = text;
        }

        /// <summary>
        /// The license file must have exactly three lines: owner, a comma-separated machine list
        /// and the signature in hex. One entry must equal the machine name or the WMI machine GUID,
        /// case-insensitively; entries are compared as split, without trimming. Each failure
        /// throws, and Form1_Load shows the message.
        /// </summary>
        private void ValidateLicense()
        {
            string machineName = GetMachineName().ToUpperInvariant();
            string machineGuid = GetMachineGuid().ToUpperInvariant();
            if (!File.Exists(Strings.Bp()))
            {
                throw new Exception(Strings.BQ());
            }

            string[] lines = File.ReadAllLines(Strings.Bp(), new UTF8Encoding(false));
            if (lines.Length != 3)
            {
                throw new Exception(string.Format(Strings.Bq(), lines.Length));
            }

            string owner = lines[0];
            string machines = lines[1];
            string signature = lines[2];
            string[] machineIds = machines.Split(new char[] { ',' });
            bool found = false;
            foreach (string machineId in machineIds)
            {
                if (machineId.ToUpperInvariant() == machineName || machineId.ToUpperInvariant() == machineGuid)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                throw new Exception(Strings.BR() + machines + Strings.Br() + machineGuid);
            }

            // The signature covers the owner and the machine list joined by a separator, so a
            // change to either line makes verification fail.
            string payload = BuildLicensePayload(owner, machines);
            try
            {
                VerifyLicense(payload, signature);
            }
            catch (Exception ex)
            {
                throw new Exception(Strings.BS() + ex.Message);
            }
        }

        /// <summary>
        /// Returns the first non-empty value of the queried property from a WMI search. On failure
        /// it returns a prefixed error message instead of throwing. When nothing is found, it
        /// returns Strings.d().
        /// </summary>
        private string GetMachineGuid()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(Strings.Bs()))
                {
                    using (ManagementObjectCollection results = searcher.Get())
                    {
                        foreach (ManagementBaseObject result in results)
                        {
                            string value = result[Strings.BT()]?.ToString();
                            if (!string.IsNullOrEmpty(value))
                            {
                                return value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return Strings.Bt() + ex.Message;
            }

            return Strings.d();
        }

        /// <summary>
        /// The signature text is also stored in ExpectedHash before verification.
        /// </summary>
        private void VerifyLicense(string payload, string signature)
        {
            byte[] payloadBytes = Encoding.UTF8.GetBytes(payload);
            VerifySignature(payloadBytes, ExpectedHash = signature);
        }

        /// <summary>
        /// Hashes the content with SHA-256 and verifies the RSA PKCS#1 v1.5 signature against the
        /// public key. It sets SignatureValid and throws on a mismatch. Both the license payload
        /// and the executable bytes go through here.
        /// </summary>
        private void VerifySignature(byte[] content, string signatureHex)
        {
            byte[] hash = ComputeSha256(content);
            using (RSA rsa = RSA.Create())
            {
                rsa.FromXmlString(publicKeyXml);
                byte[] signature = HexToBytes(signatureHex);
                SignatureValid = rsa.VerifyHash(hash, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                if (!SignatureValid)
                {
                    throw new Exception(Strings.BU());
                }
            }
        }

        /// <summary>
        /// A new SHA256 instance is created and disposed on each call.
        /// </summary>
        private byte[] ComputeSha256(byte[] content)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(content);
            }
        }

        /// <summary>
        /// Also stores the name in MachineName.
        /// </summary>
        private string GetMachineName()
        {
            return MachineName = Environment.MachineName;
        }

        private string BuildLicensePayload(string owner, string machines)
        {
            return owner + Strings.Bu() + machines;
        }

        /// <summary>
        /// Hashes the whole entry assembly file, so any change to the built file fails the check.
        /// </summary>
        private void VerifyIntegrity()
        {
            byte[] content = File.ReadAllBytes(Assembly.GetEntryAssembly().Location);
            VerifyExecutable(content);
        }

        /// <summary>
        /// The signature file must have exactly two lines, and the second holds the hex signature
        /// of the executable. A wrong line count throws with the count in the message.
        /// </summary>
        private void VerifyExecutable(byte[] content)
        {
            string[] lines = File.ReadAllLines(Strings.BV(), new UTF8Encoding(false));
            if (lines.Length != 2)
            {
                throw new Exception(string.Format(Strings.Bv(), lines.Length));
            }

            string signature = lines[1];
            VerifySignature(content, signature);
        }

        /// <summary>
        /// Two hex digits make one byte: "0aFF" gives 0x0A, 0xFF. Null or empty gives an empty
        /// array, an odd length throws ArgumentException, and Convert.ToByte throws on a non-hex
        /// pair.
        /// </summary>
        private byte[] HexToBytes(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return new byte[0];
            }

            if (hex.Length % 2 != 0)
            {
                throw new ArgumentException(Strings.BW(), Strings.Bw());
            }

            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            return bytes;
        }

        /// <summary>
        /// Adds the placement, then removes every other placement within 500 of it, so a later file
        /// entry near an earlier one replaces it.
        /// </summary>
        private void AddPlacement(MarkerPlacement placement)
        {
            Log(Strings.Bx(), Strings.a(), false);
            placement.ShowInfo();
            Placements.Add(placement);
            RemoveNearbyPlacements(placement);
        }

        private void RemovePlacement(MarkerPlacement placement, string reason)
        {
            Log(Strings.BY() + placement.Title + Strings.aw() + reason + Strings.C(), Strings.a(), false);
            Placements.Remove(placement);
        }

        /// <summary>
        /// FindAll copies the matches into a new list, so removing from Placements inside the loop
        /// does not disturb the enumeration.
        /// </summary>
        private void RemoveNearbyPlacements(MarkerPlacement placement)
        {
            foreach (MarkerPlacement other in Placements.FindAll(item => item != placement && item.Position.DistanceTo(placement.Position) < 500d))
            {
                RemovePlacement(other, Strings.By());
            }
        }

        public void ResetDistanceCache()
        {
            lastCheckPosition = null;
        }

        /// <summary>
        /// Skipped during manual placement, with no placements or while refreshing. It rechecks
        /// only after the aircraft has moved more than 200 from the last check point. It then takes
        /// the nearest placement and activates it if it lies within 5000 and is not the one already
        /// active. An active object with no request blocks activation.
        /// </summary>
        private void CheckAutoPlacement()
        {
            if (!ManualPlacement && Placements.Count > 0 && !refreshing)
            {
                if (lastCheckPosition == null || lastCheckPosition.DistanceTo(FlightModel.Position) > 200d)
                {
                    lastCheckPosition = FlightModel.Position.Clone();
                    MarkerPlacement nearest = Placements.OrderBy(DistanceToPlacement).FirstOrDefault();
                    if (nearest != null && nearest.Position.DistanceTo(FlightModel.Position) < 5000d)
                    {
                        if (ActiveAircraft == null || ActiveAircraft.Request != null && ActiveAircraft.Request.Placement != nearest)
                        {
                            ActivatePlacement(nearest);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Automatic activation passes false, so DefaultPlacement keeps the values saved by the
        /// last user placement.
        /// </summary>
        private void ActivatePlacement(MarkerPlacement placement)
        {
            StartAction();
            string message = (placement.IsVisible ? Strings.Bz() : Strings.BZ()) + Strings.bA();
            StartPlacement(placement, false, message);
        }

        /// <summary>
        /// Copies a placement's settings into the controls. Setting SelectedValue fires the combo
        /// change events, which reach ActiveAircraft when one is set. A radius or angle outside the
        /// control's range would throw.
        /// </summary>
        private void LoadPlacementSettings(MarkerPlacement placement)
        {
            Log(Strings.ba() + placement.Title + Strings.bB(), Strings.a(), false);
            modelComboBox.SelectedValue = placement.Name;
            radiusUpDown.Value = (decimal)placement.Radius;
            angleUpDown.Value = (decimal)placement.ApproachAngle;
            HeadingLocked = placement.HasLockedHeading;
            if (placement.HasLockedHeading)
            {
                headingUpDown.Value = (decimal)placement.LockedHeading;
            }

            markerComboBox.SelectedValue = placement.MarkerName;
            lightComboBox.SelectedValue = placement.LightName;
            signalComboBox.SelectedValue = placement.SignalName;
        }

        /// <summary>
        /// Reverse of LoadPlacementSettings. When the heading is not locked, LockedHeading keeps
        /// whatever value it held before.
        /// </summary>
        public void SavePlacement(MarkerPlacement placement)
        {
            Log(Strings.bb() + placement.Title + Strings.bC(), Strings.a(), false);
            placement.Name = modelComboBox.SelectedValue.ToString();
            placement.Radius = (double)radiusUpDown.Value;
            placement.ApproachAngle = (double)angleUpDown.Value;
            placement.HasLockedHeading = HeadingLocked;
            if (HeadingLocked)
            {
                placement.LockedHeading = (double)headingUpDown.Value;
            }
            else
            {
                placement.HasLockedHeading = false;
            }

            placement.MarkerName = markerComboBox.SelectedValue.ToString();
            placement.LightName = lightComboBox.SelectedValue.ToString();
            placement.SignalName = signalComboBox.SelectedValue.ToString();
        }

        /// <summary>
        /// Drops File placements, stopping their manoeuvres first, and keeps Spawned ones. Every
        /// file in the folder is then reloaded, in case-insensitive name order, so the load order
        /// is repeatable.
        /// </summary>
        private void LoadPlacements()
        {
            try
            {
                Placements.RemoveAll(placement =>
                {
                    if (placement.Origin == ReadyState.File)
                    {
                        placement.StopManeuver();
                        return true;
                    }

                    return false;
                });
                // The folder name and the JSON key in LoadPlacementFile use the same catalog
                // string.
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Strings.bc());
                Log(Strings.bD() + folder + Strings.bd(), Strings.a(), false);
                if (Directory.Exists(folder))
                {
                    foreach (string file in Directory.EnumerateFiles(folder).OrderBy(path => path, StringComparer.OrdinalIgnoreCase))
                    {
                        LoadPlacementFile(file);
                    }
                }
            }
            catch (Exception ex)
            {
                Log(Strings.bE() + ex.Message, Strings.c(), false);
            }
        }

        /// <summary>
        /// Reads the file as a JSON object and takes the array under the same key as the folder
        /// name. Each element becomes a MarkerPlacement through MarshPlacingJ. A serialization
        /// error in one element is logged with its 1-based index and line number, and the rest
        /// still load. A parse error, a missing key or a non-array value stops only this file.
        /// </summary>
        private void LoadPlacementFile(string path)
        {
            LogDivider();
            Log(Strings.be() + path + Strings.bd(), Strings.a(), false);
            CurrentFile = Strings.bF() + path + Strings.bf();
            try
            {
                JArray items = (JArray)JObject.Parse(File.ReadAllText(path, Encoding.UTF8))[Strings.bc()];
                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        JToken item = items[i];
                        try
                        {
                            MarkerPlacement placement = MarkerPlacement.Create(item.ToObject<MarshPlacingJ>(), this);
                            if (placement != null)
                            {
                                AddPlacement(placement);
                            }
                        }
                        catch (JsonSerializationException ex)
                        {
                            IJsonLineInfo lineInfo = item;
                            int lineNumber = lineInfo.HasLineInfo() ? lineInfo.LineNumber : 0;
                            Log(string.Format(Strings.bG(), CurrentFile, i + 1, lineNumber, ex.Message), Strings.c(), true);
                        }
                    }
                }
                else
                {
                    Log(CurrentFile + Strings.bg(), Strings.c(), true);
                }
            }
            catch (JsonReaderException ex)
            {
                Log(string.Format(Strings.bH(), CurrentFile, ex.LineNumber, ex.Message), Strings.c(), true);
            }
            catch (Exception ex)
            {
                Log(CurrentFile + Strings.bh() + ex.Message, Strings.c(), true);
            }
        }

        /// <summary>
        /// Linear search of the bound list by display text; returns null when no item matches.
        /// </summary>
        public string FindModelId(string text)
        {
            ComboItemMarshaller item = ((List<ComboItemMarshaller>)modelComboBox.DataSource).FirstOrDefault(entry => entry.Text == text);
            if (item != null)
            {
                return item.ModelID;
            }

            return null;
        }

        /// <summary>
        /// Reverse of FindModelId: maps a model id back to its display text, or null.
        /// </summary>
        public string FindModelText(string modelId)
        {
            ComboItemMarshaller item = ((List<ComboItemMarshaller>)modelComboBox.DataSource).FirstOrDefault(entry => entry.ModelID == modelId);
            if (item != null)
            {
                return item.Text;
            }

            return null;
        }

        /// <summary>
        /// Maps a marker's display text to its id, or null when none matches.
        /// </summary>
        public string FindMarkerId(string text)
        {
            ComboItemMarker item = ((List<ComboItemMarker>)markerComboBox.DataSource).FirstOrDefault(entry => entry.Text == text);
            if (item != null)
            {
                return item.MarkerID;
            }

            return null;
        }

        /// <summary>
        /// Maps a light's display text to its id, or null when none matches.
        /// </summary>
        public string FindLightId(string text)
        {
            ComboItemLight item = ((List<ComboItemLight>)lightComboBox.DataSource).FirstOrDefault(entry => entry.Text == text);
            if (item != null)
            {
                return item.LightID;
            }

            return null;
        }

        /// <summary>
        /// Maps a signal's display text to its id, or null when none matches.
        /// </summary>
        public string FindSignalId(string text)
        {
            ComboItemSignal item = ((List<ComboItemSignal>)signalComboBox.DataSource).FirstOrDefault(entry => entry.Text == text);
            if (item != null)
            {
                return item.SignalID;
            }

            return null;
        }

        /// <summary>
        /// Maps a marker id back to its display text, or null.
        /// </summary>
        public string FindMarkerText(string markerId)
        {
            ComboItemMarker item = ((List<ComboItemMarker>)markerComboBox.DataSource).FirstOrDefault(entry => entry.MarkerID == markerId);
            if (item != null)
            {
                return item.Text;
            }

            return null;
        }

        /// <summary>
        /// Sort key for PlaceAtAirport: the distance from the aircraft to the spot.
        /// </summary>
        private double DistanceToSpot(SpotEntry spot)
        {
            return FlightModel.Position.DistanceTo(spot.Position);
        }

        /// <summary>
        /// Sort key for CheckAutoPlacement: the distance from the placement to the aircraft.
        /// </summary>
        private double DistanceToPlacement(MarkerPlacement placement)
        {
            return placement.Position.DistanceTo(FlightModel.Position);
        }

        /// <summary>
        /// Disposes the component container only on an explicit dispose, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control with its initial layout. The constructor later replaces several
        /// ranges set here and the window size. detailsPanel starts hidden at top 497. KeyPreview
        /// routes keys to Form1_KeyDown, and TopMost keeps the window above other windows.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            distanceTextBox = new TextBox();
            distanceLabel = new Label();
            stopDistanceLabel = new Label();
            stopDistanceTextBox = new TextBox();
            bankTextBox = new TextBox();
            bankLabel = new Label();
            throttleTextBox = new TextBox();
            throttleLabel = new Label();
            headingTextBox = new TextBox();
            headingLabel = new Label();
            progressTextBox = new TextBox();
            progressLabel = new Label();
            aircraftHeaderLabel = new Label();
            marshallerHeaderLabel = new Label();
            lateralAngleTextBox = new TextBox();
            lateralAngleLabel = new Label();
            bearingTextBox = new TextBox();
            bearingLabel = new Label();
            completionTextBox = new TextBox();
            completionLabel = new Label();
            stageTextBox = new TextBox();
            stageLabel = new Label();
            extraPercentUnitLabel = new Label();
            throttleUnitLabel = new Label();
            completionUnitLabel = new Label();
            bankUnitLabel = new Label();
            headingUnitLabel = new Label();
            lateralAngleUnitLabel = new Label();
            bearingUnitLabel = new Label();
            distanceUnitLabel = new Label();
            stopDistanceUnitLabel = new Label();
            detailsPanel = new Panel();
            progressUnitLabel = new Label();
            requestsTextBox = new TextBox();
            requestsLabel = new Label();
            placementsTextBox = new TextBox();
            placementsLabel = new Label();
            placeButton = new Button();
            simulatorLabel = new Label();
            aircraftLabel = new Label();
            readyLabel = new Label();
            simulatorPanel = new Panel();
            aircraftPanel = new Panel();
            readyPanel = new Panel();
            angleLabel = new Label();
            radiusLabel = new Label();
            angleUnitLabel = new Label();
            radiusUnitLabel = new Label();
            focusTextBox = new TextBox();
            nextSpotButton = new Button();
            groundRadioButton = new RadioButton();
            heightRadioButton = new RadioButton();
            statusTextBox = new TextBox();
            validatedCheckBox = new CheckBox();
            headingUpDown = new NumericUpDown();
            headingValueLabel = new Label();
            lockHeadingButton = new Button();
            guidanceCheckBox = new CheckBox();
            stepUpDown = new NumericUpDown();
            stepLabel = new Label();
            angleUpDown = new NumericUpDown();
            headingValueUnitLabel = new Label();
            modelComboBox = new ComboBox();
            modelLabel = new Label();
            phaseComboBox = new ComboBox();
            phaseLabel = new Label();
            aircraftStateLabel = new Label();
            markerComboBox = new ComboBox();
            markerLabel = new Label();
            lightComboBox = new ComboBox();
            lightLabel = new Label();
            signalComboBox = new ComboBox();
            signalLabel = new Label();
            radiusUpDown = new CommitNumericUpDown();
            detailsPanel.SuspendLayout();
            ((ISupportInitialize)headingUpDown).BeginInit();
            ((ISupportInitialize)stepUpDown).BeginInit();
            ((ISupportInitialize)angleUpDown).BeginInit();
            ((ISupportInitialize)radiusUpDown).BeginInit();
            SuspendLayout();
            //
            // distanceTextBox
            //
            distanceTextBox.Enabled = false;
            distanceTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            distanceTextBox.Location = new Point(240, 298);
            distanceTextBox.Margin = new Padding(3, 2, 3, 2);
            distanceTextBox.Name = Strings.bi();
            distanceTextBox.Size = new Size(256, 24);
            distanceTextBox.TabIndex = 2;
            distanceTextBox.Text = Strings.BO();
            distanceTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // distanceLabel
            //
            distanceLabel.AutoSize = true;
            distanceLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            distanceLabel.Location = new Point(25, 300);
            distanceLabel.Name = Strings.bj();
            distanceLabel.Size = new Size(123, 19);
            distanceLabel.TabIndex = 0;
            distanceLabel.Text = Strings.bK();
            distanceLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // stopDistanceLabel
            //
            stopDistanceLabel.AutoSize = true;
            stopDistanceLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            stopDistanceLabel.Location = new Point(25, 331);
            stopDistanceLabel.Name = Strings.bk();
            stopDistanceLabel.Size = new Size(135, 19);
            stopDistanceLabel.TabIndex = 6;
            stopDistanceLabel.Text = Strings.bL();
            stopDistanceLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // stopDistanceTextBox
            //
            stopDistanceTextBox.Enabled = false;
            stopDistanceTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            stopDistanceTextBox.Location = new Point(240, 327);
            stopDistanceTextBox.Margin = new Padding(3, 2, 3, 2);
            stopDistanceTextBox.Name = Strings.bl();
            stopDistanceTextBox.Size = new Size(256, 24);
            stopDistanceTextBox.TabIndex = 7;
            stopDistanceTextBox.Text = Strings.BO();
            stopDistanceTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // bankTextBox
            //
            bankTextBox.Enabled = false;
            bankTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            bankTextBox.Location = new Point(240, 14);
            bankTextBox.Margin = new Padding(3, 2, 3, 2);
            bankTextBox.Name = Strings.bM();
            bankTextBox.Size = new Size(256, 24);
            bankTextBox.TabIndex = 10;
            bankTextBox.Text = Strings.BO();
            bankTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // bankLabel
            //
            bankLabel.AutoSize = true;
            bankLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            bankLabel.Location = new Point(25, 15);
            bankLabel.Name = Strings.bm();
            bankLabel.Size = new Size(48, 19);
            bankLabel.TabIndex = 11;
            bankLabel.Text = Strings.bN();
            bankLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // throttleTextBox
            //
            throttleTextBox.Enabled = false;
            throttleTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            throttleTextBox.Location = new Point(240, 358);
            throttleTextBox.Margin = new Padding(3, 2, 3, 2);
            throttleTextBox.Name = Strings.bn();
            throttleTextBox.Size = new Size(256, 24);
            throttleTextBox.TabIndex = 12;
            throttleTextBox.Text = Strings.BO();
            throttleTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // throttleLabel
            //
            throttleLabel.AutoSize = true;
            throttleLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            throttleLabel.Location = new Point(25, 358);
            throttleLabel.Name = Strings.bO();
            throttleLabel.Size = new Size(78, 19);
            throttleLabel.TabIndex = 13;
            throttleLabel.Text = Strings.bo();
            throttleLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // headingTextBox
            //
            headingTextBox.Enabled = false;
            headingTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            headingTextBox.Location = new Point(240, 389);
            headingTextBox.Margin = new Padding(3, 2, 3, 2);
            headingTextBox.Name = Strings.bP();
            headingTextBox.Size = new Size(256, 24);
            headingTextBox.TabIndex = 14;
            headingTextBox.Text = Strings.BO();
            headingTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // headingLabel
            //
            headingLabel.AutoSize = true;
            headingLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            headingLabel.Location = new Point(25, 388);
            headingLabel.Name = Strings.bp();
            headingLabel.Size = new Size(69, 19);
            headingLabel.TabIndex = 15;
            headingLabel.Text = Strings.bQ();
            headingLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // progressTextBox
            //
            progressTextBox.Enabled = false;
            progressTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            progressTextBox.Location = new Point(240, 146);
            progressTextBox.Margin = new Padding(3, 2, 3, 2);
            progressTextBox.Name = Strings.bq();
            progressTextBox.Size = new Size(256, 24);
            progressTextBox.TabIndex = 16;
            progressTextBox.Text = Strings.BO();
            progressTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // progressLabel
            //
            progressLabel.AutoSize = true;
            progressLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            progressLabel.Location = new Point(27, 148);
            progressLabel.Name = Strings.bR();
            progressLabel.Size = new Size(50, 19);
            progressLabel.TabIndex = 17;
            progressLabel.Text = Strings.br();
            progressLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // aircraftHeaderLabel
            //
            aircraftHeaderLabel.AutoSize = true;
            aircraftHeaderLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            aircraftHeaderLabel.Location = new Point(27, 118);
            aircraftHeaderLabel.Name = Strings.bS();
            aircraftHeaderLabel.Size = new Size(90, 19);
            aircraftHeaderLabel.TabIndex = 18;
            aircraftHeaderLabel.Text = Strings.bs();
            aircraftHeaderLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // marshallerHeaderLabel
            //
            marshallerHeaderLabel.AutoSize = true;
            marshallerHeaderLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            marshallerHeaderLabel.Location = new Point(25, 262);
            marshallerHeaderLabel.Name = Strings.bT();
            marshallerHeaderLabel.Size = new Size(89, 19);
            marshallerHeaderLabel.TabIndex = 19;
            marshallerHeaderLabel.Text = Strings.bt();
            marshallerHeaderLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // lateralAngleTextBox
            //
            lateralAngleTextBox.Enabled = false;
            lateralAngleTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            lateralAngleTextBox.Location = new Point(240, 418);
            lateralAngleTextBox.Margin = new Padding(3, 2, 3, 2);
            lateralAngleTextBox.Name = Strings.bU();
            lateralAngleTextBox.Size = new Size(256, 24);
            lateralAngleTextBox.TabIndex = 20;
            lateralAngleTextBox.Text = Strings.BO();
            lateralAngleTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // lateralAngleLabel
            //
            lateralAngleLabel.AutoSize = true;
            lateralAngleLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            lateralAngleLabel.Location = new Point(25, 418);
            lateralAngleLabel.Name = Strings.bu();
            lateralAngleLabel.Size = new Size(127, 19);
            lateralAngleLabel.TabIndex = 21;
            lateralAngleLabel.Text = Strings.bV();
            lateralAngleLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // bearingTextBox
            //
            bearingTextBox.Enabled = false;
            bearingTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            bearingTextBox.Location = new Point(240, 449);
            bearingTextBox.Margin = new Padding(3, 2, 3, 2);
            bearingTextBox.Name = Strings.bv();
            bearingTextBox.Size = new Size(256, 24);
            bearingTextBox.TabIndex = 22;
            bearingTextBox.Text = Strings.BO();
            bearingTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // bearingLabel
            //
            bearingLabel.AutoSize = true;
            bearingLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            bearingLabel.Location = new Point(25, 450);
            bearingLabel.Name = Strings.bW();
            bearingLabel.Size = new Size(132, 19);
            bearingLabel.TabIndex = 23;
            bearingLabel.Text = Strings.bw();
            bearingLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // completionTextBox
            //
            completionTextBox.Enabled = false;
            completionTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            completionTextBox.Location = new Point(240, 210);
            completionTextBox.Margin = new Padding(3, 2, 3, 2);
            completionTextBox.Name = Strings.bX();
            completionTextBox.Size = new Size(256, 24);
            completionTextBox.TabIndex = 24;
            completionTextBox.Text = Strings.BO();
            completionTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // completionLabel
            //
            completionLabel.AutoSize = true;
            completionLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            completionLabel.Location = new Point(27, 212);
            completionLabel.Name = Strings.bx();
            completionLabel.Size = new Size(144, 19);
            completionLabel.TabIndex = 25;
            completionLabel.Text = Strings.bY();
            completionLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // stageTextBox
            //
            stageTextBox.Enabled = false;
            stageTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            stageTextBox.Location = new Point(240, 178);
            stageTextBox.Margin = new Padding(3, 2, 3, 2);
            stageTextBox.Name = Strings.by();
            stageTextBox.Size = new Size(256, 24);
            stageTextBox.TabIndex = 26;
            stageTextBox.Text = Strings.BO();
            stageTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // stageLabel
            //
            stageLabel.AutoSize = true;
            stageLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            stageLabel.Location = new Point(27, 180);
            stageLabel.Name = Strings.bZ();
            stageLabel.Size = new Size(81, 19);
            stageLabel.TabIndex = 27;
            stageLabel.Text = Strings.bz();
            stageLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // extraPercentUnitLabel
            //
            extraPercentUnitLabel.AutoSize = true;
            extraPercentUnitLabel.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            extraPercentUnitLabel.Location = new Point(620, 146);
            extraPercentUnitLabel.Name = Strings.CA();
            extraPercentUnitLabel.Size = new Size(18, 17);
            extraPercentUnitLabel.TabIndex = 28;
            extraPercentUnitLabel.Text = Strings.Ca();
            extraPercentUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // throttleUnitLabel
            //
            throttleUnitLabel.AutoSize = true;
            throttleUnitLabel.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            throttleUnitLabel.Location = new Point(501, 359);
            throttleUnitLabel.Name = Strings.CB();
            throttleUnitLabel.Size = new Size(18, 17);
            throttleUnitLabel.TabIndex = 29;
            throttleUnitLabel.Text = Strings.Ca();
            throttleUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // completionUnitLabel
            //
            completionUnitLabel.AutoSize = true;
            completionUnitLabel.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            completionUnitLabel.Location = new Point(501, 210);
            completionUnitLabel.Name = Strings.Cb();
            completionUnitLabel.Size = new Size(18, 17);
            completionUnitLabel.TabIndex = 30;
            completionUnitLabel.Text = Strings.Ca();
            completionUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // bankUnitLabel
            //
            bankUnitLabel.AutoSize = true;
            bankUnitLabel.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            bankUnitLabel.Location = new Point(501, 14);
            bankUnitLabel.Name = Strings.CC();
            bankUnitLabel.Size = new Size(18, 17);
            bankUnitLabel.TabIndex = 31;
            bankUnitLabel.Text = Strings.Cc();
            bankUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // headingUnitLabel
            //
            headingUnitLabel.AutoSize = true;
            headingUnitLabel.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            headingUnitLabel.Location = new Point(501, 390);
            headingUnitLabel.Name = Strings.CD();
            headingUnitLabel.Size = new Size(18, 17);
            headingUnitLabel.TabIndex = 33;
            headingUnitLabel.Text = Strings.Cc();
            headingUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // lateralAngleUnitLabel
            //
            lateralAngleUnitLabel.AutoSize = true;
            lateralAngleUnitLabel.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            lateralAngleUnitLabel.Location = new Point(501, 421);
            lateralAngleUnitLabel.Name = Strings.Cd();
            lateralAngleUnitLabel.Size = new Size(18, 17);
            lateralAngleUnitLabel.TabIndex = 34;
            lateralAngleUnitLabel.Text = Strings.Cc();
            lateralAngleUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // bearingUnitLabel
            //
            bearingUnitLabel.AutoSize = true;
            bearingUnitLabel.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            bearingUnitLabel.Location = new Point(501, 450);
            bearingUnitLabel.Name = Strings.CE();
            bearingUnitLabel.Size = new Size(18, 17);
            bearingUnitLabel.TabIndex = 35;
            bearingUnitLabel.Text = Strings.Cc();
            bearingUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // distanceUnitLabel
            //
            distanceUnitLabel.AutoSize = true;
            distanceUnitLabel.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            distanceUnitLabel.Location = new Point(501, 299);
            distanceUnitLabel.Name = Strings.Ce();
            distanceUnitLabel.Size = new Size(18, 17);
            distanceUnitLabel.TabIndex = 36;
            distanceUnitLabel.Text = Strings.CF();
            distanceUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // stopDistanceUnitLabel
            //
            stopDistanceUnitLabel.AutoSize = true;
            stopDistanceUnitLabel.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            stopDistanceUnitLabel.Location = new Point(501, 330);
            stopDistanceUnitLabel.Name = Strings.Cf();
            stopDistanceUnitLabel.Size = new Size(18, 17);
            stopDistanceUnitLabel.TabIndex = 37;
            stopDistanceUnitLabel.Text = Strings.CF();
            stopDistanceUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // detailsPanel
            //
            detailsPanel.Controls.Add(progressUnitLabel);
            detailsPanel.Controls.Add(requestsTextBox);
            detailsPanel.Controls.Add(requestsLabel);
            detailsPanel.Controls.Add(placementsTextBox);
            detailsPanel.Controls.Add(placementsLabel);
            detailsPanel.Controls.Add(distanceTextBox);
            detailsPanel.Controls.Add(stopDistanceUnitLabel);
            detailsPanel.Controls.Add(distanceUnitLabel);
            detailsPanel.Controls.Add(distanceLabel);
            detailsPanel.Controls.Add(bearingUnitLabel);
            detailsPanel.Controls.Add(lateralAngleUnitLabel);
            detailsPanel.Controls.Add(headingUnitLabel);
            detailsPanel.Controls.Add(stopDistanceLabel);
            detailsPanel.Controls.Add(bankUnitLabel);
            detailsPanel.Controls.Add(stopDistanceTextBox);
            detailsPanel.Controls.Add(completionUnitLabel);
            detailsPanel.Controls.Add(throttleUnitLabel);
            detailsPanel.Controls.Add(extraPercentUnitLabel);
            detailsPanel.Controls.Add(bankTextBox);
            detailsPanel.Controls.Add(stageLabel);
            detailsPanel.Controls.Add(bankLabel);
            detailsPanel.Controls.Add(stageTextBox);
            detailsPanel.Controls.Add(throttleTextBox);
            detailsPanel.Controls.Add(completionLabel);
            detailsPanel.Controls.Add(throttleLabel);
            detailsPanel.Controls.Add(completionTextBox);
            detailsPanel.Controls.Add(headingTextBox);
            detailsPanel.Controls.Add(bearingLabel);
            detailsPanel.Controls.Add(headingLabel);
            detailsPanel.Controls.Add(bearingTextBox);
            detailsPanel.Controls.Add(progressTextBox);
            detailsPanel.Controls.Add(lateralAngleLabel);
            detailsPanel.Controls.Add(progressLabel);
            detailsPanel.Controls.Add(lateralAngleTextBox);
            detailsPanel.Controls.Add(aircraftHeaderLabel);
            detailsPanel.Controls.Add(marshallerHeaderLabel);
            detailsPanel.Location = new Point(0, 497);
            detailsPanel.Margin = new Padding(3, 2, 3, 2);
            detailsPanel.Name = Strings.CG();
            detailsPanel.Size = new Size(560, 498);
            detailsPanel.TabIndex = 38;
            detailsPanel.Visible = false;
            //
            // progressUnitLabel
            //
            progressUnitLabel.AutoSize = true;
            progressUnitLabel.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            progressUnitLabel.Location = new Point(500, 150);
            progressUnitLabel.Name = Strings.Cg();
            progressUnitLabel.Size = new Size(18, 17);
            progressUnitLabel.TabIndex = 42;
            progressUnitLabel.Text = Strings.Ca();
            progressUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // requestsTextBox
            //
            requestsTextBox.Enabled = false;
            requestsTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            requestsTextBox.Location = new Point(100, 76);
            requestsTextBox.Margin = new Padding(3, 2, 3, 2);
            requestsTextBox.Name = Strings.CH();
            requestsTextBox.Size = new Size(396, 24);
            requestsTextBox.TabIndex = 41;
            requestsTextBox.Text = Strings.BO();
            requestsTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // requestsLabel
            //
            requestsLabel.AutoSize = true;
            requestsLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            requestsLabel.Location = new Point(27, 76);
            requestsLabel.Name = Strings.Ch();
            requestsLabel.Size = new Size(62, 19);
            requestsLabel.TabIndex = 40;
            requestsLabel.Text = Strings.CI();
            requestsLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // placementsTextBox
            //
            placementsTextBox.Enabled = false;
            placementsTextBox.Font = new Font(Strings.bI(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            placementsTextBox.Location = new Point(240, 44);
            placementsTextBox.Margin = new Padding(3, 2, 3, 2);
            placementsTextBox.Name = Strings.Ci();
            placementsTextBox.Size = new Size(256, 24);
            placementsTextBox.TabIndex = 39;
            placementsTextBox.Text = Strings.BO();
            placementsTextBox.TextAlign = HorizontalAlignment.Right;
            //
            // placementsLabel
            //
            placementsLabel.AutoSize = true;
            placementsLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            placementsLabel.Location = new Point(27, 44);
            placementsLabel.Name = Strings.CJ();
            placementsLabel.Size = new Size(92, 19);
            placementsLabel.TabIndex = 38;
            placementsLabel.Text = Strings.bc();
            placementsLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // placeButton
            //
            placeButton.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            placeButton.Location = new Point(13, 106);
            placeButton.Margin = new Padding(4, 4, 4, 4);
            placeButton.Name = Strings.Cj();
            placeButton.Size = new Size(87, 28);
            placeButton.TabIndex = 38;
            placeButton.Text = Strings.CK();
            placeButton.UseVisualStyleBackColor = true;
            placeButton.Click += new EventHandler(PlaceButton_Click);
            //
            // simulatorLabel
            //
            simulatorLabel.AutoSize = true;
            simulatorLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            simulatorLabel.Location = new Point(20, 11);
            simulatorLabel.Margin = new Padding(11, 10, 11, 10);
            simulatorLabel.Name = Strings.Ck();
            simulatorLabel.Size = new Size(141, 19);
            simulatorLabel.TabIndex = 0;
            simulatorLabel.Text = Strings.CL();
            simulatorLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // aircraftLabel
            //
            aircraftLabel.AutoSize = true;
            aircraftLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            aircraftLabel.Location = new Point(20, 42);
            aircraftLabel.Margin = new Padding(11, 10, 11, 10);
            aircraftLabel.Name = Strings.Cl();
            aircraftLabel.Size = new Size(162, 19);
            aircraftLabel.TabIndex = 40;
            aircraftLabel.Text = Strings.CM();
            //
            // readyLabel
            //
            readyLabel.AutoSize = true;
            readyLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            readyLabel.Location = new Point(20, 74);
            readyLabel.Margin = new Padding(11, 10, 11, 10);
            readyLabel.Name = Strings.Cm();
            readyLabel.Size = new Size(98, 19);
            readyLabel.TabIndex = 41;
            readyLabel.Text = Strings.CN();
            //
            // simulatorPanel
            //
            simulatorPanel.BackColor = Color.Tomato;
            simulatorPanel.BorderStyle = BorderStyle.FixedSingle;
            simulatorPanel.Location = new Point(240, 7);
            simulatorPanel.Margin = new Padding(5, 5, 5, 5);
            simulatorPanel.Name = Strings.Cn();
            simulatorPanel.Size = new Size(26, 24);
            simulatorPanel.TabIndex = 42;
            //
            // aircraftPanel
            //
            aircraftPanel.BackColor = Color.Tomato;
            aircraftPanel.BorderStyle = BorderStyle.FixedSingle;
            aircraftPanel.Location = new Point(240, 39);
            aircraftPanel.Margin = new Padding(5, 5, 5, 5);
            aircraftPanel.Name = Strings.CO();
            aircraftPanel.Size = new Size(26, 24);
            aircraftPanel.TabIndex = 43;
            //
            // readyPanel
            //
            readyPanel.BackColor = Color.Tomato;
            readyPanel.BorderStyle = BorderStyle.FixedSingle;
            readyPanel.Location = new Point(240, 71);
            readyPanel.Margin = new Padding(5, 5, 5, 5);
            readyPanel.Name = Strings.Co();
            readyPanel.Size = new Size(26, 24);
            readyPanel.TabIndex = 44;
            //
            // angleLabel
            //
            angleLabel.AutoSize = true;
            angleLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            angleLabel.Location = new Point(20, 251);
            angleLabel.Margin = new Padding(11, 10, 11, 10);
            angleLabel.Name = Strings.CP();
            angleLabel.Size = new Size(132, 19);
            angleLabel.TabIndex = 45;
            angleLabel.Text = Strings.Cp();
            angleLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // radiusLabel
            //
            radiusLabel.AutoSize = true;
            radiusLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            radiusLabel.Location = new Point(20, 183);
            radiusLabel.Margin = new Padding(11, 10, 11, 10);
            radiusLabel.Name = Strings.CQ();
            radiusLabel.Size = new Size(63, 19);
            radiusLabel.TabIndex = 46;
            radiusLabel.Text = Strings.Cq();
            radiusLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // angleUnitLabel
            //
            angleUnitLabel.AutoSize = true;
            angleUnitLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            angleUnitLabel.Location = new Point(320, 249);
            angleUnitLabel.Name = Strings.CR();
            angleUnitLabel.Size = new Size(16, 19);
            angleUnitLabel.TabIndex = 49;
            angleUnitLabel.Text = Strings.Cc();
            angleUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // radiusUnitLabel
            //
            radiusUnitLabel.AutoSize = true;
            radiusUnitLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            radiusUnitLabel.Location = new Point(320, 182);
            radiusUnitLabel.Name = Strings.Cr();
            radiusUnitLabel.Size = new Size(23, 19);
            radiusUnitLabel.TabIndex = 50;
            radiusUnitLabel.Text = Strings.CF();
            radiusUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // focusTextBox
            //
            focusTextBox.Location = new Point(27, 834);
            focusTextBox.Margin = new Padding(4, 4, 4, 4);
            focusTextBox.Name = Strings.CS();
            focusTextBox.Size = new Size(0, 22);
            focusTextBox.TabIndex = 0;
            //
            // nextSpotButton
            //
            nextSpotButton.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            nextSpotButton.Location = new Point(360, 106);
            nextSpotButton.Margin = new Padding(4, 4, 4, 4);
            nextSpotButton.Name = Strings.Cs();
            nextSpotButton.Size = new Size(87, 28);
            nextSpotButton.TabIndex = 51;
            nextSpotButton.Text = Strings.CT();
            nextSpotButton.UseVisualStyleBackColor = true;
            nextSpotButton.Click += new EventHandler(NextSpotButton_Click);
            //
            // groundRadioButton
            //
            groundRadioButton.AutoSize = true;
            groundRadioButton.Checked = true;
            groundRadioButton.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            groundRadioButton.Location = new Point(113, 106);
            groundRadioButton.Margin = new Padding(4, 4, 4, 4);
            groundRadioButton.Name = Strings.Ct();
            groundRadioButton.Size = new Size(89, 23);
            groundRadioButton.TabIndex = 52;
            groundRadioButton.TabStop = true;
            groundRadioButton.Text = Strings.CU();
            groundRadioButton.UseVisualStyleBackColor = true;
            //
            // heightRadioButton
            //
            heightRadioButton.AutoSize = true;
            heightRadioButton.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            heightRadioButton.Location = new Point(213, 106);
            heightRadioButton.Margin = new Padding(4, 4, 4, 4);
            heightRadioButton.Name = Strings.Cu();
            heightRadioButton.Size = new Size(121, 23);
            heightRadioButton.TabIndex = 53;
            heightRadioButton.Text = Strings.CV();
            heightRadioButton.UseVisualStyleBackColor = true;
            //
            // statusTextBox
            //
            statusTextBox.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            statusTextBox.Location = new Point(20, 462);
            statusTextBox.Margin = new Padding(3, 2, 3, 2);
            statusTextBox.Name = Strings.Cv();
            statusTextBox.ReadOnly = true;
            statusTextBox.Size = new Size(425, 26);
            statusTextBox.TabIndex = 54;
            //
            // validatedCheckBox
            //
            validatedCheckBox.AutoSize = true;
            validatedCheckBox.Font = new Font(Strings.bJ(), 11.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            validatedCheckBox.Location = new Point(287, 71);
            validatedCheckBox.Margin = new Padding(4, 4, 4, 4);
            validatedCheckBox.Name = Strings.CW();
            validatedCheckBox.Size = new Size(112, 26);
            validatedCheckBox.TabIndex = 55;
            validatedCheckBox.Text = Strings.Cw();
            validatedCheckBox.UseVisualStyleBackColor = true;
            //
            // headingUpDown
            //
            headingUpDown.Enabled = false;
            headingUpDown.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            headingUpDown.Location = new Point(240, 212);
            headingUpDown.Margin = new Padding(4, 4, 4, 4);
            headingUpDown.Maximum = new decimal(new int[] { 359, 0, 0, 0 });
            headingUpDown.Name = Strings.CX();
            headingUpDown.Size = new Size(73, 26);
            headingUpDown.TabIndex = 56;
            //
            // headingValueLabel
            //
            headingValueLabel.AutoSize = true;
            headingValueLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            headingValueLabel.Location = new Point(20, 218);
            headingValueLabel.Margin = new Padding(11, 10, 11, 10);
            headingValueLabel.Name = Strings.Cx();
            headingValueLabel.Size = new Size(73, 19);
            headingValueLabel.TabIndex = 57;
            headingValueLabel.Text = Strings.bQ();
            headingValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // lockHeadingButton
            //
            lockHeadingButton.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            lockHeadingButton.Location = new Point(360, 212);
            lockHeadingButton.Margin = new Padding(4, 4, 4, 4);
            lockHeadingButton.Name = Strings.CY();
            lockHeadingButton.Size = new Size(87, 28);
            lockHeadingButton.TabIndex = 58;
            lockHeadingButton.Text = Strings.BI();
            lockHeadingButton.UseVisualStyleBackColor = true;
            lockHeadingButton.Click += new EventHandler(LockHeadingButton_Click);
            //
            // guidanceCheckBox
            //
            guidanceCheckBox.AutoSize = true;
            guidanceCheckBox.CheckAlign = ContentAlignment.MiddleRight;
            guidanceCheckBox.Font = new Font(Strings.bJ(), 11.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            guidanceCheckBox.Location = new Point(20, 391);
            guidanceCheckBox.Margin = new Padding(4, 4, 4, 4);
            guidanceCheckBox.Name = Strings.Cy();
            guidanceCheckBox.Size = new Size(76, 26);
            guidanceCheckBox.TabIndex = 59;
            guidanceCheckBox.Text = Strings.CZ();
            guidanceCheckBox.UseVisualStyleBackColor = true;
            //
            // stepUpDown
            //
            stepUpDown.Enabled = false;
            stepUpDown.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            stepUpDown.Location = new Point(240, 390);
            stepUpDown.Margin = new Padding(4, 4, 4, 4);
            stepUpDown.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            stepUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            stepUpDown.Name = Strings.Cz();
            stepUpDown.Size = new Size(73, 26);
            stepUpDown.TabIndex = 60;
            stepUpDown.Value = new decimal(new int[] { 3, 0, 0, 0 });
            stepUpDown.ValueChanged += new EventHandler(StepUpDown_ValueChanged);
            //
            // stepLabel
            //
            stepLabel.AutoSize = true;
            stepLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            stepLabel.Location = new Point(187, 394);
            stepLabel.Margin = new Padding(11, 10, 11, 10);
            stepLabel.Name = Strings.cA();
            stepLabel.Size = new Size(43, 19);
            stepLabel.TabIndex = 61;
            stepLabel.Text = Strings.ca();
            stepLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // angleUpDown
            //
            angleUpDown.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            angleUpDown.Location = new Point(240, 246);
            angleUpDown.Margin = new Padding(4, 4, 4, 4);
            angleUpDown.Maximum = new decimal(new int[] { 40, 0, 0, 0 });
            angleUpDown.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            angleUpDown.Name = Strings.cB();
            angleUpDown.Size = new Size(73, 26);
            angleUpDown.TabIndex = 63;
            angleUpDown.Value = new decimal(new int[] { 12, 0, 0, 0 });
            angleUpDown.ValueChanged += new EventHandler(AngleUpDown_ValueChanged);
            //
            // headingValueUnitLabel
            //
            headingValueUnitLabel.AutoSize = true;
            headingValueUnitLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            headingValueUnitLabel.Location = new Point(320, 215);
            headingValueUnitLabel.Name = Strings.cb();
            headingValueUnitLabel.Size = new Size(16, 19);
            headingValueUnitLabel.TabIndex = 65;
            headingValueUnitLabel.Text = Strings.Cc();
            headingValueUnitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // modelComboBox
            //
            modelComboBox.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            modelComboBox.FormattingEnabled = true;
            modelComboBox.Location = new Point(240, 140);
            modelComboBox.Margin = new Padding(4, 4, 4, 4);
            modelComboBox.Name = Strings.cC();
            modelComboBox.Size = new Size(152, 27);
            modelComboBox.TabIndex = 66;
            modelComboBox.SelectedIndexChanged += new EventHandler(ModelComboBox_SelectedIndexChanged);
            //
            // modelLabel
            //
            modelLabel.AutoSize = true;
            modelLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            modelLabel.Location = new Point(20, 148);
            modelLabel.Margin = new Padding(11, 10, 11, 10);
            modelLabel.Name = Strings.cc();
            modelLabel.Size = new Size(87, 19);
            modelLabel.TabIndex = 67;
            modelLabel.Text = Strings.cD();
            modelLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // phaseComboBox
            //
            phaseComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            phaseComboBox.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            phaseComboBox.FormattingEnabled = true;
            phaseComboBox.Location = new Point(240, 423);
            phaseComboBox.Margin = new Padding(4, 4, 4, 4);
            phaseComboBox.Name = Strings.cd();
            phaseComboBox.Size = new Size(152, 27);
            phaseComboBox.TabIndex = 68;
            phaseComboBox.SelectedIndexChanged += new EventHandler(PhaseComboBox_SelectedIndexChanged);
            //
            // phaseLabel
            //
            phaseLabel.AutoSize = true;
            phaseLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            phaseLabel.Location = new Point(20, 430);
            phaseLabel.Margin = new Padding(11, 10, 11, 10);
            phaseLabel.Name = Strings.cE();
            phaseLabel.Size = new Size(105, 19);
            phaseLabel.TabIndex = 69;
            phaseLabel.Text = Strings.ce();
            phaseLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // aircraftStateLabel
            //
            aircraftStateLabel.AutoSize = true;
            aircraftStateLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            aircraftStateLabel.Location = new Point(273, 47);
            aircraftStateLabel.Margin = new Padding(11, 10, 11, 10);
            aircraftStateLabel.Name = Strings.cF();
            aircraftStateLabel.Size = new Size(0, 19);
            aircraftStateLabel.TabIndex = 70;
            //
            // markerComboBox
            //
            markerComboBox.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            markerComboBox.FormattingEnabled = true;
            markerComboBox.Location = new Point(240, 281);
            markerComboBox.Margin = new Padding(4, 4, 4, 4);
            markerComboBox.Name = Strings.cf();
            markerComboBox.Size = new Size(152, 27);
            markerComboBox.TabIndex = 71;
            markerComboBox.SelectedIndexChanged += new EventHandler(MarkerComboBox_SelectedIndexChanged);
            //
            // markerLabel
            //
            markerLabel.AutoSize = true;
            markerLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            markerLabel.Location = new Point(20, 286);
            markerLabel.Margin = new Padding(11, 10, 11, 10);
            markerLabel.Name = Strings.cG();
            markerLabel.Size = new Size(63, 19);
            markerLabel.TabIndex = 72;
            markerLabel.Text = Strings.cg();
            markerLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // lightComboBox
            //
            lightComboBox.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            lightComboBox.FormattingEnabled = true;
            lightComboBox.Location = new Point(240, 318);
            lightComboBox.Margin = new Padding(4, 4, 4, 4);
            lightComboBox.Name = Strings.cH();
            lightComboBox.Size = new Size(152, 27);
            lightComboBox.TabIndex = 73;
            lightComboBox.SelectedIndexChanged += new EventHandler(LightComboBox_SelectedIndexChanged);
            //
            // lightLabel
            //
            lightLabel.AutoSize = true;
            lightLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            lightLabel.Location = new Point(20, 322);
            lightLabel.Margin = new Padding(11, 10, 11, 10);
            lightLabel.Name = Strings.ch();
            lightLabel.Size = new Size(49, 19);
            lightLabel.TabIndex = 74;
            lightLabel.Text = Strings.cI();
            lightLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // signalComboBox
            //
            signalComboBox.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            signalComboBox.FormattingEnabled = true;
            signalComboBox.Location = new Point(240, 354);
            signalComboBox.Margin = new Padding(4, 4, 4, 4);
            signalComboBox.Name = Strings.ci();
            signalComboBox.Size = new Size(152, 27);
            signalComboBox.TabIndex = 75;
            signalComboBox.SelectedIndexChanged += new EventHandler(SignalComboBox_SelectedIndexChanged);
            //
            // signalLabel
            //
            signalLabel.AutoSize = true;
            signalLabel.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            signalLabel.Location = new Point(20, 359);
            signalLabel.Margin = new Padding(11, 10, 11, 10);
            signalLabel.Name = Strings.cJ();
            signalLabel.Size = new Size(57, 19);
            signalLabel.TabIndex = 76;
            signalLabel.Text = Strings.cj();
            signalLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // radiusUpDown
            //
            radiusUpDown.Font = new Font(Strings.bJ(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            radiusUpDown.Location = new Point(240, 177);
            radiusUpDown.Margin = new Padding(4, 4, 4, 4);
            radiusUpDown.Maximum = new decimal(new int[] { 40, 0, 0, 0 });
            radiusUpDown.Minimum = new decimal(new int[] { 8, 0, 0, 0 });
            radiusUpDown.Name = Strings.cK();
            radiusUpDown.Size = new Size(73, 26);
            radiusUpDown.TabIndex = 62;
            radiusUpDown.Value = new decimal(new int[] { 8, 0, 0, 0 });
            //
            // Form1
            //
            AutoScaleDimensions = new SizeF(8f, 16f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Control;
            ClientSize = new Size(1036, 1004);
            Controls.Add(signalLabel);
            Controls.Add(signalComboBox);
            Controls.Add(lightLabel);
            Controls.Add(lightComboBox);
            Controls.Add(markerLabel);
            Controls.Add(markerComboBox);
            Controls.Add(aircraftStateLabel);
            Controls.Add(phaseLabel);
            Controls.Add(phaseComboBox);
            Controls.Add(modelLabel);
            Controls.Add(modelComboBox);
            Controls.Add(headingValueUnitLabel);
            Controls.Add(angleUpDown);
            Controls.Add(radiusUpDown);
            Controls.Add(stepLabel);
            Controls.Add(stepUpDown);
            Controls.Add(guidanceCheckBox);
            Controls.Add(lockHeadingButton);
            Controls.Add(headingValueLabel);
            Controls.Add(headingUpDown);
            Controls.Add(validatedCheckBox);
            Controls.Add(statusTextBox);
            Controls.Add(heightRadioButton);
            Controls.Add(groundRadioButton);
            Controls.Add(nextSpotButton);
            Controls.Add(placeButton);
            Controls.Add(focusTextBox);
            Controls.Add(radiusUnitLabel);
            Controls.Add(angleUnitLabel);
            Controls.Add(radiusLabel);
            Controls.Add(angleLabel);
            Controls.Add(readyPanel);
            Controls.Add(aircraftPanel);
            Controls.Add(simulatorPanel);
            Controls.Add(readyLabel);
            Controls.Add(aircraftLabel);
            Controls.Add(simulatorLabel);
            Controls.Add(detailsPanel);
            Icon = (Icon)resources.GetObject(Strings.ck());
            KeyPreview = true;
            Margin = new Padding(3, 2, 3, 2);
            Name = Strings.cL();
            Text = Strings.cl();
            TopMost = true;
            Load += new EventHandler(Form1_Load);
            KeyDown += new KeyEventHandler(Form1_KeyDown);
            detailsPanel.ResumeLayout(false);
            detailsPanel.PerformLayout();
            ((ISupportInitialize)headingUpDown).EndInit();
            ((ISupportInitialize)stepUpDown).EndInit();
            ((ISupportInitialize)angleUpDown).EndInit();
            ((ISupportInitialize)radiusUpDown).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
