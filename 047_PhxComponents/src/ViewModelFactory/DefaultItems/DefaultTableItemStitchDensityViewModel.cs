using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using System;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.DefaultItems;

/// <summary>
/// TableItemStitchDensityViewModel
/// </summary>
public class DefaultTableItemStitchDensityViewModel
    : DefaultTableItemRefBaseViewModel<ITableItemRefStitchDensity>,
    ITableItemStitchDensityViewModel
{
    /// <summary>
    /// The color of the density.
    /// </summary>
    public Color Color { get; set; }

    /// <summary>
    /// IndicatorColor
    /// </summary>
    public Color IndicatorColor => Color;

    /// <summary>
    /// The description <see cref="ITableItemRefStitchDensity.Description" /> of the table item.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// The appearance color <see cref="DataColor"/> of the item row on the item overview screens.
    /// </summary>
    public DataColor ItemColor { get; set; }

    /// <summary>
    /// The needles.
    /// </summary>
    public double Needles { get; set; }

    /// <summary>
    /// The value for after knit for checking function for needles.
    /// </summary>
    public double? NeedlesAfterKnitForChecking { get; set; }

    /// <summary>
    /// The rows.
    /// </summary>
    public double Rows { get; set; }

    /// <summary>
    /// The value for after knit for checking function for rows.
    /// </summary>
    public double? RowsAfterKnitForChecking { get; set; }

    /// <summary>
    /// The table item's shape collection <see cref="IShapeCollectionViewModel"/> holding all 
    /// knitting elements used in a kntting pattern <see cref="IKnittingPatternData"/> in the specific 
    /// knitting range of the table item <see cref="ITableItemStitchDensityViewModel"/>.
    /// </summary>
    public IShapeCollectionViewModel ShapeCollectionViewModel { get; set; }

    /// <summary>
    /// The parent table <see cref="TableStitchDensityViewModel"/>.
    /// </summary>
    public ITableStitchDensityViewModel TableStitchDensityViewModel { get; set; }

    /// <summary>
    /// The main index <see cref="ITableItemRefNodeViewModel{TTable, TNode}.MainIndex">MainIndex</see> of the table item <see cref="ITableItemStitchDensityViewModel"/>.
    /// </summary>
    public int MainIndex { get; set; }

    /// <summary>
    /// Event that occurs after changes has been seen in one of the children.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefStitchDensityProperties>> ItemChanged;

    /// <summary>
    /// Executes the item changed event.
    /// </summary>
    /// <param name="e">The event data holding an updated <see cref="TableItemRefStitchDensityProperties">TableItemRefStitchDensityProperties</see>.</param>
    protected virtual void OnItemChanged(EventArgs<TableItemRefStitchDensityProperties> e)
    {
        // Handlers run synchronously in subscription order, and an empty invocation list is
        // skipped by the null check. IndicatorColor always mirrors Color, so handlers see both
        // values as equal.
        ItemChanged?.Invoke(this, e);
    }
}
