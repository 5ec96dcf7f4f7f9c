/*
 * Declares the root view model of a shape collection's grading. It gathers one table view model
 * for each grading table: stitch densities, measurements, grading points and their grouping,
 * dimensioning, fabric pieces, knitting ranges, formulas and control dimensioning. It adds the
 * definition, properties and configuration view models and a link back to the shape collection.
 * Every reference member is annotated NotNull except SelectedShapeSizeDataViewModel, so only that
 * one needs a null check.
 */
using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Grading;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

using System;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;

public interface IGradingDataViewModel : IRepositoryBindingBase
{
    event EventHandler<EventArgs<GradingDataProperties>> ItemChanged;

    [NotNull]
    IGradingData GradingData { get; }

    [NotNull]
    ITableStitchDensityViewModel TableStitchDensityViewModel { get; }

    [NotNull]
    ITableMeasurementViewModel TableMeasurementViewModel { get; }

    [NotNull]
    ITableGradingPointViewModel TableGradingPointViewModel { get; }

    [NotNull]
    ITableGradingPointGroupingViewModel TableGradingPointGroupingViewModel { get; }

    [NotNull]
    ITableDimensioningViewModel TableDimensioningViewModel { get; }

    [NotNull]
    ITableFabricPieceViewModel TableFabricPieceViewModel { get; }

    [NotNull]
    ITableKnittingRangeViewModel TableKnittingRangeViewModel { get; }

    [NotNull]
    ITableFormulaViewModel TableFormulaViewModel { get; }

    [NotNull]
    ITableControlDimensioningViewModel TableControlDimensioningViewModel { get; }

    [NotNull]
    IGradingDefinitionViewModel GradingDefinitionViewModel { get; }

    [NotNull]
    IGradingPropertiesDataViewModel GradingPropertiesDataViewModel { get; }

    /// <summary>
    /// Links back to the owning shape collection, whose GradingDataViewModel property leads here
    /// again.
    /// </summary>
    [NotNull]
    IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    /// <summary>
    /// Only the id is settable; its view model counterpart below is read-only, so a selection is
    /// changed through this Guid.
    /// </summary>
    Guid SelectedShapeSizeId { get; set; }

    IShapeSizeDataViewModel SelectedShapeSizeDataViewModel { get; }

    [NotNull]
    IGradingConfigurationViewModel GradingConfigurationViewModel { get; }
}
