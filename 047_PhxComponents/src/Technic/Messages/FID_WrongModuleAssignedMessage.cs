/*
 * Creates an FID evidence message of kind FID_WrongModuleAssigned. Its fixed German text says all
 * shape marks for doubling must have the same module assigned. The constructors record pin
 * back-references and state-selection queries for the affected marks and hold the caller's context
 * in a weak reference. The three overloads take one optional position and one query, one position
 * and a query list, or a position list and a query list.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class FID_WrongModuleAssignedMessage : EvidenceMessage
{
   #region Konstruktoren

   /// <summary>
   /// Initializes a new instance of the <see cref="FID_WrongModuleAssignedMessage"/> class
   /// with 'SelektionQueryList' and 'PinPosition'
   /// </summary>
   public FID_WrongModuleAssignedMessage(object context, string selectionQuery, System.Nullable<Position<uint>> pinPosition)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongModuleAssigned, true)
   {

      // Skipping a null position leaves the message tied only to its selection query.
      if (pinPosition != null)
      {
         // Converting X to uint? and passing a null control-data kind yields the tuple type used
         // by the position-list overload.
         this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
      }
      this.DevelopmentMessage = "Allen Formmarkierungen für Doubling muss das gleiche Module zugewiesen sein";
      // The context is held weakly and can be collected independently of the message.
      this.Context = new WeakReference<object>(context);
      this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
   }


   /// <summary>
   /// Initializes a new instance of the <see cref="FID_WrongModuleAssignedMessage"/> class
   /// with 'SelektionQueryList' and 'PinPosition'
   /// </summary>
   public FID_WrongModuleAssignedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongModuleAssigned, true)
   {

      this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
      this.DevelopmentMessage = "Allen Formmarkierungen für Doubling muss das gleiche Module zugewiesen sein";
      this.Context = new WeakReference<object>(context);
      // Every query in the list is appended to the selection back-references in enumeration order.
      selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
   }

   /// <summary>
   /// Initializes a new instance of the <see cref="FID_WrongModuleAssignedMessage"/> class
   /// with 'SelektionQueryList' and 'PinPositions'
   /// </summary>
   public FID_WrongModuleAssignedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_WrongModuleAssigned, true)
   {
      this.DevelopmentMessage = "Allen Formmarkierungen für Doubling muss das gleiche Module zugewiesen sein";
      this.Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
      if (pinPositions != null)
      {
         // Each supplied tuple is appended as is, so null X values and control-data kinds pass
         // through.
         pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      }
      else
      {
         // Without a position list, the pin list is cleared and the message relies on its
         // selection queries alone.
         this.BackReferencePins.PinPositions.Clear();
      }
   }

   #endregion
}
