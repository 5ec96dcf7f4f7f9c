namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Colors and setting for raster views
/// </summary>
[Guid("12541A40-453E-4DF0-A9AD-78A2B137FE5C")]
public interface IColorsAndSettingsForRasterViewsData : IDataContract
{
  /// <summary>
  /// Occurs when something was changed
  /// </summary>
  public event EventHandler<EventArgs<ColorsAndSettingsForRasterViewsDataProperties>>? Changed;

  /// <summary>
  /// Reinitialize to default properties
  /// </summary>
  void ReInit();

  /// <summary>
  /// Gets or sets a value indicating whether the grid is visible
  /// </summary>
  bool IsGridMainVisible { get; set; }

  /// <summary>
  /// Gets or sets the grid color
  /// </summary>
  DataColor GridMainColor { get; set; }

  /// <summary>
  /// Gets or sets the grid distance
  /// </summary>
  int GridMainDistance { get; set; }

  /// <summary>
  /// Gets or sets the horizontal offset for grid lines
  /// </summary>
  int GridMainOffsetX { get; set; }

  /// <summary>
  /// Gets or sets the vertical offset for grid lines
  /// </summary>
  int GridMainOffsetY { get; set; }

  /// <summary>
  /// Gets or sets the color of the grid auxiliary lines
  /// </summary>
  DataColor GridHelpColor { get; set; }

  /// <summary>
  /// Gets or sets the color of the knitting element borders
  /// </summary>
  DataColor KnittingElementBordersColor { get; set; }

  /// <summary>
  /// Gets or sets the color of the single stitch allocation
  /// </summary>
  DataColor SingleStitchAllocationColor { get; set; }

  /// <summary>
  /// Gets or sets the color of the multi stitch allocation
  /// </summary>
  DataColor MultiStitchAllocationColor { get; set; }

  /// <summary>
  /// Gets or sets the color of the flat knitting single stitch L0 allocation
  /// </summary>
  DataColor KwSingleStitchL0AllocationColor { get; set; }

  /// <summary>
  /// Gets or sets the color of the flat knitting multi stitch L0 allocation
  /// </summary>
  DataColor KwMultiStitchL0AllocationColor { get; set; }

  /// <summary>
  /// Gets or sets the color of the flat knitting single stitch L1 allocation
  /// </summary>
  DataColor KwSingleStitchL1AllocationColor { get; set; }

  /// <summary>
  /// Gets or sets the color of the flat knitting multi stitch L1 allocation
  /// </summary>
  DataColor KwMultiStitchL1AllocationColor { get; set; }

  /// <summary>
  /// Copies all properties to the <paramref name="target"/>
  /// </summary>
  void CopyTo([NotNull] IColorsAndSettingsForRasterViewsData target);
}
