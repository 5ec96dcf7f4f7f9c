/*
 * Creates an FID evidence message of kind FID_KeVariantErrorAllNeedles for one pin position or for
 * a list of them. Its fixed German text says the knitting element chosen for multi-step decreasing
 * has no variant for the 'all needles' technique. It then asks the user to select one and restart
 * technique processing. Only pin back-references are stored, with no context or selection queries.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class FID_KeVariantErrorAllNeedlesMessage : EvidenceMessage
{
   #region Konstruktoren

   /// <summary>
   /// Initializes a new instance of the <see cref="FID_KeVariantErrorAllNeedlesMessage"/> class
   /// with 'PinPosition'
   /// </summary>
   public FID_KeVariantErrorAllNeedlesMessage(Position<uint> pinPosition)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_KeVariantErrorAllNeedles, true)
   {

      // The single position is stored as an (X as uint?, Y, null control-data kind) tuple.
      this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
      this.DevelopmentMessage = "Das ausgewählte Strickelement für mehrstufiges Mindern enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
   }


   /// <summary>
   /// Initializes a new instance of the <see cref="FID_KeVariantErrorAllNeedlesMessage"/> class
   /// with 'PinPositions'
   /// </summary>
   public FID_KeVariantErrorAllNeedlesMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_KeVariantErrorAllNeedles, true)
   {

      // For a null list, nothing is added and the pin list is cleared.
      if (pinPositions != null)
      {
         pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      }
      else
      {
         this.BackReferencePins.PinPositions.Clear();
      }
      this.DevelopmentMessage = "Das ausgewählte Strickelement für mehrstufiges Mindern enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
   }

   #endregion
}
