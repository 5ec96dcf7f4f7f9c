/*
 * Builds a precondition-check evidence message stating that, with 'Devore 1 systemig', a row may
 * contain only floats and stitches. Each constructor hands the same message kind and a false flag
 * to the base, stores a fixed German development text and the wrapped context, and attaches the
 * offending selection queries and pin positions as back-references. Callers pick the overload that
 * matches the shape of their data: one query with an optional pin, many queries with one pin, or
 * many queries with ready-made pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_Devore1SysOnlyFloatAndStitchInRowAllowedMessage : EvidenceMessage
    {
        public PRE_Devore1SysOnlyFloatAndStitchInRowAllowedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysOnlyFloatAndStitchInRowAllowed, false)
        {
            // The Position is unpacked into the tuple form, with null as the control kind, because
            // the pin list stores tuples.
            if (pinPosition != null) this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Bei 'Devore 1 systemig' ist in der Reihe nur Flottung und Masche erlaubt.";
            Context = new(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public PRE_Devore1SysOnlyFloatAndStitchInRowAllowedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysOnlyFloatAndStitchInRowAllowed, false)
        {
            // No null check is needed here, since Position<uint> is a non-nullable struct
            // parameter.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Bei 'Devore 1 systemig' ist in der Reihe nur Flottung und Masche erlaubt.";
            Context = new(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public PRE_Devore1SysOnlyFloatAndStitchInRowAllowedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? CtlTopIdx, uint UntIdx, ControlDataKind? CtlKind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysOnlyFloatAndStitchInRowAllowed, false)
        {
            DevelopmentMessage = "Bei 'Devore 1 systemig' ist in der Reihe nur Flottung und Masche erlaubt.";
            Context = new(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Tuples are added unchanged, so any control kind they carry is kept. Null input
            // clears the list instead.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }
    }
}
