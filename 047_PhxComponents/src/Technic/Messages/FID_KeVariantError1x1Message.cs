/*
 * Creates an FID evidence message of kind FID_KeVariantError1x1 for one pin position or for a list
 * of them. Its fixed German text says the knitting element chosen for multi-step decreasing has no
 * variant for the '1x1' technique. It then asks the user to pick the variant and restart technique
 * processing. No context or selection queries are kept.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class FID_KeVariantError1x1Message : EvidenceMessage
{
   #region Konstruktoren

   /// <summary>
   /// Initializes a new instance of the <see cref="FID_KeVariantError1x1Message"/> class
   /// with 'PinPosition'
   /// </summary>
   public FID_KeVariantError1x1Message(Position<uint> pinPosition)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_KeVariantError1x1, true)
   {

      // X becomes uint? and the control-data kind stays null, matching the tuple shape that the
      // list constructor takes.
      this.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
      this.DevelopmentMessage = "Das ausgewählte Strickelement für mehrstufiges Mindern enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
   }


   /// <summary>
   /// Initializes a new instance of the <see cref="FID_KeVariantError1x1Message"/> class
   /// with 'PinPositions'
   /// </summary>
   public FID_KeVariantError1x1Message(IEnumerable<(uint? x, uint y, ControlDataKind? controlDataKind)> pinPositions)
      : base(EvidenceMessageKind.FID, FairIsleDoublingMessageKind.FID_KeVariantError1x1, true)
   {

      // For null input, nothing is added and the pin list is cleared, so no pin is referenced.
      if (pinPositions != null)
      {
         pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      }
      else
      {
         this.BackReferencePins.PinPositions.Clear();
      }
      this.DevelopmentMessage = "Das ausgewählte Strickelement für mehrstufiges Mindern enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
   }

   #endregion
}
