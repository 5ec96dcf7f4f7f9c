/*
 * Describes a bar-area drawing view model: read-only bounding columns, a cloud effect with its
 * non-null point cloud, grasper positions and visible raster column kinds. Three setters place the
 * start, move and end graspers.
 */
using JetBrains.Annotations;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

public interface IDrawingNdBarAreaBaseViewModel : IDrawingBaseViewModel, IKwDrawingViewModel
{
    int BoundingLeft { get; }
    int BoundingRight { get; }
    int BoundingWidth { get; }

    CloudEffectKind CloudKind { get; }

    [NotNull]
    IReadOnlyList<PositionOfNdBarArea> CloudOfPoints { get; }

    IDrawing2NdBarAreaBase Drawing { get; }

    IReadOnlyList<PositionOfNdBarArea> Graspers { get; }

    RasterImageColumnDataKind[] VisibleColumnDataKinds { get; set; }
    void SetEndGrasper(PositionOfNdBarArea position);
    void SetMoveGrasper(PositionOfNdBarArea position);
    void SetStartGrasper(PositionOfNdBarArea position);
}

/// <summary>
/// Narrows Drawing to T. Because T is covariant, a view model of a derived drawing type can be used
/// as one of its base type.
/// </summary>
public interface IDrawingNdBarAreaBaseViewModel<out T> : IDrawingNdBarAreaBaseViewModel
    where T : IDrawing2NdBarAreaBase
{
    new T Drawing { get; }
}
