/*
 * Builds the EJA evidence message stating that jacquards with a system sequence are not allowed in
 * rows with colour arrangements, so the system sequence was ignored. It carries no parameters.
 * Each constructor sets the development text, keeps the context weakly, adds selection queries and
 * attaches pins. The overloads differ only in taking a single query or a list, and in taking an
 * optional pin, a required pin, or a pin-tuple sequence.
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
  public sealed class EJA_SystemSequenceInCaAreaMessage : EvidenceMessage
  {
    public EJA_SystemSequenceInCaAreaMessage(object context, string selectionQuery, Position<UInt32>? pinPosition)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_SystemSequenceInCaArea, false)
    {
      // A pin is added only when a position is supplied.
      if (pinPosition != null)
      {
        this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      }
      this.DevelopmentMessage = "In rows with Color Arrangements are no Jacquards with System Sequence allowed. The System Sequence was ignored.";
      this.Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public EJA_SystemSequenceInCaAreaMessage(object context, IEnumerable<string> selectionQueryList, Position<UInt32> pinPosition)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_SystemSequenceInCaArea, false)
    {
      // This always adds one pin, with a null ControlDataKind.
      this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      this.DevelopmentMessage = "In rows with Color Arrangements are no Jacquards with System Sequence allowed. The System Sequence was ignored.";
      this.Context = new WeakReference<object>(context);

      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public EJA_SystemSequenceInCaAreaMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)>? pinPositions)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_SystemSequenceInCaArea, false)
    {
      this.DevelopmentMessage = "In rows with Color Arrangements are no Jacquards with System Sequence allowed. The System Sequence was ignored.";
      this.Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

      pinPositions?.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      // With null input, the message ends with an empty pin list rather than one left as the base
      // constructor set it up.
      if (pinPositions == null) this.BackReferencePins.PinPositions.Clear();
    }

  }
}
