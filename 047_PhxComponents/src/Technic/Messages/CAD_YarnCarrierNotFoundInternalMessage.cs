/*
 * Builds the carriage-direction evidence message for when the yarn carrier evaluated for a pattern
 * color is absent from internal data. PatternColor is kept as a string parameter for the {0}
 * placeholder and as a property. The context is held weakly and selection queries are recorded.
 * Pins come from an optional position, a required position or a sequence of tuples, depending on
 * the constructor chosen.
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
    /// The message if the yarn carrier color is not defined in the yarn carrier table Evaluated carriage direction not in pattern color scheme.
    /// </summary>
    public sealed class CAD_YarnCarrierNotFoundInternalMessage : EvidenceMessage
    {
        public CAD_YarnCarrierNotFoundInternalMessage(ushort PatternColor, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierNotFoundInternal, true)
        {
            // The parameter name comes from nameof and is "PatternColor", unlike the neighbouring
            // carrier messages, which use MainColor.
            AddParameter(nameof(PatternColor), PatternColor.ToString());
            this.PatternColor = PatternColor;

            // A null position skips the pin entry entirely.
            if (pinPosition.HasValue)
            {
                // The entry holds X, Y and a null control data kind, the same three-part shape
                // that the sequence overload adds.
                BackReferencePins.PinPositions.Add(new  (pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = $"Evaluated yarn carrier for color {{0}} could not be found in internal data";
            // Only a weak reference is stored, so the context stays collectable and can be reached
            // only while it is still alive.
            this.Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAD_YarnCarrierNotFoundInternalMessage(ushort PatternColor, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierNotFoundInternal, true)
        {
            AddParameter(nameof(PatternColor), PatternColor.ToString());
            this.PatternColor = PatternColor;

            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"Evaluated yarn carrier for color {{0}} could not be found in internal data";
            this.Context = new WeakReference<object>(context);
            // Each query string is added in the list's order, after the pin has been recorded.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        public CAD_YarnCarrierNotFoundInternalMessage(ushort PatternColor, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? RowTarget, uint RowInStripe, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierNotFoundInternal, true)
        {
            AddParameter(nameof(PatternColor), PatternColor.ToString());
            this.PatternColor = PatternColor;

            DevelopmentMessage = $"Evaluated yarn carrier for color {{0}} could not be found in internal data";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list. A non-null one adds each tuple unchanged, so
            // row targets that are null stay null.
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
        public ushort PatternColor { get; private set; }
    }
}
