/*
 * Represents a KEC evidence message for connection symbols pointing in the wrong direction,
 * carrying the pins and state-selection queries that locate them. All constructors give the base
 * the same message kind and set the same development text and weak context. They differ in
 * accepting one query or several, and none, one or many pins.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using Data = Phx.Components.Data;

#nullable disable
namespace Phx.Components.Technic.Messages;

public sealed class KEC_ConnectionPointWrongOrientationMessage : EvidenceMessage
{
  public KEC_ConnectionPointWrongOrientationMessage(
    object context,
    string selectionQuery,
    Data.Position<uint>? pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointWrongOrientation, true)
  {
    // For a present position such as X 0, Y 9 the tuple (0, 9, null) is added; a null position
    // adds no pin.
    if (pinPosition.HasValue)
      BackReferencePins.PinPositions.Add(((uint?) pinPosition.Value.X, pinPosition.Value.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Falsche Richtung der Verbindungs-Symbole!";
    // Kept weakly so the message does not hold the context in memory.
    this.Context = new WeakReference<object>(context);
    BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
  }

  public KEC_ConnectionPointWrongOrientationMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    Data.Position<uint> pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointWrongOrientation, true)
  {
    // The position is required in this overload, so a pin is always added first.
    BackReferencePins.PinPositions.Add(((uint?) pinPosition.X, pinPosition.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Falsche Richtung der Verbindungs-Symbole!";
    this.Context = new WeakReference<object>(context);
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
  }

  public KEC_ConnectionPointWrongOrientationMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    IEnumerable<(uint?, uint, Data.PatternData.State.ControlDataKind?)> pinPositions)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointWrongOrientation, true)
  {
    this.DevelopmentMessage = "Falsche Richtung der Verbindungs-Symbole!";
    this.Context = new WeakReference<object>(context);
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
    // Pins come after the queries here: each tuple is appended unchanged, or PinPositions is
    // cleared when the sequence is null.
    if (pinPositions != null)
      pinPositions.ForEach<(uint?, uint, Data.PatternData.State.ControlDataKind?)>((Action<(uint?, uint, Data.PatternData.State.ControlDataKind?)>) (a =>
      {
        BackReferencePins.PinPositions.Add(a);
      }));
    else
      BackReferencePins.PinPositions.Clear();
  }
}
