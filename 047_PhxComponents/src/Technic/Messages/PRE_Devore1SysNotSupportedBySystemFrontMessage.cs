/*
 * Builds a precondition-check evidence message reporting that 'Devore 1 systemig' is not supported
 * on the front needle bed of this system and is therefore removed from the needle actions. The
 * three constructors pass the same kind to the base, set the same German development text and wrap
 * the context. They then record back-references, with selection queries going into
 * BackReferenceStateSelections and pin coordinates into BackReferencePins. The overloads differ
 * only in how many queries and pins they accept and in how a missing pin is handled.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_Devore1SysNotSupportedBySystemFrontMessage : EvidenceMessage
    {
        public PRE_Devore1SysNotSupportedBySystemFrontMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNotSupportedBySystemFront, false)
        {
            // A null pin adds nothing. Otherwise X and Y fill the first two tuple slots and the
            // control kind stays null, so pin (3, 7) is stored as (3, 7, null).
            if (pinPosition != null) this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "'Devore 1 systemig' wird von diesem System auf dem vorderen Nadelbett nicht unterstützt, 'Devore 1 systemig' wird daher bei den Nadelaktionen entfernt.";
            // Target-typed new wraps the raw context object in the Context property's own type.
            Context = new(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Several queries but exactly one non-nullable pin, which is therefore always recorded.
        /// </summary>
        public PRE_Devore1SysNotSupportedBySystemFrontMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNotSupportedBySystemFront, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "'Devore 1 systemig' wird von diesem System auf dem vorderen Nadelbett nicht unterstützt, 'Devore 1 systemig' wird daher bei den Nadelaktionen entfernt.";
            Context = new(context);

            // Queries are appended in enumeration order, and an empty list adds none.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public PRE_Devore1SysNotSupportedBySystemFrontMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? CtlTopIdx, uint UntIdx, ControlDataKind? CtlKind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNotSupportedBySystemFront, false)
        {
            DevelopmentMessage = "'Devore 1 systemig' wird von diesem System auf dem vorderen Nadelbett nicht unterstützt, 'Devore 1 systemig' wird daher bei den Nadelaktionen entfernt.";
            Context = new(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence empties the pin list, discarding anything already in it, while an
            // empty sequence just adds nothing.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }
    }
}
