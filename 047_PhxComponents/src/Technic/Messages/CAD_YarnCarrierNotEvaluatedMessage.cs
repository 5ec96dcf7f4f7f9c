/*
 * Builds a CAD evidence message stating that the yarn carrier for one pattern color could not be
 * evaluated. Every constructor first records the color as a named parameter and in the
 * PatternColor property. It then sets the pins, the development text with its {0} placeholder, a
 * weakly held context and the selection queries. The three overloads differ only in how pins
 * arrive: one optional position, one required position, or a sequence of tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message kind to show that the yarn carrier for a pattern color could not be evaluated
    /// </summary>
    public sealed class CAD_YarnCarrierNotEvaluatedMessage : EvidenceMessage
    {
        public CAD_YarnCarrierNotEvaluatedMessage(ushort PatternColor, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierNotEvaluated, true)
        {
            // The constructor parameter shadows the property, so nameof(this.PatternColor) and
            // this.PatternColor are needed to name and set the property; for color 7 the parameter
            // added is ("PatternColor", "7").
            this.AddParameter(nameof(this.PatternColor), PatternColor.ToString());
            this.PatternColor = PatternColor;
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The single {0} placeholder lines up with the one parameter added above.
            this.DevelopmentMessage = "Yarn carrier for color {0} could not be evaluated";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAD_YarnCarrierNotEvaluatedMessage(ushort PatternColor, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierNotEvaluated, true)
        {
            this.AddParameter(nameof(this.PatternColor), PatternColor.ToString());
            this.PatternColor = PatternColor;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Yarn carrier for color {0} could not be evaluated";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAD_YarnCarrierNotEvaluatedMessage(ushort PatternColor, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)> pinPositions)
            : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierNotEvaluated, true)
        {
            this.AddParameter(nameof(this.PatternColor), PatternColor.ToString());
            this.PatternColor = PatternColor;
            this.DevelopmentMessage = "Yarn carrier for color {0} could not be evaluated";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null pin sequence empties the pin list, but the color parameter and the queries
            // are still set.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Set once by the constructors and read-only from outside the class.
        /// </summary>
        public ushort PatternColor { get; private set; }
    }
}
