/*
 * Combines the base area view model for a scale-selection drawing with KwLayer handling, and
 * describes how a selected area is scaled. Scaling can be given per axis as a percent, a factor or
 * a stitch count, each with an X/Y pair and a combined form. A fix point sets what stays in place
 * during scaling. A source position, an offset and an optional external start position locate the
 * area.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Native.Drawing;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using System;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

public interface IDrawingNdAreaScaleSelectionViewModel : IDrawingNdAreaBaseViewModel<IDrawing2ScaleSelection>, IKwDrawingViewModel,
    IDrawingOptionKwLayerViewModel
{
    // Document Window Serialization
    Guid DocumentWindowSerializationId { get; set; }

    /// <summary>
    /// Null is allowed, as both the annotation and the nullable type state.
    /// </summary>
    [CanBeNull]
    Position<int>? ExternalStartPosition { get; set; }

    //Verkleinern
    bool IsKeepRatio { get; set; }

    //Vergrößerung/Verkleinerung
    bool IsScalingActive { get; set; }

    Position<int> Offset { get; set; }

    int OffsetX { get; set; }
    int OffsetY { get; set; }

    // PositionOfScaledSelectionArea in Peek-Type
    Position<int> PositionOfScaledSelectionArea { get; }

    // Skalierung

    ScaleFixPointKind ScaleFixPoint { get; set; }
    /// <summary>
    /// A read-only array of the fix points a view can offer, while ScaleFixPoint holds the chosen
    /// one.
    /// </summary>
    ScaleFixPointKind[] ScaleFixPoints { get; }

    //Skalieren in Prozent
    double ScalePercentX { get; set; }

    double ScalePercentY { get; set; }
    /// <summary>
    /// Step sizes are read-only, so implementations set the increments used for percent editing.
    /// </summary>
    double ScaleStepPercentX { get; }
    double ScaleStepPercentY { get; }


    //Dünner/Dicker
    double ScaleStepX { get; }

    double ScaleStepY { get; }

    int ScaleStitchX { get; set; }

    int ScaleStitchY { get; set; }

    Position<int> ScaleStitchXY { get; set; }

    Point ScaleXY { get; set; }
    double ScaleX { get; set; }

    double ScaleY { get; set; }

    IPatternElementData SelectionArea { get; set; }

    // Source Position (for global usage, e.g. in tools, which were activated once per project)
    Position<int> SourcePosition { get; set; }

    int SourcePositionX { get; set; }

    int SourcePositionY { get; set; }
}
