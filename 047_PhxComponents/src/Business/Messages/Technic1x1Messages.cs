/*
 * Defines five sealed EvidenceMessage types of kind OXO, all tagged with Technic1x1MessageKind
 * values, that report problems with 1x1 and all-needles knitting-technique regions or ask for
 * confirmation before converting between them. Each has three constructors sharing one pattern: a
 * single selection query with an optional pin, a query list with one required pin, or a query list
 * with a nullable pin sequence that clears the pin list when null. Four of the classes also take a
 * knitting-element name, register it as the "KeName" parameter and keep it in a KeName property,
 * and their texts carry a {0} placeholder. Every constructor wraps the caller's context object
 * into Context and records its selection queries in BackReferenceStateSelections.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using CultureInfo = System.Globalization.CultureInfo;

namespace Phx.Components.Business.Messages;

#region Technic 1x1

/// <summary>
/// The false flag passed to the base constructor here is shared with
/// OXO_Check1x1ToAllNeedlesMessage; the other three classes in this file pass true.
/// </summary>
public sealed class OXO_NoKeRegion1x1Message : EvidenceMessage
{
    /// <summary>
    /// The pin is optional in this overload: a null pinPosition adds no pin, while the one
    /// selection query is always recorded.
    /// </summary>
    public OXO_NoKeRegion1x1Message(string KeName, object context, string selectionQuery, Position<uint>? pinPosition) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_NoKeRegion1x1, false)
    {
        // Calling ToString on a string returns the same text, so a null KeName throws a
        // NullReferenceException here before any property of this constructor is set.
        AddParameter("KeName", KeName.ToString());
        // The name is kept twice: as the named parameter above and in this property, which only
        // the constructors can assign.
        this.KeName = KeName;
        if (pinPosition is not null)
        {
            // Position<uint>? is a nullable struct, so its coordinates are read through Value; the
            // control-data kind is stored as null.
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
        }
        
        // Text reads: no region with knitting technique '1x1' found in knitting element {0}; it
        // has one placeholder and one parameter, KeName, is added.
        DevelopmentMessage = "Keine Region mit Stricktechnik '1x1' im Strickelement {0} gefunden";
        // Target-typed new builds an instance of the Context property's type from the caller's
        // object; the object itself is not inspected here.
        Context = new(context);
        // The query is recorded as given, with no check on its content.
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Unlike the first overload, the pin is required and always added, and the queries come as a
    /// list.
    /// </summary>
    public OXO_NoKeRegion1x1Message(string KeName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_NoKeRegion1x1, false)
    {
        AddParameter("KeName", KeName.ToString());
        this.KeName = KeName;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        
        DevelopmentMessage = "Keine Region mit Stricktechnik '1x1' im Strickelement {0} gefunden";
        Context = new(context);
        // Passes SelectionQueries.Add as a method group to the ForEach extension, so each query of
        // the list is added.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Overload for several pins at once, each tuple carrying its own optional X and
    /// ControlDataKind.
    /// </summary>
    public OXO_NoKeRegion1x1Message(string KeName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ckd)>? pinPositions) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_NoKeRegion1x1, false)
    {
        AddParameter("KeName", KeName.ToString());
        this.KeName = KeName;

        DevelopmentMessage = "Keine Region mit Stricktechnik '1x1' im Strickelement {0} gefunden";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Queries are recorded before the pins, but neither step reads the other; a null pin
        // sequence clears PinPositions instead of adding to it.
        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
    }

    /// <summary>
    /// Set only by the constructors; callers read the knitting-element name here without going
    /// through the parameter collection.
    /// </summary>
    public string KeName { get; private set; }
}

#endregion

#region Technic AllNeedles

/// <summary>
/// Same shape as OXO_NoKeRegion1x1Message but for the 'all needles' technique; it reuses the
/// Technic1x1MessageKind enum and passes true to the base constructor.
/// </summary>
public sealed class OXO_NoKeRegionAllNeedlesMessage : EvidenceMessage
{
    public OXO_NoKeRegionAllNeedlesMessage(string KeName, object context, string selectionQuery, Position<uint>? pinPosition) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_NoKeRegionAllNeedles, true)
    {
        AddParameter("KeName", KeName.ToString());
        this.KeName = KeName;
        if (pinPosition is not null)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
        }
        
        // Text reads: no region with knitting technique 'all needles' found in knitting element
        // {0}.
        DevelopmentMessage = "Keine Region mit Stricktechnik 'Alle Nadeln' im Strickelement {0} gefunden";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public OXO_NoKeRegionAllNeedlesMessage(string KeName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_NoKeRegionAllNeedles, true)
    {
        AddParameter("KeName", KeName.ToString());
        this.KeName = KeName;
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        
        DevelopmentMessage = "Keine Region mit Stricktechnik 'Alle Nadeln' im Strickelement {0} gefunden";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public OXO_NoKeRegionAllNeedlesMessage(string KeName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ckd)>? pinPositions) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_NoKeRegionAllNeedles, true)
    {
        AddParameter("KeName", KeName.ToString());
        this.KeName = KeName;

        DevelopmentMessage = "Keine Region mit Stricktechnik 'Alle Nadeln' im Strickelement {0} gefunden";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
    }

    public string KeName { get; private set; }
}

/// <summary>
/// Per its text, reported when the regions of one knitting element contain differing numbers of
/// design rows; its constructors match the other KeName messages.
/// </summary>
public sealed class OXO_KeRegionInvalidNrOfDesignRowsMessage : EvidenceMessage
{
    public OXO_KeRegionInvalidNrOfDesignRowsMessage(string KeName, object context, string selectionQuery, Position<uint>? pinPosition) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_KeRegionInvalidNrOfDesignRows, true)
    {
        AddParameter("KeName", KeName.ToString());
        this.KeName = KeName;
        if (pinPosition is not null)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
        }

        DevelopmentMessage = "Regionen im Strickelement {0} enthalten unterschiedliche Anzahl an Designreihen";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public OXO_KeRegionInvalidNrOfDesignRowsMessage(string KeName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_KeRegionInvalidNrOfDesignRows, true)
    {
        AddParameter("KeName", KeName.ToString());
        this.KeName = KeName;
        
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        
        DevelopmentMessage = "Regionen im Strickelement {0} enthalten unterschiedliche Anzahl an Designreihen";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public OXO_KeRegionInvalidNrOfDesignRowsMessage(string KeName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ckd)>? pinPositions) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_KeRegionInvalidNrOfDesignRows, true)
    {
        AddParameter("KeName", KeName.ToString());
        this.KeName = KeName;

        DevelopmentMessage = "Regionen im Strickelement {0} enthalten unterschiedliche Anzahl an Designreihen";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
    }

    public string KeName { get; private set; }
}

/// <summary>
/// Its text is in English, unlike the German texts of the other KeName messages in this file; the
/// structure and the true flag match the two classes above.
/// </summary>
public sealed class OXO_KeCreateRegion1x1FailedMessage : EvidenceMessage
{
    public OXO_KeCreateRegion1x1FailedMessage(string KeName, object context, string selectionQuery, Position<uint>? pinPosition) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_KeCreateRegion1x1Failed, true)
    {
        AddParameter("KeName", KeName.ToString());
        this.KeName = KeName;
        if (pinPosition is not null)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
        }

        DevelopmentMessage = "Failed to create the 1x1 region in the knitting element {0}";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public OXO_KeCreateRegion1x1FailedMessage(string KeName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_KeCreateRegion1x1Failed, true)
    {
        AddParameter("KeName", KeName.ToString());
        this.KeName = KeName;
        
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        
        DevelopmentMessage = "Failed to create the 1x1 region in the knitting element {0}";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public OXO_KeCreateRegion1x1FailedMessage(string KeName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ckd)>? pinPositions) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_KeCreateRegion1x1Failed, true)
    {
        AddParameter("KeName", KeName.ToString());
        this.KeName = KeName;

        DevelopmentMessage = "Failed to create the 1x1 region in the knitting element {0}";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
    }

    public string KeName { get; private set; }
}

#endregion

/// <summary>
/// The only message in this file with no KeName: it adds no parameter and its text has no
/// placeholder.
/// </summary>
public sealed class OXO_Check1x1ToAllNeedlesMessage : EvidenceMessage
{
    public OXO_Check1x1ToAllNeedlesMessage(object context, string selectionQuery, Position<uint>? pinPosition) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_Check1x1ToAllNeedles, false)
    {
        if (pinPosition is not null)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
        }
        
        // Text reads as a question: needle actions were found on the even columns, they are lost
        // when converting the technique, carry out the conversion?
        DevelopmentMessage = "Es wurden Nadelaktionen auf den geraden Spalten gefunden. Diese gehen beim Wandeln der Technik verloren. Die Umwandlung durchführen?";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public OXO_Check1x1ToAllNeedlesMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_Check1x1ToAllNeedles, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
        
        DevelopmentMessage = "Es wurden Nadelaktionen auf den geraden Spalten gefunden. Diese gehen beim Wandeln der Technik verloren. Die Umwandlung durchführen?";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public OXO_Check1x1ToAllNeedlesMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ckd)>? pinPositions) :
        base(EvidenceMessageKind.OXO, Technic1x1MessageKind.OXO_Check1x1ToAllNeedles, false)
    {
        DevelopmentMessage = "Es wurden Nadelaktionen auf den geraden Spalten gefunden. Diese gehen beim Wandeln der Technik verloren. Die Umwandlung durchführen?";
        Context = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // As in the other overloads of this file, null pins empty the list rather than keeping
        // what the base constructor set up.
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
