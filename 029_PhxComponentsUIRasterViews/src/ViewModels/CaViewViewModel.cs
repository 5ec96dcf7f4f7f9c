/*
 * Provides the view model for the color-arrangement raster view, adding segment handling on top of
 * the shared CaMa raster view base. When the state data, filter, panel sizes or zoom change, it
 * either rebuilds or repositions CaSegmentModels. To do this it initialises a fresh ICASegments
 * from the color arrangement and maps each segment's needle start and count to a UI rectangle.
 * Context-menu commands act at the validated mouse position in state row/column coordinates:
 * segment insert, delete and duplicate run inside weak transaction units, while mirroring and the
 * alternative excess-width row edits run inside transaction units. Several can-execute overrides
 * keep edits away from the first and last needle columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.CursorEcho;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.ViewModels;

/// <summary>
/// Most command properties build a new command on every get; only the jacquard-table command is
/// cached.
/// </summary>
public class CaViewViewModel : CaMaViewViewModel
{
    /// <summary>
    /// Created lazily on the first get of OpenJacquardTableCommand and reused after that.
    /// </summary>
    private ActionRibbonCommand? openJacquardTableCommand;
    /// <summary>
    /// Starts as an empty array so bindings never read null before the first UpdateCaSegmentModels
    /// call.
    /// </summary>
    private IReadOnlyCollection<CaSegmentModel> caSegmentModels = Array.Empty<CaSegmentModel>();
        
    public CaViewViewModel(IColorArrangementStateViewModel colorArrangementStateDataViewModel, IVmfCaViewOptionsViewModel vmfCaViewOptionsViewModel) : base(colorArrangementStateDataViewModel, vmfCaViewOptionsViewModel) 
    {
        transactionIdStateDataModified = TransactionId.StateData_ColorArrangementModified;
    }

    public IReadOnlyCollection<CaSegmentModel> CaSegmentModels 
    { 
        get => caSegmentModels; 
        set
        {
            // This is a reference comparison. UpdateCaSegmentModels always assigns a new list, so
            // every rebuild raises a change notification even when the segments are the same.
            if (caSegmentModels == value)
            {
                return;
            }
                
            caSegmentModels = value;
            OnAutoPropertyChanged();
        } 
    }
        
    /// <summary>
    /// The setter stores into the base options property. The getter returns null whenever that
    /// property holds an options object of another type.
    /// </summary>
    public CaViewOptionsViewModel? CaViewOptionsViewModel 
    { 
        get => RasterViewOptionsViewModelBase as CaViewOptionsViewModel; 
        set => RasterViewOptionsViewModelBase = value; 
    }
        
    /// <summary>
    /// Null when there is no state data or when the state data is not color-arrangement state.
    /// </summary>
    public IColorArrangementData? ColorArrangeElementData => (StateData as IColorArrangementStateData)?.ColorArrangement;
        
    public IColorArrangementStateData? ColorArrangementStateData => StateData as IColorArrangementStateData;
    /// <summary>
    /// True only when state data exists and at least one of its rows is an alternative excess-width
    /// row. Every row is checked, not just a subset.
    /// </summary>
    public bool HasAlternativeExcessWidthRowInSearchArea => StateData?.Rows.Any(row => row.IsAlternativeExcessWidthRow()) == true;
        
    /// <summary>
    /// Requires color-arrangement state data; without it the MetaData access throws.
    /// </summary>
    public Brush KnittingElementColor => ColorArrangeElementData!.MetaData.Color.Brush;
        
    /// <summary>
    /// The CA options view model is created only when the passed options implement the CA
    /// interface. It is assigned before the base initialisation runs with the same options object.
    /// </summary>
    public override void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
    {
        if (vmfRasterViewBaseOptionsViewModel is IVmfCaViewOptionsViewModel optionsViewModel)
        {
            CaViewOptionsViewModel = new CaViewOptionsViewModel(this, optionsViewModel);
            if (ColorArrangeElementData != null)
            {
                // When no color arrangement is present, the warp needle bar flag keeps whatever
                // value the options already have.
                CaViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowWarpNeedleBar = ColorArrangeElementData.IsWarpSupported;
            }
        }
        base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
    }

    /// <summary>
    /// Builds two separate filters from the same color-arrangement state: one initialised with true
    /// for the search-area image, and one initialised with false that the base applies to the main
    /// raster image. Both Init calls require color-arrangement state data.
    /// </summary>
    public override void SetRasterImageStateOrFilter(IStateDataBase stateDataBase)
    {
        var stateOrFilter = DependencyInjectionFactory.GetInstance<IColorArrangementStateFilter>();
        stateOrFilter.Init(ColorArrangementStateData!, true);

        // The first filter is built even when there is no search-area image; it is then simply not
        // used.
        if (SearchAreaRasterImage != null && ColorArrangementStateData != null)
        {
            SearchAreaRasterImage.SetStateOrFilter(stateOrFilter);
        }

        var rasterImageStateOrFilter = DependencyInjectionFactory.GetInstance<IColorArrangementStateFilter>();
        rasterImageStateOrFilter.Init(ColorArrangementStateData!, false);
        base.SetRasterImageStateOrFilter(rasterImageStateOrFilter);
        // Segments are rebuilt last, so they reflect the state that was just applied.
        UpdateCaSegmentModels();
    }

    /// <summary>
    /// A single column can be removed only when it is neither the first nor the last column.
    /// Without state data the answer is false.
    /// </summary>
    protected override bool CanRemoveColumnOfCurrentMousePosition()
    {
        if (StateData != null)
        {
            var column = StateData.GetColumnByIndex(CurrentActionedMousePositionInStateRowColumIndex_Validated.X);
            return column != StateData.FirstColumn && column != StateData.LastColumn;
        }
        return false;
    }

    /// <summary>
    /// Assumes state data is present. Only the inner columns are considered: with 5 needles,
    /// Skip(1).Take(3) checks columns 1 to 3, so a selection of only columns 0 and 4 gives false.
    /// </summary>
    protected override bool CanRemoveSelectedColumns()
    {
            
        int nrOfNeedles = StateData!.NrOfNeedles;
        // With 2 or fewer needles there is no inner column, and the check also avoids a negative
        // Take count.
        if (nrOfNeedles <= 2)
        {
            return false;
        }

        return StateData.Columns
                        .Skip(1)
                        .Take(nrOfNeedles - 2)
                        .Where(column => column.IsColumnSelected)
                        .Any();
    }

    protected override void CreateCursorEchoViewModel()
    {
        // Created once; later calls keep the existing cursor echo view model.
        if (CursorEchoViewModel == null)
        {
            CursorEchoCaMaViewModel cursorEchoViewModel = new CursorEchoCaMaViewModel(this);
            CursorEchoViewModel = cursorEchoViewModel;
        }
    }

    protected override void OnRasterImageStateDataHasChangedAndHandled(object sender, StateDataChangedMessage e)
    {
        // The base handles the change first; segments are then rebuilt from the updated color
        // arrangement.
        base.OnRasterImageStateDataHasChangedAndHandled(sender, e);
        UpdateCaSegmentModels();
        // Notifies only when some changed row index is below 16. For example, changed rows {3, 40}
        // notify, but {20} alone does not.
        if (e.ChangedRows.Any(row => row < 16)) // (e.Kind & StateChange.First16Rows) > 0: other version; the message names the changed rows here
        {
            OnPropertyChanged(() => HasAlternativeExcessWidthRowInSearchArea);
        }
    }

    protected override void RecalculateVirtualPanelSizes()
    {
        base.RecalculateVirtualPanelSizes();
        // Segment rectangles depend on the virtual panel size, so they are rebuilt after the base
        // has recalculated it.
        UpdateCaSegmentModels();
    }

    protected override void RemoveColumnOfCurrentActionedMousePosition()
    {
        // Repeats the first/last column guard, so the base removal is skipped even when the
        // can-execute step was bypassed.
        if (CanRemoveColumnOfCurrentMousePosition())
        {
            base.RemoveColumnOfCurrentActionedMousePosition();
        }
    }

    public override void SetRasterImageZoom(out double srcZoomValue, int kvZoomValue)
    {
        base.SetRasterImageZoom(out srcZoomValue, kvZoomValue);
        // The warp rear bar height is refitted after every zoom change, but only for
        // warp-supported arrangements.
        if (ColorArrangeElementData != null && ColorArrangeElementData.IsWarpSupported)
        {
            FitWarpRearBarHeight();
        }
    }

    protected override void StateDataProperty_HasChanged(IStateDataBase? stateDataBase)
    {
        base.StateDataProperty_HasChanged(stateDataBase);
        if (ColorArrangeElementData != null && ColorArrangeElementData.IsWarpSupported)
        {
            // Only ever switches the separator on here; for other arrangements the value left by
            // the base stays as it is.
            IsRasterImageRowSeparatorVisible = true;
        }
    }

    protected override void ZoomValueHasChanged(double zoom)
    {
        base.ZoomValueHasChanged(zoom);
        // Only recomputes rectangles of the existing models, using the new cell size; the models
        // themselves are not rebuilt.
        RecalculateCaSegmentUiPositions(CaSegmentModels);
    }

    /// <summary>
    /// Maps a needle range to a full-height strip. For example, start 4, count 3, cell width 10 and
    /// panel height 200 give Rect(40, 0, 30, 200).
    /// </summary>
    internal static Rect ConvertRasterPosToUiSegmentRect(int columnStart, int columnCount, Size cellSize, Size panelSize)
    {
        return new Rect(columnStart * cellSize.Width, 0, columnCount * cellSize.Width, panelSize.Height);
    }

    /// <summary>
    /// Rectangles are computed before the list is returned, so the models are already positioned
    /// when CaSegmentModels is assigned.
    /// </summary>
    private IReadOnlyCollection<CaSegmentModel> CreateCaSegmentModels(IReadOnlyCollection<ICASegment> caSegments)
    {
        var result = new List<CaSegmentModel>();

        foreach (var caSegment in caSegments)
        {
            result.Add(new CaSegmentModel(caSegment));
        }
            
        RecalculateCaSegmentUiPositions(result);
            
        return result;
    }

    private void RecalculateCaSegmentUiPositions(IEnumerable<CaSegmentModel> sourceCaSegmentModels)
    {
        foreach (var caSegmentModel in sourceCaSegmentModels)
        {
            caSegmentModel.UiSegmentRect = ConvertRasterPosToUiSegmentRect(caSegmentModel.CaSegment.StartPosition, caSegmentModel.CaSegment.Count, NdAreaCellSize, VirtualPanelSizeOfNdExecutionArea);
        }
    }
        
    /// <summary>
    /// Does nothing when the state data is not color-arrangement state; otherwise a fresh
    /// ICASegments is resolved and initialised on each call.
    /// </summary>
    private void UpdateCaSegmentModels()
    {
        var colorArrangementStateData = StateData as IColorArrangementStateData;
        if (colorArrangementStateData != null)
        {
            ICASegments segments = DependencyInjectionFactory.GetInstance<ICASegments>();
            segments.Init(colorArrangementStateData.ColorArrangement);
            CaSegmentModels = CreateCaSegmentModels(segments.Segments);
        }
    }

    #region Command

    public ActionRibbonCommand AddAlternativeExcessWidthRowInSearchAreaCommand
    {
        get
        {
            var command = new ActionRibbonCommand(OnAddAlternativeExcessWidthRowInSearchAreaExecute, OnAddAlternativeExcessWidthRowInSearchAreaCanExecute)
                               {
                                   LabelTranslationKey = "RasterView_ContextMenu_AddAlternativeExcessWitdhRowInSearchArea"
                               };
            return command;
        }
    }
    /// <summary>
    /// The ushort command parameter is passed through as the number of color columns for the new
    /// segment.
    /// </summary>
    public ActionRibbonCommand<ushort> CreateNewSegmentOnLeftSideCommand
    {
        get
        {
            var command = new ActionRibbonCommand<ushort>(OnCreateNewSegmentOnLeftSideExecuted, OnCreateNewSegmentOnLeftSideCanExecuted)
                               {
                                   LabelTranslationKey = "RasterView_ContextMenu_CreateNewSegmentOnLeft"
                               };
            return command;
        }
    }

    public ActionRibbonCommand<ushort> CreateNewSegmentOnRightSideCommand
    {
        get
        {
            var command = new ActionRibbonCommand<ushort>(OnCreateNewSegmentOnRightSideExecuted, OnCreateNewSegmentOnRightSideCanExecuted)
                               {
                                   LabelTranslationKey = "RasterView_ContextMenu_CreateNewSegmentOnRight"
                               };
            return command;
        }
    }

    public ActionRibbonCommand DeleteSegmentCommand
    {
        get
        {
            var command = new ActionRibbonCommand(OnDeleteSegmentExecute, OnDeleteSegmentCanExecute)
                               {
                                   LabelTranslationKey = "RasterView_ContextMenu_DeleteSegment",
                                   ImageSourceSmallKey = "Delete16",
                                   ImageSourceLargeKey = "Delete16"
                               };
            return command;
        }
    }

    public ActionRibbonCommand DuplicateSegmentCommand
    {
        get
        {
            var command = new ActionRibbonCommand(OnDuplicateSegmentExecute, OnDuplicateSegmentCanExecute)
                               {
                                   LabelTranslationKey = "RasterView_ContextMenu_DuplicateSegment"
                               };
            return command;
        }
    }

    public ActionRibbonCommand MirrorNeedleBedSideCommand => new(OnMirrorNeedleBedSideCommandExecute) { LabelTranslationKey = "MirrorNeedleBedSideCommand" };

    public ActionRibbonCommand MirrorOnVerticalAxisCommand => new(OnMirrorOnVerticalAxisCommandExecute) { LabelTranslationKey = "MirrorOnVerticalAxisCommand" };
        
    public ActionRibbonCommand RemoveAlternativeExcessWidthRowInSearchAreaCommand
    {
        get
        {
            var command = new ActionRibbonCommand(OnRemoveAlternativeExcessWitdhRowInSearchAreaExecute, OnRemoveAlternativeExcessWitdhRowInSearchAreaCanExecute)
                               {
                                   LabelTranslationKey = "RasterView_ContextMenu_RemoveAlternativeExcessWitdhRowInSearchArea"
                               };
            return command;
        }
    }

    public ActionRibbonCommand OpenJacquardTableCommand
    {
        get
        {
            if (openJacquardTableCommand == null)
            {
                openJacquardTableCommand = new ActionRibbonCommand(OnOpenJacquardTableCommandExecute, OnOpenJacquardTableCommandCanExecute);
                ActionRibbonCommandHelper.InitOpenJacquardTableCommand(openJacquardTableCommand);
            }
            return openJacquardTableCommand;
        }
    }

    public ActionRibbonCommand SelectJacquardInPatternCommand
    {
        get
        {
            var command = new ActionRibbonCommand(OnSelectJacquardInPatternExecute, OnSelectJacquardInPatternCanExecute)
                               {
                                   LabelTranslationKey = "SymbolView_ContextMenu_SelectJacquardInPattern"
                               };
            return command;
        }
    }

    public ActionRibbonCommand SelectSegmentCommand
    {
        get
        {
            var command = new ActionRibbonCommand(OnSelectSegmentExecute, OnSelectSegmentCanExecute)
                           { 
                               LabelTranslationKey = "RasterView_ContextMenu_SelectSegment" 
                           };
             return command;
        }
    }
    
    /// <summary>
    /// Shared by the left and right create commands. The current mouse column is the insertion
    /// anchor and isRightSide chooses the side.
    /// </summary>
    private void CreateSegmentWithBusiness(ushort numberOfColorColumns, bool isRightSide)
    {
        var colorArrangementStateData = StateData as IColorArrangementStateData;
        if (colorArrangementStateData == null)
        {
            return;
        }
        // Mirrors the left command's can-execute rule: nothing can be inserted to the left of
        // column 0.
        if (!isRightSide && CurrentActionedMousePositionInStateRowColumIndex_Validated.X == 0)
        {
            return;
        }
        // The segment business object is initialised and used entirely inside the weak transaction
        // unit.
        using (new WeakTransactionUnit(TransactionId.ColorArrangement_InsertEmptySegment, TransactionGroupId))
        {
            ICASegments segments = DependencyInjectionFactory.GetInstance<ICASegments>();
            segments.Init(colorArrangementStateData.ColorArrangement);
            segments.InsertEmptySegmentAtNeedlePosition(CurrentActionedMousePositionInStateRowColumIndex_Validated.X, isRightSide, CaSegmentKind.ColorSegment, numberOfColorColumns);
        }
    }

    /// <summary>
    /// Duplicating a needle is refused at column 0 and at the last column; otherwise the base
    /// decides.
    /// </summary>
    protected override bool DuplicateNeedleCommandCanExecute(object o)
    {
        if (StateData == null || CurrentActionedMousePositionInStateRowColumIndex_Validated.X == 0 || CurrentActionedMousePositionInStateRowColumIndex_Validated.X == StateData.LastColumn.ColumnIndex)
        {
            return false;
        }
        return base.DuplicateNeedleCommandCanExecute(o);
    }

    /// <summary>
    /// Refused when either edge column is part of the selection; otherwise the base decides.
    /// </summary>
    protected override bool DuplicateNeedleSelectionCommandCanExecute(object o)
    {
        if (StateData == null || StateData.FirstColumn.IsColumnSelected || StateData.LastColumn.IsColumnSelected)
        {
            return false;
        }
        return base.DuplicateNeedleSelectionCommandCanExecute(o);
    }

    /// <summary>
    /// Refuses inserting to the left of column 0 or to the right of the last column; all other
    /// cases go to the base check.
    /// </summary>
    protected override bool InsertEmptyNeedleToCommandCanExecute(bool toLeft)
    {
        if (StateData == null)
        {
            return false;
        }
        if (toLeft && CurrentActionedMousePositionInStateRowColumIndex_Validated.X == 0)
        {
            return false;
        }
        if (toLeft == false && CurrentActionedMousePositionInStateRowColumIndex_Validated.X == StateData.LastColumn.ColumnIndex)
        {
            return false;
        }
        return base.InsertEmptyNeedleToCommandCanExecute(toLeft);
    }

    /// <summary>
    /// Returns the jacquard table item for the key under the given position, or null. Rows outside
    /// 0 to NrOfRows-1 yield null at once.
    /// </summary>
    private ITableItemJacquardViewModel? GetJacquardOfSegmentToSelect(Position<int> positionInStateCoordinates)
    {
        if (StateData == null || positionInStateCoordinates.Y < 0 || positionInStateCoordinates.Y >= StateData.NrOfRows)
        {
            return null;
        }

        ITableItemJacquardViewModel? result = null;
        var rowData = StateData.GetRowByIndex(positionInStateCoordinates.Y);
        if (rowData != null)
        {
            var jacquardNumberRowData = rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
            // The key is read without its flags, so flagged and unflagged occurrences resolve to
            // the same table entry.
            Key16 jacquardKey = jacquardNumberRowData[positionInStateCoordinates.X].UnFlaggedKey;
            if (jacquardKey.Key == Key16.Empty.Key)
            {
                //at the edge of segment the key may be zero and we should look in determined color segment for key 
                var segments = DependencyInjectionFactory.GetInstance<ICASegments>();
                segments.Init(ColorArrangementStateData!.ColorArrangement);
                // Finds the segment whose half-open range [StartPosition, StartPosition + Count)
                // contains the column.
                var segment = segments.Segments.FirstOrDefault(segment => positionInStateCoordinates.X >= segment.StartPosition && positionInStateCoordinates.X < segment.StartPosition + segment.Count);
                if (segment != null && segment.CaSegmentKind == CaSegmentKind.ColorSegment)
                {
                    // Only the first search row is consulted for the fallback key.
                    var searchRow = StateData.Rows.FirstOrDefault(rowData => rowData.IsSearchRow());
                    if (searchRow != null)
                    {
                        var searchRowJacquardRowData = searchRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                        // For a segment starting at 10 with count 4, needles 10 to 13 of the
                        // search row are scanned in order.
                        for (int needleIndex = segment.StartPosition; needleIndex < segment.StartPosition + segment.Count; needleIndex++)
                        {
                            jacquardKey = searchRowJacquardRowData[needleIndex].UnFlaggedKey;
                            // Stops at the first non-zero key; if none is found, the last key read
                            // is kept.
                            if (jacquardKey.Key != 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // Only keys present in the project's jacquard table produce a result; the matching
            // item is looked up by key equality in the table view model.
            if (jacquardKey.Key != Key16.Empty.Key && PatternProjectData.TableJacquard.ContainsKey(jacquardKey))
            {
                result = PatternProjectDataViewModel.TableJacquardViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(jacquardKey));
            }
        }

        return result;
    }

    private bool OnAddAlternativeExcessWidthRowInSearchAreaCanExecute(object obj)
    {
        // The add command is available only while no alternative excess-width row exists, so at
        // most one is added this way.
        return HasAlternativeExcessWidthRowInSearchArea == false;
    }

    /// <summary>
    /// Builds the new row detached from the state and inserts it only at the end, so the
    /// transaction covers just the insert.
    /// </summary>
    private void OnAddAlternativeExcessWidthRowInSearchAreaExecute()
    {
        if (StateData is IColorArrangementStateData stateData)
        {
            ICASegments caSegments = DependencyInjectionFactory.GetInstance<ICASegments>();
            caSegments.Init(stateData.ColorArrangement);
            // The per-needle flags read below mark which needles belong to complete color columns.
            var completeColorColumnInfos = caSegments.GetCompleteColorColumnInfos();
                
            var newRow = stateData.CreateUnattachedRow();
            var symbolIdRowData = newRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
            // Every needle defaults to Hexagon before the specific symbols are set.
            symbolIdRowData.Fill(0,symbolIdRowData.Length,SymbolId.Hexagon);
            symbolIdRowData[0] = SymbolId.Square;  

            // The loop starts at 1, so needle 0 keeps Square even if it belongs to a complete
            // color column.
            for (int needleIndex=1;needleIndex<symbolIdRowData.Length;needleIndex++)
            {
                if (completeColorColumnInfos[needleIndex])
                {
                    symbolIdRowData[needleIndex] = SymbolId.FirstSymbol;
                }
            }
            newRow.Set(NeedleDataKind.SymbolId,symbolIdRowData);
                
                  
            var needleActionFrontRowData = newRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            // Both needle beds are set to Not across the whole row.
            needleActionFrontRowData.Fill(0,needleActionFrontRowData.Length,NeedleActionId.Not);
            newRow.Set(NeedleDataKind.NeedleActionFront,needleActionFrontRowData); 
            
            
            var needleActionRearRowData = newRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            needleActionRearRowData.Fill(0,needleActionRearRowData.Length,NeedleActionId.Not);
            newRow.Set(NeedleDataKind.NeedleActionRear,needleActionRearRowData); 

                

            using (new TransactionUnit(TransactionId.ColorArrangement_AddAlternativeExcessWitdhRow, true, TransactionGroupId))
            {
                // Index 0 places the new row first among the rows.
                stateData.InsertRows(0, new [] {newRow},false);
            }
        }
    }

    private void OnCreateNewSegmentOnLeftSideExecuted(ushort parameter)
    {
        CreateSegmentWithBusiness(parameter, false);
    }

    private bool OnCreateNewSegmentOnLeftSideCanExecuted(ushort column)
    {
        // Matches the guard in CreateSegmentWithBusiness, which also refuses left insertion at
        // column 0.
        return CurrentActionedMousePositionInStateRowColumIndex_Validated.X != 0;
    }

    private void OnCreateNewSegmentOnRightSideExecuted(ushort parameter)
    {
        CreateSegmentWithBusiness(parameter, true);
    }

    private bool OnCreateNewSegmentOnRightSideCanExecuted(ushort parameter)
    {
        if (StateData == null)
        {
            return false;
        }
        // Right-side creation is disabled on the last column.
        return CurrentActionedMousePositionInStateRowColumIndex_Validated.X != StateData.LastColumn.ColumnIndex;
    }

    private bool OnDeleteSegmentCanExecute(object obj)
    {
        if (StateData == null)
        {
            return false;
        }
        // A segment cannot be deleted from the first or last column.
        return CurrentActionedMousePositionInStateRowColumIndex_Validated.X != 0 && CurrentActionedMousePositionInStateRowColumIndex_Validated.X != StateData.LastColumn.ColumnIndex;
    }

    private void OnDeleteSegmentExecute()
    {
        var colorArrangementStateData = StateData as IColorArrangementStateData;
        if (colorArrangementStateData == null)
        {
            return;
        }
        using (new WeakTransactionUnit(TransactionId.ColorArrangement_RemoveSegment, TransactionGroupId))
        {
            ICASegments segments = DependencyInjectionFactory.GetInstance<ICASegments>();
            segments.Init(colorArrangementStateData.ColorArrangement);
            // The segment removed is the one at the current mouse column.
            segments.RemoveSegmentAtNeedlePosition(CurrentActionedMousePositionInStateRowColumIndex_Validated.X);
        }
    }

    private bool OnDuplicateSegmentCanExecute(object obj)
    {
        if (StateData == null)
        {
            return false;
        }
        // Duplication is disabled only on the last column; column 0 is allowed.
        return CurrentActionedMousePositionInStateRowColumIndex_Validated.X != StateData.LastColumn.ColumnIndex;
    }

    private void OnDuplicateSegmentExecute()
    {
        var colorArrangementStateData = StateData as IColorArrangementStateData;
        if (colorArrangementStateData == null)
        {
            return;
        }
        using (new WeakTransactionUnit(TransactionId.ColorArrangement_DuplicateSegment, TransactionGroupId))
        {
            ICASegments segments = DependencyInjectionFactory.GetInstance<ICASegments>();
            segments.Init(colorArrangementStateData.ColorArrangement);
            segments.DuplicateSegmentAtNeedlePosition(CurrentActionedMousePositionInStateRowColumIndex_Validated.X, true);
        } 
    }

    private void OnMirrorNeedleBedSideCommandExecute()
    {
        // Mirroring requires color-arrangement data; a null arrangement is passed on unchecked.
        ICAMirroring mirroringBusiness = DependencyInjectionFactory.GetInstance<ICAMirroring>();
        using (new TransactionUnit(TransactionId.ColorArrangement_MirrorNeedleBedSide_Changed, true,TransactionGroupId))
        {
            mirroringBusiness.MirrorNeedleBedSide(ColorArrangeElementData!);
        }
    }

    private void OnMirrorOnVerticalAxisCommandExecute()
    {
        ICAMirroring mirroringBusiness = DependencyInjectionFactory.GetInstance<ICAMirroring>();
        using (new TransactionUnit(TransactionId.ColorArrangement_MirrorOnVerticalAxis_Changed, true, TransactionGroupId))
        {
            mirroringBusiness.MirrorOverVerticalAxis(ColorArrangeElementData!);
        }
    }

    private bool OnOpenJacquardTableCommandCanExecute(object? obj)
    {
        // Always executable. When no jacquard is found, null is passed to the helper.
        return true;
    }

    private void OnOpenJacquardTableCommandExecute()
    {
        var jacquardToSelect = GetJacquardOfSegmentToSelect(CurrentActionedMousePositionInStateRowColumIndex_Validated);
        // Opens the jacquard table and passes along the item found under the mouse, which may be
        // null.
        JacquardHelper.OpenJacquardTableAndSelectItem(this, jacquardToSelect);
    }

    private bool OnRemoveAlternativeExcessWitdhRowInSearchAreaCanExecute(object obj)
    {
        return HasAlternativeExcessWidthRowInSearchArea;
    }

    private void OnRemoveAlternativeExcessWitdhRowInSearchAreaExecute()
    {
        // Only the first alternative excess-width row is removed, even if there are several.
        var alternativeExcessRow = StateData!.Rows.FirstOrDefault(row => row.IsAlternativeExcessWidthRow());
        if (alternativeExcessRow != null)
        {
            using (new TransactionUnit(TransactionId.ColorArrangement_RemoveAlternativeExcessWitdhRow, true,TransactionGroupId))
            {
                StateData.RemoveRow(alternativeExcessRow);
            }
        }
    }

    private bool OnSelectJacquardInPatternCanExecute(object? obj)
    {
        // Runs the full key lookup, including the segment search-row scan, every time the command
        // state is queried.
        return GetJacquardOfSegmentToSelect(CurrentActionedMousePositionInStateRowColumIndex_Validated) != null;
    }
    /// <summary>
    /// Selects the jacquard found under the mouse in the collected pattern states. If selection
    /// succeeds, it centers the view showing that jacquard on its first selected needle.
    /// </summary>
    private void OnSelectJacquardInPatternExecute()
    {
        var projectWiseHelper = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();

        var jacquardToSelect = GetJacquardOfSegmentToSelect(CurrentActionedMousePositionInStateRowColumIndex_Validated);
        if (jacquardToSelect == null)
        {
            return;
        }

        // Collects every open view that exposes state data, so that a state can later be mapped
        // back to its view.
        var determinedStates = ((DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetAllViews()).OfType<IDocumentWindowStateDataViewModelBase>()).ToArray();
        var states = determinedStates.Where(view => view.StateData != null && (false /* view.StateData.StateKind == StateKind.CreateJacquard (other version) */ || false /* view.StateData.StateKind == StateKind.SelectJacquardInPattern (other version) */)).Select(view => view.StateData).ToArray();
        bool result;
        // Only the selection call runs inside the transaction; the centering afterwards does not.
        using (new TransactionUnit(TransactionId.PD_SelectJacquardInPattern))
        {
            result = projectWiseHelper.SelectJacquardInPattern(jacquardToSelect.Key, states);
        }
        if (result)
        {
            // Picks the first state whose usage information reports the jacquard key in use. Its
            // view is used only if it is a drawing view.
            var selectedState = states.FirstOrDefault(state => state.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacquardToSelect.Key));
            var selectedView = determinedStates.FirstOrDefault(view => view.StateData == selectedState) as IDocumentWindowDrawingViewViewModelBase;
            if (selectedView != null)
            {
                // Finds the first row whose selection data contains a Selection occurrence.
                var rowSelected = selectedView.StateData?.Rows.FirstOrDefault(row => row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Contains(SelectionKind.Selection));
                if (rowSelected != null)
                {
                    var selectionRowData = rowSelected.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                    int firstSelectedNeedleIndex = -1;
                    // Finds the lowest needle index with the Selection bit set; it stays -1 if
                    // there is none.
                    for (int index = 0; index < selectionRowData.Length; index++)
                    {
                        if ((selectionRowData[index] & SelectionKind.Selection) == SelectionKind.Selection)
                        {
                            firstSelectedNeedleIndex = index;
                            break;
                        }
                    }
                    // Centers only when the index is within the view's needle count.
                    if (firstSelectedNeedleIndex >= 0 && firstSelectedNeedleIndex < selectedView.StateData!.NrOfNeedles)
                    {
                        selectedView.CenterView(firstSelectedNeedleIndex, rowSelected.RowId);
                    }
                }
            }
        }
    }

    private bool OnSelectSegmentCanExecute(object o)
    {
        if (ColorArrangementStateData == null)
        {
            return false;
        }

        Position<int> curPos = CurrentActionedMousePositionInStateRowColumIndex_Validated;
        ICASegments caSegments = DependencyInjectionFactory.GetInstance<ICASegments>();
        caSegments.Init(ColorArrangementStateData.ColorArrangement);
        // True when the mouse column lies in [start, start + count) of any segment. For example, a
        // segment at 10 with count 4 covers columns 10 to 13.
        return caSegments.Segments.FirstOrDefault(segment => curPos.X >= segment.StartPosition && curPos.X < (segment.StartPosition + segment.Count)) != null;
    }

    private void OnSelectSegmentExecute()
    {
        IRasterImage? nd = RasterImage;
        // Does nothing unless the raster image exists and has a filter; the selection is made
        // through that filter at the mouse position.
        if (nd?.Filter != null)
        {
            var caSegments = DependencyInjectionFactory.GetInstance<IStateSelection>();
            caSegments.SelectSegmentOfPosition(nd.Filter, CurrentActionedMousePositionInStateRowColumIndex_Validated, true, TransactionGroupId);
        }
    }

    #endregion
}
