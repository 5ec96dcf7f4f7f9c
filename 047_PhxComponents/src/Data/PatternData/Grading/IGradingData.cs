#region Using Directives

using System;
using JetBrains.Annotations;

using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;


#endregion

namespace Phx.Components.Data.PatternData.Grading;

/// <summary>
/// The root of grading data: it ties together the configuration, properties, definition, shapes and
/// all grading tables.
/// </summary>
public interface IGradingData : IDataContractRef
{
    /// <summary>
    /// Only SelectedShapeSizeId raises this event; the table changes are reported by the tables
    /// themselves.
    /// </summary>
    event EventHandler<EventArgs<GradingDataProperties>> Changed;

    /// <summary>Gets the grading configuration.</summary>
    [NotNull]
    IGradingConfiguration GradingConfiguration { get; }

    /// <summary>Gets the grading properties.</summary>
    [NotNull]
    IGradingPropertiesData GradingProperties { get; }

    /// <summary>Gets the grading historical data.</summary>
    [NotNull]
    IGradingDefinition GradingDefinition { get; }

    /// <summary>Gets or sets the shape size id of the selected ('selectable') shape size.</summary>
    Guid SelectedShapeSizeId { get; set; }

    /// <summary>
    /// Gets or sets the selected shape size.
    /// </summary>
    IShapeSizeData? SelectedShapeSize { get; [NotNull] set; }


    /// <summary>Gets the shape collection.</summary>
    [NotNull]
    IShapeCollection ShapeCollection { get; }

    /// <summary>Gets the project instance.</summary>
    [NotNull]
    IPatternProjectData PatternProject { get; }

    /// <summary>
    /// Copies this grading into the target, overwriting it; the target keeps its own object
    /// identity.
    /// </summary>
    void CopyTo(IGradingData targetGradingData);

    /// <summary>Gets the measurement table instance.</summary>
    [NotNull]
    ITableRefMeasurement TableMeasurement { get; }

    /// <summary>Gets the stitch density table instance.</summary>
    [NotNull]
    ITableRefStitchDensity TableStitchDensity { get; }

    /// <summary>Gets the grading points table instance.</summary>
    [NotNull]
    ITableRefGradingPoint TableGradingPoint { get; }

    /// <summary>Gets the grading point group instance.</summary>
    [NotNull]
    ITableRefGradingPointGrouping TableGradingPointGrouping { get; }

    /// <summary>Gets the fabric piece table instance.</summary>
    [NotNull]
    ITableRefFabricPiece TableFabricPiece { get; }

    /// <summary>Gets the control dimensioning table instance.</summary>
    [NotNull]
    ITableRefControlDimensioning TableControlDimensioning { get; }

    /// <summary>Gets the knitting range table instance.</summary>
    [NotNull]
    ITableRefKnittingRange TableKnittingRange { get; }

    /// <summary>Gets the formula table instance.</summary>
    [NotNull]
    ITableRefFormula TableFormula { get; }

    /// <summary>Gets the dimensioning table instance.</summary>
    [NotNull]
    ITableRefDimensioning TableDimensioning { get; }
}
