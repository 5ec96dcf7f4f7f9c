using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Technic.Resources;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages;

/// <summary>Provides an <see cref="EvidenceMessage"/> whose status is set based on a certain <see cref="ProcessUnitStrokeGenerationMessageKind.STG_WeftYarnNotInsameStrokeThanKnitYarn"/>.</summary>
public sealed class STG_WeftYarnNotInsameStrokeThanKnitYarnMessage : EvidenceMessage
{

    /// <summary>Initializes a new instance of the <see cref="STG_WeftYarnNotInsameStrokeThanKnitYarnMessage"/> class.</summary>
    /// <param name="System">A <see cref="T:String"/> parameter passed to the message to describe the actual state of the evaluation.</param>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQuery">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a pin position, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_WeftYarnNotInsameStrokeThanKnitYarnMessage(string System, object context, string selectionQuery,
                                                          Data.Position<uint>?pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_WeftYarnNotInsameStrokeThanKnitYarn, true)
    {
        // System is the string parameter here, because it hides the namespace and the property of
        // the same name. ToString returns the same string, and a null argument throws here, before
        // any other state is set.
        AddParameter("System", System.ToString());
        // The this prefix reaches the property past the parameter that hides it.
        this.System = System;
        // A null position leaves the pin list as it was. A given one is added with a null
        // ControlDataKind.
        if (pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        // The {0} placeholder lines up with "System", the only parameter this class adds.
        this.DevelopmentMessage = "Das System {0} kann nicht verwendet werden, da die Vorgaben Schussfaden-Einlegereihe und die Schussfaden-Umschließungsreihe in einem Hub ausgeführt werden müssen.";
        this.Context = new(context);
        // One query is recorded, exactly as passed.
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_WeftYarnNotInsameStrokeThanKnitYarnMessage"/> class.</summary>
    /// <param name="System">A <see cref="T:String"/> parameter passed to the message to describe the actual state of the evaluation.</param>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPosition">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_WeftYarnNotInsameStrokeThanKnitYarnMessage(string                        System,
                                                          object                        context,
                                                          System.Collections.Generic.IEnumerable<string> selectionQueryList,
                                                          Data.Position<uint>           pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_WeftYarnNotInsameStrokeThanKnitYarn, true)
    {
        AddParameter("System", System.ToString());
        this.System = System;
        // The position cannot be null in this overload, so one coordinate-only pin is always
        // recorded.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Das System {0} kann nicht verwendet werden, da die Vorgaben Schussfaden-Einlegereihe und die Schussfaden-Umschließungsreihe in einem Hub ausgeführt werden müssen.";
        this.Context = new(context);
        // Queries are added in the order the sequence yields them, and a repeated query is added
        // again.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>Initializes a new instance of the <see cref="STG_WeftYarnNotInsameStrokeThanKnitYarnMessage"/> class.</summary>
    /// <param name="System">A <see cref="T:String"/> parameter passed to the message to describe the actual state of the evaluation.</param>
    /// <param name="context"> The context object, that was evaluated to create the message.</param>
    /// <param name="selectionQueryList">The path within the Pattern data to the StateData object, that is related to the message.</param>
    /// <param name="pinPositions">Optional parameter to preset a <see cref="T:ControlDataKind"/> and it pin positions, that should be highlighted within the <see cref="T:SelectionQueries"/>. The current pin position wil be ignored.</param>
    public STG_WeftYarnNotInsameStrokeThanKnitYarnMessage(string                                                         System,
                                                          object                                                          context,
                                                          System.Collections.Generic.IEnumerable<string>                  selectionQueryList,
                                                          System.Collections.Generic.IEnumerable<(uint? x, uint y, ControlDataKind? e)>?
                                                                                                                         pinPositions)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_WeftYarnNotInsameStrokeThanKnitYarn, true)
    {
        AddParameter("System", System.ToString());
        this.System = System;
        this.DevelopmentMessage = "Das System {0} kann nicht verwendet werden, da die Vorgaben Schussfaden-Einlegereihe und die Schussfaden-Umschließungsreihe in einem Hub ausgeführt werden müssen.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // Each tuple is added unchanged, keeping a null x or any ControlDataKind. Null clears all
        // pins already present, while an empty sequence adds none and keeps them.
        if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else this.BackReferencePins.PinPositions.Clear();
    }

    /// <summary>
    /// Only the constructors write this, and it always equals the value passed to AddParameter.
    /// </summary>
    public string System { get; private set; }
}
