/*
 * Defines four sealed EvidenceMessage types of kind SSE, each pairing a StateSelectionMessageKind
 * value with a fixed German DevelopmentMessage and a set of back-reference pin coordinates. Every
 * class has two constructors that differ only in how pins arrive: a single Position<uint>, stored
 * as one (X, Y, null) tuple, or a nullable sequence of (X, Y, ControlDataKind) tuples. The base
 * constructor runs first with the kind pair and a false flag, so the pin list touched afterwards
 * is the one it leaves behind. None of the classes holds state of its own beyond what the base
 * exposes.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using CultureInfo = System.Globalization.CultureInfo;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Blocks inserting a selection when a horizontal multiple selection exists; the text and the pins
/// are its only content.
/// </summary>
public sealed class SSE_HorizontalMultipleSelectionMessage : EvidenceMessage
{
    /// <summary>
    /// Horizontale Mehrfachselektion vorhanden: Selektion kann nicht eingefügt werden.
    /// </summary>
    public SSE_HorizontalMultipleSelectionMessage(Position<uint> pinPosition) :
        base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_HorizontalMultipleSelection, false)
    {
        // The Position's X (uint) converts implicitly to the tuple's uint? slot and the
        // control-data kind is left null, so a pin at (3, 7) is stored as (3, 7, null).
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

		// Reads: horizontal multiple selection present, the selection cannot be inserted; both
		// constructors set the same text.
		DevelopmentMessage = "Horizontale Mehrfachselektion vorhanden: Selektion kann nicht eingefügt werden.";
	}

    /// <summary>
    /// Horizontale Mehrfachselektion vorhanden: Selektion kann nicht eingefügt werden.
    /// </summary>
    public SSE_HorizontalMultipleSelectionMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ckd)>? pinPositions) : 
        base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_HorizontalMultipleSelection, false)
    {
        // A non-null sequence is handed to PinPositions.Add element by element through the ForEach
        // extension, so an empty sequence adds nothing; null instead clears PinPositions, leaving
        // no pins even if the base constructor had put some there.
        if (pinPositions is not null) 
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

		DevelopmentMessage = "Horizontale Mehrfachselektion vorhanden: Selektion kann nicht eingefügt werden.";
	}
}

/// <summary>
/// Same layout as the horizontal message, with
/// StateSelectionMessageKind.SSE_VerticalMultipleSelection and a text about a vertical multiple
/// selection.
/// </summary>
public sealed class SSE_VerticalMultipleSelectionMessage : EvidenceMessage
{
    /// <summary>
    /// Vertikale Mehrfachselektion vorhanden: Selektion kann nicht eingefügt werden.
    /// </summary>
    public SSE_VerticalMultipleSelectionMessage(Position<uint> pinPosition) :
        base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_VerticalMultipleSelection, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

		DevelopmentMessage = "Vertikale Mehrfachselektion vorhanden: Selektion kann nicht eingefügt werden.";
	}

    /// <summary>
    /// Vertikale Mehrfachselektion vorhanden: Selektion kann nicht eingefügt werden.
    /// </summary>
    public SSE_VerticalMultipleSelectionMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ckd)>? pinPositions) : 
        base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_VerticalMultipleSelection, false)
    {
        if (pinPositions is not null) 
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

		DevelopmentMessage = "Vertikale Mehrfachselektion vorhanden: Selektion kann nicht eingefügt werden.";
	}
}

/// <summary>
/// The 2500-needle limit appears only in the message text; nothing in this class counts needles or
/// compares anything against 2500.
/// </summary>
public sealed class SSE_PatternMaxNeedlesMessage : EvidenceMessage
{
    /// <summary>
    /// Einfügen nicht möglich! Maximal 2500 Nadeln im Muster erlaubt!
    /// </summary>
    public SSE_PatternMaxNeedlesMessage(Position<uint> pinPosition) :
        base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_PatternMaxNeedles, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

		// Reads: insertion not possible, at most 2500 needles allowed in the pattern.
		DevelopmentMessage = "Einfügen nicht möglich! Maximal 2500 Nadeln im Muster erlaubt!";
	}

    /// <summary>
    /// Einfügen nicht möglich! Maximal 2500 Nadeln im Muster erlaubt!
    /// </summary>
    public SSE_PatternMaxNeedlesMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ckd)>? pinPositions) : 
        base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_PatternMaxNeedles, false)
    {
        if (pinPositions is not null) 
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }

		DevelopmentMessage = "Einfügen nicht möglich! Maximal 2500 Nadeln im Muster erlaubt!";
	}
}

/// <summary>
/// Per its text, inserting columns or rows while Jacquard modules are involved is not supported.
/// </summary>
public sealed class SSE_InsertJacquardModuleNotSupportedMessage : EvidenceMessage
{
    /// <summary>
    /// Spalten/Reihen einfügen mit Jacquardmodulen wird nicht unterstützt.
    /// </summary>
    public SSE_InsertJacquardModuleNotSupportedMessage(Position<uint> pinPosition) :
        base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_InsertJacquardModuleNotSupported, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));

		DevelopmentMessage = "Spalten/Reihen einfügen mit Jacquardmodulen wird nicht unterstützt.";
	}

    /// <summary>
    /// Spalten/Reihen einfügen mit Jacquardmodulen wird nicht unterstützt.
    /// </summary>
    public SSE_InsertJacquardModuleNotSupportedMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ckd)>? pinPositions) : 
        base(EvidenceMessageKind.SSE, StateSelectionMessageKind.SSE_InsertJacquardModuleNotSupported, false)
    {
        if (pinPositions is not null) 
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Same null handling as the other classes here: a null sequence empties the pin list
            // instead of leaving it untouched.
            BackReferencePins.PinPositions.Clear();
        }

		DevelopmentMessage = "Spalten/Reihen einfügen mit Jacquardmodulen wird nicht unterstützt.";
	}
}
