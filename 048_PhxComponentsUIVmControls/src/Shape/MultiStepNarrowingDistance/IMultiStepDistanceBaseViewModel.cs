/*
 * Contract for a multi-step distance view model that handles hot keys, supports cleanup, applies
 * changes and sets up all step positions.
 */
namespace Phx.Components.UI.VmControls.Shape.MultiStepNarrowingDistance;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

public interface IMultiStepDistanceBaseViewModel : ICleanup, IHotKeyClient
{
    void Apply();
    void InitPositionsOfAllSteps();
}
