/*
 * Base wrapper that pairs a table item view model with the UI state of its table row: selection,
 * color, sort index and three global-status flags. Derived classes supply the item color, the sort
 * index and its maximum, and can hook into InitItemViewModel. Selection and global status each
 * have public properties that raise change notifications, plus internal setters for the owning
 * table. Some of those setters change fields without any notification. ChangeColorCommand opens a
 * modal color dialog and writes the choice back to whichever IChangeableColor was passed as its
 * parameter.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using System.Linq.Expressions;
using System.Windows.Media;
using DependencyInjectionFactory = Phx.DependencyInjectionFactory;
using FrameworkContentElement = System.Windows.FrameworkContentElement;
using FrameworkElement = System.Windows.FrameworkElement;
using Color = System.Windows.Media.Color;

namespace Phx.Components.UI.VmControls.Common.Tables.Base;

/// <summary>
/// UI wrapper for <see cref="TDataTableItem"/> and <see cref="TItemViewModel"/>.
/// <br/>
/// Provides a base implementation for all derived wrapper classes like <see cref="TableItemWrapperViewModel"/> and <see cref="TableAccessoryAssignmentWrapperViewModel"/>.
/// </summary>
public abstract class TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel> : BindingBase, ICleanup, IChangeableColor
    where TDataTableItem : ITableItemRefBase
    where TItemViewModel : ITableItemRefBaseViewModel<TDataTableItem>
{
    private bool isInGlobalStatus   ;
    private bool isInGlobalStatusFront;
    private bool isInGlobalStatusRear;
    private bool isSelected;
    /// <summary>
    /// IsSelected is read-only from outside. IsSelectedInternal can be set from outside and raises
    /// a change on every set, even when the value is the same.
    /// </summary>
    private bool isSelectedInternal;

    protected abstract int GetMaxSortIndex();

    public abstract DataColor ItemColor { get; set; }

    public abstract ushort SortIndex { get; set; }

    protected abstract IEnumerable<TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel>> GetInternalItems();

    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemBaseWrapperViewModel{TDataTableItem, TItemViewModel}"/> class.
    /// </summary>
    /// <param name="itemViewModel">The item view model.</param>
    /// <param name="initItemViewModel">if set to <c>true</c> [initialize item view model].</param>
    protected TableItemBaseWrapperViewModel(TItemViewModel itemViewModel, bool initItemViewModel = true)
    {
        ItemViewModel = itemViewModel;
        // InitItemViewModel is virtual and is called here, so a derived override runs before the
        // derived constructor's own body.
        if (initItemViewModel) InitItemViewModel();
        ChangeColorCommand = new ActionCommand<IChangeableColor>(OnChangeColorCommandExecute);
    }

    #region Selection
    public bool IsSelected => isSelected;

    public bool IsSelectedInternal
    {
        get => isSelectedInternal;
        set { isSelectedInternal = value; OnAutoPropertyChanged(); }
    }

    /// <summary>
    /// Sets both flags but notifies only if isSelected was false. If it was already true, a cleared
    /// isSelectedInternal stays cleared.
    /// </summary>
    internal void SetIsSelected()
    {
        if (!isSelected)
        {
            isSelected = true;
            isSelectedInternal = true;
            OnPropertyChanged(() => IsSelected);
            OnPropertyChanged(() => IsSelectedInternal);
        }
    }
    /// <summary>
    /// Sets both flags without notification, so bound views see the change only after a later
    /// notification.
    /// </summary>
    internal void SetIsSelectedWithoutUpdate()
    {
        isSelected = true;
        isSelectedInternal = true;
    }
    internal void UnSelectWithoutUpdate()
    {
        if (isSelected)
        {
            isSelected = false;
        }

        if (isSelectedInternal)
        {
            isSelectedInternal = false;
        }
    }
    /// <summary>
    /// Clears each flag on its own and notifies only for the flags that were set.
    /// </summary>
    internal void UnSelect()
    {
        if (isSelected)
        {
            isSelected = false;
            OnPropertyChanged(() => IsSelected);
        }

        if (isSelectedInternal)
        {
            isSelectedInternal = false;
            OnPropertyChanged(() => IsSelectedInternal);
        }
    }
    #endregion Selection

    #region Change Color
    /// <summary>
    /// The dialog is resolved through dependency injection, starts on the current color and opens
    /// modally over the main window. Only OK writes the choice back, so cancelling leaves the color
    /// unchanged.
    /// </summary>
    private void OnChangeColorCommandExecute(IChangeableColor changeableColor)
    {
        IColorSelectionDialog dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
        dialog.SelectedColor = changeableColor.Color;
        dialog.DoModal(System.Windows.Application.Current.MainWindow);
        if (dialog.ExitState == DialogExitState.OK)
        {
            changeableColor.Color = dialog.SelectedColor;
        }
    }

    public ActionCommand<IChangeableColor> ChangeColorCommand { get; }
    #endregion Change Color

    /// <summary>
    /// Raises a change for Translation so that bindings re-read their localized strings.
    /// </summary>
    public virtual void ChangeLanguage() => OnPropertyChanged(() => Translation);

    /// <summary>
    /// Asks the derived class again on every read.
    /// </summary>
    public int MaxSortIndex => GetMaxSortIndex();

    /// <summary>
    /// This constructor leaves ItemViewModel null. SetNewItem fills it in later and initializes it.
    /// </summary>
    protected TableItemBaseWrapperViewModel() => ChangeColorCommand = new ActionCommand<IChangeableColor>(OnChangeColorCommandExecute);

    #region Color
    public string ColorInHex
    {
        get => ItemColor.ToHex();
        set
        {
            // An equal hex string changes nothing. Otherwise a new DataColor is built from the
            // string and assigned through the abstract ItemColor.
            if (ColorInHex != value)
            {
                DataColor dataColor = new(value);
                ItemColor = dataColor;
            }
        }
    }

    public Color Color
    {
        // A null ItemColor reads as Transparent.
        get => ItemColor == null ? Colors.Transparent : ItemColor.Color;
        set
        {
            if (ItemColor.Color != value)
            {
                ItemColor = new DataColor(value);
            }
        }
    }
    #endregion Color

    public virtual bool IsInGlobalStatus
    {
        get => isInGlobalStatus;
        set
        {
            // The public setters notify only on a real change, while the internal Set methods
            // below always notify.
            if (IsInGlobalStatus != value)
            {
                isInGlobalStatus = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public virtual bool IsInGlobalStatusFront
    {
        get => isInGlobalStatusFront;
        set
        {
            if (IsInGlobalStatusFront != value)
            {
                isInGlobalStatusFront = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public virtual bool IsInGlobalStatusRear
    {
        get => isInGlobalStatusRear;
        set
        {
            if (IsInGlobalStatusRear != value)
            {
                isInGlobalStatusRear = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public TItemViewModel ItemViewModel{ get; private set; }

    /// <summary>
    /// The row may go when the table's unused entries are removed: its item is not used (as the
    /// table base with single-pattern rows removes the unused entries).
    /// </summary>
    public bool CanBeRemovedFromDataTable => !ItemViewModel.IsUsed;

    public virtual void Cleanup()
    {

    }

    internal virtual void InitItemViewModel()
    {

    }

    /// <summary>
    /// Always notifies, even for an unchanged value, and writes the field directly, so overrides of
    /// the virtual property setter are bypassed.
    /// </summary>
    internal  void SetIsInGlobalFrontStatus(bool newValue)
    {
        isInGlobalStatusFront = newValue;
        OnPropertyChanged(() => IsInGlobalStatusFront);
    }
    internal  void SetIsInGlobalRearStatus(bool newValue)
    {
        isInGlobalStatusRear = newValue;
        OnPropertyChanged(() => IsInGlobalStatusRear);
    }
    internal void SetIsInGlobalStatus(bool newValue)
    {
        isInGlobalStatus       = newValue;
        OnPropertyChanged(() => IsInGlobalStatus);
    }

    /// <summary>
    /// Only the first item is taken. Later calls are ignored once ItemViewModel is set.
    /// </summary>
    internal  void SetNewItem(TItemViewModel item)
    {
        if (ItemViewModel == null)
        {
            ItemViewModel = item;
            InitItemViewModel();
        }
    }
}
