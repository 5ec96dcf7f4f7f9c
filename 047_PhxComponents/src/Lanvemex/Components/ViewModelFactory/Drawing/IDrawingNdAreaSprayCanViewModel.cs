/*
 * Adds spray can settings to the area view model: two densities, a gradient mode held both as a
 * value and as an item view model, and how the selection is taken into account for the UI and for
 * calculation.
 */
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.ViewModelFactory.StaticRepositories.GradientModeKind;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

public interface IDrawingNdAreaSprayCanViewModel : IDrawingNdAreaBaseViewModel<IDrawing2SprayCan>, IKwDrawingViewModel,
    IDrawingOptionKwLayerViewModel, IDrawingOptionThicknessViewModel
{
    /// <summary>
    /// As ushort values, both densities stay between 0 and 65535.
    /// </summary>
    ushort Density1 { get; set; }

    ushort Density2 { get; set; }

    bool IsConsiderSelectionForUi { get; set; }

    bool IsSolid { get; }

    GradientModeKind GradientMode { get; set; }

    IGradientModeKindItemViewModel GradientModeItemViewModel { get; set; }

    SprayCanConsiderSelectionKind ConsiderSelectionKindForCalculation { get; set; }
}
