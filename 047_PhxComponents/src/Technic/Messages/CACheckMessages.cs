using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message for if at the 'PatternBorderSymbol' a color found.
/// </summary>
public sealed class CAC_PatternBorderSymbolWithColorMessage : EvidenceMessage
{
    /// <summary>
    /// Creates a new instance of the <see cref="CAC_PatternBorderSymbolWithColorMessage"/> class.
    /// </summary>
    public CAC_PatternBorderSymbolWithColorMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        :base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_PatternBorderSymbolWithColor, false)
    {
        // A null position leaves the message without a pin, but the selection query is still
        // recorded. The third tuple item is default, which for ControlDataKind? is null, so a pin
        // built from a Position<uint> never carries a control-data kind.
        if(pinPosition.HasValue is true)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        // The same text is repeated in all three overloads, so a change to the wording must be
        // made in each of them. Every message in this file is raised with EvidenceMessageKind.Low.
        DevelopmentMessage = "'Pattern border symbol' with color found!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_PatternBorderSymbolWithColorMessage"/> class.
    /// </summary>
    public CAC_PatternBorderSymbolWithColorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_PatternBorderSymbolWithColor, false)
    {
        // The position here is not nullable, so this overload always adds exactly one pin, with no
        // control-data kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "'Pattern border symbol' with color found!";
        Context = new(context);

        // Each query is passed to Add in the order given, with no filtering in this class.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_PatternBorderSymbolWithColorMessage"/> class.
    /// </summary>
    public CAC_PatternBorderSymbolWithColorMessage(object context, 
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_PatternBorderSymbolWithColor, false)
    {
        DevelopmentMessage = "'Pattern border symbol' with color found!";
        Context = new(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null list clears the pin collection, so the message ends with no pins at all. An empty
        // list adds nothing and keeps whatever the collection already held. Tuples are added as
        // given, so X may be null and the ControlDataKind is kept, which the single-position
        // overloads never produce.
        if(pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}


/// <summary>
/// Message for if in a pattern border column symbol between
/// the lines of the repetition of the patterned area there is
/// no 'PatternBorderSymbol'.
/// </summary>
public sealed class CAC_PatternBorderColumnInvalidSymbolMessage : EvidenceMessage
{
    /// <summary>
    /// Creates a new instance of the <see cref="CAC_PatternBorderColumnInvalidSymbolMessage"/> class.
    /// </summary>
    public CAC_PatternBorderColumnInvalidSymbolMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_PatternBorderColumnInvalidSymbol, false)
    {
        // A null position adds no pin, and the selection query is still recorded. The control-data
        // kind of the pin is null.
        if (pinPosition.HasValue is true)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        DevelopmentMessage = "Pattern border column with invalid symbol in repetition row found!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_PatternBorderColumnInvalidSymbolMessage"/> class.
    /// </summary>
    public CAC_PatternBorderColumnInvalidSymbolMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_PatternBorderColumnInvalidSymbol, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Pattern border column with invalid symbol in repetition row found!";
        Context = new(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_PatternBorderColumnInvalidSymbolMessage"/> class.
    /// </summary>
    public CAC_PatternBorderColumnInvalidSymbolMessage(object context, 
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_PatternBorderColumnInvalidSymbol, false)
    {
        DevelopmentMessage = "Pattern border column with invalid symbol in repetition row found!";
        Context = new(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null list clears the pins, while an empty list adds none and keeps any that are
        // already held. Tuples keep their nullable X and their ControlDataKind.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();    }
}


/// <summary>
/// Message for if in a pattern border column symbol between
/// the lines of the repetition of the patterned area there is
/// no 'ReferenceColumn'.
/// </summary>
public sealed class CAC_MissingReferenceColumnMessage : EvidenceMessage
{
    /// <summary>
    /// Creates a new instance of the <see cref="CAC_MissingReferenceColumnMessage"/> class.
    /// </summary>
    public CAC_MissingReferenceColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingReferenceColumn, false)
    {
        // A null position adds no pin, and the selection query is still recorded. The control-data
        // kind of the pin is null.
        if (pinPosition.HasValue is true)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        DevelopmentMessage = "Missing reference column!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_MissingReferenceColumnMessage"/> class.
    /// </summary>
    public CAC_MissingReferenceColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingReferenceColumn, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Missing reference column!";
        Context = new(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_MissingReferenceColumnMessage"/> class.
    /// </summary>
    public CAC_MissingReferenceColumnMessage(object context, 
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_MissingReferenceColumn, false)
    {
        DevelopmentMessage = "Missing reference column!";
        Context = new(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null list clears the pins, while an empty list adds none and keeps any that are
        // already held. Tuples keep their nullable X and their ControlDataKind.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();    }
}


/// <summary>
/// Message for if there are more than one 'PatternBorderSymbol' for a axis.
/// </summary>
public sealed class CAC_InvalidUseOfPatternBorderSymbolsMessage : EvidenceMessage
{
    /// <summary>
    /// Creates a new instance of the <see cref="CAC_InvalidUseOfPatternBorderSymbolsMessage"/> class.
    /// </summary>
    public CAC_InvalidUseOfPatternBorderSymbolsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfPatternBorderSymbols, false)
    {
        // A null position adds no pin, and the selection query is still recorded. The control-data
        // kind of the pin is null.
        if (pinPosition.HasValue is true)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        // The same text is used by all three overloads of this message, so a change must be made
        // in each.
        DevelopmentMessage = "Pro Strickbereich ist nur ein Segment je Gestrickrand-Vorgabe-Richtung zulässig!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_InvalidUseOfPatternBorderSymbolsMessage"/> class.
    /// </summary>
    public CAC_InvalidUseOfPatternBorderSymbolsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfPatternBorderSymbols, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Pro Strickbereich ist nur ein Segment je Gestrickrand-Vorgabe-Richtung zulässig!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_InvalidUseOfPatternBorderSymbolsMessage"/> class.
    /// </summary>
    public CAC_InvalidUseOfPatternBorderSymbolsMessage(object context, 
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfPatternBorderSymbols, false)
    {
        DevelopmentMessage = "Pro Strickbereich ist nur ein Segment je Gestrickrand-Vorgabe-Richtung zulässig!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null list clears the pins, while an empty list adds none and keeps any that are
        // already held. Tuples keep their nullable X and their ControlDataKind.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();    }
}


/// <summary>
/// Message for if in a reference column a wrong symbol-type found.
/// </summary>
public sealed class CAC_InvalidReferenceColumnMessage : EvidenceMessage
{
    /// <summary>
    /// Creates a new instance of the <see cref="CAC_InvalidReferenceColumnMessage"/> class.
    /// </summary>
    public CAC_InvalidReferenceColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidReferenceColumn, false)
    {
        // A null position adds no pin, and the selection query is still recorded. The control-data
        // kind of the pin is null.
        if (pinPosition.HasValue is true)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        DevelopmentMessage = "Invalid reference column!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_InvalidReferenceColumnMessage"/> class.
    /// </summary>
    public CAC_InvalidReferenceColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidReferenceColumn, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Invalid reference column!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_InvalidReferenceColumnMessage"/> class.
    /// </summary>
    public CAC_InvalidReferenceColumnMessage(object context, 
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidReferenceColumn, false)
    {
        DevelopmentMessage = "Invalid reference column!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null list clears the pins, while an empty list adds none and keeps any that are
        // already held. Tuples keep their nullable X and their ControlDataKind.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();    }
}


/// <summary>
/// Message for if there at the in-priorty of 'Magic cap' is no 'RangeMark'.
/// </summary>
public sealed class CAC_RangeMarkMissingMessage : EvidenceMessage
{
    /// <summary>
    /// Creates a new instance of the <see cref="CAC_RangeMarkMissingMessage"/> class.
    /// </summary>
    public CAC_RangeMarkMissingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarkMissing, false)
    {
        // A null position adds no pin, and the selection query is still recorded. The control-data
        // kind of the pin is null.
        if (pinPosition.HasValue is true)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        DevelopmentMessage = "Mindestens ein Wiederholbereich fehlt!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_RangeMarkMissingMessage"/> class.
    /// </summary>
    public CAC_RangeMarkMissingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarkMissing, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Mindestens ein Wiederholbereich fehlt!";
        Context = new(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_RangeMarkMissingMessage"/> class.
    /// </summary>
    public CAC_RangeMarkMissingMessage(object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarkMissing, false)
    {
        DevelopmentMessage = "Mindestens ein Wiederholbereich fehlt!";
        Context = new(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null list clears the pins, while an empty list adds none and keeps any that are
        // already held. Tuples keep their nullable X and their ControlDataKind.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}


/// <summary>
/// Message for if no shape column found.
/// </summary>
public sealed class CAC_ShapeColumnsMissingMessage : EvidenceMessage
{
    /// <summary>
    /// Creates a new instance of the <see cref="CAC_ShapeColumnsMissingMessage"/> class.
    /// </summary>
    public CAC_ShapeColumnsMissingMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_ShapeColumnsMissing, false)
    {
        // Only one pin and the text are set. Unlike the other messages, no Context or selection
        // query is attached.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = "Es sind keine Formspalten vorhanden!";
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_ShapeColumnsMissingMessage"/> class.
    /// </summary>
    public CAC_ShapeColumnsMissingMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_ShapeColumnsMissing, false)
    {
        // A null list clears the pins and an empty list keeps them, as in the other messages. This
        // class sets no Context and no selection query, so the pins are the only back reference it
        // carries.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();

        DevelopmentMessage = "Es sind keine Formspalten vorhanden!";
    }
}


/// <summary>
/// Message for if above 'ReferenceColumnP' and below 'ReferenceColumnN' 
/// not exists the corresponding 'FabricPieceSymbol'.
/// </summary>
public sealed class CAC_FabricPieceSymbolsMissingMessage : EvidenceMessage
{
    /// <summary>
    /// Creates a new instance of the <see cref="CAC_FabricPieceSymbolsMissingMessage"/> class.
    /// </summary>
    public CAC_FabricPieceSymbolsMissingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_FabricPieceSymbolsMissing, false)
    {
        // A null position adds no pin, and the selection query is still recorded. The control-data
        // kind of the pin is null.
        if (pinPosition.HasValue is true)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
        
        // The same text is used by all three overloads of this message, so a change must be made
        // in each.
        DevelopmentMessage = "Die erste und letzte Formspalte müssen mit Strickteil-Symbolen definiert sein!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_FabricPieceSymbolsMissingMessage"/> class.
    /// </summary>
    public CAC_FabricPieceSymbolsMissingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_FabricPieceSymbolsMissing, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
        
        DevelopmentMessage = "Die erste und letzte Formspalte müssen mit Strickteil-Symbolen definiert sein!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_FabricPieceSymbolsMissingMessage"/> class.
    /// </summary>
    public CAC_FabricPieceSymbolsMissingMessage(object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_FabricPieceSymbolsMissing, false)
    {
        DevelopmentMessage = "Die erste und letzte Formspalte müssen mit Strickteil-Symbolen definiert sein!";
        Context = new(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null list clears the pins, while an empty list adds none and keeps any that are
        // already held. Tuples keep their nullable X and their ControlDataKind.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}


/// <summary>
/// Message for invalid entry is ReferenceColumns.
/// </summary>
public sealed class CAC_InvalidEntryInReferenceColumnsMessage : EvidenceMessage
{
    /// <summary>
    /// Creates a new instance of the <see cref="CAC_InvalidEntryInReferenceColumnsMessage"/> class.
    /// </summary>
    public CAC_InvalidEntryInReferenceColumnsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidEntryInReferenceColumns, false)
    {
        // A null position adds no pin, and the selection query is still recorded. The control-data
        // kind of the pin is null.
        if (pinPosition.HasValue is true)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));

        DevelopmentMessage = "Ungültiger Eintrag in Referenzspalte!";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_InvalidEntryInReferenceColumnsMessage"/> class.
    /// </summary>
    public CAC_InvalidEntryInReferenceColumnsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidEntryInReferenceColumns, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

        DevelopmentMessage = "Ungültiger Eintrag in Referenzspalte!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CAC_InvalidEntryInReferenceColumnsMessage"/> class.
    /// </summary>
    public CAC_InvalidEntryInReferenceColumnsMessage(object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidEntryInReferenceColumns, false)
    {
        DevelopmentMessage = "Ungültiger Eintrag in Referenzspalte!";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null list clears the pins, while an empty list adds none and keeps any that are
        // already held. Tuples keep their nullable X and their ControlDataKind.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
