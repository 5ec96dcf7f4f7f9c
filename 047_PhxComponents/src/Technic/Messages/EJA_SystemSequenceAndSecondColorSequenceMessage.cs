/*
 * Builds the EJA evidence message for a jacquard whose system sequence was ignored because its
 * second colour sequence differs, identified by JacquardNumber. Every constructor records that
 * number both as a string parameter and as a property, and the development text refers to it
 * through its {0} placeholder. The context is held through a WeakReference, and selection queries
 * are appended in the caller's order. Pins come from an optional position, a required position, or
 * a tuple sequence.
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
  public sealed class EJA_SystemSequenceAndSecondColorSequenceMessage : EvidenceMessage
  {
    public EJA_SystemSequenceAndSecondColorSequenceMessage(int JacquardNumber, object context, string selectionQuery, Position<UInt32>? pinPosition)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_SystemSequenceAndSecondColorSequence, false)
    {
      // ToString formats the number with the current culture, so for example 42 becomes "42".
      this.AddParameter("JacquardNumber", JacquardNumber.ToString());
      this.JacquardNumber = JacquardNumber;
      if (pinPosition != null)
      {
        this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      }
      this.DevelopmentMessage = "The Jacquard ID:{0} with System Sequence has a different Second Color Sequence. The System Sequence was ignored.";
      this.Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public EJA_SystemSequenceAndSecondColorSequenceMessage(int JacquardNumber, object context, IEnumerable<string> selectionQueryList, Position<UInt32> pinPosition)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_SystemSequenceAndSecondColorSequence, false)
    {
      this.AddParameter("JacquardNumber", JacquardNumber.ToString());
      this.JacquardNumber = JacquardNumber;
      this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      this.DevelopmentMessage = "The Jacquard ID:{0} with System Sequence has a different Second Color Sequence. The System Sequence was ignored.";
      this.Context = new WeakReference<object>(context);

      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Pin-sequence form. A null sequence leaves no pins, while the queries are still added.
    /// </summary>
    public EJA_SystemSequenceAndSecondColorSequenceMessage(int JacquardNumber, object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)>? pinPositions)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_SystemSequenceAndSecondColorSequence, false)
    {
      this.AddParameter("JacquardNumber", JacquardNumber.ToString());
      this.JacquardNumber = JacquardNumber;
      this.DevelopmentMessage = "The Jacquard ID:{0} with System Sequence has a different Second Color Sequence. The System Sequence was ignored.";
      this.Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

      pinPositions?.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      if (pinPositions == null) this.BackReferencePins.PinPositions.Clear();

    }

    /// <summary>
    /// This is set only in the constructors, and the private setter keeps it fixed for code outside
    /// the class.
    /// </summary>
    public int JacquardNumber { get; private set; }
  }
}
