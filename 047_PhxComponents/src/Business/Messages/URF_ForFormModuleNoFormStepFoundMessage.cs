/*
 * Defines one sealed EvidenceMessage of kind URF, tagged
 * UpdateRasterformBorderDataMessageKind.URF_ForFormModuleNoFormStepFound, whose fixed English text
 * says a form module couldn't be assigned to a form step. Its three constructors differ in how
 * queries and pins arrive: one query with an optional pin, a query list with one required pin, or
 * a query list with a nullable pin sequence that clears the pin list when null.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using CultureInfo = System.Globalization.CultureInfo;

namespace Phx.Components.Business.Messages;

public sealed class URF_ForFormModuleNoFormStepFoundMessage : EvidenceMessage
{
    /// <summary>
    /// No parameters are added and the text has no placeholder; a null pinPosition simply leaves
    /// the pin list alone.
    /// </summary>
    public URF_ForFormModuleNoFormStepFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition) :
        base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_ForFormModuleNoFormStepFound, false)
    {
        if (pinPosition is not null)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
        }

        DevelopmentMessage = "The form module couldn't be assigned to a form step.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    
    /// <summary>
    /// Always adds the given pin, then records each query of the list.
    /// </summary>
    public URF_ForFormModuleNoFormStepFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
        base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_ForFormModuleNoFormStepFound, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

		DevelopmentMessage = "The form module couldn't be assigned to a form step.";
		Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
    
    public URF_ForFormModuleNoFormStepFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ckd)>? pinPositions) :
        base(EvidenceMessageKind.URF, UpdateRasterformBorderDataMessageKind.URF_ForFormModuleNoFormStepFound, false)
    {
        DevelopmentMessage = "The form module couldn't be assigned to a form step.";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Null clears PinPositions, so the message ends with no pins regardless of what the base
        // constructor set up.
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
    }
}
