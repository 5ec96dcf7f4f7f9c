#nullable enable
#nullable disable warnings
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
  /// <summary>
  /// KEC Evidenz-Meldung, wenn keine "alle Nadeln"-Region gefunden wurde.
  /// </summary>
  public sealed class KEC_AllNeedleRegionMissingMessage : Infrastructure.EvidenceMessage
  {
    /// <summary>
    /// Konstruktor von <see cref="KEC_AllNeedleRegionMissingMessage"/>
    /// </summary>
    /// <param name="pinPosition"> <see cref="Position{uint}"/> Nadelversatz im Betten-Dorf</param>
    public KEC_AllNeedleRegionMissingMessage(Position<uint> pinPosition)
    : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_AllNeedleRegionMissing, true)
    {
      // The control data kind is null because a bed position has none.
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = "Keine 'alle Nadeln'-Region gefunden";
    }

    /// <summary>
    /// Konstruktor von <see cref="KEC_AllNeedleRegionMissingMessage"/>
    /// </summary>
    /// <param name="pinPositions"><see cref="Position{uint}"/> Nadelversatz im Patterndorf</param>    
    public KEC_AllNeedleRegionMissingMessage(IEnumerable<(uint? pX, uint pY, Data.PatternData.State.ControlDataKind?)>? pinPositions)
      : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_AllNeedleRegionMissing, true)
    {
      if (pinPositions != null)
      {
        // Each tuple is added unchanged, so a null X passes through to the back-reference.
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      }
      else
      {
        // Null input clears the pin list, so this message then refers to no pin at all.
        BackReferencePins.PinPositions.Clear();
      }
      DevelopmentMessage = "Keine 'alle Nadeln'-Region gefunden";
    }
  }
}
