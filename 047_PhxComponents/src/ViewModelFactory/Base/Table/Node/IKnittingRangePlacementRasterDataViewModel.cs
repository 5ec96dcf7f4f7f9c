namespace Phx.Components.ViewModelFactory.Base.Table.Node;

using System;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// The ViewModel interface definition for the knitting <see cref="ITableItemKnittingRange"/>.
/// </summary>
public interface IKnittingRangePlacementRasterDataViewModel : IRepositoryBindingBase
{
  /// <summary>
  /// Gets or sets the knitting range table item keys.
  /// </summary>
  /// <value>The knitting range table item keys.</value>
  Key16[] KnittingRangeTableItemKeys { get; set; }

  /// <summary>
  /// Gets or sets the y steppings in cm.
  /// </summary>
  /// <value>The y steppings in cm.</value>
  double[] YSteppingsInCm { get; set; }

  /// <summary>
  /// Gets or sets the y steppings in stitches.
  /// </summary>
  /// <value>The y steppings in stitches.</value>
  int[] YSteppingsInStitches { get; set; }

  /// <summary>
  /// Gets or sets the y position in cm.
  /// </summary>
  /// <value>The y position in cm.</value>
  double YPositionInCm { get; set; }

  /// <summary>
  /// Gets or sets the y position in the distance of counting stitches.
  /// </summary>
  /// <value>The height stitches.</value>
  int YPositionInStitches { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is initializing.
  /// </summary>
  /// <value><c>true</c> if this instance is initializing; otherwise, <c>false</c>.</value>
  bool IsInitializing { get; set; }

  /// <summary>
  /// Occurs when an item has changed.
  /// </summary>
  event EventHandler<EventArgs<RasterizeInformationProperties>>? ItemChanged;
}
