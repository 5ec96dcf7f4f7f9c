using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using System;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.DefaultItems;

/// <summary>
/// TableItemYarnViewModel
/// </summary>
public class DefaultTableItemYarnViewModel
    : DefaultTableItemRefBaseViewModel<ITableItemRefYarn>,
    ITableItemYarnViewModel
{
    /// <summary>
    /// The yarn settings color <see cref="ITableItemYarnViewModel.Color">Color</see> of the table item.
    /// </summary>
    public Color Color { get; set; }

    /// <summary>
    /// The description <see cref="ITableItemRefYarn.Description" /> of the table item.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// The image <see cref="ITableItemRefYarnViewModel.ImageKey">reference key</see> of the table item.
    /// </summary>
    public Key16 ImageKey { get; set; }

    /// <summary>
    /// The appearance color <see cref="DataColor"/> of the item row on the item overview screens.
    /// </summary>
    public DataColor ItemColor { get; set; }

    /// <summary>
    /// The yarn quality <see cref="ITableItemRefYarn.Quality"/> of the table item.
    /// </summary>
    public double Quality { get; set; }

    /// <summary>
    /// The yarn quality unit <see cref="YarnQualityUnit"/> of the table item.
    /// </summary>
    public YarnQualityUnit QualityUnit { get; set; }

    /// <summary>
    /// The number of threads <see cref="ITableItemRefYarn.ThreadsInYarn"/> of the table item.
    /// </summary>
    public int ThreadsInYarn { get; set; }

    /// <summary>
    /// The yarn settings vendor <see cref="ITableItemYarnViewModel.Vendor">Vendor</see> of the table item.
    /// </summary>
    public string Vendor { get; set; }

    /// <summary>
    /// The yarn settings producer <see cref="ITableItemYarnViewModel.Producer">Producer</see> of the table item.
    /// </summary>
    public string Producer { get; set; }

    /// <summary>
    /// The yarn settings composition <see cref="ITableItemYarnViewModel.Composition">Composition</see> of the table item.
    /// </summary>
    public string Composition { get; set; }

    /// <summary>
    /// The maximum value that should not exceed for the input value <see cref="ITableItemRefYarnProperties.Quality"/>.
    /// </summary>
    public ushort ValueRangeMaximumQuality => ValueRanges.Table_Yarn_Quality_MaxValue;

    /// <summary>
    /// The minimum value that should not exceed for the input value <see cref="ITableItemRefYarnProperties.Quality"/>.
    /// </summary>
    public ushort ValueRangeMinimumQuality => ValueRanges.Table_Yarn_Quality_MinValue;

    /// <summary>
    /// The maximum value that should not exceed for the input value <see cref="ITableItemRefYarnProperties.ThreadsInYarn"/> <see cref="ITableItemYarnViewModel"/> .
    /// </summary>
    public ushort ValueRangeMaximumThreadsInYarn => ValueRanges.Table_Yarn_ThreadsInYarn_MaxValue;

    /// <summary>
    /// The minimum value that should not exceed for the input value <see cref="ITableItemRefYarnProperties.ThreadsInYarn"/> <see cref="ITableItemYarnViewModel"/> .
    /// </summary>
    public ushort ValueRangeMinimumThreadsInYarn => ValueRanges.Table_Yarn_ThreadsInYarn_MinValue;

    /// <summary>
    /// The short description <see cref="ITableItemRefYarnViewModel.ShortDescription">ShortDescription</see> of the table item.
    /// </summary>
    public string ShortDescription { get; set; }

    /// <summary>
    /// The yarn number <see cref="ITableItemRefYarnViewModel.YarnNumber">YarnNumber</see> of the table item.
    /// </summary>
    public string YarnNumber { get; set; }

    /// <summary>
    /// Event that occurs after changes has been seen in one of the children.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefYarnProperties>> ItemChanged;

    /// <summary>
    /// Executes the item changed event.
    /// </summary>
    /// <param name="e">The event data holding an updated <see cref="TableItemRefYarnProperties">TableItemRefYarnProperties</see>.</param>
    protected virtual void OnItemChanged(EventArgs<TableItemRefYarnProperties> e)
    {
        // Raises ItemChanged synchronously when subscribers exist, otherwise nothing happens.
        // Quality and ThreadsInYarn are not checked here against the ValueRange bounds, so
        // handlers may receive out-of-range values. ThreadsInYarn is an int while its bounds are
        // ushort.
        ItemChanged?.Invoke(this, e);
    }
}
