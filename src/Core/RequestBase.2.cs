using IxveRia;
using Microsoft.FlightSimulator.SimConnect;
using System;

namespace Core
{
  /// <summary>
  /// SimConnect user object placement manager.
  /// </summary>
  public class RequestBase
  {
    /// <summary>
    /// SimConnect ObjectID Publish Start Number
    /// </summary>
    private const uint FirstObjectId = 1000000;

    /// <summary>
    /// SimConnect ObjectID Publish End Number
    /// </summary>
    private const uint LastObjectId = 1999999;

    /// <summary>
    /// Last issued ObjectID
    /// </summary>
    private static uint lastIssuedId = 0;

    /// <summary>
    /// Total number of SimConnect user objects (including failures)
    /// </summary>
    public static uint CreatedCount = 0;

    /// <summary>
    /// Number of successful SimConnect user objects
    /// </summary>
    public static uint TotalCount = 0;

    /// <summary>
    /// Request Class
    /// </summary>
    public global::Maneuvers.SimObject owner;

    /// <summary>
    /// Main process of SIM link automation tool.
    /// </summary>
    protected Form1 form;

    /// <summary>
    /// Status Notification
    /// </summary>
    public LaneCode state;

    /// <summary>
    /// Placement Failure Occurrence Time (Placement Request Time)
    /// </summary>
    public DateTime createdAt;

    /// <summary>
    /// Request ID used when placing the object
    /// </summary>
    public uint requestId;

    public uint periodicId;

    /// <summary>
    /// Packet ID of the last placement request sent to SimConnect
    /// </summary>
    public uint lastPacketId;

    /// <summary>
    /// SimConnect user object id successfully placed
    /// </summary>
    public uint receivedObjectId;

    /// <summary>
    /// Request ID used when removing the placed object
    /// </summary>
    public uint removeRequestId;

    /// <summary>
    /// Peser when SimConnect user object is placed
    /// </summary>
    /// <param name="simObject">Request Class</param>
    public RequestBase(global::Maneuvers.SimObject simObject)
    {
      this.owner = simObject;
      this.form = simObject.owner;
      // Ids run from 1000000 to 1999999 and then wrap; the matching periodic id is one million
      // higher and the removal id is two million higher, so the three ranges never overlap. For
      // example, request 1000005 gets periodic 2000005 and removal 3000005.
      this.requestId = NextObjectId();
      this.periodicId = this.requestId + FirstObjectId;
      this.removeRequestId = this.requestId + (LastObjectId + 1);
      this.state = LaneCode.New;
      this.createdAt = DateTime.Now;
      // Registers the request with the form before any send, so replies can be routed to it.
      this.form.AddRequest(this);
      // Counter wraps to 1, not 0, on overflow; the same applies to TotalCount.
      RequestBase.CreatedCount = RequestBase.CreatedCount < uint.MaxValue ? CreatedCount + 1 : 1;
    }

    /// <summary>
    /// Initialize SimConnect user object and place it on the map.
    /// </summary>
    public virtual void Send()
    {
      form.CreateAiObject(this.owner.label, this.owner.BuildInitPosition(), (Form1.RequestId)this.requestId);

      // Stores the packet id so a later SimConnect exception, which names the failing packet, can
      // be traced back to this request.
      this.lastPacketId = form.Connection.GetLastSentPacketID();
      this.state = LaneCode.Sent;
    }

    /// <summary>
    /// SimConnect Path successful.
    /// </summary>
    /// <param name="objectId">SimConnect user object id successfully placed</param>
    public virtual void Complete(uint objectId)
    {
      this.form.Log(string.Format(StringCatalog.Strings.A(), objectId, this.requestId), StringCatalog.Strings.a(), false);
      this.receivedObjectId = objectId;

      // Cancelled marks a cancelled request: an object that arrives late is removed right away
      // instead of being handed to its owner.
      if (this.state == LaneCode.Cancelled) {
        this.form.RemoveAiObject(objectId,
        (Form1.RequestId)this.removeRequestId);
      } else {
        this.owner.Apply(this);
      }

      // This counts every placement the sim confirms, including cancelled ones that are removed at
      // once.
      RequestBase.TotalCount = RequestBase.TotalCount < uint.MaxValue ? TotalCount + 1 : 1;
      // The request is unregistered after completion, so each request handles at most one result.
      form.RemoveRequest(this);
    }

    /// <summary>
    /// Generate High-precision Load SimConnect User Object ID
    /// </summary>
    /// <returns>SimConnect User Object ID</returns>
    private static uint NextObjectId()
    {
      // Zero means no id has been issued yet. After LastObjectId the sequence starts again at
      // FirstObjectId, so ids are reused after one million requests.
      var ObjectId = (lastIssuedId == 0 || LastObjectId == lastIssuedId) ? FirstObjectId : lastIssuedId + 1;
      lastIssuedId = ObjectId;

      return ObjectId;
    }

    /// <summary>
    /// SimConnect Peser when pass fails.
    /// </summary>
    /// <param name="sender">SimConnect Handle</param>
    /// <param name="exception">SimConnect Exception Information</param>
    public virtual void HandleException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION exception)
    {
      // A cancelled request fails silently, but it is still unregistered.
      if (LaneCode.Cancelled != state)
      {
        this.ReportError(exception);
      }
      form.RemoveRequest(this);
    }

    /// <summary>
    /// Generate SimConnect Temporary Message Description Text.
    /// </summary>
    /// <param name="exception">SimConnect exception information.</param>
    /// <returns>SimConnect Temporary Message Description Text</returns>
    protected string BuildErrorText(SIMCONNECT_RECV_EXCEPTION exception)
    {
      return StringCatalog.Strings.B() + owner.label + StringCatalog.Strings.b() + Units.Describe(exception) + StringCatalog.Strings.C();
    }

    /// <summary>
    /// SimConnect Deporation temporary message output to main screen.
    /// </summary>
    /// <param name="exception">SimConnect exception information.</param>
    protected void ShowErrorStatus(SIMCONNECT_RECV_EXCEPTION exception)
    {
      this.form.Log(this.BuildErrorText(exception), StringCatalog.Strings.c(), false);
    }

    /// <summary>
    /// Activate the SimConnect temporary message window.
    /// </summary>
    /// <param name="exception">SimConnect exception information.</param>
    protected void ShowErrorDialog(SIMCONNECT_RECV_EXCEPTION exception)
    {
      // Shows the dialog without blocking, owned by the main form.
      new MessageDialog(this.BuildErrorText(exception) + StringCatalog.Strings.D()).Show(form);
    }

    /// <summary>
    /// Displays the SimConnect temporary message window, while outputting the SimConnect temporary message to the main screen.
    /// </summary>
    /// <param name="exception">SimConnect exception information.</param>
    protected void ReportError(SIMCONNECT_RECV_EXCEPTION exception)
    {
      // The error is written to the status log first and then shown in a dialog.
      this.ShowErrorStatus(exception);
      this.ShowErrorDialog(exception);
    }
  }
}
