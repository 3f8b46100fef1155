// Stands in for the flight simulator's SimConnect managed API (namespace Microsoft.FlightSimulator.SimConnect):
// a plain in-process simulator for tests and tries. It holds only the members the program calls, plus a
// simulator side (the static class Simulator) through which a test or a try acts as the simulator.
// It holds objects, their data by datum name, airports and facility rows; it knows no variable
// meanings and computes no flight. Events are raised only inside ReceiveMessage, on the caller's thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.FlightSimulator.SimConnect
{
    /// <summary>
    /// Holds only five of the real data types, which also include INT64, FLOAT32, several other
    /// string sizes and more. FLOAT64, STRING64 and INITPOSITION therefore carry different numbers
    /// here than in the real enum. Apart from INITPOSITION, the datum type changes nothing in how
    /// this stub stores or returns a value.
    /// </summary>
    public enum SIMCONNECT_DATATYPE { INVALID, INT32, FLOAT64, STRING64, INITPOSITION }

    /// <summary>
    /// The real SECOND period is missing. VISUAL_FRAME and SIM_FRAME are not told apart: both are
    /// answered on the same RunFrame calls, driven by this stub's single frame timer or by
    /// Simulator.Frame.
    /// </summary>
    public enum SIMCONNECT_PERIOD { NEVER, ONCE, VISUAL_FRAME, SIM_FRAME }

    /// <summary>
    /// Only DEFAULT exists here, while the real enum also has CHANGED and TAGGED.
    /// RequestDataOnSimObject ignores its flags, so data always comes untagged and on every due
    /// frame, changed or not.
    /// </summary>
    public enum SIMCONNECT_DATA_REQUEST_FLAG { DEFAULT = 0 }

    /// <summary>
    /// Only DEFAULT exists here, while the real enum also has TAGGED. SetDataOnSimObject ignores
    /// its flags argument.
    /// </summary>
    public enum SIMCONNECT_DATA_SET_FLAG { DEFAULT = 0 }

    /// <summary>
    /// Only airports: the real enum also lists waypoints, NDBs and VORs. RequestFacilitiesList here
    /// ignores its type argument and always answers with the simulator side's airports.
    /// </summary>
    public enum SIMCONNECT_FACILITY_LIST_TYPE { AIRPORT }

    /// <summary>
    /// Holds two of the many real facility data types (the real enum also has RUNWAY, START,
    /// FREQUENCY, APPROACH and others), so HELIPAD is numbered 1 here instead of its real value.
    /// </summary>
    public enum SIMCONNECT_FACILITY_DATA_TYPE { AIRPORT, HELIPAD }

    /// <summary>Kinds of refusal this stand-in reports (the program logs the name).</summary>
    public enum SIMCONNECT_EXCEPTION : uint { NONE, ERROR, UNRECOGNIZED_ID, DATA_ERROR, CREATE_OBJECT_FAILED }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SIMCONNECT_DATA_INITPOSITION
    {
        public double Latitude;
        public double Longitude;
        public double Altitude;
        public double Pitch;
        public double Bank;
        public double Heading;
        public uint OnGround;
        public uint Airspeed;
    }

    public struct SIMCONNECT_DATA_FACILITY_AIRPORT
    {
        public string Ident;
        public string Region;
        public double Latitude;
        public double Longitude;
        public double Altitude;
    }

    /// <summary>Base of every received message; a bare one is the quit.</summary>
    public class SIMCONNECT_RECV { }

    public class SIMCONNECT_RECV_OPEN : SIMCONNECT_RECV
    {
        public string szApplicationName;
        public uint dwApplicationVersionMajor;
        public uint dwApplicationVersionMinor;
    }

    public class SIMCONNECT_RECV_EXCEPTION : SIMCONNECT_RECV
    {
        public uint dwException;
        public uint dwSendID;
        public uint dwIndex;
    }

    public class SIMCONNECT_RECV_SIMOBJECT_DATA : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public uint dwObjectID;
        public uint dwDefineID;
        public object[] dwData;
    }

    public class SIMCONNECT_RECV_ASSIGNED_OBJECT_ID : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public uint dwObjectID;
    }

    public class SIMCONNECT_RECV_AIRPORT_LIST : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public uint dwArraySize;
        public uint dwEntryNumber;
        public uint dwOutOf;
        public object[] rgData;
    }

    /// <summary>
    /// Has fewer fields than the real message, which also carries unique and parent request ids and
    /// list position (IsListItem, ItemIndex, ListSize). Here each added row comes as its own
    /// message, with no nesting under a parent.
    /// </summary>
    public class SIMCONNECT_RECV_FACILITY_DATA : SIMCONNECT_RECV
    {
        public uint UserRequestId;
        public SIMCONNECT_FACILITY_DATA_TYPE Type;
        public object[] Data;
    }

    public class SIMCONNECT_RECV_FACILITY_DATA_END : SIMCONNECT_RECV
    {
        public uint RequestId;
    }

    /// <summary>An object of the simulated world (simulator side): the user aircraft or an AI object.</summary>
    public class SimObject
    {
        public uint Id;
        public string Title;
        /// <summary>Given at creation; replaced by every INITPOSITION written to the object.</summary>
        public SIMCONNECT_DATA_INITPOSITION Position;
        public bool Alive = true;
        /// <summary>The object's data by datum name, as written by the program or the simulator side.</summary>
        public readonly Dictionary<string, object> Datums = new Dictionary<string, object>();
        /// <summary>The last value the program wrote with SetDataOnSimObject, per definition id.</summary>
        public readonly Dictionary<uint, object> Written = new Dictionary<uint, object>();
        internal SimConnect Owner;
    }

    /// <summary>The simulator side, for tests and tries. State lives here across connections.</summary>
    public static class Simulator
    {
        /// <summary>False: the simulator is not running and a new SimConnect throws a COMException.</summary>
        public static bool Running = true;
        public static string Name = "Simulator stand-in";
        public static uint VersionMajor = 11, VersionMinor = 0;
        /// <summary>Milliseconds between frames while connected (a WinForms timer); 0: frames only via Frame().</summary>
        public static int FrameIntervalMs = 50;
        /// <summary>Airports per AIRPORT_LIST message.</summary>
        public static int AirportPageSize = 20;
        /// <summary>The next N AICreateSimulatedObject calls answer with a CREATE_OBJECT_FAILED exception.</summary>
        public static int FailNextCreates;

        internal static readonly Dictionary<uint, SimObject> objects = new Dictionary<uint, SimObject>();
        internal static readonly List<Airport> airports = new List<Airport>();
        internal static uint nextObjectId = 100;

        internal class Airport
        {
            public SIMCONNECT_DATA_FACILITY_AIRPORT Entry;
            public readonly List<KeyValuePair<SIMCONNECT_FACILITY_DATA_TYPE, object>> Rows =
                new List<KeyValuePair<SIMCONNECT_FACILITY_DATA_TYPE, object>>();
        }

        static Simulator() { Reset(); }

        /// <summary>The open connection (the one the program made), or null.</summary>
        public static SimConnect Current { get; internal set; }

        public static SimObject User => Find(SimConnect.SIMCONNECT_OBJECT_ID_USER);

        /// <summary>The live objects, user aircraft first, then AI objects in creation order.</summary>
        public static IList<SimObject> Objects => objects.Values.OrderBy(o => o.Id).ToList();

        /// <summary>A live object by id, or null.</summary>
        public static SimObject Find(uint objectId) =>
            objects.TryGetValue(objectId, out SimObject o) ? o : null;

        /// <summary>Back to a fresh simulator: only the user aircraft (no data), no airports, defaults.</summary>
        public static void Reset()
        {
            foreach (SimObject o in objects.Values) o.Alive = false;
            objects.Clear();
            objects[SimConnect.SIMCONNECT_OBJECT_ID_USER] = new SimObject { Id = SimConnect.SIMCONNECT_OBJECT_ID_USER, Title = "" };
            airports.Clear();
            Running = true;
            FailNextCreates = 0;
        }

        /// <summary>Writes a struct's fields, in order, to an object's datums named by the current connection's definition.</summary>
        public static void SetData(uint objectId, Enum defineId, object data)
        {
            SimConnect c = Current ?? throw new InvalidOperationException("no connection");
            if (!c.defs.TryGetValue(SimConnect.U(defineId), out SimConnect.Definition def))
                throw new ArgumentException("definition not known to the connection: " + defineId);
            SimConnect.Write(Find(objectId) ?? throw new ArgumentException("no object " + objectId), def, data);
        }

        public static void SetUserData(Enum defineId, object data) => SetData(SimConnect.SIMCONNECT_OBJECT_ID_USER, defineId, data);

        public static void SetDatum(uint objectId, string datumName, object value) =>
            (Find(objectId) ?? throw new ArgumentException("no object " + objectId)).Datums[datumName ?? ""] = value;

        public static object GetDatum(uint objectId, string datumName) =>
            Find(objectId) != null && Find(objectId).Datums.TryGetValue(datumName ?? "", out object v) ? v : null;

        public static void AddAirport(string ident, string region, double latitude, double longitude, double altitude) =>
            airports.Add(new Airport { Entry = new SIMCONNECT_DATA_FACILITY_AIRPORT {
                Ident = ident, Region = region, Latitude = latitude, Longitude = longitude, Altitude = altitude } });

        /// <summary>
        /// Adds a facility row to an airport (rows are answered in the order added). The row is an instance of the
        /// struct the program registers for the type, another struct whose fields are taken in order, or an
        /// object[] of field values in order.
        /// </summary>
        public static void AddFacilityRow(string ident, SIMCONNECT_FACILITY_DATA_TYPE type, object row)
        {
            Airport a = airports.Find(x => x.Entry.Ident == ident) ?? throw new ArgumentException("no airport " + ident);
            a.Rows.Add(new KeyValuePair<SIMCONNECT_FACILITY_DATA_TYPE, object>(type, row));
        }

        /// <summary>Runs one frame on the current connection: answers every repeating data request.</summary>
        public static void Frame() => Current?.RunFrame();

        /// <summary>The simulator exits: queues QUIT on the current connection and stops running.</summary>
        public static void Quit()
        {
            Running = false;
            Current?.Enqueue(new SIMCONNECT_RECV(), null);
        }
    }

    public class SimConnect : IDisposable
    {
        public const uint SIMCONNECT_UNUSED = 0xFFFFFFFF;
        public const uint SIMCONNECT_OBJECT_ID_USER = 0;

        public delegate void RecvOpenEventHandler(SimConnect sender, SIMCONNECT_RECV_OPEN data);
        public delegate void RecvQuitEventHandler(SimConnect sender, SIMCONNECT_RECV data);
        public delegate void RecvExceptionEventHandler(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data);
        public delegate void RecvSimobjectDataEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data);
        public delegate void RecvAirportListEventHandler(SimConnect sender, SIMCONNECT_RECV_AIRPORT_LIST data);
        public delegate void RecvAssignedObjectIdEventHandler(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data);
        public delegate void RecvFacilityDataEventHandler(SimConnect sender, SIMCONNECT_RECV_FACILITY_DATA data);
        public delegate void RecvFacilityDataEndEventHandler(SimConnect sender, SIMCONNECT_RECV_FACILITY_DATA_END data);

        public event RecvOpenEventHandler OnRecvOpen;
        public event RecvQuitEventHandler OnRecvQuit;
        public event RecvExceptionEventHandler OnRecvException;
        public event RecvSimobjectDataEventHandler OnRecvSimobjectData;
        public event RecvAirportListEventHandler OnRecvAirportList;
        public event RecvAssignedObjectIdEventHandler OnRecvAssignedObjectId;
        public event RecvFacilityDataEventHandler OnRecvFacilityData;
        public event RecvFacilityDataEndEventHandler OnRecvFacilityDataEnd;

        internal class Definition
        {
            public readonly List<KeyValuePair<string, SIMCONNECT_DATATYPE>> Datums = new List<KeyValuePair<string, SIMCONNECT_DATATYPE>>();
            public Type Struct;
        }

        private class Request
        {
            public uint RequestId, DefineId, ObjectId, Origin, Interval, Limit, Sent;
            public long Frames;
            public bool Pending;
        }

        internal readonly Dictionary<uint, Definition> defs = new Dictionary<uint, Definition>();
        private readonly Dictionary<uint, List<string>> facilityDefs = new Dictionary<uint, List<string>>();
        private readonly Dictionary<SIMCONNECT_FACILITY_DATA_TYPE, Type> facilityStructs = new Dictionary<SIMCONNECT_FACILITY_DATA_TYPE, Type>();
        private readonly Dictionary<uint, Request> requests = new Dictionary<uint, Request>();
        private readonly Queue<KeyValuePair<SIMCONNECT_RECV, Request>> queue = new Queue<KeyValuePair<SIMCONNECT_RECV, Request>>();
        private readonly object gate = new object();
        private readonly IntPtr hWnd;
        private readonly uint userEventWin32;
        private readonly System.Windows.Forms.Timer frameTimer;
        private uint packetId;
        private bool posted, disposed;

        /// <summary>
        /// hEventHandle and configIndex are ignored. This stub never signals the event handle and
        /// only posts userEventWin32 to hWnd, so with a zero hWnd nothing announces new messages
        /// and the caller must call ReceiveMessage by itself.
        /// </summary>
        public SimConnect(string name, IntPtr hWnd, uint userEventWin32, WaitHandle hEventHandle, uint configIndex)
        {
            if (!Simulator.Running)
                throw new COMException("The simulator is not running.", unchecked((int)0x80004005));
            this.hWnd = hWnd;
            this.userEventWin32 = userEventWin32;
            Simulator.Current = this;
            Enqueue(new SIMCONNECT_RECV_OPEN {
                szApplicationName = Simulator.Name,
                dwApplicationVersionMajor = Simulator.VersionMajor,
                dwApplicationVersionMinor = Simulator.VersionMinor }, null);
            if (Simulator.FrameIntervalMs > 0)
            {
                frameTimer = new System.Windows.Forms.Timer { Interval = Simulator.FrameIntervalMs };
                frameTimer.Tick += (s, e) => RunFrame();
                frameTimer.Start();
            }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            frameTimer?.Stop();
            frameTimer?.Dispose();
            lock (gate) { queue.Clear(); requests.Clear(); }
            // AI objects go with the connection that created them.
            foreach (SimObject o in Simulator.objects.Values.Where(o => o.Owner == this).ToList()) Remove(o);
            if (Simulator.Current == this) Simulator.Current = null;
        }

        public uint GetLastSentPacketID() => packetId;

        /// <summary>Raises the events of the messages queued so far, in order (later ones wait for the next call).</summary>
        public void ReceiveMessage()
        {
            int n;
            lock (gate) { posted = false; n = queue.Count; }
            for (int i = 0; i < n && !disposed; i++)
            {
                KeyValuePair<SIMCONNECT_RECV, Request> item;
                lock (gate)
                {
                    if (queue.Count == 0) return;
                    item = queue.Dequeue();
                    if (item.Value != null) item.Value.Pending = false;
                }
                switch (item.Key)
                {
                    case SIMCONNECT_RECV_OPEN m: OnRecvOpen?.Invoke(this, m); break;
                    case SIMCONNECT_RECV_EXCEPTION m: OnRecvException?.Invoke(this, m); break;
                    case SIMCONNECT_RECV_SIMOBJECT_DATA m: OnRecvSimobjectData?.Invoke(this, m); break;
                    case SIMCONNECT_RECV_ASSIGNED_OBJECT_ID m: OnRecvAssignedObjectId?.Invoke(this, m); break;
                    case SIMCONNECT_RECV_AIRPORT_LIST m: OnRecvAirportList?.Invoke(this, m); break;
                    case SIMCONNECT_RECV_FACILITY_DATA m: OnRecvFacilityData?.Invoke(this, m); break;
                    case SIMCONNECT_RECV_FACILITY_DATA_END m: OnRecvFacilityDataEnd?.Invoke(this, m); break;
                    // Any message of the bare base type raises quit. This stub's messages lack the
                    // real header fields (dwSize, dwVersion, dwID), so their kind is known only
                    // from their class.
                    default: OnRecvQuit?.Invoke(this, item.Key); break;
                }
            }
        }

        /// <summary>
        /// unitsName, epsilon and datumId are ignored. Values are stored and returned exactly as
        /// written, with none of the unit conversion the real simulator performs, and the datum's
        /// order in the definition is all that links it to a struct field.
        /// </summary>
        public void AddToDataDefinition(Enum defineId, string datumName, string unitsName, SIMCONNECT_DATATYPE datumType, float epsilon, uint datumId)
        {
            packetId++;
            uint id = U(defineId);
            if (!defs.TryGetValue(id, out Definition def)) defs[id] = def = new Definition();
            def.Datums.Add(new KeyValuePair<string, SIMCONNECT_DATATYPE>(datumName ?? "", datumType));
        }

        public void RegisterDataDefineStruct<T>(Enum dwID)
        {
            uint id = U(dwID);
            if (!defs.TryGetValue(id, out Definition def)) defs[id] = def = new Definition();
            def.Struct = typeof(T);
        }

        public void RequestDataOnSimObject(Enum requestId, Enum defineId, uint objectId, SIMCONNECT_PERIOD period,
            SIMCONNECT_DATA_REQUEST_FLAG flags, uint origin, uint interval, uint limit)
        {
            packetId++;
            var req = new Request { RequestId = U(requestId), DefineId = U(defineId), ObjectId = objectId,
                Origin = origin, Interval = interval, Limit = limit };
            lock (gate) requests.Remove(req.RequestId);
            if (period == SIMCONNECT_PERIOD.NEVER) return;
            if (!defs.ContainsKey(req.DefineId)) { Fail(SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID, 2); return; }
            SimObject obj = Simulator.Find(objectId);
            if (obj == null) { Fail(SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID, 3); return; }
            if (period == SIMCONNECT_PERIOD.ONCE) Enqueue(Answer(req, obj), null);
            else lock (gate) requests[req.RequestId] = req;
        }

        public void SetDataOnSimObject(Enum defineId, uint objectId, SIMCONNECT_DATA_SET_FLAG flags, object pDataSet)
        {
            packetId++;
            uint id = U(defineId);
            if (!defs.TryGetValue(id, out Definition def)) { Fail(SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID, 1); return; }
            SimObject obj = Simulator.Find(objectId);
            if (obj == null) { Fail(SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID, 2); return; }
            if (pDataSet == null) { Fail(SIMCONNECT_EXCEPTION.DATA_ERROR, 4); return; }
            Write(obj, def, pDataSet);
            obj.Written[id] = pDataSet;
        }

        public void AICreateSimulatedObject(string szContainerTitle, SIMCONNECT_DATA_INITPOSITION InitPos, Enum RequestID)
        {
            packetId++;
            if (Simulator.FailNextCreates > 0)
            {
                Simulator.FailNextCreates--;
                Fail(SIMCONNECT_EXCEPTION.CREATE_OBJECT_FAILED, 1);
                return;
            }
            var obj = new SimObject { Id = Simulator.nextObjectId++, Title = szContainerTitle, Position = InitPos, Owner = this };
            Simulator.objects[obj.Id] = obj;
            Enqueue(new SIMCONNECT_RECV_ASSIGNED_OBJECT_ID { dwRequestID = U(RequestID), dwObjectID = obj.Id }, null);
        }

        public void AIRemoveObject(uint objectId, Enum requestId)
        {
            packetId++;
            SimObject obj = Simulator.Find(objectId);
            if (obj == null || objectId == SIMCONNECT_OBJECT_ID_USER) { Fail(SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID, 1); return; }
            Remove(obj);
        }

        public void AddToFacilityDefinition(Enum defineId, string fieldName)
        {
            packetId++;
            uint id = U(defineId);
            if (!facilityDefs.TryGetValue(id, out List<string> fields)) facilityDefs[id] = fields = new List<string>();
            fields.Add(fieldName);
        }

        public void RegisterFacilityDataDefineStruct<T>(SIMCONNECT_FACILITY_DATA_TYPE dwType) => facilityStructs[dwType] = typeof(T);

        /// <summary>Answers the simulator's airports in pages: dwEntryNumber 0..dwOutOf-1 (one empty page if none).</summary>
        public void RequestFacilitiesList(SIMCONNECT_FACILITY_LIST_TYPE type, Enum requestId)
        {
            packetId++;
            uint rid = U(requestId);
            int size = Math.Max(1, Simulator.AirportPageSize), count = Simulator.airports.Count;
            int pages = Math.Max(1, (count + size - 1) / size);
            for (int p = 0; p < pages; p++)
            {
                object[] page = Simulator.airports.Skip(p * size).Take(size).Select(a => (object)a.Entry).ToArray();
                Enqueue(new SIMCONNECT_RECV_AIRPORT_LIST { dwRequestID = rid, dwArraySize = (uint)page.Length,
                    dwEntryNumber = (uint)p, dwOutOf = (uint)pages, rgData = page }, null);
            }
        }

        /// <summary>
        /// Answers the airport's rows whose type has a registered struct (one FACILITY_DATA each), then one
        /// FACILITY_DATA_END. An unknown airport gives no rows, only the end.
        /// </summary>
        public void RequestFacilityData(Enum defineId, Enum requestId, string icao, string region)
        {
            packetId++;
            uint rid = U(requestId);
            // Only checks that the facility definition exists; its field names are never read.
            // Which rows are answered depends solely on the rows added through
            // Simulator.AddFacilityRow and the structs registered per type, whereas in the real
            // simulator the definition's fields decide what is sent.
            if (!facilityDefs.ContainsKey(U(defineId))) { Fail(SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID, 1); return; }
            Simulator.Airport airport = Simulator.airports.Find(a => a.Entry.Ident == icao &&
                (string.IsNullOrEmpty(region) || string.IsNullOrEmpty(a.Entry.Region) || a.Entry.Region == region));
            if (airport != null)
                foreach (var row in airport.Rows)
                    if (facilityStructs.TryGetValue(row.Key, out Type t))
                        Enqueue(new SIMCONNECT_RECV_FACILITY_DATA { UserRequestId = rid, Type = row.Key,
                            Data = new[] { t.IsInstanceOfType(row.Value) ? row.Value : Fill(t, Values(row.Value)) } }, null);
            Enqueue(new SIMCONNECT_RECV_FACILITY_DATA_END { RequestId = rid }, null);
        }

        // ---- inner workings ----

        internal void RunFrame()
        {
            if (disposed) return;
            List<Request> due;
            lock (gate) due = requests.Values.ToList();
            foreach (Request r in due)
            {
                SimObject obj = Simulator.Find(r.ObjectId);
                if (obj == null) { lock (gate) requests.Remove(r.RequestId); continue; }
                r.Frames++;
                if (r.Frames <= r.Origin || (r.Frames - r.Origin - 1) % (r.Interval + 1) != 0 || r.Pending) continue;
                r.Pending = true;
                Enqueue(Answer(r, obj), r);
                if (r.Limit > 0 && ++r.Sent >= r.Limit) lock (gate) requests.Remove(r.RequestId);
            }
        }

        internal void Enqueue(SIMCONNECT_RECV message, object request)
        {
            bool post;
            lock (gate)
            {
                if (disposed) return;
                queue.Enqueue(new KeyValuePair<SIMCONNECT_RECV, Request>(message, request as Request));
                post = !posted && hWnd != IntPtr.Zero;
                posted |= post;
            }
            if (post) PostWindowMessage(hWnd, userEventWin32);
        }

        private void Fail(SIMCONNECT_EXCEPTION kind, uint index) =>
            Enqueue(new SIMCONNECT_RECV_EXCEPTION { dwException = (uint)kind, dwSendID = packetId, dwIndex = index }, null);

        private void Remove(SimObject obj)
        {
            obj.Alive = false;
            Simulator.objects.Remove(obj.Id);
            lock (gate) foreach (uint k in requests.Where(r => r.Value.ObjectId == obj.Id).Select(r => r.Key).ToList()) requests.Remove(k);
        }

        private SIMCONNECT_RECV_SIMOBJECT_DATA Answer(Request r, SimObject obj)
        {
            Definition def = defs[r.DefineId];
            List<object> values = def.Datums.Select(d => d.Value == SIMCONNECT_DATATYPE.INITPOSITION ? obj.Position
                : obj.Datums.TryGetValue(d.Key, out object v) ? v : null).ToList();
            return new SIMCONNECT_RECV_SIMOBJECT_DATA { dwRequestID = r.RequestId, dwObjectID = obj.Id, dwDefineID = r.DefineId,
                dwData = def.Struct != null ? new[] { Fill(def.Struct, values) } : values.ToArray() };
        }

        /// <summary>Stores the value's public fields, in declaration order, under the definition's datum names.</summary>
        internal static void Write(SimObject obj, Definition def, object data)
        {
            IList<object> values = Values(data);
            int k = 0;
            foreach (var d in def.Datums)
            {
                object v;
                if (d.Value == SIMCONNECT_DATATYPE.INITPOSITION && data is SIMCONNECT_DATA_INITPOSITION) v = data;
                else if (k < values.Count) v = values[k++];
                else break;
                obj.Datums[d.Key] = v;
                if (v is SIMCONNECT_DATA_INITPOSITION p) obj.Position = p;
            }
        }

        private static FieldInfo[] Fields(Type t) =>
            t.GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken).ToArray();

        private static IList<object> Values(object data) =>
            data is object[] a ? a : data is IConvertible ? new[] { data } : Fields(data.GetType()).Select(f => f.GetValue(data)).ToList();

        /// <summary>A new instance of t with its public fields set in order from the values (missing ones default, strings "").</summary>
        private static object Fill(Type t, IList<object> values)
        {
            object o = Activator.CreateInstance(t);
            FieldInfo[] fields = Fields(t);
            for (int i = 0; i < fields.Length; i++)
            {
                Type ft = fields[i].FieldType;
                object v = i < values.Count ? values[i] : null;
                if (v != null && !ft.IsInstanceOfType(v))
                {
                    try { v = v is IConvertible && typeof(IConvertible).IsAssignableFrom(ft) ? Convert.ChangeType(v, ft, CultureInfo.InvariantCulture) : null; }
                    catch (Exception) { v = null; }
                }
                if (v == null && ft == typeof(string)) v = "";
                if (v != null) fields[i].SetValue(o, v);
            }
            return o;
        }

        internal static uint U(Enum e) =>
            Type.GetTypeCode(Enum.GetUnderlyingType(e.GetType())) == TypeCode.UInt64
                ? unchecked((uint)Convert.ToUInt64(e)) : unchecked((uint)Convert.ToInt64(e));

        // ---- posting the window message ----

        private static Action<IntPtr, uint> poster;

        [DllImport("user32.dll", EntryPoint = "PostMessageW")]
        private static extern bool Win32PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>Under Mono through System.Windows.Forms' internal XplatUI.PostMessage, elsewhere through user32.</summary>
        private static void PostWindowMessage(IntPtr hWnd, uint msg)
        {
            if (poster == null)
            {
                Assembly swf = typeof(Control).Assembly;
                Type xplat = swf.GetType("System.Windows.Forms.XplatUI"), msgType = swf.GetType("System.Windows.Forms.Msg");
                MethodInfo post = xplat == null || msgType == null ? null : xplat.GetMethod("PostMessage",
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
                poster = post != null
                    ? (h, m) => post.Invoke(null, new[] { h, Enum.ToObject(msgType, (int)m), IntPtr.Zero, IntPtr.Zero })
                    : (Action<IntPtr, uint>)((h, m) => Win32PostMessage(h, m, IntPtr.Zero, IntPtr.Zero));
            }
            poster(hWnd, msg);
        }
    }
}
