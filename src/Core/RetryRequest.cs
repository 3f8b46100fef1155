/*
 * Adds retries to RequestBase. An error on a request that is not cancelled and has SuppressRetry
 * false is logged with an attempt number and sets the state to RetryWaiting instead of ending the
 * request, up to 60 times. After that, or when retries are suppressed or the request is cancelled,
 * RequestBase's error handling reports the error and unregisters the task.
 */
using App.SimObjects;
using Microsoft.FlightSimulator.SimConnect;
using System;

namespace Core
{
    public class RetryRequest : RequestBase
    {
        public bool SuppressRetry;
        public DateTime? LastRetryTime;
        public uint RetryCount;

        public RetryRequest(AircraftPosition host, bool suppressRetry) : base(host)
        {
            this.SuppressRetry = suppressRetry;
        }

        public override void SendInitPosition()
        {
            // LastRetryTime is cleared on each send and on a reply, and is set only when an error
            // schedules a retry.
            LastRetryTime = null;

            base.SendInitPosition();
        }

        public override void OnReplyReceived(uint objectId)
        {
            LastRetryTime = null;

            base.OnReplyReceived(objectId);
        }

        public override void OnError(SimConnect connection, SIMCONNECT_RECV_EXCEPTION exception)
        {
            // With SuppressRetry false and state not Cancelled, the first 60 errors are logged and
            // marked RetryWaiting for retry, and the task stays registered.
            if (!SuppressRetry && RequestState.Cancelled != State && RetryCount < 60)
            {
                Owner.Log(string.Format(Phrases.Strings.Gg(), BuildErrorMessage(exception), RetryCount + 1), Phrases.Strings.c());
                // The 31st error (RetryCount 30) is also shown once in a dialog. The logged
                // attempt number is RetryCount + 1, so the first error is logged as 1.
                if (30 == RetryCount)
                {
                    ShowError(exception);
                }

                RetryCount++;
                LastRetryTime = DateTime.Now;
                State = RequestState.RetryWaiting;
            }
            else
            {
                base.OnError(connection, exception);
            }
        }
    }
}
