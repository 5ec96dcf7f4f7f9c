/*
 * Creates an FID evidence message of kind FID_WrongStepping. Its fixed German text says the shape
 * stepping does not match the sum of the overlap widths of the doubling marks. Unlike the other
 * FID messages here, every constructor passes false rather than true as the third base-constructor
 * argument. Otherwise, the constructors record pin back-references and selection queries and keep
 * a weak context, accepting one optional position with one query, one position with a query list,
 * or a position list with a query list.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class FID_WrongSteppingMessage : EvidenceMessage
{
   #region Konstruktoren

   /// <summary>
   /// Initializes a new instance of the <see cref="FID_WrongSteppingMessage"/> class
   /// with 'SelektionQueryList' and 'PinPosition'
   /// </summary>
   public FID_WrongSteppingMessage(object context, string selectionQuery, System.Nullable<Position<uint>> pinPosition)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongStepping, false)
   {

      // A null position contributes no pin entry; the selection query still identifies the marks.
      if (pinPosition != null)
      {
         // The stored tuple is (X as uint?, Y, null control-data kind).
         this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
      }
      this.DevelopmentMessage = "Die Formstufung passt nicht zur Summe der Überdeckweiten der Doublingmarkierungen";
      // A weak reference keeps this message from extending the context's lifetime.
      this.Context = new WeakReference<object>(context);
      this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
   }


   /// <summary>
   /// Initializes a new instance of the <see cref="FID_WrongSteppingMessage"/> class
   /// with 'SelektionQueryList' and 'PinPosition'
   /// </summary>
   public FID_WrongSteppingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongStepping, false)
   {

      this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
      this.DevelopmentMessage = "Die Formstufung passt nicht zur Summe der Überdeckweiten der Doublingmarkierungen";
      this.Context = new WeakReference<object>(context);
      // Each query from the list is added in order to the state-selection back-references.
      selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
   }

   /// <summary>
   /// Initializes a new instance of the <see cref="FID_WrongSteppingMessage"/> class
   /// with 'SelektionQueryList' and 'PinPositions'
   /// </summary>
   public FID_WrongSteppingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongStepping, false)
   {
      this.DevelopmentMessage = "Die Formstufung passt nicht zur Summe der Überdeckweiten der Doublingmarkierungen";
      this.Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
      if (pinPositions != null)
      {
         // Tuples are added unchanged, one per enumerated element.
         pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      }
      else
      {
         // A null list clears the pin list, leaving only selection back-references.
         this.BackReferencePins.PinPositions.Clear();
      }
   }

   #endregion
}
