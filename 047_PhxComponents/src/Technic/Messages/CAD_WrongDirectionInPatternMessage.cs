/*
 * Builds the carriage-direction evidence message for a main color whose direction disagrees with
 * the evaluated one. Every constructor adds the color as a text parameter and as a typed property,
 * keeps the context only through a weak reference, and records state-selection queries. The
 * constructors differ only in how pins are supplied: an optional single position, a required
 * single position, or a sequence of pin tuples.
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
    /// The message if the carriage direction does not cconfirm to the pattern color.
    /// </summary>
    public sealed class CAD_WrongDirectionInPatternMessage : EvidenceMessage
    {
        public CAD_WrongDirectionInPatternMessage(ushort MainColor, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_WrongDirectionInPattern, true)
        {
            AddParameter(nameof(MainColor), MainColor.ToString());
            this.MainColor = MainColor;

            // With no position given, no pin entry is added, so the message carries only its
            // selection query.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add(new (pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The doubled braces leave a literal {0} placeholder, and MainColor is the only
            // parameter added.
            DevelopmentMessage = $"The carriage direction does not confirm with the evaluated carriage direction for the pattern color {{0}}";
            // A weak reference does not keep the context alive. Once no other strong reference
            // remains, the context can be collected and the message no longer reaches it.
            this.Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAD_WrongDirectionInPatternMessage(ushort MainColor, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_WrongDirectionInPattern, true)
        {
            AddParameter(nameof(MainColor), MainColor.ToString());
            this.MainColor = MainColor;

            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"The carriage direction does not confirm with the evaluated carriage direction for the pattern color {{0}}";
            this.Context = new WeakReference<object>(context);
            // Queries are added one per element, in the list's order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        public CAD_WrongDirectionInPatternMessage(ushort MainColor, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? RowTarget, uint RowInStripe, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_WrongDirectionInPattern, true)
        {
            AddParameter(nameof(MainColor), MainColor.ToString());
            this.MainColor = MainColor;

            DevelopmentMessage = $"The carriage direction does not confirm with the evaluated carriage direction for the pattern color {{0}}";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null pin sequence clears the pin list; a non-null one appends each tuple as given.
            if (pinPositions!= null)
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
