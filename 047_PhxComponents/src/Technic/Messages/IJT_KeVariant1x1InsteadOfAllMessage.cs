/*
 * Builds an IJT evidence message recording that the chosen knitting element had no 'all needles'
 * variant, so the '1x1' variant was inserted instead. Each constructor links the message back to
 * its source in three ways: pin positions, state selection query strings and a weakly held context
 * object. The overloads differ only in how pins and queries arrive: an optional position with one
 * query, a required position with many queries, or a pin sequence with many queries. All of them
 * pass false as the base flag.
 */
#region Using directives
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Extensions;
using System;
using System.Collections.Generic;
#endregion
namespace Phx.Components.Technic.Messages;
public sealed class IJT_KeVariant1x1InsteadOfAllMessage : EvidenceMessage
{
    #region Constructor
    public IJT_KeVariant1x1InsteadOfAllMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariant1x1InsteadOfAll, false)
    {
        // When no position is given, no pin is added and the message carries only the query and
        // the context.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
        DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für die Stricktechnik 'alle Nadeln'!\n" +
                             "Stattdessen wurde die Variante '1x1' eingefügt!";
        // The WeakReference does not keep the context alive, so a reader may find its target
        // already collected.
        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    public IJT_KeVariant1x1InsteadOfAllMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariant1x1InsteadOfAll, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für die Stricktechnik 'alle Nadeln'!\n" +
                             "Stattdessen wurde die Variante '1x1' eingefügt!";
        Context = new System.WeakReference<object>(context);
        // The query list must not be null, and its queries are appended in enumeration order.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
    public IJT_KeVariant1x1InsteadOfAllMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariant1x1InsteadOfAll, false)
    {
        DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für die Stricktechnik 'alle Nadeln'!\n" +
                             "Stattdessen wurde die Variante '1x1' eingefügt!";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // Pins from the sequence keep their own ControlDataKind, which may be null.
        if (pinPositions != null) pinPositions.ForEach(BackReferencePins.PinPositions.Add); else BackReferencePins.PinPositions.Clear();
    }
    #endregion
}
