/*
 * Builds a CAD evidence message saying that no yarn carrier matching the given direction was
 * found. It has the same three constructor shapes as the other CAD messages. Each constructor sets
 * the base kind pair, the fixed development text, a weakly held context, the selection queries and
 * the back-reference pins. The overloads differ in whether they take one optional pin, one
 * required pin, or a sequence of full pin tuples.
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
    /// Message kind to show that no matching yarn carrier for the given direction was found
    /// </summary>
    public sealed class CAD_NoMatchingYarnCarrierFoundMessage : EvidenceMessage
    {
        public CAD_NoMatchingYarnCarrierFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_NoMatchingYarnCarrierFound, true)
        {
            // With no pin position, only the selection query points to where the problem is.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "No matching yarncarrier for given direction found";
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAD_NoMatchingYarnCarrierFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_NoMatchingYarnCarrierFound, true)
        {
            // The uint X of the Position<uint> widens to uint? in the tuple, and Control is left
            // null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "No matching yarncarrier for given direction found";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAD_NoMatchingYarnCarrierFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)> pinPositions)
            : base(EvidenceMessageKind.CAD, ProcessUnitCarriageDirectionMessageKind.CAD_NoMatchingYarnCarrierFound, true)
        {
            this.DevelopmentMessage = "No matching yarncarrier for given direction found";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Pin tuples are added in enumeration order and keep their Control values; a null
            // sequence empties the pin list.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
