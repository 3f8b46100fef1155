/*
 * Keeps one simulator AI object in step with a stored geographic position, sending that position
 * to the object through its owner's SimConnect connection. When a request finishes,
 * ApplyReceivedData takes on the new object and request ids, positions the new object, and only
 * then removes any object it replaced. Remove deletes the live object or, if there is none yet,
 * cancels the owner's pending request for this host. Every position write sends an init position
 * followed by a zero heading value, and the first data callback is flagged through IsInitialized
 * and JustInitialized.
 */
using IxveRia;
using Phrases;
using Microsoft.FlightSimulator.SimConnect;

namespace App.SimObjects
{
    public class AircraftPosition : Core.PositionBase
    {
        /// <summary>
        /// Zero means no simulator object is attached; HasObject tests this, and nothing is sent to
        /// the simulator while it is zero.
        /// </summary>
        public uint ObjectId;

        public uint DataRequestId;

        /// <summary>
        /// Passed to the owner, cast to Form1.RequestId, whenever this object is removed.
        /// </summary>
        public uint RemoveRequestId;

        public string Label;

        public Form1 Owner;

        /// <summary>
        /// Sets the OnGround flag of each init position and blocks SetAltitude while true.
        /// </summary>
        public bool OnGround = true;

        public bool IsInitialized = false;

        /// <summary>
        /// True for exactly one data callback, the first one.
        /// </summary>
        public bool JustInitialized = false;

        public AircraftPosition(string label, Core.GeoPoint position, bool onGround, Form1 owner)
        {
            this.Label = label;
            // A null position keeps the GeoPoint that PositionBase already created.
            if (position != null)
            {
                this.Position = position;
            }
            this.OnGround = onGround;
            this.Owner = owner;
        }

        public virtual void ApplyReceivedData(Core.RequestBase request)
        {
            // Old ids are saved before being overwritten, because the old object is
            // removed with them after the new one is positioned.
            uint oldId = this.ObjectId;
            uint oldRemoveRequestId = this.RemoveRequestId;
            // A nonzero old id means this host is replacing an object, which is logged.
            if (oldId != 0)
            {
                this.Owner.Log(string.Format(Strings.Hd(), oldId, request.ReceivedId), Strings.a());
            }
            this.ObjectId = request.ReceivedId;
            this.DataRequestId = request.DataRequestId;
            this.RemoveRequestId = request.RemoveRequestId;
            // Reposition sends to the ObjectId just assigned, so it must follow the id updates.
            this.Reposition();
            if (oldId != 0)
            {
                this.Owner.RemoveAiObject(oldId, (Form1.RequestId) oldRemoveRequestId);
            }
        }

        public bool HasObject()
        {
            return this.ObjectId != 0;
        }

        public virtual void Remove()
        {
            if (this.HasObject())
            {
                this.Owner.RemoveAiObject(this.ObjectId, (Form1.RequestId) this.RemoveRequestId);
                return;
            }
            else
            {
                // Without an object there is nothing to delete, so the pending request that would
                // create one is marked Cancelled instead; nothing happens if none is found.
                Core.RequestBase request = this.Owner.FindTaskByHost(this);
                if (request != null)
                {
                    request.State = Core.RequestState.Cancelled;
                }
            }
        }

        public virtual void OnDataReceived(SIMCONNECT_RECV_SIMOBJECT_DATA data)
        {
            // The first callback sets both flags, and each later one clears JustInitialized.
            if (!this.IsInitialized)
            {
                this.IsInitialized = true;
                this.JustInitialized = true;
                this.Owner.Log(string.Format(Strings.HE(), this.ObjectId), Strings.a());
            } 
            else
            {
                this.JustInitialized = false;
            }
        }

        public virtual string Describe()
        {
            return string.Format(Strings.He(), this.GetType().Name, this.ObjectId);
        }

        public virtual string DescribeSelf()
        {
            return this.Describe();
        }

        public void SetAltitude(double altitude)
        {
            // The altitude is in meters and is applied only to an airborne object that exists.
            if (this.HasObject() && !this.OnGround)
            {
                this.ApplyAltitude(altitude);
                // Logs the description, the new altitude and the distance from the owner's own
                // aircraft.
                this.Owner.Log(string.Format(Strings.HF(), this.Describe(), altitude, this.Position.DistanceTo(this.Owner.OwnAircraft.Position)), Strings.a());
            }
        }

        private void ApplyAltitude(double altitude)
        {
            if (!this.OnGround)
            {
                // Keeps the stored latitude, longitude and heading but uses the given altitude.
                // That altitude is not written back to Position, so a later Reposition sends
                // Position's own altitude.
                SIMCONNECT_DATA_INITPOSITION position = new SIMCONNECT_DATA_INITPOSITION()
                {
                    Latitude = this.Position.GetLatitude(),
                    Longitude = this.Position.GetLongitude(),
                    Altitude = Core.GeoMath.MetersToFeet(altitude),
                    Pitch = 0,
                    Bank = 0,
                    Heading = this.Position.GetHeading(),
                    OnGround = 0,
                    Airspeed = 0
                };

                this.Owner.Connection.SetDataOnSimObject(Form1.DataDefinition.InitPositionDefinition, this.ObjectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, position);
                // Each init position write is followed by this zero heading write to the same
                // object.
                Form1.HeadingValue freezeData = new Form1.HeadingValue()
                {
                    Heading = 0
                };

                this.Owner.Connection.SetDataOnSimObject(Form1.DataDefinition.HeadingDefinition, this.ObjectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, freezeData);
            }
        }

        public void Reposition()
        {
            this.SendInitPosition(this.BuildInitPosition());
        }

        /// <summary>
        /// Pitch, bank and airspeed are always zero, and the altitude is converted from meters to
        /// feet; subclasses can override this to send a different position.
        /// </summary>
        public virtual SIMCONNECT_DATA_INITPOSITION BuildInitPosition()
        {
            return new SIMCONNECT_DATA_INITPOSITION()
            {
                Latitude = this.Position.GetLatitude(),
                Longitude = this.Position.GetLongitude(),
                Altitude = Core.GeoMath.MetersToFeet(this.Position.GetAltitude()),
                Pitch = 0,
                Bank = 0,
                Heading = this.Position.GetHeading(),
                OnGround = this.OnGround ? 1 : 0u,
                Airspeed = 0
            };
        }

        /// <summary>
        /// Does nothing while no object is attached.
        /// </summary>
        protected void SendInitPosition(SIMCONNECT_DATA_INITPOSITION position)
        {
            if (this.HasObject())
            {
                this.Owner.Connection.SetDataOnSimObject(Form1.DataDefinition.InitPositionDefinition, this.ObjectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, position);
                Form1.HeadingValue freezeData = new Form1.HeadingValue()
                {
                    Heading = 0
                };
                this.Owner.Connection.SetDataOnSimObject(Form1.DataDefinition.HeadingDefinition, this.ObjectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, freezeData);
            }
        }
    }
}
