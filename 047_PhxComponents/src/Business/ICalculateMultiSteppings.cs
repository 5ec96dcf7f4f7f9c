/*
 * Computes multi-stepping items for the left or right side around a middle needle position, plus
 * doubling variants that report a CalculateMultiSteppingsResult instead of a bool. The left side
 * methods take the first inside position and the right side methods the last. Each returns a tuple
 * pairing the outcome with the step items.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

[Guid("47452EF2-CC6C-4065-976C-C2A4B6B6890B")]
public interface ICalculateMultiSteppings
{
    (bool Success, ICalculatedMultiStepItem[] StepItems) CalculateLeftSide(
        int needlePosMiddle, int firstInsidePos, int countSteps, JagCalculationInfo jagInfo,
        ushort currentRowStepIndex, int coverWidth);

    (bool Success, ICalculatedMultiStepItem[] StepItems) CalculateRightSide(
        int needlePosMiddle, int lastInsidePos, int countSteps, JagCalculationInfo jagInfo,
        ushort currentRowStepIndex, int coverWidth);

    (CalculateMultiSteppingsResult result, ICalculatedMultiStepItem[] stepItems) CalculateDoublingLeftSide(
        int needlePosMiddle, int firstInsidePos, int doublingWidth, int coverWidth, int distanceToMiddle, int distanceToEachOther);

    (CalculateMultiSteppingsResult result, ICalculatedMultiStepItem[] stepItems) CalculateDoublingRightSide(
        int needlePosMiddle, int lastInsidePos, int doublingWidth, int coverWidth, int distanceToMiddle, int distanceToEachOther);
}
