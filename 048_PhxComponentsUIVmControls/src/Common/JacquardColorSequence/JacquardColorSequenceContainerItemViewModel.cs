/*
 * Presents one colour entry of a jacquard colour sequence by wrapping an IJacquardColorItemRef
 * together with its table entry (CurrentItem) and the parent JacquardColorSequenceViewModel. The
 * constructor subscribes to change events of the entry and of the colour item, builds two
 * stitch-length list views, initialises the jacquard business service from the table's presenter
 * and reads the module stitch-length keys. Colour changes, stitch-length edits and removals run
 * inside named transactions and are passed on to the business service, while model change events
 * come back as property notifications for the bindings. The stitch-length keys shown depend on the
 * usage mode, and in FromKe mode they come from two cached fields that are cleared and read again
 * whenever the entry changes. Cleanup detaches the three handlers the constructor attaches.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.Tables.Jacquard;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Data;

namespace Phx.Components.UI.VmControls.Common.JacquardColorSequence;

public class JacquardColorSequenceContainerItemViewModel : BindingBase, ICleanup, IDataGridDragDropItem
{
    private ExpandDirection dragDirection;
    private bool isDragOver;
    private bool isRelief;
    private bool isPopupOpen;
    /// <summary>
    /// Cached stitch-length keys read from the knitting module, shown only while the usage is
    /// FromKe. Key16.Empty means no key was found. UpdateStitchLengthKeysFromModule leaves them
    /// untouched on its early returns, so callers clear them before reading again.
    /// </summary>
    private Key16 stitchLengthFrontKeyFromModule = Key16.Empty;
    private Key16 stitchLengthRearKeyFromModule = Key16.Empty;

    public ICreateDesignJacquard JacquardBusiness { get; set; }

    public bool CanDrag => true;

    public bool CanDrop => true;

    public bool IsPopupOpen
    {
        get => isPopupOpen;
        set
        {
            if (IsPopupOpen == value)
                return;
            isPopupOpen = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Colour selection is offered in every mode except SecondColorSequence.
    /// </summary>
    public bool CanUseColorSelection => MainViewModel.WorkMode != JacquardColorSequenceControlMode.SecondColorSequence;

    /// <summary>
    /// Each read asks the parent for a selection view model, preselects this entry's current colour
    /// and subscribes OnColorSelectionChanged, so a pick in the popup recolours this entry.
    /// </summary>
    public ColorSelectionViewModel ColorSelection
    {
        get
        {
            ColorSelectionViewModel colorSelection = MainViewModel.RequestColorSelection();
            colorSelection.SelectedKey = JacquardColorItemRef.ColorKey;
            colorSelection.SelectedColorChanged += OnColorSelectionChanged;
            return colorSelection;
        }
    }

    public ITableItemRefJacquard CurrentItem { get; }

    public ExpandDirection DragDirection
    {
        get => dragDirection;
        set
        {
            if (dragDirection == value)
                return;
            dragDirection = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// True only when the parent has a ColorsOutOfSelection list and it contains this entry's
    /// colour key. The value is computed on each read, and UpdateColorsOutOfSelection raises its
    /// notification.
    /// </summary>
    public bool IsColorsOutOfSelection => MainViewModel.ColorsOutOfSelection != null && MainViewModel.ColorsOutOfSelection.Contains(JacquardColorItemRef.ColorKey);

    public bool IsDragOver
    {
        get => isDragOver;
        set
        {
            if (isDragOver == value)
                return;
            isDragOver = value;
            OnAutoPropertyChanged();
        }
    }

    public bool IsRelief
    {
        get => isRelief;
        set
        {
            if (IsRelief == value)
                return;
            isRelief = value;
            OnAutoPropertyChanged();
        }
    }

    public JacquardColorSequenceViewModel MainViewModel { get; }

    public ActionCommand RemoveColorSequenceItemCommand { get; }

    public IJacquardColorItemRef JacquardColorItemRef { get; }

    public JacquardColorSequenceContainerItemViewModel(
        JacquardColorSequenceViewModel mainViewModel,
        ITableItemRefJacquard tableItemRefJacquard,
        IJacquardColorItemRef jacquardColorItemRef)
    {
        MainViewModel = mainViewModel;
        CurrentItem = tableItemRefJacquard;
        // These subscriptions and the one on JacquardColorItemRef are the ones Cleanup removes.
        CurrentItem.TableItemChanged += OnCurrentItemTableItemChanged;
        CurrentItem.ItemsCollectionChanged += OnCurrentItemItemsCollectionChanged;
        JacquardColorItemRef = jacquardColorItemRef;
        JacquardColorItemRef.Changed += OnJacquardColorViewModelChanged;
        // Two separate views are created, so the front and rear selectors each track their own
        // current item, and each view includes an empty entry for "no stitch length".
        RearStitchLengthView = ((ITableRefParameterBaseViewModel<ITableRefStitchLength, ITableItemRefStitchLength, ITableItemStitchLengthViewModel, ITableItemRefNodeStitchLength, ITableItemNodeStitchLengthViewModel>)MainViewModel.PatternProjectViewModel.TableStitchLengthViewModel).CreateListCollectionViewWithEmptyItem();
        FrontStitchLengthView = ((ITableRefParameterBaseViewModel<ITableRefStitchLength, ITableItemRefStitchLength, ITableItemStitchLengthViewModel, ITableItemRefNodeStitchLength, ITableItemNodeStitchLengthViewModel>)MainViewModel.PatternProjectViewModel.TableStitchLengthViewModel).CreateListCollectionViewWithEmptyItem();
        JacquardBusiness = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
        // Project data supplies the design state of the first single pattern across all orders, or
        // null when it has no pattern collection or no patterns. Element data supplies its own
        // state data. Any other presenter, or a table that is not ITableRefJacquard, leaves Init
        // uncalled.
        if (tableItemRefJacquard.Table is ITableRefJacquard table)
        {
            switch (table.Presenter)
            {
                case IPatternProjectData presenter:
                    JacquardBusiness.Init(presenter.PatternCollection?.Orders.SelectMany(a => a.SinglePatterns).Select(a => a.DesignState).FirstOrDefault());
                    break;
                case IPatternElementData presenter:
                    JacquardBusiness.Init(presenter.StateData);
                    break;
            }
        }
        // Must run after CurrentItem and MainViewModel are assigned, because it reads both without
        // a null check.
        UpdateStitchLengthKeysFromModule();
        RemoveColorSequenceItemCommand = new ActionCommand(OnRemoveColorSequenceItemCommandExeucte, OnRemoveColorSequenceItemCommandCanExeucte, true);
    }

    /// <summary>
    /// Before the first manual edit switches the usage to UserDefined, this writes the values that
    /// were in effect into every entry of the first sequence. Without it the other entries would
    /// show their stale stored keys once the getter stops returning the empty or module values.
    /// UserDefined and a missing item are left untouched.
    /// </summary>
    private void InitUserDefinedStitchLength(JacquardUseOfStitchLength stitchLengthUsage)
    {
        // The sequence comes from the parent's CurrentItem2, not from this item's CurrentItem.
        IEnumerable<IJacquardColorItemRef> seqItems = MainViewModel.CurrentItem2?.ColorSequence1Items;
        if (seqItems == null || stitchLengthUsage == JacquardUseOfStitchLength.UserDefined)
            return;
        switch (stitchLengthUsage)
        {
            case JacquardUseOfStitchLength.FromPattern:
                foreach (IJacquardColorItemRef jacquardItem in seqItems)
                {
                    jacquardItem.StitchLengthFrontKey = Key16.Empty;
                    jacquardItem.StitchLengthRearKey = Key16.Empty;
                }
                break;
            case JacquardUseOfStitchLength.FromKe:
                foreach (IJacquardColorItemRef jacquardItem in seqItems)
                {
                    jacquardItem.StitchLengthFrontKey = stitchLengthFrontKeyFromModule;
                    jacquardItem.StitchLengthRearKey = stitchLengthRearKeyFromModule;
                }
                break;
        }
    }

    private void OnColorSelectionChanged(object sender, EventArgs<Key16> eventArgs)
    {
        // Picking the colour the entry already has does nothing, and the popup stays open.
        if (JacquardColorItemRef.ColorKey.Key == eventArgs.Argument.Key)
            return;
        // The old key is kept because the business service needs it to find pattern places that
        // still use the previous colour, and sub-items need it to find the matching main-entry
        // colour.
        Key16 oldColorKey = JacquardColorItemRef.ColorKey;
        TransactionManagerHelper.UseTransaction(TransactionId.Table_Jacquard_ColorSequence_ColorKey_Changed, (Action)(() =>
        {
            JacquardColorItemRef.ColorKey = eventArgs.Argument;
            // Without a table only the colour item itself is changed, and no pattern update
            // follows.
            if (((ITableItemRefBase)CurrentItem)?.Table == null)
                return;
            // A sub-item's change is mirrored onto the table entry addressed by MainIndex with
            // sub-index 0. That entry's colour item is found by the old key, recoloured, and the
            // pattern is updated for it. If no colour there matches, the loop stops after changing
            // only this item.
            if (CurrentItem.IsSubItem)
            {
                if (!(((ITableItemRefBase)CurrentItem).Table is ITableRefJacquard table2))
                    return;
                ITableItemRefJacquard entry = table2[((ITableItemRefBase)CurrentItem).Key.CreateJacquardKey(CurrentItem.MainIndex, 0)];
                IJacquardColorItemRef jacquardColorItem = ((IEnumerable<IJacquardColorItemRef>)entry.ColorSequence1Items).FirstOrDefault(a => a.ColorKey.Key == oldColorKey.Key);
                if (jacquardColorItem == null)
                    return;
                jacquardColorItem.ColorKey = eventArgs.Argument;
                JacquardBusiness.UpdateJacquardColorItemsInPattern(entry, jacquardColorItem, oldColorKey);
                JacquardBusiness.UpdateJacquard(entry, default(TableItemRefJacquardProperties) /* TableItemRefJacquardProperties.ColorSequence (other version) */);
            }
            else
            {
                JacquardBusiness.UpdateJacquardColorItemsInPattern(CurrentItem, JacquardColorItemRef, oldColorKey);
                JacquardBusiness.UpdateJacquard(CurrentItem, default(TableItemRefJacquardProperties) /* TableItemRefJacquardProperties.ColorSequence (other version) */);
            }
        }));
        // The popup closes after any differing pick, including when the transaction body returned
        // early.
        IsPopupOpen = false;
    }

    /// <summary>
    /// Entries added or removed can change the colour count and so the matching tile. The module
    /// keys are only recomputed while FromKe is active.
    /// </summary>
    private void OnCurrentItemItemsCollectionChanged(
        object sender,
        EventArgs<JacquardColorItemsCollectionChangeType, IJacquardColorItemRef> eventArgs)
    {
        // A null CurrentItem also fails this comparison, so the handler returns.
        if (CurrentItem?.StitchLengthUsage != JacquardUseOfStitchLength.FromKe)
            return;
        stitchLengthFrontKeyFromModule = Key16.Empty;
        stitchLengthRearKeyFromModule = Key16.Empty;
        UpdateStitchLengthKeysFromModule();
        OnPropertyChanged(() => StitchLengthFrontKey);
        OnPropertyChanged(() => StitchLengthRearKey);
    }

    /// <summary>
    /// Only property changes that can move the module source trigger a reread. All other properties
    /// are ignored.
    /// </summary>
    private void OnCurrentItemTableItemChanged(object sender, EventArgs<TableItemRefJacquardProperties> e)
    {
        if (CurrentItem == null)
            return;
        switch (e.Argument)
        {
            // case TableItemRefJacquardProperties.DataOrigin: (other version)
            case TableItemRefJacquardProperties.StitchLengthUsage:
            // case TableItemRefJacquardProperties.ModuleStateGuid: (other version)
            case TableItemRefJacquardProperties.JacquardKnittingElement:
            // case TableItemRefJacquardProperties.RegionizedModuleStateGuid: (other version)
                // Any change to the data origin, usage, module state or knitting element can point
                // at other module data, so the keys are reset and read again.
                stitchLengthFrontKeyFromModule = Key16.Empty;
                stitchLengthRearKeyFromModule = Key16.Empty;
                UpdateStitchLengthKeysFromModule();
                OnPropertyChanged(() => StitchLengthFrontKey);
                OnPropertyChanged(() => StitchLengthRearKey);
                break;
        }
    }

    private void OnJacquardColorViewModelChanged(
        object sender,
        EventArgs<JacquardColorItemRefProperties> e)
    {
        // Maps each model property to the view-model properties that depend on it.
        // JacquardColorItemRef itself is notified after every change, including properties not
        // listed here.
        JacquardColorItemRefProperties argument = e.Argument;
        switch (argument)
        {
            case JacquardColorItemRefProperties.ColorKey:
                OnPropertyChanged(() => ColorItemViewModel);
                break;
            case JacquardColorItemRefProperties.StitchLengthFrontKey:
                OnPropertyChanged(() => SelectedStitchLengthFrontItem);
                OnPropertyChanged(() => StitchLengthFrontKey);
                break;
            case JacquardColorItemRefProperties.StitchLengthRearKey:
                OnPropertyChanged(() => SelectedStitchLengthRearItem);
                OnPropertyChanged(() => StitchLengthRearKey);
                break;
            case JacquardColorItemRefProperties.SortIndexSequence1:
                OnPropertyChanged(() => SortIndexSequence1);
                if (false /* MainViewModel.WorkMode == JacquardColorSequenceControlMode.PalloniCodeMap (other version) */)
                    MainViewModel.UpdateColorSequence();
                // In SecondColorSequence mode the first sort index affects the rebuilt sequence
                // only when a relief colour index is set, that is, zero or greater.
                if (MainViewModel.CurrentItem2?.IndexOfReliefColor >= 0 && MainViewModel.WorkMode == JacquardColorSequenceControlMode.SecondColorSequence)
                    MainViewModel.UpdateColorSequence();
                break;
            case JacquardColorItemRefProperties.SortIndexSequence2:
                OnPropertyChanged(() => SortIndexSequence2);
                if (MainViewModel.WorkMode == JacquardColorSequenceControlMode.SecondColorSequence)
                    MainViewModel.UpdateColorSequence();
                break;
            case JacquardColorItemRefProperties.IsColorAddedByUser:
                OnPropertyChanged(() => IsColorAddedByUser);
                break;
        }
        OnPropertyChanged(() => JacquardColorItemRef);
    }

    /// <summary>
    /// Delegates to the parent's static rule on whether this entry may be removed.
    /// </summary>
    private bool OnRemoveColorSequenceItemCommandCanExeucte(object item) => JacquardColorSequenceViewModel.CanRemoveColorSequence(this);

    private void OnRemoveColorSequenceItemCommandExeucte()
    {
        if (CurrentItem == null)
            return;
        // With a table, the removal is first tried on a clone and validated. Without one, the
        // entry is only dropped from the parent, with no check and no transaction.
        if (((ITableItemRefBase)CurrentItem).Table != null)
        {
            // The clone lets the error state be computed without touching the real entry. On an
            // error the translated message is shown and nothing changes.
            ITableItemRefJacquard previewItem = CurrentItem.PhxClone();
            previewItem.RemoveJacquardColorItem(((IEnumerable<IJacquardColorItemRef>)previewItem.ColorSequence1Items).FirstOrDefault(a => a.ColorKey.Key == this.JacquardColorItemRef.ColorKey.Key));
            JacquardErrorState errState = previewItem.GetErrorState(MainViewModel.PatternProjectViewModel);
            if (errState != JacquardErrorState.NoError)
            {
                PhxMessageBox.Show(errState.GetErrorStateText(Translation, MainViewModel.JacquardBusiness), Translation["JacquardTable_MessageBoxCaption_ChangeNotPossible"].ToString());
                return;
            }
            TransactionManagerHelper.UseTransaction(TransactionId.Table_Jacquard_ColorSequence_Color_Removed, (Action)(() =>
            {
                // A sub-item removal applies to the matching colour, by key, in the table entry
                // addressed by MainIndex and sub-index 0, as in the colour change. Otherwise the
                // parent removes this item, and the business service refreshes the entry.
                if (CurrentItem.IsSubItem)
                {
                    if (!(((ITableItemRefBase)CurrentItem).Table is ITableRefJacquard table2))
                        return;
                    ITableItemRefJacquard entry = table2[((ITableItemRefBase)CurrentItem).Key.CreateJacquardKey(CurrentItem.MainIndex, 0)];
                    IJacquardColorItemRef jacquardColorItem = ((IEnumerable<IJacquardColorItemRef>)entry.ColorSequence1Items).FirstOrDefault(a => a.ColorKey.Key == this.JacquardColorItemRef.ColorKey.Key);
                    if (jacquardColorItem == null)
                        return;
                    entry.RemoveJacquardColorItem(jacquardColorItem);
                    JacquardBusiness.UpdateJacquard(entry, default(TableItemRefJacquardProperties) /* TableItemRefJacquardProperties.ColorSequence (other version) */);
                }
                else
                {
                    MainViewModel.RemoveColorSequence(this);
                    JacquardBusiness.UpdateJacquard(CurrentItem, default(TableItemRefJacquardProperties) /* TableItemRefJacquardProperties.ColorSequence (other version) */);
                }
            }));
        }
        else
            MainViewModel.RemoveColorSequence(this);
    }

    /// <summary>
    /// Should be called before the item is discarded, because the model objects' events otherwise
    /// keep referencing this view model.
    /// </summary>
    public void Cleanup()
    {
        CurrentItem.TableItemChanged -= OnCurrentItemTableItemChanged;
        CurrentItem.ItemsCollectionChanged -= OnCurrentItemItemsCollectionChanged;
        JacquardColorItemRef.Changed -= OnJacquardColorViewModelChanged;
    }

    /// <summary>
    /// Although CanDrag and CanDrop are true, this check rejects every candidate, so nothing can be
    /// dropped onto this item through it.
    /// </summary>
    public bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem) => false;

    public void ResetDragDrop()
    {
        // Down is the resting direction restored when the drag ends.
        IsDragOver = false;
        DragDirection = ExpandDirection.Down;
    }

    public void SetDragDrop(ExpandDirection expandDirection)
    {
        IsDragOver = true;
        DragDirection = expandDirection;
    }

    /// <summary>
    /// Raises the notification only, so bindings read the value again against the parent's current
    /// list.
    /// </summary>
    public void UpdateColorsOutOfSelection() => OnPropertyChanged(() => IsColorsOutOfSelection);

    /// <summary>
    /// Looks up the colour table item by key equality, and returns null when the key is not in the
    /// table.
    /// </summary>
    public ITableItemColorViewModel ColorItemViewModel => MainViewModel.ColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(JacquardColorItemRef.ColorKey));

    /// <summary>
    /// Uses the displayed key, so the selected item follows the usage mode rather than the stored
    /// key.
    /// </summary>
    public ITableItemStitchLengthViewModel SelectedStitchLengthRearItem => MainViewModel.PatternProjectViewModel.TableStitchLengthViewModel.Items.FirstOrDefault(itm => ((ITableItemRefBaseViewModel)itm).Key.Equals(StitchLengthRearKey));

    public ITableItemStitchLengthViewModel SelectedStitchLengthFrontItem => MainViewModel.PatternProjectViewModel.TableStitchLengthViewModel.Items.FirstOrDefault(itm => ((ITableItemRefBaseViewModel)itm).Key.Equals(StitchLengthFrontKey));

    public bool IsColorAddedByUser
    {
        get => JacquardColorItemRef.IsColorAddedByUser;
        set
        {
            if (IsColorAddedByUser == value)
                return;
            JacquardColorItemRef.IsColorAddedByUser = value;
            OnAutoPropertyChanged();
        }
    }

    public Key16 StitchLengthFrontKey
    {
        // The usage mode decides the source. FromPattern always shows empty, FromKe
        // shows the key read from the module, and only UserDefined shows the entry's own stored
        // key.
        get
        {
            if (MainViewModel.CurrentItem2 != null && MainViewModel.CurrentItem2.StitchLengthUsage == JacquardUseOfStitchLength.FromPattern)
                return Key16.Empty;
            if (MainViewModel.CurrentItem2 != null && MainViewModel.CurrentItem2.StitchLengthUsage == JacquardUseOfStitchLength.FromKe)
                return stitchLengthFrontKeyFromModule;
            return JacquardColorItemRef.StitchLengthFrontKey;
        }
        set
        {
            // Compared against the displayed value. In FromKe mode, picking the module key again
            // is a no-op. Example: the usage is FromKe, the module front key is K and the user
            // picks M. The transaction copies the module keys into every first-sequence entry,
            // switches to UserDefined, then stores M in this entry.
            if (StitchLengthFrontKey.Key == value.Key)
                return;
            TransactionManagerHelper.UseTransaction(TransactionId.Table_Jacquard_ColorSequence_StitchLengthFrontKey_Changed, (Action)(() =>
            {
                // The copy must happen before the switch, because InitUserDefinedStitchLength acts
                // on the usage passed in and does nothing for UserDefined.
                if (MainViewModel.CurrentItem2 != null && MainViewModel.CurrentItem2.StitchLengthUsage != JacquardUseOfStitchLength.UserDefined)
                {
                    InitUserDefinedStitchLength(MainViewModel.CurrentItem2.StitchLengthUsage);
                    MainViewModel.CurrentItem2.StitchLengthUsage = JacquardUseOfStitchLength.UserDefined;
                }
                JacquardColorItemRef.StitchLengthFrontKey = value;
            }));
            // Raised outside the transaction, after the getter already reflects UserDefined and
            // the new key.
            OnAutoPropertyChanged();
        }
    }

    public Key16 StitchLengthRearKey
    {
        get
        {
            if (MainViewModel.CurrentItem2 != null && MainViewModel.CurrentItem2.StitchLengthUsage == JacquardUseOfStitchLength.FromPattern)
                return Key16.Empty;
            if (MainViewModel.CurrentItem2 != null && MainViewModel.CurrentItem2.StitchLengthUsage == JacquardUseOfStitchLength.FromKe)
                return stitchLengthRearKeyFromModule;
            return JacquardColorItemRef.StitchLengthRearKey;
        }
        set
        {
            // Like the front setter, this compares the displayed key, so the mode decides what
            // counts as unchanged.
            if (StitchLengthRearKey.Key == value.Key)
                return;
            TransactionManagerHelper.UseTransaction(TransactionId.Table_Jacquard_ColorSequence_StitchLengthRearKey_Changed, (Action)(() =>
            {
                // Same order as the front setter: spread the current values first, then switch to
                // UserDefined, all in one undoable step.
                if (MainViewModel.CurrentItem2 != null && MainViewModel.CurrentItem2.StitchLengthUsage != JacquardUseOfStitchLength.UserDefined)
                {
                    InitUserDefinedStitchLength(MainViewModel.CurrentItem2.StitchLengthUsage);
                    MainViewModel.CurrentItem2.StitchLengthUsage = JacquardUseOfStitchLength.UserDefined;
                }
                JacquardColorItemRef.StitchLengthRearKey = value;
            }));
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Also selects the technic row whose stitch lengths UpdateStitchLengthKeysFromModule reads.
    /// </summary>
    public int SortIndexSequence1
    {
        get => JacquardColorItemRef.SortIndexSequence1;
        set
        {
            if (SortIndexSequence1 == value)
                return;
            JacquardColorItemRef.SortIndexSequence1 = value;
            OnAutoPropertyChanged();
        }
    }

    public int SortIndexSequence2
    {
        get => JacquardColorItemRef.SortIndexSequence2;
        set
        {
            if (SortIndexSequence2 == value)
                return;
            JacquardColorItemRef.SortIndexSequence2 = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Set once in the constructor, and bound by the rear and front stitch-length selectors.
    /// </summary>
    public ListCollectionView RearStitchLengthView { get; private set; }

    public ListCollectionView FrontStitchLengthView { get; private set; }

    private void UpdateStitchLengthKeysFromModule()
    {
        // Works only in FromKe mode. Every early return leaves the cached keys as they were.
        if (CurrentItem.StitchLengthUsage != JacquardUseOfStitchLength.FromKe)
            return;
        IPatternProjectData patternProjectData = this.MainViewModel.PatternProjectViewModel.PatternProjectData;
        IRegionizedModuleData regionizedModule = null;
        // The module comes from the knitting element's view model. It is null when there is no
        // project data, when the element's view model is not a module view model, or when it has
        // no regionized module.
        if (patternProjectData != null)
            regionizedModule = (this.MainViewModel.PatternProjectViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(CurrentItem.JacquardKnittingElement) as IModuleViewModelBase)?.ActiveRegionizedModuleViewModel.RegionizedModule;
        if (regionizedModule == null)
            return;
        // Scans the tiles over all rows, 0 to NrOfRows - 1, and takes the first one whose colour
        // count equals the number of colours in the first sequence and whose picture side equals
        // the entry's. Tiles with no picture side are skipped. Example: an entry with 3 colours on
        // the front side matches the first tile with ColorCount 3 and the front picture side.
        KeTile keTile = regionizedModule.GetTilesOfKe(0, regionizedModule.StateData.NrOfRows - 1).ToList().FirstOrDefault(entry =>
        {
            if (entry.AttribValues != null && entry.AttribValues.ColorCount == CurrentItem.ColorSequence1Items.ToArray().Length && entry.AttribValues.JacquardPictureSide.HasValue)
                return entry.AttribValues.JacquardPictureSide == CurrentItem.PictureSide;
            return false;
        });
        if (keTile == null)
            return;
        // The tile's row span runs from its first to its last listed row. First throws on an empty
        // row list.
        int minRow = keTile.RowList.First().RowIndex;
        int maxRow = keTile.RowList.Last().RowIndex;
        // Takes the first design row inside that span. First throws when the span holds no design
        // row.
        IRowData rowDataItem = regionizedModule.StateData.DesignRows.Where(d => d.IsDesignRow && minRow <= d.RowIndex && d.RowIndex <= maxRow).ToList().First();
        // The technic row whose index equals this entry's first sort index supplies the keys. If
        // there is none, the cache stays empty.
        JacquardRowInfo jacquardRowInfo = keTile.GetTechnicRowsOfDesignRowFromKe(rowDataItem, regionizedModule).FirstOrDefault(a => a.index == this.SortIndexSequence1);
        if (jacquardRowInfo == null)
            return;
        INeedleDataStitchLengthIndex stitchLengthFront = jacquardRowInfo.row.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexFront);
        INeedleDataStitchLengthIndex stitchLengthRear = jacquardRowInfo.row.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexRear);
        // Reads needles FromNeedle to ToNeedle - 1. Example: FromNeedle 10 and ToNeedle 50 give
        // the 40 needles 10 to 49. The first key above the empty key wins, and it stays empty if
        // none is set.
        stitchLengthFrontKeyFromModule = stitchLengthFront.Skip(keTile.FromNeedle).Take(keTile.ToNeedle - keTile.FromNeedle).FirstOrDefault(a => a.Key > Key16.Empty.Key);
        stitchLengthRearKeyFromModule = stitchLengthRear.Skip(keTile.FromNeedle).Take(keTile.ToNeedle - keTile.FromNeedle).FirstOrDefault(a => a.Key > Key16.Empty.Key);
        // With no needle-level key, the row's front control data is used instead, and a null
        // control key gives Key16.Empty.
        if (stitchLengthFrontKeyFromModule.Key == Key16.Empty.Key)
            stitchLengthFrontKeyFromModule = jacquardRowInfo.row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key ?? Key16.Empty;
        // The rear key follows the same fallback, so it is read from control data only when the
        // needles gave none.
        if (!(stitchLengthRearKeyFromModule.Key == Key16.Empty.Key))
            return;
        stitchLengthRearKeyFromModule = jacquardRowInfo.row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key ?? Key16.Empty;
    }

    /// <summary>
    /// Re-notifies Translation, so every binding that reads translated text refreshes in the new
    /// language.
    /// </summary>
    public void ChangeLanguage() => this.OnPropertyChanged(() => this.Translation);
}
