/*
 * Builds a KEC evidence message stating that a connection sequence needs a carriage direction for
 * every knitting row. It also carries the pins and state-selection queries that point at the
 * fault. All three constructors pass the same kind pair to the base and set the same development
 * text and weak context. They differ only in how queries and pin positions arrive.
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

public sealed class KEC_ConnectionPointCarriageDirectionRequiredMessage : EvidenceMessage
{
  public KEC_ConnectionPointCarriageDirectionRequiredMessage(
    object context,
    string selectionQuery,
    Data.Position<uint>? pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointCarriageDirectionRequired, true)
  {
    // Null adds no pin; a value becomes a tuple of X widened to uint?, Y and a null control data
    // kind, so X 5, Y 12 gives (5, 12, null).
    if (pinPosition.HasValue)
      BackReferencePins.PinPositions.Add(((uint?) pinPosition.Value.X, pinPosition.Value.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Anschlusssequenz benötigt für alle strickenden Reihen eine Schlittenrichtung!";
    // A weak reference, so the message does not keep the context object alive for the garbage
    // collector.
    this.Context = new WeakReference<object>(context);
    BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
  }

  public KEC_ConnectionPointCarriageDirectionRequiredMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    Data.Position<uint> pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointCarriageDirectionRequired, true)
  {
    // The position is not nullable here, so one pin is always added.
    BackReferencePins.PinPositions.Add(((uint?) pinPosition.X, pinPosition.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Anschlusssequenz benötigt für alle strickenden Reihen eine Schlittenrichtung!";
    this.Context = new WeakReference<object>(context);
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
  }

  public KEC_ConnectionPointCarriageDirectionRequiredMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    IEnumerable<(uint?, uint, Data.PatternData.State.ControlDataKind?)> pinPositions)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointCarriageDirectionRequired, true)
  {
    this.DevelopmentMessage = "Anschlusssequenz benötigt für alle strickenden Reihen eine Schlittenrichtung!";
    this.Context = new WeakReference<object>(context);
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
    // Tuples are added unchanged, keeping any control data kind; a null sequence clears
    // PinPositions instead, leaving the queries added above in place.
    if (pinPositions != null)
      pinPositions.ForEach<(uint?, uint, Data.PatternData.State.ControlDataKind?)>((Action<(uint?, uint, Data.PatternData.State.ControlDataKind?)>) (a =>
      {
        BackReferencePins.PinPositions.Add(a);
      }));
    else
      BackReferencePins.PinPositions.Clear();
  }
}
