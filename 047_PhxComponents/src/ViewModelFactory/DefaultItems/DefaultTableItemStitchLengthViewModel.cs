using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using System;

namespace Phx.Components.ViewModelFactory.DefaultItems;

/// <summary>
/// TableItemStitchLengthViewModel
/// </summary>
public class DefaultTableItemStitchLengthViewModel
    : DefaultTableItemRefParameterBaseViewModel<ITableItemRefStitchLength, ITableItemNodeStitchLengthViewModel, ITableItemRefNodeStitchLength>,
    ITableItemStitchLengthViewModel
{
    /// <summary>
    /// Event that occurs after changes has been seen in one of the children.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefStitchLengthProperties>> ItemChanged;

    /// <summary>
    /// The designated table item's stitch length group viewmodel <see cref="ITableItemStitchLengthGroupViewModel"/>.
    /// </summary>
    public ITableItemStitchLengthGroupViewModel TableItemStitchLengthGroupViewModel { get; set; }

    /// <summary>
    /// Gets the NpIndex as a sortable ushort
    /// </summary>
    public ushort? NpIndexSortable => NpIndex;

    /// <summary>
    /// The conversion from the editable NpIndex as string property from 
    /// the base table generator. This is normally used for a dynamic coversion
    /// of the NpIndex into a valid description of bitlength or needle pitch.
    /// In the table components the conversion is fixed.
    /// </summary>
    public string NpIndexEditable { get; set; }

    /// <summary>
    /// The designated parent table's viewmodel <see cref="ITableStitchLengthViewModel" />.
    /// </summary>
    public ITableStitchLengthViewModel TableStitchLengthViewModel { get; set; }

    /// <summary>
    /// Gets the single value <see cref="ITableItemSinglePatternValueStitchLengthGaugeNpMm" /> 
    /// of the child node <see cref="ITableItemNodeStitchLengthViewModel" /> 
    /// of the table item <see cref="ITableItemStitchLengthViewModel" />.
    /// </summary>
    /// <param name="singlePatternDataViewModel">The single pattern of the view model.</param>
    /// <returns>The table item.</returns>
    public ITableItemSinglePatternValueStitchLengthGaugeNpMm GetSinglePatternValueStitchLength(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        // Returns null for every single pattern, including a null argument. Callers must handle a
        // missing stitch length value rather than assume one exists per pattern, even when
        // HasSubNodes is false.
        return default;
    }

    /// <summary>
    /// The item type <see cref="TableItemStitchLengthType"/> of the table item <see cref="ITableItemStitchLengthViewModel"/>.
    /// </summary>
    public TableItemStitchLengthType ItemType { get; set; }

    /// <summary>
    /// The NP index of the item.
    /// </summary>
    public ushort? NpIndex { get; set; }

    /// <summary>
    /// The key of the stitch length group of the item.
    /// </summary>
    public Key16 TableItemStitchLengthGroupKey { get; set; }

    /// <summary>
    /// Determines if the input in <see cref="GaugeEditable"/> is MM (<c>true</c>) or NP (<c>false</c>).
    /// </summary>
    public bool IsMm { get; set; }

    /// <summary>
    /// Gets and sets the visibility of an item whether it should be displayed that the user wants to see
    /// or hide special values or expert settings which might usually disturb the selection of
    /// normal stitch length range values.
    /// </summary>
    public bool ShowItem => true;

    /// <summary>
    /// Updates the visibility of an item whether it should be displayed that the user wants to see
    /// or hide special values or expert settings which might usually disturb the selection of
    /// normal stitch length range values.
    /// </summary>
    public void UpdateShowItem()
    {
    }

    /// <summary>
    /// Executes the item changed event.
    /// </summary>
    /// <param name="e">The event data holding an updated <see cref="TableItemRefStitchLengthProperties">TableItemRefStitchLengthProperties</see>.</param>
    protected virtual void OnItemChanged(EventArgs<TableItemRefStitchLengthProperties> e)
    {
        // The delegate is read once before invoking, so a handler removed concurrently cannot
        // cause a null reference. With no subscribers the call does nothing. Overrides must call
        // the base method to keep notifying subscribers.
        ItemChanged?.Invoke(this, e);
    }
}
