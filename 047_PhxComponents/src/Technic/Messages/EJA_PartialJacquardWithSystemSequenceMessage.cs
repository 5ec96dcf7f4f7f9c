/*
 * Builds the EJA evidence message stating that a jacquard with a system sequence did not cover the
 * full pattern width, so its system sequence was ignored. It has no parameters or typed
 * properties. The constructors only set the development text, hold the context weakly, add
 * selection queries and attach pins. Callers choose among one query with an optional pin, a query
 * list with one pin, or a query list with a pin sequence.
 */
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
  public sealed class EJA_PartialJacquardWithSystemSequenceMessage : EvidenceMessage
  {
    public EJA_PartialJacquardWithSystemSequenceMessage(object context, string selectionQuery, Position<UInt32>? pinPosition)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_PartialJacquardWithSystemSequence, false)
    {
      // With a null position, the message is created without a pin but still gets its selection
      // query.
      if (pinPosition != null)
      {
        this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      }
      this.DevelopmentMessage = "A Jacquard with System Sequence was not assigned over the whole with of the pattern. The System Sequence was ignored.";
      this.Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public EJA_PartialJacquardWithSystemSequenceMessage(object context, IEnumerable<string> selectionQueryList, Position<UInt32> pinPosition)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_PartialJacquardWithSystemSequence, false)
    {
      this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      this.DevelopmentMessage = "A Jacquard with System Sequence was not assigned over the whole with of the pattern. The System Sequence was ignored.";
      this.Context = new WeakReference<object>(context);

      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Queries go in before pins. The pin tuples keep their own ControlDataKind values instead of
    /// the null used by the single-position overloads.
    /// </summary>
    public EJA_PartialJacquardWithSystemSequenceMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)>? pinPositions)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_PartialJacquardWithSystemSequence, false)
    {
      this.DevelopmentMessage = "A Jacquard with System Sequence was not assigned over the whole with of the pattern. The System Sequence was ignored.";
      this.Context = new WeakReference<object>(context);

      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

      pinPositions?.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      if (pinPositions == null) this.BackReferencePins.PinPositions.Clear();
    }
  }
}
