/*
 * Builds a RAZ evidence message saying no suitable tile exists for a given step size in
 * multi-widening. It mirrors the narrowing variant except for the kind and text. The step size is
 * kept as a string parameter and as an integer property, next to the pins involved.
 */
namespace Phx.Components.Business.Messages
{
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using System.Collections.Generic;

  public sealed class RAZ_MultiStepWideningTileMissingMessage : EvidenceMessage
  {
    public RAZ_MultiStepWideningTileMissingMessage(int StepSize, Data.Position<uint> pinPosition)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepWideningTileMissing, false)
    {
      // The integer is turned into text for the parameter, so a step of 2 is stored as "2".
      AddParameter(nameof(StepSize), StepSize.ToString());
      this.StepSize = StepSize;

      // The position is stored as (X, Y, null), with no control kind.
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      DevelopmentMessage = "There is no suitable tile for stepping {0} in multi-widening";
    }

    public RAZ_MultiStepWideningTileMissingMessage(int StepSize, IEnumerable<(uint? colorPosition, uint courseNumber, Data.PatternData.State.ControlDataKind? controlPngKind)> pinPositions)
      : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepWideningTileMissing, false)
    {
      AddParameter(nameof(StepSize), StepSize.ToString());
      this.StepSize = StepSize;

      // When the sequence is null, no pins are added and the list is cleared.
      if (pinPositions is not null)
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      else
        BackReferencePins.PinPositions.Clear();

      DevelopmentMessage = "There is no suitable tile for stepping {0} in multi-widening";
    }

    /// <summary>
    /// The typed copy of the step size; callers can read it but not set it.
    /// </summary>
    public int StepSize { get; private set; }
  }
}
