/*
 * Reports, as a KEC evidence message, that the carriage direction does not match the connection
 * sequence, recording where this was found as pin positions and state-selection query strings. The
 * constructors share one message kind, development text and weakly held context. They accept
 * either one query with an optional pin, a query list with one pin, or a query list with many
 * pins.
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

public sealed class KEC_ConnectionPointCarriageDirectionWrongMessage : EvidenceMessage
{
  public KEC_ConnectionPointCarriageDirectionWrongMessage(
    object context,
    string selectionQuery,
    Data.Position<uint>? pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointCarriageDirectionWrong, true)
  {
    // Only a present position is recorded; its Y is kept and X is stored as a nullable uint beside
    // an empty control data kind.
    if (pinPosition.HasValue)
      BackReferencePins.PinPositions.Add(((uint?) pinPosition.Value.X, pinPosition.Value.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Schlittenrichtung stimmt nicht mit der Anschlusssequenz überein!";
    this.Context = new WeakReference<object>(context);
    BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
  }

  public KEC_ConnectionPointCarriageDirectionWrongMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    Data.Position<uint> pinPosition)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointCarriageDirectionWrong, true)
  {
    BackReferencePins.PinPositions.Add(((uint?) pinPosition.X, pinPosition.Y, new Data.PatternData.State.ControlDataKind?()));
    this.DevelopmentMessage = "Schlittenrichtung stimmt nicht mit der Anschlusssequenz überein!";
    this.Context = new WeakReference<object>(context);
    // Adds each query of the list through the ForEach extension, in the order the sequence yields
    // them.
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
  }

  public KEC_ConnectionPointCarriageDirectionWrongMessage(
    object context,
    IEnumerable<string> selectionQueryList,
    IEnumerable<(uint?, uint, Data.PatternData.State.ControlDataKind?)> pinPositions)
    : base(EvidenceMessageKind.KEC, (Enum) KECheckMessageKind.KEC_ConnectionPointCarriageDirectionWrong, true)
  {
    this.DevelopmentMessage = "Schlittenrichtung stimmt nicht mit der Anschlusssequenz überein!";
    this.Context = new WeakReference<object>(context);
    selectionQueryList.ForEach<string>(new Action<string>(BackReferenceStateSelections.SelectionQueries.Add));
    // With a null pin sequence nothing is added and PinPositions is cleared; otherwise each tuple
    // goes in as passed.
    if (pinPositions != null)
      pinPositions.ForEach<(uint?, uint, Data.PatternData.State.ControlDataKind?)>((Action<(uint?, uint, Data.PatternData.State.ControlDataKind?)>) (a =>
      {
        BackReferencePins.PinPositions.Add(a);
      }));
    else
      BackReferencePins.PinPositions.Clear();
  }
}
