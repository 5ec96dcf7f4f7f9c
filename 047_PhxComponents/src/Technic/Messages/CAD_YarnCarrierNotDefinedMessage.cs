/*
 * Builds the carriage-direction evidence message for a yarn carrier color that is missing from the
 * yarn carrier table. All three constructors store MainColor as both a string parameter and a
 * property, hold the context weakly, add selection queries and set a fixed development text with a
 * {0} color placeholder. Only the source of the pin back-references differs: an optional position,
 * a required position or a tuple sequence.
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
    /// The message if the yarn carrier color is not defined in the yarn carrier table. Evaluated carriage direction not in pattern color scheme.
    /// </summary>
    public sealed class CAD_YarnCarrierNotDefinedMessage : EvidenceMessage
    {
        public CAD_YarnCarrierNotDefinedMessage(ushort MainColor, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierNotDefined, true)
        {
            // The ushort text is plain digits, so color 3 is stored as "3".
            AddParameter(nameof(MainColor), MainColor.ToString());
            this.MainColor = MainColor;
            
            // Only a present position adds a pin; an absent one yields no pin back-reference from
            // this constructor.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add(new (pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = $"Yarn carrier color {{0}} is not defined in the yarn carrier table";
            // The message never keeps the context alive by itself, since only a weak reference is
            // stored.
            this.Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAD_YarnCarrierNotDefinedMessage(ushort MainColor, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierNotDefined, true)
        {
            AddParameter(nameof(MainColor), MainColor.ToString());
            this.MainColor = MainColor;

            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"Yarn carrier color {{0}} is not defined in the yarn carrier table";
            this.Context = new WeakReference<object>(context);
            // Each query is added in enumeration order, after the single pin.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        public CAD_YarnCarrierNotDefinedMessage(ushort MainColor, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? RowTarget, uint RowInStripe, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_YarnCarrierNotDefined, true)
        {
            AddParameter(nameof(MainColor), MainColor.ToString());
            this.MainColor = MainColor;

            DevelopmentMessage = $"Yarn carrier color {{0}} is not defined in the yarn carrier table";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence leaves the pin list cleared and empty. Otherwise every tuple is
            // appended, keeping its row target, row-in-stripe and control data kind.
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
