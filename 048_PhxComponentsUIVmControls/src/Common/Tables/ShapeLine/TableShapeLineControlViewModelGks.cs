/*
 * Wraps the shape line items in a live-sorted collection view, builds the data grid's column set,
 * and decides which columns are shown for the current grading method. The constructor runs in a
 * fixed order: it assigns and updates the data source, creates the view over ShapeLineItems, adds
 * sorting, then builds the columns and refreshes sort indexes and group information. Columns are
 * created once, and UpdateColumnsVisibility works on whatever ColumnsSource holds.
 */
using System.ComponentModel;
using System.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.UI.BasicControls.Helpers;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine;

/// <summary>
/// Provides a view model for managing shape line control data.
/// </summary>
public sealed class TableShapeLineControlViewModelGks : TableShapeLineControlViewModelBase, ITableMasterItemLineViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TableShapeLineControlViewModelGks"/> class.
    /// </summary>
    /// <param name="shapeCollectionViewModel">The view model for the shape collection.</param>
    /// <param name="singleShapeDataViewModel">The view model for single shape data.</param>
    /// <param name="tableItemShapeLineViewModel">The view model for table item shape lines.</param>
    public TableShapeLineControlViewModelGks(IShapeCollectionViewModel shapeCollectionViewModel,
        ISingleShapeDataViewModel singleShapeDataViewModel, ITableItemShapeLineViewModel tableItemShapeLineViewModel)
        : base(shapeCollectionViewModel, singleShapeDataViewModel)
    {
        // The data source is assigned and updated before the view is created, because the view is
        // built over ShapeLineItems.
        GksModeMainShapeLineDataSource = tableItemShapeLineViewModel;
        UpdateGksModeMainShapeLineDataSource(tableItemShapeLineViewModel);
        CollectionView = new ListCollectionView(ShapeLineItems);

        // check supporttype after create the collection view. Some properties in the the collection view controller is not available while the constructor.
        if (CollectionView.CanChangeLiveSorting)
        {
            // Get a ref to the dummy item
            TableItemShapeLineWrapperViewModel dummyItem = null;
            // The null dummy item is used only inside the expression that names
            // ItemViewModel.SortIndex, so rows are ordered by ascending SortIndex.
            CollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.ItemViewModel.SortIndex), ListSortDirection.Ascending));
            // Live sorting on SortIndex lets the view move an item when its SortIndex changes,
            // without a manual refresh.
            CollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.ItemViewModel.SortIndex));
            CollectionView.IsLiveSorting = true;
        }

        // CreateColumns also applies column visibility, so the grid has its full column state
        // before sort indexes and group information are updated.
        CreateColumns();
        UpdateSortIndex();
        UpdateGroupInformation();
    }

    /// <summary>
    /// Gets the ListCollectionView for shape lines.
    /// </summary>
    public ListCollectionView CollectionView { get; }

    /// <summary>
    /// Hides every line-number and factor column first, then shows only the factor columns that
    /// match the grading method. The function width, fade-out width and description columns are
    /// shown whenever they exist.
    /// </summary>
    protected override void UpdateColumnsVisibility()
    {
        // Returns without change while no columns exist, for example before CreateColumns has
        // assigned ColumnsSource.
        if (ColumnsSource == null)
        {
            return;
        }
        // Both lists are materialized so that the ForEach calls below each act on a fixed set of
        // wrappers.
        var lineNumberVisibleColumns = ColumnsSource.OfType<ShapeLineNumberColumnPropertyWrapper>().ToList();
        var factorVisibleColumns = ColumnsSource.OfType<FactorColumnColumnPropertyWrapper>().ToList();

        // Give everything a default value
        lineNumberVisibleColumns.ForEach(a => a.ColumnProperties.IsVisible = false);
        factorVisibleColumns.ForEach(a => a.ColumnProperties.IsVisible = false);


        var gradingProperties = GradingPropertiesDataViewModel;
        if (gradingProperties.IsHandKnittingMethod)
        {
            lineNumberVisibleColumns.Where(itm => false /* other version: itm.ShapeInputType == ShapeInputType.DoNotSetSpecificValue (no such input type here) */).ForEach(itm => itm.ColumnProperties.IsVisible = true);
            lineNumberVisibleColumns.Where(itm => false /* other version: itm.ShapeInputType == ShapeInputType.TimesRepeat (no such input type here) */).ForEach(itm => itm.ColumnProperties.IsVisible = true);
            // In hand-knitting mode only the factor columns flagged IsHandKnittingFactor become
            // visible. In the other branch only the unflagged ones do, so the two factor sets are
            // never shown together.
            factorVisibleColumns.Where(itm => itm.IsHandKnittingFactor).ForEach(itm => itm.ColumnProperties.IsVisible = true);
        }
        else
        {
            lineNumberVisibleColumns.Where(itm => false /* other version: itm.ShapeInputType == ShapeInputType.DoNotSetSpecificValue (no such input type here) */).ForEach(itm => itm.ColumnProperties.IsVisible = true);
            lineNumberVisibleColumns.Where(itm => false /* other version: itm.ShapeInputType == ShapeInputType.Automatic (no such input type here) */).ForEach(itm => itm.ColumnProperties.IsVisible = true);
            factorVisibleColumns.Where(itm => !itm.IsHandKnittingFactor).ForEach(itm => itm.ColumnProperties.IsVisible = true);
        }

        // Only the first column with this identification is changed, and a missing column is
        // skipped.
        var colFunctionWidthWrapper = ColumnsSource.FirstOrDefault(itm => itm.ColumnIdentification.Equals(ShapeLineColumns.FunctionWidth));
        if (colFunctionWidthWrapper != null)
        {
            colFunctionWidthWrapper.ColumnProperties.IsVisible = true;
        }

        var colFadeOutWidthWrapper = ColumnsSource.FirstOrDefault(itm => itm.ColumnIdentification.Equals(ShapeLineColumns.FadeOutWidth));
        if (colFadeOutWidthWrapper != null)
        {
            colFadeOutWidthWrapper.ColumnProperties.IsVisible = true;
        }

        // Unlike the two columns above, the description column is shown through the shared
        // SetColumnVisibility helper.
        SetColumnVisibility(ShapeLineColumns.Description, true);
    }

    /// <summary>
    /// Tells the base whether the collection view is between AddNew and committing or cancelling
    /// that new item.
    /// </summary>
    protected override bool IsAddingNewItem()
    {
        return this.CollectionView.IsAddingNew;
    }

    /// <summary>
    /// The order of the Add calls is the column order of the grid. Admin-only columns are slotted
    /// in at three fixed positions.
    /// </summary>
    private void CreateColumns()
    {
        var columns = new ObservableCollection<ColumnPropertyWrapper>();
        // Holding the ImpersonateOtherUser right adds the sort index, location, key, developer
        // group factor and suppress-first-Y columns. Without it, those columns never exist, and
        // later code looking them up finds nothing.
        var isAdminMode = AccessSecurity.IsRightGranted(SecurityRights.ImpersonateOtherUser);
        if (isAdminMode)
        {
            columns.Add(CreateColumnSortIndex());
            columns.Add(CreateColumnLineLocation());
            columns.Add(CreateColumnKey());
        }
        columns.Add(CreateColumnColorPicker());

        if (isAdminMode)
        {
            columns.Add(CreateColumnGroupFactorDev());
            columns.Add(CreateColumnGroupFactorIdDev());
        }
        // The size and stepping columns in cm, inch, stitches and courses are always added; this
        // class's visibility logic does not change them.
        columns.Add(CreateColumnLineSizeYInCm());
        columns.Add(CreateColumnLineSizeXInCm());
        columns.Add(CreateColumnLineSizeYInInch());
        columns.Add(CreateColumnLineSizeXInInch());
        columns.Add(CreateColumnLineSizeYInStitches());
        columns.Add(CreateColumnLineSizeXInStitches());
        columns.Add(CreateColumnLineSteppingYInStitches());
        columns.Add(CreateColumnLineSteppingXInStitches());
        columns.Add(CreateColumnSteppingFactor());
        columns.Add(CreateColumnLineHandKnittingYInCourses());
        columns.Add(CreateColumnLineHandKnittingXInStitches());
        columns.Add(CreateColumnSteppingFactorHandKnitting());
        if (isAdminMode)
        {
            columns.Add(CreateColumnIsHandKnittingSuppressFirstYForSubLine());
        }
        columns.Add(CreateColumnGroupFactor());
        columns.Add(CreateColumnShapeLineFunctionType());
        columns.Add(CreateColumnFunctionWidth());
        columns.Add(CreateColumnFunctionKnittingElementAssignment());
        columns.Add(CreateColumnFadeOutWidth());
        columns.Add(CreateColumnDescription());
        // A new collection replaces ColumnsSource, and visibility is applied right after so every
        // new column starts in its correct state.
        ColumnsSource = columns;
        UpdateColumnsVisibility();
    }
}
