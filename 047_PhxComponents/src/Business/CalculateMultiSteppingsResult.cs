/*
 * Outcome of the doubling calculations in ICalculateMultiSteppings; Success is the zero default.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    public enum CalculateMultiSteppingsResult
    {
        Success,
        UserInputDistancesTooLarge,
        CoverWidthNotPossible,
    }
}
