/*
 * Client-side record of one simulator AI object. Apply stores the object id and request ids from a
 * finished request, and a nonzero ObjectId marks the object as spawned. While spawned, Spawn and
 * UpdatePosition push positions with SetDataOnSimObject and Resync removes the object; before
 * that, Resync cancels the pending request the owner finds for it. OnObjectData only tracks
 * whether the first data packet has arrived.
 */
using Core;
using IxveRia;
using Microsoft.FlightSimulator.SimConnect;
using StringCatalog;

namespace Maneuvers
{
    public class SimObject : LocatedObject
    {
        public uint ObjectId;
        public uint DataRequestId;
        public uint RemoveRequestId;
        public string label;
        public bool isOnGround = true;
        public Form1 owner;
        public bool isInitialized, isFirstUpdate;
        public SimObject(string label, PlanarPosition position, bool onGround, Form1 owner) {
            this.label = label;
            // A null position keeps the empty PlanarPosition from LocatedObject; otherwise the
            // given instance is used as is, which is why the maneuvers pass clones.
            if (position != null)
                this.Position = position;
            this.isOnGround = onGround;
            this.owner = owner;
        }
        /// <summary>
        /// The new ids are stored before any removal, so an object that already existed is logged
        /// and then removed with its old remove request id once its replacement is in place.
        /// </summary>
        public virtual void Apply(RequestBase request) {
            uint previousId = this.ObjectId;
            uint previousRemoveRequestId = this.RemoveRequestId;
            if (previousId != 0) this.owner.Log(string.Format(Strings.De(), previousId, request.receivedObjectId), Strings.a(), false);
            this.ObjectId = request.receivedObjectId;
            this.DataRequestId = request.periodicId;
            this.RemoveRequestId = request.removeRequestId;
            if (previousId != 0) this.owner.RemoveAiObject(previousId, (Form1.RequestId)previousRemoveRequestId);
        }
        /// <summary>
        /// An ObjectId of 0 counts as not spawned, and every send below is skipped in that state.
        /// </summary>
        public bool IsSpawned { get { return this.ObjectId != 0; } }
        /// <summary>
        /// Resync does not clear ObjectId itself; without a spawned object, a request owned by this
        /// object, if the owner finds one, is marked Cancelled.
        /// </summary>
        public virtual void Resync() {
            if (this.IsSpawned)
                this.owner.RemoveAiObject(this.ObjectId, (Form1.RequestId)this.RemoveRequestId);
            else {
                RequestBase request = this.owner.FindObjectByOwner(this);
                if (request != null) {
                    request.state = LaneCode.Cancelled;
                }
            }
        }
        public virtual void OnObjectData(SIMCONNECT_RECV_SIMOBJECT_DATA data) {
            if (!this.isInitialized) {
                // Both flags are set on the first packet and the id is logged; the next packet
                // clears isFirstUpdate.
                this.isInitialized = this.isFirstUpdate = true;
                this.owner.Log(string.Format(Strings.DF(), this.ObjectId), Strings.a(), false);
            }
            else this.isFirstUpdate = false;
        }
        public virtual string Describe { get { return string.Format(Strings.Df(), this.GetType().Name, this.ObjectId); } }
        public virtual string Summary { get { return this.Describe; } }
        public void UpdatePosition(double altitude) {
            // Only spawned airborne objects are moved; the log line includes the distance from the
            // flight model position.
            if (this.IsSpawned && !this.isOnGround) {
                this.ApplyAltitude(altitude);
                this.owner.Log(string.Format(Strings.DG(), this.Describe, altitude, this.Position.DistanceTo(this.owner.FlightModel.Position)), Strings.a(), false);
            }
        }
        /// <summary>
        /// Keeps the stored latitude, longitude and heading but sends the given altitude rather
        /// than Position.Altitude, then writes a distance of 0.
        /// </summary>
        private void ApplyAltitude(double altitude) {
            if (!this.isOnGround) {
                SIMCONNECT_DATA_INITPOSITION position;
                position.Latitude = this.Position.Latitude;
                position.Longitude = this.Position.Longitude;
                // Altitude is converted by Units.MetersToFeet before sending, as the simulator expects.
                position.Altitude = Units.MetersToFeet(altitude);
                position.Pitch = position.Bank = 0;
                position.Heading = this.Position.Heading;
                position.OnGround = 0;
                position.Airspeed = 0;
                this.owner.Connection.SetDataOnSimObject(Form1.DataDefinitionId.InitPositionDefinition, this.ObjectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, position);
                Form1.DistanceValue distance = new Form1.DistanceValue();
                distance.Distance = 0;
                this.owner.Connection.SetDataOnSimObject(Form1.DataDefinitionId.DistanceDefinition, this.ObjectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, distance);
            }
        }
        public void Spawn(bool resetDistance) {
            this.SendPosition(this.BuildInitPosition(), resetDistance);
        }
        public virtual SIMCONNECT_DATA_INITPOSITION BuildInitPosition() {
            SIMCONNECT_DATA_INITPOSITION position;
            position.Latitude = this.Position.Latitude;
            position.Longitude = this.Position.Longitude;
            position.Altitude = Units.MetersToFeet(this.Position.Altitude);
            position.Pitch = position.Bank = 0;
            position.Heading = this.Position.Heading;
            // OnGround is 1 for ground objects and 0 otherwise; pitch, bank and airspeed are
            // always 0.
            position.OnGround = (uint)(this.isOnGround ? 1 : 0);
            position.Airspeed = 0;
            return position;
        }
        protected void SendPosition(SIMCONNECT_DATA_INITPOSITION position, bool resetDistance) {
            // Does nothing until the object is spawned; with resetDistance, a distance of 0 is
            // written after the position.
            if (this.IsSpawned) {
                this.owner.Connection.SetDataOnSimObject(Form1.DataDefinitionId.InitPositionDefinition, this.ObjectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, position);
                if (resetDistance) {
                    Form1.DistanceValue distance = new Form1.DistanceValue();
                    distance.Distance = 0;
                    this.owner.Connection.SetDataOnSimObject(Form1.DataDefinitionId.DistanceDefinition, this.ObjectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, distance);
                }
            }
        }
    }
}
