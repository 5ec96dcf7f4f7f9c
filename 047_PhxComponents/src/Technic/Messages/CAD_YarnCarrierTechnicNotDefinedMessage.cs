/*
 * Builds the carriage-direction evidence message for a technical yarn that has no carrier in the
 * yarn carrier table. As with the other carrier messages, MainColor becomes both a text parameter
 * for the {0} placeholder and a property. The context is wrapped in a weak reference and
 * state-selection queries are recorded. Each constructor takes its pin back-references in a
 * different form: a nullable position, a plain position or a tuple sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// The message if for the technical yarn no yarn carrier is defined in the yarn carrier table.
    /// </summary>
    public sealed class CAD_YarnCarrierTechnicNotDefinedMessage : EvidenceMessage
    {
        public CAD_YarnCarrierTechnicNotDefinedMessage(ushort MainColor, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierTechnicNotDefined, true)
        {
            // For main color 12, the stored parameter value is "12".
            AddParameter(nameof(MainColor), MainColor.ToString());
            this.MainColor = MainColor;
            
            // Without a position no pin is added; a null tuple sequence in the third constructor
            // also gives none.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add(new (pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = $"For the technical yarn {{0}} is no yarn carrier defined in the yarn carrier table";
            // Only a weak reference to the context is kept, so the message does not extend the
            // context's lifetime.
            this.Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAD_YarnCarrierTechnicNotDefinedMessage(ushort MainColor, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierTechnicNotDefined, true)
        {
            AddParameter(nameof(MainColor), MainColor.ToString());
            this.MainColor = MainColor;

            // Always adds exactly one pin entry, built from X and Y with no control data kind.
            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"For the technical yarn {{0}} is no yarn carrier defined in the yarn carrier table";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        public CAD_YarnCarrierTechnicNotDefinedMessage(ushort MainColor, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? RowTarget, uint RowInStripe, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierTechnicNotDefined, true)
        {
            AddParameter(nameof(MainColor), MainColor.ToString());
            this.MainColor = MainColor;

            DevelopmentMessage = $"For the technical yarn {{0}} is no yarn carrier defined in the yarn carrier table";
            this.Context = new WeakReference<object>(context);
            // Selection queries are added one per element, in order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list; otherwise each tuple is appended as given.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Gets the pattern color.
        /// </summary>
        public ushort MainColor { get; private set; }
    }
}
