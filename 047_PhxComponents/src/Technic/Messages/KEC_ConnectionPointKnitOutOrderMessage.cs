/*
 * Produces a KEC evidence message for connection symbols that knit out in the wrong order,
 * carrying the pins and state-selection queries the fault is tied to. Three constructors fill the
 * same base kind, development text and weak context. The first takes one query, the others a list
 * of queries.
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

public sealed class KEC_ConnectionPointKnitOutOrderMessage : EvidenceMessage
{
  public KEC_ConnectionPointKnitOutOrderMessage(
    object context,
    string selectionQuery,
    Data.Position<uint>? pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointKnitOutOrder, true)
  {
    // The optional position becomes a pin only when present, as (X, Y, null) with X cast to uint?.
    if (pinPosition.HasValue)
      BackReferencePins.PinPositions.Add(((uint?) pinPosition.Value.X, pinPosition.Value.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Falsche Reihenfolge der ausstrickenden Verbindungs-Symbole!";
    this.Context = new WeakReference<object>(context);
    BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
  }

  public KEC_ConnectionPointKnitOutOrderMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    Data.Position<uint> pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointKnitOutOrder, true)
  {
    // Unlike the first constructor, the position here is required and is always added before the
    // other fields are set.
    BackReferencePins.PinPositions.Add(((uint?) pinPosition.X, pinPosition.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Falsche Reihenfolge der ausstrickenden Verbindungs-Symbole!";
    this.Context = new WeakReference<object>(context);
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
  }

  public KEC_ConnectionPointKnitOutOrderMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    IEnumerable<(uint?, uint, Data.PatternData.State.ControlDataKind?)> pinPositions)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointKnitOutOrder, true)
  {
    this.DevelopmentMessage = "Falsche Reihenfolge der ausstrickenden Verbindungs-Symbole!";
    this.Context = new WeakReference<object>(context);
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
    // Each supplied tuple is added as it stands, so a caller can attach a control data kind or a
    // null X; passing null instead clears the pin positions while the queries stay.
    if (pinPositions != null)
      pinPositions.ForEach<(uint?, uint, Data.PatternData.State.ControlDataKind?)>((Action<(uint?, uint, Data.PatternData.State.ControlDataKind?)>) (a =>
      {
        BackReferencePins.PinPositions.Add(a);
      }));
    else
      BackReferencePins.PinPositions.Clear();
  }
}
