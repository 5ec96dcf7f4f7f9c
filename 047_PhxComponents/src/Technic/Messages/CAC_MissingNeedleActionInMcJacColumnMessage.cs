/*
 * Builds a CAC evidence message for an invalid needle action in a color column marked Mc-Jacquard,
 * as its German text states. Every constructor sets that text, wraps the context in a weak
 * reference, and records the selection queries and pins that point back to the offending cells.
 * The first constructor accepts an optional single pin, the second requires one, and the third
 * copies a sequence of pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message that the needle action in a column defined as Mc-Jacquard is not valid.
    /// </summary>
    public sealed class CAC_MissingNeedleActionInMcJacColumnMessage : EvidenceMessage
    {
        #region Constructors

        public CAC_MissingNeedleActionInMcJacColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingNeedleActionInMcJacColumn, true)
        {
            // If no position is given, no pin is added, and the single query is the only back
            // reference.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Ungültige Nadelaktion in Farbspalte mit Mc-Jacquard gefunden!";

            this.Context = new System.WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);

        }

        public CAC_MissingNeedleActionInMcJacColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingNeedleActionInMcJacColumn, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Ungültige Nadelaktion in Farbspalte mit Mc-Jacquard gefunden!";

            // Because the reference is weak, the context can be collected while the message still
            // exists, so readers must check the target before using it.
            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        }

        public CAC_MissingNeedleActionInMcJacColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)>pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingNeedleActionInMcJacColumn, true)
        {

            DevelopmentMessage = "Ungültige Nadelaktion in Farbspalte mit Mc-Jacquard gefunden!";

            this.Context = new System.WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Tuples here may carry a control kind and a null x, which the single-position
            // constructors never produce. A null sequence clears the pin list.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        #endregion


    }
}
