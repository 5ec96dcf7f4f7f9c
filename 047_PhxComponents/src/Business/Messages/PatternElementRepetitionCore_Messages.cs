/*
 * Defines three PER evidence messages whose development texts say that a RepeatRange1 or
 * RepeatRange2 was not found in a repetition without or with a start/end range. Every constructor
 * passes a fixed kind pair to the EvidenceMessage base and sets a fixed development text. It also
 * wraps the caller's context in a weak reference and appends selection queries and pin positions
 * to the base's back-reference collections. The three constructor shapes differ only in what they
 * take: one query with an optional pin, many queries with one pin, or many queries with a pin
 * sequence.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using static Phx.Extensions.EnumerableTExtension;

namespace Phx.Components.Business.Messages
{
  /// <summary>
  /// Adds no state of its own; everything it records goes into members inherited from
  /// EvidenceMessage.
  /// </summary>
  public sealed class PER_MissingRepeatRange1InSimpleMessage : EvidenceMessage
  {
    /// <summary>
    /// Single-query form: a null pin leaves the pin list untouched, while a pin such as (3, 7) is
    /// stored as (3, 7, null), with no ControlDataKind.
    /// </summary>
    public PER_MissingRepeatRange1InSimpleMessage(object context, string selectionQuery, Position<uint>? pinPosition)
      : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingRepeatRange1InSimple, true)
    {
      if(pinPosition.HasValue)
        BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      DevelopmentMessage = "In Repetition modul without start/end range: none RepeatRange1 found!";
      // The weak reference lets the context be garbage-collected while the message is still alive,
      // so a reader must check TryGetTarget before using it.
      Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Multi-query form with a required pin: the pin is always added first, then the queries.
    /// </summary>
    public PER_MissingRepeatRange1InSimpleMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
      : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingRepeatRange1InSimple, true)
    {
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = "In Repetition modul without start/end range: none RepeatRange1 found!";
      Context = new WeakReference<object>(context);
      // Queries are appended with one Add call per item, in enumeration order.
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Sequence form: pins are stored with their own nullable X and Kind values, whereas the other
    /// two forms always store a null Kind.
    /// </summary>
    public PER_MissingRepeatRange1InSimpleMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
      : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingRepeatRange1InSimple, true)
    {
      DevelopmentMessage = "In Repetition modul without start/end range: none RepeatRange1 found!";
      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      // A null pin sequence clears the pin list instead of adding nothing, so any pins already in
      // it are removed; an empty sequence neither adds nor clears.
      if(pinPositions != null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();
    }
  }







  /// <summary>
  /// Built exactly like the RepeatRange1 simple message; only the message kind and the development
  /// text differ.
  /// </summary>
  public sealed class PER_MissingRepeatRange2InSimpleMessage : EvidenceMessage
  {
    /// <summary>
    /// As in the other classes, a null pin adds nothing and a present pin gets a null Kind.
    /// </summary>
    public PER_MissingRepeatRange2InSimpleMessage(object context, string selectionQuery, Position<uint>? pinPosition)
      : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingRepeatRange2InSimple, true)
    {
      if(pinPosition.HasValue)
        BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      DevelopmentMessage = "In Repetition modul without start/end rang:e none RepeatRange2 found!";
      Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PER_MissingRepeatRange2InSimpleMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
      : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingRepeatRange2InSimple, true)
    {
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = "In Repetition modul without start/end rang:e none RepeatRange2 found!";
      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// A null pin sequence again clears the pin list rather than leaving it as it was.
    /// </summary>
    public PER_MissingRepeatRange2InSimpleMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
      : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingRepeatRange2InSimple, true)
    {
      DevelopmentMessage = "In Repetition modul without start/end rang:e none RepeatRange2 found!";
      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      if(pinPositions != null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();
    }
  }





  /// <summary>
  /// Counterpart for the repetition with a start/end range, going by its development text; all
  /// three constructors follow the same steps as in the other two classes.
  /// </summary>
  public sealed class PER_MissingRepeatRange1InComplexMessage : EvidenceMessage
  {
    /// <summary>
    /// Only the message kind and the development text separate this constructor from its
    /// simple-form counterpart.
    /// </summary>
    public PER_MissingRepeatRange1InComplexMessage(object context, string selectionQuery, Position<uint>? pinPosition)
      : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingRepeatRange1InComplex, true)
    {
      if(pinPosition.HasValue)
        BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      DevelopmentMessage = "In Repetition modul with start/end range: none RepeatRange1 found!";
      Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PER_MissingRepeatRange1InComplexMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
      : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingRepeatRange1InComplex, true)
    {
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = "In Repetition modul with start/end range: none RepeatRange1 found!";
      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Pins come from the sequence unchanged, or the pin list is cleared when the sequence is null.
    /// </summary>
    public PER_MissingRepeatRange1InComplexMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
      : base(EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_MissingRepeatRange1InComplex, true)
    {
      DevelopmentMessage = "In Repetition modul with start/end range: none RepeatRange1 found!";
      Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      if(pinPositions != null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();
    }
  }
}
