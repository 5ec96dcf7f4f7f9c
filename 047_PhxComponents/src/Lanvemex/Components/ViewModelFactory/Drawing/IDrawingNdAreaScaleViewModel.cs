using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.UI;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.ViewModelFactory.Option;
using System.Windows;
using System.Windows.Media;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// View-model contract for scaling a drawing element, with the same scale fields as the selection
/// variant plus the size of the result.
/// </summary>
public interface IDrawingNdAreaScaleViewModel : IDrawingNdAreaBaseViewModel<IDrawing2Scale>, IKwDrawingViewModel, IDrawingOptionKwLayerViewModel
{
    // ExternalStartPosition, e.g. in case of moving a drawing element with the cursor
    [CanBeNull]
    Position<int>? ExternalStartPosition { get; set; }

    /// <summary>
    /// Height, width and SizeOfScaledDrawingElement describe the same size, so a binding may use
    /// either form.
    /// </summary>
    int HeightOfScaledDrawingElement { get; set; }

    //Verkleinern
    bool IsKeepRatio { get; set; }

    //Vergrößerung/Verkleinerung
    bool IsScalingActive { get; set; }

    //Position of a scaled element
    Position<int> PositionOfScaledElement { get; }

    /// <summary>
    /// The X and Y parts of PositionOfScaledElement; these are read-only.
    /// </summary>
    int PositionOfScaledElementX { get; }

    int PositionOfScaledElementY { get; }

    /// <summary>
    /// Offset and its X and Y parts carry the same values.
    /// </summary>
    Position<int> Offset { get; set; }

    int OffsetX { get; set; }

    int OffsetY { get; set; }


    // Skalierung

    ScaleFixPointKind ScaleFixPoint { get; set; }

    /// <summary>
    /// The fix points that can be chosen for ScaleFixPoint.
    /// </summary>
    ScaleFixPointKind[] ScaleFixPoints { get; }

    //Skalieren in Prozent
    double ScaleStepPercentX { get; }

    double ScaleStepPercentY { get; }

    /// <summary>
    /// Percent scaling for each axis; the steps above are read-only.
    /// </summary>
    double ScalePercentX { get; set; }

    double ScalePercentY { get; set; }

    //Dünner/Dicker
    double ScaleStepX { get; }

    double ScaleStepY { get; }

    /// <summary>
    /// Scaling counted in stitches, also available combined as ScaleStitchXY.
    /// </summary>
    int ScaleStitchX { get; set; }

    int ScaleStitchY { get; set; }

    Position<int> ScaleStitchXY { get; set; }

    /// <summary>
    /// ScaleXY holds ScaleX and ScaleY together as a Point.
    /// </summary>
    Point ScaleXY { get; set; }
    double ScaleX { get; set; }

    double ScaleY { get; set; }

    //Scaled Drawing element size
    Dimension<int> SizeOfScaledDrawingElement { get; set; }

    // Source Position (for global usage, e.g. in tools, which were activated once per project)
    Position<int> SourcePosition { get; set; }

    /// <summary>
    /// The separate X and Y parts of SourcePosition.
    /// </summary>
    int SourcePositionX { get; set; }

    int SourcePositionY { get; set; }

    /// <summary>
    /// Width part of SizeOfScaledDrawingElement.
    /// </summary>
    int WidthOfScaledDrawingElement { get; set; }
}
