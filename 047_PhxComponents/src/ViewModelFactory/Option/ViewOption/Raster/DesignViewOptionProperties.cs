/*
 * Names design view settings for the Changed event of IVmfDesignViewBaseOptionsViewModel, which
 * both design interfaces inherit, so these members serve both.
 */
using System;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
	public enum DesignViewOptionProperties
	{
    Id,
    SerializationId,
    Zoom,
    ScrollViewerOrNeedlePositionOffset,
    InitialFloatingSize,
    OpenFloating,
		LastDisplayContainer,
		ControlDataLayout,
		ShowBigShapeSymbol,
    ShowNeedleAllocation,
    ShowRacking,
    ShowStructureShadow,
    ShowStitchDensityScaling,
		ShowSecondStitchLength,
		ShowDrawingToolDistanceInformationControl,
    ShowKnittingElementBorder,
    ShowPendingForm,
    IsControlDimensionVisible,
    IsMoveShapeLinePointsViaCursorKeys,
    ShowRasterformBorderColors,
    ShowRasterformSymbols,
    IsRasterformBorderColorsTableVisible,
    IsRasterformSymbolsTableVisible,
    IsModified,
    /// <summary>
    /// Kept ahead of Layout and marked obsolete, which warns at each use; removing it would shift
    /// Layout from 25 to 24.
    /// </summary>
    [Obsolete("Use Layout")]
    LayoutString,
    Layout,
  }
}
