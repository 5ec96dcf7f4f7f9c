/*
 * Builds a KEC evidence message for a connection symbol that does not sit next to a knitting
 * needle action, linking it to the pins and state-selection queries where the check failed. Every
 * constructor sets the same base kind, development text and weak context. Each takes either one
 * query or a list, and an optional pin, one pin or a pin sequence.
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

public sealed class KEC_ConnectionPointNeighborNaMessage : EvidenceMessage
{
  public KEC_ConnectionPointNeighborNaMessage(
    object context,
    string selectionQuery,
    Data.Position<uint>? pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointNeighborNa, true)
  {
    // A present position, say X 7 and Y 2, is stored as (7, 2, null); null stores nothing.
    if (pinPosition.HasValue)
      BackReferencePins.PinPositions.Add(((uint?) pinPosition.Value.X, pinPosition.Value.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Symbol ´Verbindung´ muss neben einer strickenden Nadelaktion positioniert sein!";
    this.Context = new WeakReference<object>(context);
    BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
  }

  public KEC_ConnectionPointNeighborNaMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    Data.Position<uint> pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointNeighborNa, true)
  {
    // This overload always records exactly one pin, since its position cannot be null.
    BackReferencePins.PinPositions.Add(((uint?) pinPosition.X, pinPosition.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Symbol ´Verbindung´ muss neben einer strickenden Nadelaktion positioniert sein!";
    this.Context = new WeakReference<object>(context);
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
  }

  public KEC_ConnectionPointNeighborNaMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    IEnumerable<(uint?, uint, Data.PatternData.State.ControlDataKind?)> pinPositions)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointNeighborNa, true)
  {
    this.DevelopmentMessage = "Symbol ´Verbindung´ muss neben einer strickenden Nadelaktion positioniert sein!";
    this.Context = new WeakReference<object>(context);
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
    // Tuples from the sequence are copied in unchanged, control data kind included; a null
    // sequence clears PinPositions, which leaves the queries already added intact.
    if (pinPositions != null)
      pinPositions.ForEach<(uint?, uint, Data.PatternData.State.ControlDataKind?)>((Action<(uint?, uint, Data.PatternData.State.ControlDataKind?)>) (a =>
      {
        BackReferencePins.PinPositions.Add(a);
      }));
    else
      BackReferencePins.PinPositions.Clear();
  }
}
