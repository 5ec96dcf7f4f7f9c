using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using System;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Contract for inserting a drawing element at a suspend, including extra rows.
/// </summary>
public interface IDrawingNdAreaSuspendInsertViewModel : IDrawingNdAreaBaseViewModel<IDrawing2SuspendInsert>,
    IKwDrawingViewModel, IDrawingOptionKwLayerViewModel
{
    // Document Window Serialization
    Guid DocumentWindowSerializationId { get; set; }

    // ExternalStartPosition, e.g. in case of moving a drawing element with the cursor
    [CanBeNull]
    Position<int>? ExternalStartPosition { get; set; }

    /// <summary>
    /// Height, width and SizeOfDrawingElementWithSuspend describe the same size.
    /// </summary>
    int HeightOfDrawingElementWithSuspend { get; set; }

    //Am Einzug einfügen ja/nein
    bool IsSuspendActive { get; set; }

    /// <summary>
    /// Row counts are ushort, so they cannot be negative.
    /// </summary>
    ushort KnitRowsCount { get; set; }

    // Additional Rows
    ushort SuspendingRowsCount { get; set; }

    ushort AdditionalRowsCount { get; set; }

    /// <summary>
    /// Chooses whether rows are inserted at the top.
    /// </summary>
    bool IsInsertToTop { get; set; }

    /// <summary>
    /// Read-only upper bound for AdditionalRowsCount.
    /// </summary>
    ushort MaxPossibleAdditionalRows { get; }

    // Position of a drawing element with suspend
    Position<int> PositionOfElementWithSuspend { get; }

    /// <summary>
    /// The X and Y parts of PositionOfElementWithSuspend.
    /// </summary>
    int PositionOfElementWithSuspendX { get; }

    int PositionOfElementWithSuspendY { get; }

    ScaleFixPointKind ScaleFixPoint { get; set; }

    //Scaled Drawing element size
    Dimension<int> SizeOfDrawingElementWithSuspend { get; set; }

    // Source Position (for global usage, e.g. in tools, which were activated once per project)
    Position<int> SourcePosition { get; set; }

    /// <summary>
    /// The separate X and Y parts of SourcePosition.
    /// </summary>
    int SourcePositionX { get; set; }

    int SourcePositionY { get; set; }

    /// <summary>
    /// Width part of SizeOfDrawingElementWithSuspend.
    /// </summary>
    int WidthOfDrawingElementWithSuspend { get; set; }
}
