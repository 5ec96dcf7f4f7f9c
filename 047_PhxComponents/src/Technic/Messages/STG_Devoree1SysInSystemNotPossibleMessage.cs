using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Technic.Resources;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages;

/// <summary>Provides an <see cref="EvidenceMessage"/> whose status is set based on a certain <see cref="ProcessUnitStrokeGenerationMessageKind.STG_Devoree1SysInSystemNotPossible"/>.</summary>
public sealed class STG_Devoree1SysInSystemNotPossibleMessage : EvidenceMessage
{

    /// <summary>Initializes a new instance of the <see cref="STG_Devoree1SysInSystemNotPossibleMessage"/> class.</summary>
    /// <param name="System">A <see cref="T:String"/> parameter passed to the message to describe the actual state of the evaluation.</param>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQuery">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a pin position, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_Devoree1SysInSystemNotPossibleMessage(string                System, object context, string selectionQuery,
                                                     Data.Position<uint>?pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_Devoree1SysInSystemNotPossible, true)
    {
        // Inside this constructor the name System means the string parameter, not the namespace or
        // the property. Calling ToString on it returns the same string, but a null System throws
        // here, before any pin, text or context is set.
        AddParameter("System", System.ToString());
        // The property needs the this prefix because the parameter hides it.
        this.System = System;
        // A null position adds no pin, and a given one gets no ControlDataKind.
        if (pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        // The text holds a {0} placeholder, and "System" is the only parameter this class adds.
        this.DevelopmentMessage = "Das System {0} kann nicht 1-systemig 'Devoré' stricken (Konfiguration der Stricksysteme).";
        // The evaluated object is wrapped in the type the Context property declares.
        this.Context = new(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_Devoree1SysInSystemNotPossibleMessage"/> class.</summary>
    /// <param name="System">A <see cref="T:String"/> parameter passed to the message to describe the actual state of the evaluation.</param>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_Devoree1SysInSystemNotPossibleMessage(string               System,
                                                     object                        context,
                                                     System.Collections.Generic.IEnumerable<string> selectionQueryList,
                                                     Data.Position<uint>           pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_Devoree1SysInSystemNotPossible, true)
    {
        AddParameter("System", System.ToString());
        this.System = System;
        // The position is non-nullable here, so one pin with coordinates only is always added.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Das System {0} kann nicht 1-systemig 'Devoré' stricken (Konfiguration der Stricksysteme).";
        this.Context = new(context);
        // Queries are kept in enumeration order, and duplicates are not removed here.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_Devoree1SysInSystemNotPossibleMessage"/> class.</summary>
    /// <param name="System">A <see cref="T:String"/> parameter passed to the message to describe the actual state of the evaluation.</param>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPositions">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_Devoree1SysInSystemNotPossibleMessage(string                                                         System,
                                                     object                                                          context,
                                                     System.Collections.Generic.IEnumerable<string>                  selectionQueryList,
                                                     System.Collections.Generic.IEnumerable<(uint? x, uint y, ControlDataKind? e)>?
                                                                                                                    pinPositions)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_Devoree1SysInSystemNotPossible, true)
    {
        AddParameter("System", System.ToString());
        this.System = System;
        this.DevelopmentMessage = "Das System {0} kann nicht 1-systemig 'Devoré' stricken (Konfiguration der Stricksysteme).";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // Pins are added exactly as given. A null sequence instead clears the list, while an empty
        // one leaves it unchanged.
        if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else this.BackReferencePins.PinPositions.Clear();
    }

    /// <summary>
    /// This is set only by the constructors, to the same string passed to AddParameter under
    /// "System".
    /// </summary>
    public string System { get; private set; }
}
