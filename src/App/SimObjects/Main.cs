/*
 * Copies an aircraft's simulator state into TrackedAircraft through ApplyState, provides angle and
 * unit helpers in GeoMath, and places groups of AircraftPosition objects relative to the host
 * form's AircraftMarshaller. PatternManager lays out a row of OrbitTarget objects at growing
 * distances along the marshaller heading. Each target is raised by distance·tan(approach angle),
 * and all of them are refreshed on every Update. After StartCooldown, the first Update more than
 * 200 ms later removes the targets, and the Update after that builds them again. RadialPattern
 * places markers at fixed angle offsets around the marshaller's host. PatternBase.Create and
 * SimplePattern.Create choose a pattern class from a kind string, Logger appends timestamped lines
 * to a per-user file, and TextViewerForm shows read-only text with an OK button.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.SimObjects
{
	/// <summary>
	/// Holds the most recent state pushed in by ApplyState; apart from HoldsFor's timer, the fields
	/// change only when that method is called.
	/// </summary>
	public class TrackedAircraft : Core.PositionBase
	{
		public IxveRia.Form1 MainForm;
		public double Speed = 0;
		public double ReferenceHeading = 0;
		public double WindDirection = 0;
		public double WindSpeed = 0;
		public double GroundSpeed = 0;
		public double VerticalSpeed = 0;
		public double Airspeed = 0;
		public double AltitudeAboveGround = 0;
		public int Mode;
		public double ZuluTime = 0;
		public bool OnGround = true;
		public bool EngineRunning = true;
		/// <summary>
		/// Together with stationarySince, this is HoldsFor's timer: stationarySince has a value
		/// exactly when isStationary is true.
		/// </summary>
		private bool isStationary = false;
		private DateTime? stationarySince;
		public string PrefixText = Phrases.Strings.e();
		public string SuffixText = Phrases.Strings.e();
		public TrackedAircraft(IxveRia.Form1 mainForm)
		{
			this.MainForm = mainForm;
		}

		public bool IsOnGround()
		{
			return this.OnGround;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public uint GetCounter()
		{
			return global::System.Convert.ToUInt32(this.MainForm.SignatureValid);
		}

		/// <summary>
		/// Returns true only after Speed has stayed under 0.1 while on the ground for at least the given
		/// seconds. The clock starts on the first polled call that sees the stop, so the method
		/// must be called repeatedly, and any moving sample resets it.
		/// </summary>
		public bool HoldsFor(double seconds)
		{
			bool stopped = this.IsOnGround() && this.Speed < 0.1;
			DateTime now = DateTime.Now;
			// State changes only on a transition, so a run of stopped samples keeps the time of
			// the first one rather than restarting the clock on every call.
			if (!this.isStationary && stopped)
			{
				this.isStationary = true;
				this.stationarySince = now;
			}
			else if (this.isStationary && !stopped)
			{
				this.isStationary = false;
				this.stationarySince = null;
			}
			if (this.isStationary)
			{
				return (now - this.stationarySince.Value).TotalSeconds >= seconds;
			}
			return false;
		}

		/// <summary>
		/// Returns heading minus ReferenceHeading, wrapped into 0..360. For example, heading 10
		/// with a reference of 350 gives -340, which wraps to 20.
		/// </summary>
		public double RelativeBearing(double heading)
		{
			return Core.GeoMath.Normalize360(heading - this.ReferenceHeading);
		}

		/// <summary>
		/// Overwrites every tracked value from one state snapshot. Vertical speed is converted from
		/// feet to meters, and the integer ground and engine flags become true for any nonzero
		/// value.
		/// </summary>
		public void ApplyState(IxveRia.Form1.FullState state)
		{
			this.Position.SetLatitude(state.Latitude);
			this.Position.SetLongitude(state.Longitude);
			this.Position.SetAltitude(state.Altitude - (state.AltitudeAboveGround - state.Bank));
			this.AltitudeAboveGround = state.AltitudeAboveGround;
			this.Speed = state.Speed;
			this.ReferenceHeading = state.ReferenceHeading;
			this.Position.SetHeading(state.Heading);
			this.WindDirection = state.WindDirection;
			this.WindSpeed = state.WindSpeed;
			this.GroundSpeed = state.GroundSpeed;
			this.VerticalSpeed = Core.GeoMath.FeetToMeters(state.VerticalSpeed);
			this.Airspeed = state.Airspeed;
			this.OnGround = state.OnGround != 0;
			this.EngineRunning = state.EngineRunning != 0;
			this.Mode = state.Ready;
			this.ZuluTime = state.ZuluTime;
			this.PrefixText = state.Title;
			this.SuffixText = state.ModelName;
		}

		/// <summary>
		/// Replaces an empty prefix or suffix with a default, passes only the suffix through
		/// TextFormatter.SpellOut, and joins the two parts with a separator string.
		/// </summary>
		public string BuildCallsign()
		{
			string prefix = this.PrefixText;
			string suffix = this.SuffixText;
			if (Phrases.Strings.e() == prefix)
			{
				prefix = Phrases.Strings.Gh();
			}
			if (Phrases.Strings.e() == suffix)
			{
				suffix = Phrases.Strings.Bg();
			}
			suffix = Core.TextFormatter.SpellOut(suffix);
			return prefix + Phrases.Strings.BM() + suffix;
		}

		/// <summary>
		/// Treats ZuluTime as seconds and returns only the minutes part. For example, 45,296 s is
		/// 12:34:56, which gives 34.
		/// </summary>
		public int ZuluMinute()
		{
			return TimeSpan.FromSeconds(this.ZuluTime).Minutes;
		}
	}

	public class AircraftProfile : Core.PositionBase
	{
		public string Callsign = null;

		public Core.WaypointList Airport = null;
	}
}

namespace Core
{
	/*
	 * Static class with methods to convert between degrees and radians and between units
	 */
	public static class GeoMath
	{
		public static double ToRadians(double degrees)
		{
			return degrees / 180.0 * Math.PI;
		}

		public static double ToDegrees(double radians)
		{
			return radians / Math.PI * 180.0;
		}

        /// <summary>
        /// Returns a value in [0, 360). Each loop step moves by a full turn, so 725 becomes 5 and
        /// -30 becomes 330.
        /// </summary>
        public static double Normalize360(double angle)
        {
            while (angle >= 360.0) angle -= 360.0;
            while (angle < 0.0) angle += 360.0;
            return angle;
        }

		/// <summary>
		/// Returns a value in [-180, 180]. 190 becomes -170, but both 180 and -180 are left as they
		/// are.
		/// </summary>
		public static double Normalize180(double angle)
		{
            while (angle > 180.0) angle -= 360.0;
            while (angle < -180.0) angle += 360.0;
			return angle;
		}

		/// <summary>
		/// The mapping 90 − angle is its own inverse, which is why ToMathFromBearing uses the same
		/// formula. For example, bearing 0 (north) becomes math angle 90, and math angle 90 becomes
		/// bearing 0.
		/// </summary>
		public static double ToBearingFromMath(double angle)
		{
			return Normalize360(90.0 - angle);
		}

		public static double ToMathFromBearing(double angle)
		{
			return Normalize360(90.0 - angle);
		}

		public static double Reciprocal(double angle)
		{
			return Normalize360(angle + 180.0);
		}

		public static double MetersToFeet(double meters)
		{
			return meters * 3.28084;
		}

        public static double FeetToMeters(double feet)
        {
            return feet * 0.3048;
        }

        public static double MetersPerSecondToKnots(double speed)
        {
            return speed * 1.94384;
        }

        public static double MetersPerSecondToFpm(double speed)
        {
            return speed * 196.85;
        }

        public static double MetersToNauticalMiles(double meters)
        {
            return meters / 1852.0;
        }

        /// <summary>
        /// Text length is never negative, so the result is 0 for an empty string and 1 otherwise. A
        /// null argument throws when Length is read.
        /// </summary>
        public static uint GetLengthSign(string text)
        {
            return (uint)Math.Sign(text.Length);
        }

        /// <summary>
        /// Maps a value onto -100..100 using two bands, with 0 for values between them. For
        /// example, with bands 0..10 and 20..30: 5 gives -(5−10)/(0−10)·100 = -50, 15 gives 0, 25
        /// gives 50, and anything at or below 0 gives -100.
        /// </summary>
        public static double ScaleBetweenRanges(double value, double lowStart, double lowEnd, double highStart, double highEnd)
        {
            if (value <= lowStart)
            {
                return -100.0;
            }
            if (value >= lowStart && value <= lowEnd)
            {
                return -(value - lowEnd) / (lowStart - lowEnd) * 100.0;
            }
            if (value >= highStart && value <= highEnd)
            {
                return (value - highStart) / (highEnd - highStart) * 100.0;
            }
            if (value >= highEnd)
            {
                return 100.0;
            }
            return 0.0;
        }

        /// <summary>
        /// If min is greater than max, the inner Min yields at most max, so the result is always
        /// min.
        /// </summary>
        public static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(value, max));
        }

        public static string GetExceptionName(Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_EXCEPTION exception)
        {
            // Enum ToString returns the member name for a defined code and the plain number for an
            // undefined one.
            return ((Microsoft.FlightSimulator.SimConnect.SIMCONNECT_EXCEPTION)exception.dwException).ToString();
        }
    }

/// <summary>
/// Owns the OrbitTarget list and is the only code here that adds to or clears it. Update must be
/// called repeatedly to build, refresh and tear down the targets.
/// </summary>
public class PatternManager
	{
		private IxveRia.Form1 host;
		private DateTime? cooldownStart;
		private List<global::App.SimObjects.OrbitTarget> targets = new List<global::App.SimObjects.OrbitTarget>();
		public PatternManager(IxveRia.Form1 host)
		{
			this.host = host;
		}

		public IxveRia.Form1 GetHost()
		{
			return this.host;
		}

		public void Update()
		{
			if (this.cooldownStart.HasValue)
			{
				// A cooldown clears the targets but does not rebuild them in the same call,
				// because the else branch is skipped. Rebuilding happens on the next Update after
				// cooldownStart is reset.
				if (((DateTime.Now - this.cooldownStart.Value).TotalSeconds > 200.0 / 1000.0))
				{
					this.cooldownStart = null;
					this.ClearTargets();
				}
			}
			else if (this.targets.Count == 0)
			{
				double distance = 60.0;
				// The loop ends once the height offset d·tan(angle) passes 500 ft (152.4 m), so
				// GetApproachAngleValue() must give an angle with a positive tangent for it to stop. At 3°
				// no target lies beyond about 2,908 m.
				while (global::App.SimObjects.OrbitTarget.TangentOffset(distance, this.GetHost().GetApproachAngleValue) <= GeoMath.FeetToMeters(500.0))
				{
					this.targets.Add(new global::App.SimObjects.OrbitTarget(distance, this, this.GetHost()));
					// The step grows with the square root of the distance and never drops below 60
					// m. Starting at 60: step 1.03·√60·5 ≈ 39.9 is raised to 60, giving 120. From
					// 120 the step is ≈ 56.4, raised to 60, giving 180. From 180 the step is ≈
					// 69.1, giving 249.1.
					double step = 1.03 * Math.Sqrt(distance) * 5.0;
					if (step < 60.0)
					{
						step = 60.0;
					}
					distance += step;
				}
			}
			foreach (global::App.SimObjects.OrbitTarget target in targets)
			{
				target.Refresh();
			}
		}

		/// <summary>
		/// Removes each simulator object before the list is emptied, so no target is left behind
		/// once it is dropped from the list.
		/// </summary>
		public void ClearTargets()
		{
			foreach (global::App.SimObjects.OrbitTarget target in targets)
			{
				target.Remove();
			}
			targets.Clear();
		}

		public void StartCooldown()
		{
			this.cooldownStart = DateTime.Now;
		}
	}
}

namespace App.SimObjects
{
	public class OrbitTarget : AircraftPosition
	{
		private double distance;
		private Core.PatternManager manager;
		/// <summary>
		/// The placement is computed before RequestBase is created, so the object is requested at
		/// its final position.
		/// </summary>
		public OrbitTarget(double distance, Core.PatternManager manager, IxveRia.Form1 host) : base(Phrases.Strings.HG(), null, false, host)
		{
			this.distance = distance;
			this.manager = manager;
			this.UpdatePlacement();
			new Core.RequestBase(this);
		}

		/// <summary>
		/// Nothing happens until the object exists. After that, Reposition is sent only when
		/// UpdatePlacement actually changed latitude, longitude, altitude or heading, so a
		/// stationary marshaller produces no repeated moves.
		/// </summary>
		public void Refresh()
		{
			if (base.HasObject())
			{
				double latitude = this.Position.GetLatitude();
				double longitude = this.Position.GetLongitude();
				double altitude = this.Position.GetAltitude();
				double heading = this.Position.GetHeading();
				this.UpdatePlacement();
				if ((latitude != this.Position.GetLatitude() || longitude != this.Position.GetLongitude() || altitude != this.Position.GetAltitude() || heading != this.Position.GetHeading()))
				{
					base.Reposition();
				}
			}
		}

		void UpdatePlacement()
		{
			AircraftMarshaller marshaller = this.manager.GetHost().CurrentMarshaller;
			// The offset is taken along the marshaller heading after converting it to a math
			// angle: sin gives the north component and cos gives the east component, each scaled
			// to degrees per meter. For heading 0, the math angle is 90 and sin is 1, so the
			// target lies due north of the projected position.
			this.Position.SetLatitude(marshaller.ProjectedPosition().GetLatitude() + this.distance * marshaller.Position.DegreesPerMeterLat() * Math.Sin(Core.GeoMath.ToRadians(Core.GeoMath.ToBearingFromMath(marshaller.Heading))));
			this.Position.SetLongitude(marshaller.ProjectedPosition().GetLongitude() + this.distance * marshaller.Position.DegreesPerMeterLon() * Math.Cos(Core.GeoMath.ToRadians(Core.GeoMath.ToBearingFromMath(marshaller.Heading))));
			// The altitude is the projected altitude plus HeightOffset, and that sum is multiplied
			// by the owner aircraft's GetCounter value.
			this.Position.SetAltitude((marshaller.ProjectedPosition().GetAltitude() + this.HeightOffset()) * this.Owner.OwnAircraft.GetCounter());
			this.Position.SetHeading(this.manager.GetHost().CurrentMarshaller.Heading);
		}
		/// <summary>
		/// This is the height gained over a horizontal distance at a given angle in degrees. For
		/// example, at 3° and 1,000 m the result is about 52.4 m.
		/// </summary>
		public static double TangentOffset(double distance, double angle)
		{
			return distance * Math.Tan(Core.GeoMath.ToRadians(angle));
		}


		double HeightOffset()
		{
			return TangentOffset(this.distance, this.manager.GetHost().GetApproachAngleValue);
		}
	}
}

namespace Core
{
	public class TextViewerForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox textBox = null;
		private System.Windows.Forms.Button okButton = null;

		public TextViewerForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Puts the caret at the end with nothing selected and moves focus to OK, so the text is
		/// not shown highlighted and Enter triggers the accept button.
		/// </summary>
		public void ShowText(string text)
		{
			this.textBox.Text = text;
			this.textBox.SelectionStart = this.textBox.Text.Length;
			this.textBox.SelectionLength = 0;
			this.okButton.Focus();
		}

		/// <summary>
		/// Only the designer container is disposed here; the base class handles the controls that
		/// were added to Controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextViewerForm));
			this.textBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();

			this.SuspendLayout();

			this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBox.Location = new System.Drawing.Point(0, 0);
			this.textBox.Margin = new System.Windows.Forms.Padding(2);
			this.textBox.Multiline = true;
			this.textBox.Name = Phrases.Strings.dX();
			this.textBox.ReadOnly = true;
			this.textBox.Size = new System.Drawing.Size(600, 330);
			this.textBox.TabIndex = 0;

			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Font = new System.Drawing.Font(Phrases.Strings.Dh(), 10.2f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.okButton.Location = new System.Drawing.Point(260, 330);
			this.okButton.Margin = new System.Windows.Forms.Padding(2);
			this.okButton.Name = Phrases.Strings.ER();
			this.okButton.Size = new System.Drawing.Size(79, 28);
			this.okButton.TabIndex = 1;
			this.okButton.Text = Phrases.Strings.Er();
			this.okButton.UseVisualStyleBackColor = true;

			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(600, 363);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.textBox);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject(Phrases.Strings.Ep())));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = Phrases.Strings.ES();
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = Phrases.Strings.Es();

			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

namespace Core
{
	public abstract class SimplePattern
	{
		public global::App.SimObjects.AircraftMarshaller Context = null;

		public string Kind = null;

		public abstract void Stop();

		public abstract void SetAltitude(double altitude);

		public abstract void Refresh();

		public SimplePattern(string kind, global::App.SimObjects.AircraftMarshaller context)
		{
			this.Kind = kind;
			this.Context = context;
		}

		public static SimplePattern Create(string kind, global::App.SimObjects.AircraftMarshaller context)
		{
			if (kind == Phrases.Strings.bP())
			{
				return new TrailingPattern(kind, context);
			}
			return null;
		}

		/// <summary>
		/// Ignores kind and allows a start only while the host reports that its own aircraft is not
		/// ready.
		/// </summary>
		public static bool CanStart(string kind, global::IxveRia.Form1 host)
		{
			return !host.IsOwnAircraftReady;
		}
	}
}

namespace Core
{
	public static class Logger
	{
		private static object syncRoot;

		private static string folder;

		private static string filePath;

		private static bool initialized;



		static Logger()
		{
			syncRoot = new object();
			initialized = false;
		}

		/// <summary>
		/// Creates the log folder if needed and deletes any existing log file, so each
		/// initialization starts with an empty log.
		/// </summary>
		public static void Initialize()
		{
			folder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), Phrases.Strings.ET(), Phrases.Strings.Et());
			filePath = System.IO.Path.Combine(folder, Phrases.Strings.EU());
			lock (syncRoot)
			{
				if (!System.IO.Directory.Exists(folder))
				{
					System.IO.Directory.CreateDirectory(folder);
				}
				if (System.IO.File.Exists(filePath))
				{
					System.IO.File.Delete(filePath);
				}
			}
			initialized = true;
		}

		/// <summary>
		/// Initializes on first use, and swallows every failure, including path and I/O errors, so
		/// logging never throws to the caller. The level is uppercased before it is formatted into
		/// the line.
		/// </summary>
		public static void Log(string message, string level = "INF")
		{
			try
			{
				if (!initialized)
				{
					Initialize();
				}
				message = message.Replace(Phrases.Strings.Eu(), Phrases.Strings.e()).Replace(Phrases.Strings.EV(), Phrases.Strings.BM());
				string line = string.Format(Phrases.Strings.Ev(), System.DateTime.Now, level.ToUpper(), message);
				lock (syncRoot)
				{
					// The file is opened and closed for each line while the lock is held, so
					// writes from different threads do not interleave.
					using (System.IO.StreamWriter writer = System.IO.File.AppendText(filePath))
					{
						writer.WriteLine(line);
					}
				}
			}
			catch
			{
			}
		}
	}

	public abstract class PatternBase
	{
		public global::App.SimObjects.AircraftMarshaller Context = null;

		public string Kind = null;

		public abstract void Stop();

		public abstract void SetAltitude(double altitude);

		public abstract void Refresh();

		public PatternBase(string kind, global::App.SimObjects.AircraftMarshaller context)
		{
			this.Kind = kind;
			this.Context = context;
		}

		/// <summary>
		/// Unlike SimplePattern.Create, an unknown kind here throws, and the kind is appended to
		/// the message.
		/// </summary>
		public static PatternBase Create(string kind, global::App.SimObjects.AircraftMarshaller context)
		{
			if (kind == Phrases.Strings.bl() || kind == Phrases.Strings.bN() || kind == Phrases.Strings.bO() || kind == Phrases.Strings.bM() || kind == Phrases.Strings.bm() || kind == Phrases.Strings.bn())
			{
				return new global::App.SimObjects.RadialPattern(kind, context);
			}
			throw new global::System.Exception(Phrases.Strings.EW() + kind);
		}

		public static bool CanStart(string kind, global::IxveRia.Form1 host)
		{
			// Returns false only when kind equals the bM string and the host's own aircraft is
			// ready; every other kind can always start.
			return !(Phrases.Strings.bM() == kind) || !host.IsOwnAircraftReady;
		}
	}

}

namespace App.SimObjects
{
	public class RadialPattern : global::Core.PatternBase
	{
		private List<AircraftPosition> markers = new List<AircraftPosition>();
		public RadialPattern(string kind, AircraftMarshaller context) : base(kind, context)
		{
			// Creates 4·(int)PauseFactor + 1 markers. GetHeading defines offsets only for indexes
			// 0 to 4, and any higher index gets heading 0.
			for (int index = 0; index <= 4 * (int)this.Context.PauseFactor(); index++)
			{
				// The marker is added to the list before PlaceMarker(index) runs, because
				// PlaceMarker reads it back from the list by index.
				AircraftPosition marker = new AircraftPosition(this.GetModelTitle(kind), null, context.OnGround, context.Owner);
				this.markers.Add(marker);
				this.PlaceMarker(index);
				new global::Core.RequestBase(marker);
			}
		}

		string GetModelTitle(string kind)
		{
			if (kind == Phrases.Strings.bl())
			{
				return Phrases.Strings.GI();
			}
			if (kind == Phrases.Strings.bN())
			{
				return Phrases.Strings.Gi();
			}
			if (kind == Phrases.Strings.bO())
			{
				return Phrases.Strings.GJ();
			}
			if (kind == Phrases.Strings.bM())
			{
				return Phrases.Strings.Gj();
			}
			if (kind == Phrases.Strings.bm())
			{
				return Phrases.Strings.Gj();
			}
			if (kind == Phrases.Strings.bn())
			{
				return Phrases.Strings.GK();
			}
			throw new global::System.Exception(Phrases.Strings.EW() + kind);
		}
		double GetHeading(int index)
		{
			// Index 0 follows the marshaller heading, and indexes 1 to 4 are turned 45, 135, 225
			// and 315 degrees from it, so the four side markers sit at diagonals.
			double heading = this.Context.Heading;
			switch (index)
			{
				case 0:
					{
						return global::Core.GeoMath.Normalize360(heading);
					}
				case 1:
					{
						return global::Core.GeoMath.Normalize360(heading + 45.0);
					}
				case 2:
					{
						return global::Core.GeoMath.Normalize360(heading + 135.0);
					}
				case 3:
					{
						return global::Core.GeoMath.Normalize360(heading + 225.0);
					}
				case 4:
					{
						return global::Core.GeoMath.Normalize360(heading + 315.0);
					}
				default:
					{
						return 0.0;
					}
			}
		}
		/// <summary>
		/// Converts the marker heading to a math angle and reverses it. For heading 0: the math
		/// angle is 90, the reciprocal is 270, and sin 270 = -1, so marker 0 is placed due south,
		/// behind the host.
		/// </summary>
		double GetBearing(int index)
		{
			return global::Core.GeoMath.Normalize360(global::Core.GeoMath.Reciprocal(global::Core.GeoMath.ToBearingFromMath(this.GetHeading(index))));
		}

		double Spacing()
		{
			return this.Context.Owner.GetRadiusFactor;
		}

		void PlaceMarker(int index)
		{
			AircraftPosition marker = this.markers[index];
			// The horizontal position is measured from Context.host, while the degrees-per-meter
			// factors and the altitude come from Context's own position.
			marker.Position.SetLatitude(this.Context.host.Position.GetLatitude() + this.Spacing() * this.Context.Position.DegreesPerMeterLat() * Math.Sin(global::Core.GeoMath.ToRadians(this.GetBearing(index))));
			marker.Position.SetLongitude(this.Context.host.Position.GetLongitude() + this.Spacing() * this.Context.Position.DegreesPerMeterLon() * Math.Cos(global::Core.GeoMath.ToRadians(this.GetBearing(index))));
			marker.Position.SetAltitude(this.Context.Position.GetAltitude());
			marker.Position.SetHeading(this.GetHeading(index));
			// Before the object exists, the new position is only stored; after that, every
			// placement is sent with Reposition.
			if (marker.HasObject())
			{
				marker.Reposition();
			}
		}

		public override void Refresh()
		{
			for (int index = 0; index < this.markers.Count; index++)
			{
				this.PlaceMarker(index);
			}
		}

		public override void Stop()
		{
			foreach (AircraftPosition marker in markers)
			{
				marker.Remove();
			}
			this.markers.Clear();
		}

		/// <summary>
		/// Sets only the markers' altitude; their horizontal positions keep the values from the
		/// last PlaceMarker call.
		/// </summary>
		public override void SetAltitude(double altitude)
		{
			foreach (AircraftPosition marker in markers)
			{
				marker.SetAltitude(altitude);
			}
		}
	}

}
