using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.StitchLengthSelector;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine;

// The class's own piece (constructor, row list, selection and insert logic) was not shipped; the
// pieces and the derived tables name these members. Written from their callers.
public abstract partial class TableShapeLineControlViewModelBase
{
    private ISingleShapeDataViewModel singleShapeDataViewModel;

    /// <summary>
    /// Holds the rows of the shape lines of one single shape: the derived tables fill
    /// <see cref="ShapeLineItems"/> (the line shape table from a shape element, the grading table
    /// from one main line) and build their views over it.
    /// </summary>
    protected TableShapeLineControlViewModelBase(IShapeCollectionViewModel shapeCollectionViewModel, ISingleShapeDataViewModel singleShapeDataViewModel)
        : base(shapeCollectionViewModel.PatternProjectDataViewModel)
    {
        ShapeCollectionViewModel = shapeCollectionViewModel;
        GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        // The derived tables move the single shape subscription with their element.
        this.singleShapeDataViewModel = singleShapeDataViewModel;
        if (singleShapeDataViewModel != null)
        {
            singleShapeDataViewModel.ItemChanged += OnSingleShapeViewModelChanged;
        }

        fadeOutKeSelectorHelper = new KnittingActionSelectorCache(PatternProjectDataViewModel);
        fadeOutJacquardKeSelectorHelper = new KnittingActionSelectorCache(PatternProjectDataViewModel);
        narrowingKnittingElementSelectorHelper = new KnittingActionSelectorCache(PatternProjectDataViewModel);
        wideningKnittingElementSelectorHelper = new KnittingActionSelectorCache(PatternProjectDataViewModel);
        multiStepNarrowingKnittingElementSelectorHelper = new KnittingActionSelectorCache(PatternProjectDataViewModel);
        multiStepWideningKnittingElementSelectorHelper = new KnittingActionSelectorCache(PatternProjectDataViewModel);
        bindOffKnittingElementSelectorHelper = new KnittingActionSelectorCache(PatternProjectDataViewModel);
        stitchLengthSelectorViewModel = new StitchLengthSelectorViewModel(PatternProjectDataViewModel.TableStitchLengthViewModel);

        // As the form border colour table sets up its fade-out selectors; the line function
        // selectors offer the form module types of their folder.
        InitSelectorHelpers(fadeOutKeSelectorHelper, ConstantId.FadeOutFolderId, true);
        InitSelectorHelpers(fadeOutJacquardKeSelectorHelper, ConstantId.FadeOutJacquardFolderId, false);
        InitSelectorHelpers(narrowingKnittingElementSelectorHelper, ConstantId.NarrowingFolderId, false, ModuleTypes.NarrowingFormModule);
        InitSelectorHelpers(wideningKnittingElementSelectorHelper, ConstantId.WideningFolderId, false, ModuleTypes.WideningFormModule);
        InitSelectorHelpers(multiStepNarrowingKnittingElementSelectorHelper, ConstantId.MultiStepNarrowingFolderId, false, ModuleTypes.MultiNarrowingFormModule);
        InitSelectorHelpers(multiStepWideningKnittingElementSelectorHelper, ConstantId.MultiStepWideningFolderId, false, ModuleTypes.MultiWideningFormModule);
        InitSelectorHelpers(bindOffKnittingElementSelectorHelper, ConstantId.BindOffFolderId, false, ModuleTypes.BindOffFormModule);

        InitCommands();

        GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged += OnSelectedMainLinesInGlobalStatusChanged;
    }

    private static void InitSelectorHelpers(KnittingActionSelectorCache cache, Guid folderId, bool showPatternElements, params ModuleTypes[] allowedTypes)
    {
        foreach (var helper in cache)
        {
            helper.ShowChangeDirectoryEntry = true;
            helper.ShowEmptyEntry = true;
            helper.ShowDefaultEntry = true;
            helper.ShowPatternElements = showPatternElements;
            helper.FolderId = folderId;
            helper.AllowedKnittingElementTypes = new List<ModuleTypes>(allowedTypes);
        }
    }

    public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    public IGlobalStatus GlobalStatus { get; }

    /// <summary>The grading properties of the shape collection (knitting method of the grading table).</summary>
    public IGradingPropertiesDataViewModel GradingPropertiesDataViewModel => ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel;

    /// <summary>The single shape whose lines the table shows; its input type decides the columns.</summary>
    public ISingleShapeDataViewModel SingleShapeDataViewModel
    {
        get => singleShapeDataViewModel;
        protected set
        {
            if (singleShapeDataViewModel == value)
            {
                return;
            }

            singleShapeDataViewModel = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The shape element whose lines the line shape table shows.</summary>
    public IShapeElementDataViewModel ShapeElementDataViewModel
    {
        get => shapeElementDataViewModel;
        protected set
        {
            if (shapeElementDataViewModel == value)
            {
                return;
            }

            shapeElementDataViewModel = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>The main line whose sub lines the grading table shows.</summary>
    public ITableItemShapeLineViewModel GksModeMainShapeLineDataSource { get; protected set; }

    /// <summary>The rows of the table; the views of the derived tables wrap this one list.</summary>
    public ObservableCollection<TableItemShapeLineWrapperViewModel> ShapeLineItems { get; } = new ObservableCollection<TableItemShapeLineWrapperViewModel>();

    public ObservableCollection<ColumnPropertyWrapper> ColumnsSource
    {
        get => columnsSource;
        protected set
        {
            columnsSource = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>Set while a row is added by the grid's new row (the line is inserted at the end of a side).</summary>
    public bool IsAutoAddMode
    {
        get => isAutoAddMode;
        set => isAutoAddMode = value;
    }

    /// <summary>The side a row added by the grid's new row goes to (true: left).</summary>
    public bool IsAutoModeLeftSide { get; set; }

    public bool IsAttributesMirrored => ShapeElementDataViewModel != null && ShapeElementDataViewModel.AttributesMirrorType != MirrorKind.None;

    public bool IsGeometryMirrored => ShapeElementDataViewModel != null && ShapeElementDataViewModel.GeometryMirrorType != MirrorKind.None;

    /// <summary>The one selected row, or null when none or several rows are selected.</summary>
    public TableItemShapeLineWrapperViewModel OnlyOneLineSelected => IsOnlyOneLineSelected ? ShapeLineItems.First(itm => itm.IsSelectedInternal) : null;

    internal KnittingActionSelectorHelper GetFadeOutKnittingElementSelectorHelper() => fadeOutKeSelectorHelper.GetKnittingElementSelector();

    internal KnittingActionSelectorHelper GetFadeOutJacquardKnittingElementSelectorHelper() => fadeOutJacquardKeSelectorHelper.GetKnittingElementSelector();

    internal KnittingActionSelectorHelper GetNarrowingKnittingElementSelectorHelper() => narrowingKnittingElementSelectorHelper.GetKnittingElementSelector();

    internal KnittingActionSelectorHelper GetWideningKnittingElementSelectorHelper() => wideningKnittingElementSelectorHelper.GetKnittingElementSelector();

    internal KnittingActionSelectorHelper GetMultiStepNarrowingKnittingElementSelectorHelper() => multiStepNarrowingKnittingElementSelectorHelper.GetKnittingElementSelector();

    internal KnittingActionSelectorHelper GetMultiStepWideningKnittingElementSelectorHelper() => multiStepWideningKnittingElementSelectorHelper.GetKnittingElementSelector();

    internal KnittingActionSelectorHelper GetBindOffKnittingElementSelectorHelper() => bindOffKnittingElementSelectorHelper.GetKnittingElementSelector();

    /// <summary>The one stitch length selector the rows' front and rear cells share (one popup is open at a time).</summary>
    internal StitchLengthSelectorViewModel GetStitchLengthSelectorViewModel()
    {
        stitchLengthSelectorViewModel.ClearSelectedStitchLengthChangedEventHandlers();
        return stitchLengthSelectorViewModel;
    }

    /// <summary>Shows or hides a column; a column the table did not create is ignored.</summary>
    private protected void SetColumnVisibility(ShapeLineColumns column, bool isVisible)
    {
        var wrapper = ColumnsSource?.FirstOrDefault(itm => itm.ColumnIdentification.Equals(column));
        if (wrapper != null)
        {
            wrapper.ColumnProperties.IsVisible = isVisible;
        }
    }

    /// <summary>Lets every row refresh its row header after the sort order changed.</summary>
    protected internal virtual void UpdateSortIndex()
    {
        foreach (var item in ShapeLineItems)
        {
            item.UpdateSortIndex();
        }
    }

    /// <summary>
    /// Marks the rows of groups (lines sharing a group factor id): grouped, and the first and last
    /// row of each group in sort order.
    /// </summary>
    protected internal void UpdateGroupInformation()
    {
        var ordered = ShapeLineItems.Where(itm => itm.ItemViewModel != null).OrderBy(itm => itm.ItemViewModel.SortIndex).ToList();
        for (var i = 0; i < ordered.Count; i++)
        {
            var item = ordered[i];
            var groupId = item.ItemViewModel.GroupFactorId;
            var isGrouped = groupId != Key16.Empty.Key;
            item.IsGrouped = isGrouped;
            item.IsFirstGroupItem = isGrouped && (i == 0 || ordered[i - 1].ItemViewModel.GroupFactorId != groupId);
            item.IsLastGroupItem = isGrouped && (i == ordered.Count - 1 || ordered[i + 1].ItemViewModel.GroupFactorId != groupId);
        }
    }

    /// <summary>Table order of two rows (by sort index).</summary>
    private static int CompareItems(TableItemShapeLineWrapperViewModel x, TableItemShapeLineWrapperViewModel y) => x.ItemViewModel.SortIndex.CompareTo(y.ItemViewModel.SortIndex);

    /// <summary>Reads back the lines the copy command put on the clipboard (one element per line).</summary>
    private List<ITableItemRefShapeLine> GetItemsFromClipboard()
    {
        var items = new List<ITableItemRefShapeLine>();
        if (Clipboard.GetData(CopyPasteFormatString) is not byte[] data)
        {
            return items;
        }

        using var stream = new MemoryStream(data);
        var document = YDocument.Load(stream);
        if (document.Root == null)
        {
            return items;
        }

        foreach (var element in document.Root.Elements())
        {
            var item = new TableItemRefShapeLine(null);
            item.Load(element);
            items.Add(item);
        }

        return items;
    }

    /// <summary>Whether a grid column shows a stepping factor.</summary>
    private bool IsFactorColumn(DataGridColumn column) => column.GetColumnPropertyWrapper() is FactorColumnColumnPropertyWrapper;

    /// <summary>Fixes or frees the stepping factor of the sub lines of the selected cells in one undo step.</summary>
    private void SetFactorFixedInSelectedCells(bool isFixed)
    {
        var items = SelectedDataGridCells.Select(cell => cell.Item).OfType<TableItemShapeLineWrapperViewModel>().Where(itm => !itm.IsMainItem).Distinct().ToList();
        using (new TransactionUnit(TransactionId.FromIntern))
        {
            items.ForEach(itm => itm.ItemViewModel.IsSteppingFactorFixedForSubLine = isFixed);
        }
    }

    /// <summary>
    /// A pick on the front stitch length cell takes the row's front stitch length as drawing
    /// attribute (as the form border colour table's stitch length picks).
    /// </summary>
    private static void PickStitchLengthFront(PickUpType pickUpType, object obj)
    {
        if (obj is TableItemShapeLineWrapperViewModel wrapper && wrapper.StitchLengthBorderKeyFront is Key16 key && key.Key != Key16.Empty.Key)
        {
            var tableItemStitchLength = wrapper.ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.Items.FirstOrDefault(x => x.Key.Key == key.Key);
            if (tableItemStitchLength != null)
            {
                GlobalStatusHelper.SetTableItemToGlobalStatus(tableItemStitchLength.DataItem, DrawingAttributeKind.StitchLengthFront);
            }
        }
    }

    /// <summary>
    /// A pick on the rear stitch length cell takes the row's rear stitch length as drawing
    /// attribute (as the form border colour table's stitch length picks).
    /// </summary>
    private static void PickStitchLengthRear(PickUpType pickUpType, object obj)
    {
        if (obj is TableItemShapeLineWrapperViewModel wrapper && wrapper.StitchLengthBorderKeyRear is Key16 key && key.Key != Key16.Empty.Key)
        {
            var tableItemStitchLength = wrapper.ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.Items.FirstOrDefault(x => x.Key.Key == key.Key);
            if (tableItemStitchLength != null)
            {
                GlobalStatusHelper.SetTableItemToGlobalStatus(tableItemStitchLength.DataItem, DrawingAttributeKind.StitchLengthRear);
            }
        }
    }

    /// <summary>
    /// Inserts a main line before or after the selected line (null: at the end of the side) on
    /// the given side (null: the selected line's side) and recalculates the shape.
    /// </summary>
    protected void InsertMainShapeLine(bool? insertRelatedToSelectedLine, LineLocation? lineLocation = null)
    {
        if (ShapeElementDataViewModel == null || ApplicationService.ShapeService.ShapingBase is not IShapingLineShape shapingLineShape)
        {
            return;
        }

        var selectedLine = insertRelatedToSelectedLine.HasValue ? OnlyOneLineSelected?.ItemViewModel : null;
        var side = lineLocation ?? selectedLine?.LineLocationForMainLine ?? LineLocation.LeftHalf;
        using (new TransactionUnit(TransactionId.InsertShapeLine))
        {
            shapingLineShape.ShapeLineBusiness.InsertMainLine(ShapeElementDataViewModel, selectedLine, insertRelatedToSelectedLine ?? true, side);
        }
    }

    /// <summary>
    /// Inserts a sub line before or after the selected line (in the grading table: of its main
    /// line), mirrored when the element mirrors its geometry.
    /// </summary>
    protected void InsertSubShapeLine(bool afterCurrent)
    {
        var currentLine = OnlyOneLineSelected?.ItemViewModel ?? GksModeMainShapeLineDataSource;
        if (currentLine == null)
        {
            return;
        }

        using (new TransactionUnit(TransactionId.InsertShapeLine))
        {
            ApplicationService.ShapeService.ShapingBase.ShapeLineBusiness.InsertSubLine(currentLine, afterCurrent, IsGeometryMirrored);
        }
    }

    /// <summary>Shows the given main line and its sub lines (the grading table's data source).</summary>
    protected void UpdateGksModeMainShapeLineDataSource(ITableItemShapeLineViewModel mainLine)
    {
        GksModeMainShapeLineDataSource = mainLine;
        ShapeElementDataViewModel = mainLine?.ShapeElementDataViewModel;

        foreach (var item in ShapeLineItems)
        {
            item.Cleanup();
        }

        ShapeLineItems.Clear();
        if (mainLine == null)
        {
            return;
        }

        foreach (var line in mainLine.ShapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.MainIndex == mainLine.MainIndex))
        {
            ShapeLineItems.Add(new TableItemShapeLineWrapperViewModel(this, line));
        }
    }

    /// <summary>Keeps the rows in step with the element's lines: wraps added lines, drops the rows of removed ones.</summary>
    protected void OnSourceItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.OldItems != null)
        {
            foreach (var line in e.OldItems.OfType<ITableItemShapeLineViewModel>())
            {
                var item = ShapeLineItems.FirstOrDefault(itm => itm.ItemViewModel == line);
                if (item != null)
                {
                    ShapeLineItems.Remove(item);
                    item.Cleanup();
                }
            }
        }

        if (e.NewItems != null)
        {
            foreach (var line in e.NewItems.OfType<ITableItemShapeLineViewModel>())
            {
                ShapeLineItems.Add(new TableItemShapeLineWrapperViewModel(this, line));
            }
        }
    }

    /// <summary>Renumbers the rows and refreshes the groups after rows came or went.</summary>
    protected void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateSortIndex();
        UpdateGroupInformation();
        UpdateColumnsVisibility();
    }

    /// <summary>A changed mirror type of the element changes which sides and columns apply.</summary>
    protected void OnShapeElementViewModelItemChanged(object sender, EventArgs<ShapeElementProperties> e)
    {
        switch (e.Argument)
        {
            case ShapeElementProperties.GeometryMirrorType:
            case ShapeElementProperties.AttributesMirrorType:
                OnPropertyChanged(() => IsGeometryMirrored);
                OnPropertyChanged(() => IsAttributesMirrored);
                UpdateColumnsVisibility();
                break;
        }
    }

    /// <summary>A changed input type of the single shape changes the shown columns and the rows' editable cells.</summary>
    protected void OnSingleShapeViewModelChanged(object sender, EventArgs<SingleShapeProperties> e)
    {
        if (e.Argument == SingleShapeProperties.ShapeInputType)
        {
            UpdateColumnsVisibility();
            foreach (var item in ShapeLineItems)
            {
                item.UpdateShapeInputType();
            }
        }
    }

    /// <summary>Takes the globally selected lines as the table's selection (not while the table itself sets them).</summary>
    protected void OnSelectedMainLinesInGlobalStatusChanged(object sender, EventArgs<IEnumerable<ITableItemShapeLineViewModel>> e)
    {
        if (toGlobalStatusTransactionActive)
        {
            return;
        }

        var selectedLines = e.Argument?.ToList() ?? new List<ITableItemShapeLineViewModel>();
        foreach (var item in ShapeLineItems)
        {
            if (selectedLines.Contains(item.ItemViewModel))
            {
                item.SetIsSelected();
            }
            else
            {
                item.UnSelect();
            }
        }
    }

    /// <summary>Hands the table's selection to the global selection (not while the table takes it from there).</summary>
    private void SetSelectionInGlobalStatus()
    {
        if (fromGlobalStatusTransactionActive)
        {
            return;
        }

        toGlobalStatusTransactionActive = true;
        try
        {
            GlobalStatus.SelectionService.SelectedShapeLineViewModels.SetSelectedItems(ShapeLineItems.Where(itm => itm.IsSelectedInternal).Select(itm => itm.ItemViewModel).ToList());
        }
        finally
        {
            toGlobalStatusTransactionActive = false;
        }
    }

    public override void Cleanup()
    {
        GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged -= OnSelectedMainLinesInGlobalStatusChanged;
        if (singleShapeDataViewModel != null)
        {
            singleShapeDataViewModel.ItemChanged -= OnSingleShapeViewModelChanged;
        }

        foreach (var item in ShapeLineItems)
        {
            item.Cleanup();
        }

        fadeOutKeSelectorHelper.Cleanup();
        fadeOutJacquardKeSelectorHelper.Cleanup();
        narrowingKnittingElementSelectorHelper.Cleanup();
        wideningKnittingElementSelectorHelper.Cleanup();
        multiStepNarrowingKnittingElementSelectorHelper.Cleanup();
        multiStepWideningKnittingElementSelectorHelper.Cleanup();
        bindOffKnittingElementSelectorHelper.Cleanup();

        base.Cleanup();
    }
}
