/*
 * Yields a KEC evidence message for a connection symbol not placed on the outer edge, with
 * back-references to the pins and state-selection queries involved. The three constructors share
 * message kind, development text and weakly held context. They vary only in the query and pin
 * inputs they accept.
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

public sealed class KEC_ConnectionPointOuterEdgeMessage : EvidenceMessage
{
  public KEC_ConnectionPointOuterEdgeMessage(
    object context,
    string selectionQuery,
    Data.Position<uint>? pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointOuterEdge, true)
  {
    // The pin is optional here; only a present position is added, as X cast to uint?, Y and a null
    // control data kind.
    if (pinPosition.HasValue)
      BackReferencePins.PinPositions.Add(((uint?) pinPosition.Value.X, pinPosition.Value.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Symbol ´Verbindung´ muss am Außenrand positioniert sein!";
    // A weak reference does not keep the context alive once other references to it are gone.
    this.Context = new WeakReference<object>(context);
    BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
  }

  public KEC_ConnectionPointOuterEdgeMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    Data.Position<uint> pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointOuterEdge, true)
  {
    BackReferencePins.PinPositions.Add(((uint?) pinPosition.X, pinPosition.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Symbol ´Verbindung´ muss am Außenrand positioniert sein!";
    this.Context = new WeakReference<object>(context);
    // Each query is added in the order the list enumerates it.
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
  }

  public KEC_ConnectionPointOuterEdgeMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    IEnumerable<(uint?, uint, Data.PatternData.State.ControlDataKind?)> pinPositions)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointOuterEdge, true)
  {
    this.DevelopmentMessage = "Symbol ´Verbindung´ muss am Außenrand positioniert sein!";
    this.Context = new WeakReference<object>(context);
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
    // Null here is not ignored: PinPositions is cleared, whereas a sequence has each tuple
    // appended as given.
    if (pinPositions != null)
      pinPositions.ForEach<(uint?, uint, Data.PatternData.State.ControlDataKind?)>((Action<(uint?, uint, Data.PatternData.State.ControlDataKind?)>) (a =>
      {
        BackReferencePins.PinPositions.Add(a);
      }));
    else
      BackReferencePins.PinPositions.Clear();
  }
}
