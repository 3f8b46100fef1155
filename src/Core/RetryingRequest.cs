using IxveRia;
using Microsoft.FlightSimulator.SimConnect;
using System;

namespace Core
{
  /// <summary>
  /// SimConnect user object placement manager.
  /// </summary>
  public class RetryingRequest : RequestBase
  {
    /// <summary>
    /// Do not retry a failed placement?
    /// </summary>
    public bool suppressRetry;

    /// <summary>
    /// Time of the last failed placement attempt.
    /// </summary>
    public DateTime? lastRetryTime;

    /// <summary>
    /// Number of attempts to retry when SimConnect user object placement fails
    /// </summary>
    public uint retryCount;

    /// <summary>
    /// SimConnect user object placement manager.
    /// </summary>
    /// <param name="simObject">Request source class.</param>
    /// <param name="suppressRetry">Do not retry when placement fails.</param>
    public RetryingRequest(global::Maneuvers.SimObject simObject, bool suppressRetry) : base(simObject)
    {
      this.suppressRetry = suppressRetry;
    }

    /// <summary>
    /// Initialize SimConnect user object and place it on the map.
    /// </summary>
    public override void Send()
    {
      // Clearing the failure time marks the request as in flight again, not waiting for a retry.
      this.lastRetryTime = null;
      base.Send();
    }

    /// <summary>
    /// SimConnect Path successful.
    /// </summary>
    /// <param name="objectId">SimConnect user object id successfully placed</param>
    public override void Complete(uint objectId)
    {
      this.lastRetryTime = null;
      base.Complete(objectId);
    }

    /// <summary>
    /// SimConnect pass failed. Do nothing for a certain period of time before the next attempt.
    /// </summary>
    /// <param name="sender">SimConnect Handle</param>
    /// <param name="exception">SimConnect Exception Information</param>
    public override void HandleException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION exception)
    {
      // Do not retry if retries are suppressed or the request was cancelled.
      if (!this.suppressRetry && LaneCode.Cancelled != state && 60 > this.retryCount)
      {
        // The attempt number is shown starting from 1.
        this.form.Log(String.Format(StringCatalog.Strings.Db(), this.BuildErrorText(exception), (this.retryCount + 1)), StringCatalog.Strings.c(), false);

        // The dialog appears once, on the 31st failure; other failures are only logged.
        if (30 == this.retryCount)
        {
          this.ShowErrorDialog(exception);
        }

        // After 60 failures the base handler reports the error and unregisters the request.
        this.retryCount++;
        this.lastRetryTime = DateTime.Now;
        // RetryWaiting together with lastRetryTime marks the request as waiting for the next attempt.
        this.state = LaneCode.RetryWaiting;
      }
      else
      {
        base.HandleException(sender, exception);
      }
    }
  }
}
