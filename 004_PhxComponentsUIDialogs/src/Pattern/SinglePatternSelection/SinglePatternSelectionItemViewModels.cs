using System.Collections.Generic;
using System.Linq;
using ListCollectionView = System.Windows.Data.ListCollectionView;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Shape.ImportShape;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;

/// <summary>
/// One single pattern row of the single pattern selection dialogs (written here: no file declared
/// it), with the complete workflow's progress of that pattern. A pattern that is not enabled cannot
/// be checked by the user or by "check all"; the workflow checks and unchecks through SetIsChecked.
/// </summary>
public class SinglePatternSelectionItemViewModelBase : BindingBase, ICheckable
{
    private bool?        isChecked = false;
    private bool         isEnable;
    private bool         isExtendedContent;
    private bool         isCurrentSinglePattern;
    private WorkflowPart workflowPart;
    private bool         isTechnicComplete;
    private bool         isCreateSintralComplete;
    private bool         isSintralCheckComplete;

    public SinglePatternSelectionItemViewModelBase(SinglePatternSelectionContainerItemViewModelBase container, ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        Container                  = container;
        SinglePatternDataViewModel = singlePatternDataViewModel;
        isEnable                   = container.ParentViewModel.IsSinglePatternAvailableFunction?.Invoke(singlePatternDataViewModel) ?? true;
    }

    public SinglePatternSelectionContainerItemViewModelBase Container { get; }

    public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

    public bool? IsChecked
    {
        get => isChecked;
        set
        {
            if (!IsEnable || isChecked == value)
            {
                return;
            }
            SetIsChecked(value);
        }
    }

    public bool IsEnable
    {
        get => isEnable;
        set
        {
            if (isEnable != value)
            {
                isEnable = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// The pattern's mark in the extended content column of the extract mode.
    /// </summary>
    public bool IsExtendedContent
    {
        get => isExtendedContent;
        set
        {
            if (isExtendedContent != value)
            {
                isExtendedContent = value;
                OnAutoPropertyChanged();
                Container.IsExtendedContentChecked();
            }
        }
    }

    public bool IsCurrentSinglePattern
    {
        get => isCurrentSinglePattern;
        set
        {
            if (isCurrentSinglePattern != value)
            {
                isCurrentSinglePattern = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public WorkflowPart WorkflowPart
    {
        get => workflowPart;
        set
        {
            if (workflowPart != value)
            {
                workflowPart = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsTechnicComplete
    {
        get => isTechnicComplete;
        set
        {
            if (isTechnicComplete != value)
            {
                isTechnicComplete = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsCreateSintralComplete
    {
        get => isCreateSintralComplete;
        set
        {
            if (isCreateSintralComplete != value)
            {
                isCreateSintralComplete = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSintralCheckComplete
    {
        get => isSintralCheckComplete;
        set
        {
            if (isSintralCheckComplete != value)
            {
                isSintralCheckComplete = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Sets the check whether or not the pattern is enabled, and tells the container.
    /// </summary>
    public void SetIsChecked(bool? value)
    {
        isChecked = value;
        OnPropertyChanged(() => IsChecked);
        Container.UpdateIsChecked();
    }

    /// <summary>
    /// Resets the workflow progress shown for the pattern.
    /// </summary>
    public void ClearProcessStatus()
    {
        IsCurrentSinglePattern  = false;
        WorkflowPart            = WorkflowPart.None;
        IsTechnicComplete       = false;
        IsCreateSintralComplete = false;
        IsSintralCheckComplete  = false;
    }
}

/// <summary>
/// An order and its single patterns, in their order within it.
/// </summary>
public class SinglePatternSelectionOrderItemViewModel : SinglePatternSelectionContainerItemViewModelBase
{
    public SinglePatternSelectionOrderItemViewModel(SinglePatternSelectionDialogViewModel parentViewModel, IOrderDataViewModel orderDataViewModel)
        : base(parentViewModel)
    {
        OrderDataViewModel = orderDataViewModel;
        SinglePatternCollection.AddRange(orderDataViewModel.SinglePatternCollection
                                                           .OrderBy(singlePattern => singlePattern.SortIndexInOrder)
                                                           .Select(singlePattern => new SinglePatternSelectionItemViewModelBase(this, singlePattern)));
        SinglePatternCollectionView = new ListCollectionView(SinglePatternCollection);
    }

    public IOrderDataViewModel OrderDataViewModel { get; }
}

/// <summary>
/// A single pattern group and its single patterns, in their order within it (the group is null for
/// the patterns of no group).
/// </summary>
public class SinglePatternSelectionGroupItemViewModel : SinglePatternSelectionContainerItemViewModelBase
{
    public SinglePatternSelectionGroupItemViewModel(SinglePatternSelectionDialogViewModel parentViewModel,
                                                    ITableItemSinglePatternGroupViewModel groupViewModel,
                                                    IEnumerable<ISinglePatternDataViewModel> singlePatterns)
        : base(parentViewModel)
    {
        GroupViewModel = groupViewModel;
        SinglePatternCollection.AddRange(singlePatterns.OrderBy(singlePattern => singlePattern.SortIndexInGroup)
                                                       .Select(singlePattern => new SinglePatternSelectionItemViewModelBase(this, singlePattern)));
        SinglePatternCollectionView = new ListCollectionView(SinglePatternCollection);
    }

    public ITableItemSinglePatternGroupViewModel GroupViewModel { get; }
}
