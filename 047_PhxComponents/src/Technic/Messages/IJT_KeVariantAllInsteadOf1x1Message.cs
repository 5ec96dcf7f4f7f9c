/*
 * Mirrors the '1x1' substitution message the other way round. It builds an IJT evidence message
 * saying the chosen knitting element lacked a '1x1' variant, so the 'all needles' variant was
 * inserted. Every overload sets the same development text, wraps the caller's context in a weak
 * reference, and records pin positions and selection queries as back references. A single optional
 * position, a required position or a whole sequence can supply the pins. The base flag is always
 * false.
 */
#region Using directives
using Phx.Extensions;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using System;
using System.Collections.Generic;
#endregion
namespace Phx.Components.Technic.Messages;
public sealed class IJT_KeVariantAllInsteadOf1x1Message : EvidenceMessage
{
    #region Constructor
    public IJT_KeVariantAllInsteadOf1x1Message(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariantAllInsteadOf1x1, false)
    {
        // A null position adds nothing, which leaves the pin list empty for this overload.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
        DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für die Stricktechnik '1x1'!\n" +
                             "Stattdessen wurde die Variante 'alle Nadeln' eingefügt!";
        // The context is held only weakly, so the message never extends its lifetime.
        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public IJT_KeVariantAllInsteadOf1x1Message(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariantAllInsteadOf1x1, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für die Stricktechnik '1x1'!\n" +
                             "Stattdessen wurde die Variante 'alle Nadeln' eingefügt!";
        Context = new System.WeakReference<object>(context);
        // Each query is added in enumeration order. Passing a null list throws before the
        // constructor finishes.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public IJT_KeVariantAllInsteadOf1x1Message(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeVariantAllInsteadOf1x1, false)
    {
        DevelopmentMessage = "Das ausgewählte Strickelement für Jacquard-Übergang enthält keine Variante für die Stricktechnik '1x1'!\n" +
                             "Stattdessen wurde die Variante 'alle Nadeln' eingefügt!";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null pin sequence results in no pins, while the queries added above are kept.
        if (pinPositions != null) pinPositions.ForEach(BackReferencePins.PinPositions.Add); else BackReferencePins.PinPositions.Clear();
    }
    #endregion
}
