/*
 * Builds the ISF evidence message for a setup item that cannot be imported, recording the item's
 * kind and value as named parameters and as read-only properties. It has no context and no
 * selection queries, only pin back references, supplied either as one pin or as an optional list.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    public sealed class ISF_InvalidValueMessage : EvidenceMessage
    {
        public ISF_InvalidValueMessage(string Kind, string Value, Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.ISF,
                ImportSetupMessageKind.ISF_InvalidValue, false)
        {
            // Kind and Value must be non-null; ToString on a null string throws before anything is
            // stored.
            this.AddParameter("Kind", Kind.ToString());
            this.AddParameter("Value", Value.ToString());

            this.Kind = Kind;
            this.Value = Value;

            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            // {0} and {1} line up with the Kind and Value parameters in the order they were added.
            this.DevelopmentMessage = "Invalid setup value: Item of kind {0} cannot be imported, Value: {1}";
        }
        /// <summary>
        /// pinPositions defaults to null, so a call with only Kind and Value clears the pin
        /// collection and yields a message without pins.
        /// </summary>
        public ISF_InvalidValueMessage(string Kind, string Value, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions = null)
            : base(
                EvidenceMessageKind.ISF,
                ImportSetupMessageKind.ISF_InvalidValue, false)
        {
            this.AddParameter("Kind", Kind.ToString());
            this.AddParameter("Value", Value.ToString());

            this.Kind = Kind;
            this.Value = Value;

            if (pinPositions != null)
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            else
                this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Invalid setup value: Item of kind {0} cannot be imported, Value: {1}";
        }
        public string Kind { get; private set; }
        public string Value { get; private set; }
    }
}
