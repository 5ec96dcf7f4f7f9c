/*
 * Carries one pending-form add or remove event through the event aggregator, bundling the affected
 * form data, the change kind, a transaction id and an optional extra value.
 */
#region Usings

using System;
using Phx.Components.Infrastructure;

#endregion Usings

namespace Phx.Components.Data.PatternData.Pattern
{
  public sealed class PendingFormDataChangedMessage : IEventAggregatorMessage
  {
    public enum ChangeKind
    {
      PendingFormAdded,
      PendingFormRemoved
    }
    /// <summary>
    /// Internal, so only this assembly can create one; value defaults to null.
    /// </summary>
    internal
    PendingFormDataChangedMessage(IPendingFormData formItem,
      ChangeKind changeKind, Enum transactionId, object value = null)
    {
      Kind = changeKind;
      PendingFormData = formItem;
      Value = value;
      TransactionId = transactionId;
    }
    public ChangeKind Kind { get; private set; }
    public Enum TransactionId { get; private set; }
    public IPendingFormData PendingFormData { get; private set; }
    public object Value { get; private set; }
  }
}
