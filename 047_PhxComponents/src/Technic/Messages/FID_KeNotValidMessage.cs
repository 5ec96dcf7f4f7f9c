/*
 * Creates an FID evidence message of kind FID_KeNotValid for one pin position or for a list of
 * them. Its fixed German development text says the module is not suited to multi-step decreasing
 * or increasing. Unlike the selection-based messages, it stores no context and no selection
 * queries, only pin back-references.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class FID_KeNotValidMessage : EvidenceMessage
{
   #region Konstruktoren

   /// <summary>
   /// Initializes a new instance of the <see cref="FID_KeNotValidMessage"/> class
   /// with 'PinPosition'
   /// </summary>
   public FID_KeNotValidMessage(Position<uint> pinPosition)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_KeNotValid, true)
   {

      this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
      this.DevelopmentMessage = "Modul ist für mehrstufiges Mindern bzw. Zunehmen nicht geeignet";
   }


   /// <summary>
   /// Initializes a new instance of the <see cref="FID_KeNotValidMessage"/> class
   /// with 'PinPositions'
   /// </summary>
   public FID_KeNotValidMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_KeNotValid, true)
   {

      // A null list adds nothing and clears the pin list, leaving the message without any pin
      // back-reference.
      if (pinPositions != null)
      {
         pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      }
      else
      {
         this.BackReferencePins.PinPositions.Clear();
      }
      this.DevelopmentMessage = "Modul ist für mehrstufiges Mindern bzw. Zunehmen nicht geeignet";
   }

   #endregion
}
