/*
 * Tracks one SimConnect request that creates an AI object for a host AircraftPosition. The
 * constructor assigns ids, sets state New and registers the task with the owning form, so
 * constructing an instance is enough to enlist it. SendInitPosition creates the object and marks
 * the request Sent. A reply either applies the data to the host or, if the request was cancelled,
 * removes the new object. A reply or a final error unregisters the task. Subclasses add behaviour
 * around these three virtual steps.
 */
using App.SimObjects;
using IxveRia;
using Microsoft.FlightSimulator.SimConnect;
using System;

namespace Core
{
    public class RequestBase
    {
        /// <summary>
        /// Request ids cycle through 1000000–1999999. Data request ids add 1000000 and removal ids add
        /// 2000000, so the three ranges never overlap. Example: 1000005 gives 2000005 and 3000005.
        /// </summary>
        private const uint FirstRequestId = 1000000;
        private const uint LastRequestId = 1999999;
        /// <summary>
        /// Shared by all requests; 0 means no id has been issued yet.
        /// </summary>
        private static uint lastIssuedId;
        /// <summary>
        /// Both counters wrap to 1, not 0, after UInt32.MaxValue.
        /// </summary>
        public static uint CreatedCount;
        public static uint CompletedCount;

        public AircraftPosition Host;
        protected Form1 Owner;
        public RequestState State;
        public DateTime StartedAt;
        public uint RequestId;
        public uint DataRequestId;
        public uint SentPacketId;
        public uint ReceivedId;
        public uint RemoveRequestId;

        public RequestBase(AircraftPosition host)
        {
            Host = host;
            Owner = host.Owner;

            RequestId = NextRequestId();
            DataRequestId = RequestId + 1000000;
            RemoveRequestId = RequestId + 2000000;
            State = RequestState.New;
            StartedAt = DateTime.Now;

            // Because registration happens here, callers can create a request with new and discard
            // the reference.
            Owner.RegisterTask(this);

            CreatedCount = CreatedCount < UInt32.MaxValue ? CreatedCount + 1 : 1;
        }

        public virtual void SendInitPosition()
        {
            string label = Host.Label;
            SIMCONNECT_DATA_INITPOSITION initPosition = Host.BuildInitPosition();
            Owner.CreateAiObject(label, initPosition, (Form1.RequestId)RequestId);
            // Read straight after the send so that it refers to the packet of this CreateAiObject
            // call.
            SentPacketId = Owner.Connection.GetLastSentPacketID();
            State = RequestState.Sent;
        }

        public virtual void OnReplyReceived(uint objectId)
        {
            Owner.Log(string.Format(Phrases.Strings.A(), objectId, RequestId), Phrases.Strings.a());

            ReceivedId = objectId;
            // In state Cancelled the created object is removed with RemoveRequestId instead of being
            // applied to the host.
            if (State == RequestState.Cancelled)
            {
                Owner.RemoveAiObject(objectId, (Form1.RequestId)RemoveRequestId);
            }
            else
            {
                Host.ApplyReceivedData(this);
            }

            CompletedCount = CompletedCount < UInt32.MaxValue ? CompletedCount + 1 : 1;
            Owner.UnregisterTask(this);
        }

        private static uint NextRequestId()
        {
            // Example: the first call gives 1000000, and the call after 1999999 gives 1000000
            // again.
            return lastIssuedId = lastIssuedId == 0 || LastRequestId == lastIssuedId ? FirstRequestId : lastIssuedId + 1;
        }

        public virtual void OnError(SimConnect connection, SIMCONNECT_RECV_EXCEPTION exception)
        {
            // Reported only outside state Cancelled; unregistered either way.
            if (RequestState.Cancelled != State)
            {
                HandleError(exception);
            }
            Owner.UnregisterTask(this);
        }

        protected string BuildErrorMessage(SIMCONNECT_RECV_EXCEPTION exception)
        {
            return Phrases.Strings.B() + Host.Label + Phrases.Strings.b() + GeoMath.GetExceptionName(exception) + Phrases.Strings.C();
        }

        protected void ReportError(SIMCONNECT_RECV_EXCEPTION exception)
        {
            Owner.Log(BuildErrorMessage(exception), Phrases.Strings.c());
        }

        /// <summary>
        /// Opens a BriefingForm owned by the form, showing the message followed by D().
        /// </summary>
        protected void ShowError(SIMCONNECT_RECV_EXCEPTION exception)
        {
            new BriefingForm(BuildErrorMessage(exception) + Phrases.Strings.D()).Show(Owner);
        }

        /// <summary>
        /// Both logs the error and shows it in a dialog.
        /// </summary>
        protected void HandleError(SIMCONNECT_RECV_EXCEPTION exception)
        {
            ReportError(exception);
            ShowError(exception);
        }
    }
}
