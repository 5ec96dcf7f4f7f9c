/*
 * Immutable event-aggregator message reporting the run status of a given technical processing
 * object.
 */
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
  public sealed class TechnicalProcessingStatusMessage : IEventAggregatorMessage
  {
    public enum Status
    {
      Started,
      Stopped,
      SingleStep,
      Completed,
      RecolorRequest
    }


    public TechnicalProcessingStatusMessage(ITechnicalProcessing technicalProcessing, Status statusInfo, bool? isFailed = null)
    {
      TechnicalProcessing = technicalProcessing;
      StatusInfo = statusInfo;
      IsFailed = isFailed;
    }

    public ITechnicalProcessing TechnicalProcessing { get; private set; }

    public Status StatusInfo { get; private set; }

    /// <summary>
    /// Null when the sender gives no outcome; the expand process sends false with Completed.
    /// </summary>
    public bool? IsFailed { get; private set; }
  }
}
