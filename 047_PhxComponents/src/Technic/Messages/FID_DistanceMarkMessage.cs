/*
 * Creates an FID evidence message of kind FID_DistanceMark. Its fixed German development text says
 * there must be at least two needles between the individual marks. Each constructor records where
 * the problem lies as pin back-references and state-selection queries, and holds the caller's
 * context only weakly. The three constructors differ only in input shape: one optional position
 * with one query, one position with a query list, or a position list with a query list.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class FID_DistanceMarkMessage : EvidenceMessage
{
   #region Konstruktoren

   /// <summary>
   /// Initializes a new instance of the <see cref="FID_DistanceMarkMessage"/> class
   /// with 'SelektionQueryList' and 'PinPosition'
   /// </summary>
   public FID_DistanceMarkMessage(object context, string selectionQuery, System.Nullable<Position<uint>> pinPosition)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_DistanceMark, true)
   {

      // A null position adds no pin back-reference, so the message points only at the selection.
      if (pinPosition != null)
      {
         // X is widened to uint? and the control-data kind is left null, which gives the same
         // tuple shape the list constructor accepts.
         this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
      }
      this.DevelopmentMessage = "Zwischen den einzelnen Markierungen müssen sich mindestens 2 Nadeln befinden";
      // The weak reference lets the context be collected while this message is still held.
      this.Context = new WeakReference<object>(context);
      this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
   }


   /// <summary>
   /// Initializes a new instance of the <see cref="FID_DistanceMarkMessage"/> class
   /// with 'SelektionQueryList' and 'PinPosition'
   /// </summary>
   public FID_DistanceMarkMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_DistanceMark, true)
   {

      this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
      this.DevelopmentMessage = "Zwischen den einzelnen Markierungen müssen sich mindestens 2 Nadeln befinden";
      this.Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
   }

   /// <summary>
   /// Initializes a new instance of the <see cref="FID_DistanceMarkMessage"/> class
   /// with 'SelektionQueryList' and 'PinPositions'
   /// </summary>
   public FID_DistanceMarkMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_DistanceMark, true)
   {
      this.DevelopmentMessage = "Zwischen den einzelnen Markierungen müssen sich mindestens 2 Nadeln befinden";
      this.Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
      if (pinPositions != null)
      {
         // Each tuple is added unchanged and in enumeration order, including null X values and
         // null control-data kinds.
         pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      }
      else
      {
         // With no position list, the pin list is cleared, so the message carries only its
         // selection queries.
         this.BackReferencePins.PinPositions.Clear();
      }
   }

   #endregion
}
