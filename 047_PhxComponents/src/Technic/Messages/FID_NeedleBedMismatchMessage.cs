/*
 * Creates an FID evidence message of kind FID_NeedleBedMismatch. Its fixed German text says the
 * assigned module contains needle actions for additional beds while a machine without additional
 * beds is in use. Each constructor ties the message to the offending spot through pin
 * back-references and state-selection queries, and keeps the caller's context through a weak
 * reference. The constructors accept one optional position with one query, one position with many
 * queries, or many positions with many queries.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class FID_NeedleBedMismatchMessage : EvidenceMessage
{
   #region Konstruktoren

   /// <summary>
   /// Initializes a new instance of the <see cref="FID_NeedleBedMismatchMessage"/> class
   /// with 'SelektionQueryList' and 'PinPosition'
   /// </summary>
   public FID_NeedleBedMismatchMessage(object context, string selectionQuery, System.Nullable<Position<uint>> pinPosition)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_NeedleBedMismatch, true)
   {

      // When no position is given, only the selection query identifies the problem.
      if (pinPosition != null)
      {
         // Y is stored as is, X as uint?, and the control-data kind as null.
         this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
      }
      this.DevelopmentMessage = "Zugewiesenes Modul enthält Nadelaktionen für Zusatzbetten. Es wird eine Maschine ohne Zusatzbetten verwendet";
      // Wrapping the context weakly avoids keeping it alive through this message.
      this.Context = new WeakReference<object>(context);
      this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
   }


   /// <summary>
   /// Initializes a new instance of the <see cref="FID_NeedleBedMismatchMessage"/> class
   /// with 'SelektionQueryList' and 'PinPosition'
   /// </summary>
   public FID_NeedleBedMismatchMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_NeedleBedMismatch, true)
   {

      this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
      this.DevelopmentMessage = "Zugewiesenes Modul enthält Nadelaktionen für Zusatzbetten. Es wird eine Maschine ohne Zusatzbetten verwendet";
      this.Context = new WeakReference<object>(context);
      // Queries are added one by one in the order the sequence yields them.
      selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
   }

   /// <summary>
   /// Initializes a new instance of the <see cref="FID_NeedleBedMismatchMessage"/> class
   /// with 'SelektionQueryList' and 'PinPositions'
   /// </summary>
   public FID_NeedleBedMismatchMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_NeedleBedMismatch, true)
   {
      this.DevelopmentMessage = "Zugewiesenes Modul enthält Nadelaktionen für Zusatzbetten. Es wird eine Maschine ohne Zusatzbetten verwendet";
      this.Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
      if (pinPositions != null)
      {
         // Tuples, including any given control-data kinds, are copied into the pin list in
         // enumeration order.
         pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      }
      else
      {
         // A null list clears the pins, so only the selection queries refer back to the pattern.
         this.BackReferencePins.PinPositions.Clear();
      }
   }

   #endregion
}
