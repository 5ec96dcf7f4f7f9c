/*
 * Holds one search-or-replace constraint: a category chosen from a sorted view of the available
 * categories, an item selected from that category, the invert, multiple-replacement and cut-module
 * flags, and knitting element offsets. Changes to the selected item, the flags and the offsets are
 * passed to the parent option view model through FireSelectedItemChangedEvent, which calls
 * UpdateSelectedItem with an old and a new item. A flag or offset change, or a property change
 * raised by the item, passes the same item as both old and new. Switching category first clears
 * the selected item and then calls UpdateSelectedCategory. Item event handlers are moved from the
 * old item to the new one on each change, and Cleanup stops all further calls to the parent.
 */
namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;

public class SearchOrReplaceConstraintViewModel : BindingBase, ICleanup
{
    #region fields

    private bool canReplaceMultiple;

    private bool searchCutModules;

    private bool isInvert;

    private int knittingElementOffsetX;

    private int knittingElementOffsetY;

    private SearchOrReplaceCategoryViewModel selectedCategoryViewModel;

    private IRepositoryBindingBase selectedItem;

    /// <summary>
    /// Set only by Cleanup and reset nowhere in this class, so once Cleanup has run,
    /// FireSelectedItemChangedEvent no longer calls the parent.
    /// </summary>
    private bool suppressSelectedItemUpdate;

    #endregion

    #region constructors and deconstructors

    public SearchOrReplaceConstraintViewModel(SearchOrReplaceOptionViewModel parentViewModel, IEnumerable<SearchOrReplaceCategoryViewModel> startCategories)
    {
        this.ParentViewModel = parentViewModel;

        this.AvailableCategories = new ObservableCollection<SearchOrReplaceCategoryViewModel>(startCategories);

        // GetDefaultView returns the view that WPF shares for this collection, so the sort added
        // below also applies to every other binding to AvailableCategories.
        this.Categories = CollectionViewSource.GetDefaultView(this.AvailableCategories);
        // The property name comes from the lambda, so the view sorts categories by their Index in
        // ascending order.
        this.Categories.SortDescriptions.Add(new SortDescription(Property.NameOf(() => this.AvailableCategories.First().Index), ListSortDirection.Ascending));
    }

    #endregion

    #region public properties

    /// <summary>Gets or sets the viewmodel of an additional value as object. Default property is null.</summary>
    public object AdditionalValue { get; set; }

    /// <summary>Gets the available categories.</summary>
    public ObservableCollection<SearchOrReplaceCategoryViewModel> AvailableCategories { get; }

    /// <summary>Gets or sets the value that indicates whether multiple replacements can be done.</summary>
    public bool CanReplaceMultiple
    {
        get
        {
            return this.canReplaceMultiple;
        }

        set
        {
            if (this.CanReplaceMultiple != value)
            {
                this.canReplaceMultiple = value;
                // The item has not changed, so it is passed as both old and new; the parent still
                // gets a call, because the constraint it describes now has a different flag.
                this.FireSelectedItemChangedEvent(this.SelectedItem, this.SelectedItem);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>Gets or sets the value that indicates whether cut modules will be searched or replaced.</summary>
    public bool SearchCutModules
    {
        get
        {
            return this.searchCutModules;
        }

        set
        {
            if (this.SearchCutModules != value)
            {
                this.searchCutModules = value;
                this.FireSelectedItemChangedEvent(this.SelectedItem, this.SelectedItem);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Like the other setters here, a changed offset passes the unchanged selected item to the
    /// parent as both old and new.
    /// </summary>
    public int KnittingElementOffsetX
    {
        get
        {
            return this.knittingElementOffsetX;
        }

        set
        {
            if (this.KnittingElementOffsetX != value)
            {
                this.knittingElementOffsetX = value;
                this.FireSelectedItemChangedEvent(this.SelectedItem, this.SelectedItem);
                this.OnAutoPropertyChanged();
            }
        }
    }

    public int KnittingElementOffsetY
    {
        get
        {
            return this.knittingElementOffsetY;
        }

        set
        {
            if (this.KnittingElementOffsetY != value)
            {
                this.knittingElementOffsetY = value;
                this.FireSelectedItemChangedEvent(this.SelectedItem, this.SelectedItem);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>Gets the collection view with the categories. Readonly access.</summary>
    public ICollectionView Categories { get; }

    /// <summary>Gets a value indicating whether the selected item has a additional value. (e.g. ViewKind)</summary>
    public bool HasAdditionalValue => this.SelectedItem is IStaticRepositoryItem<object> s && s.HasAdditionalValue;

    /// <summary>Gets or sets a value indicating whether the value should be inverted.</summary>
    public bool IsInvert
    {
        get
        {
            return this.isInvert;
        }

        set
        {
            if (this.IsInvert != value)
            {
                this.isInvert = value;
                this.FireSelectedItemChangedEvent(this.SelectedItem, this.SelectedItem);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// False when no category is selected; otherwise true only for the ControlAndNeedleData
    /// criteria type.
    /// </summary>
    public bool IsMoveAble => this.SelectedCategoryViewModel != null && this.selectedCategoryViewModel.CriteriaType == CriteriaType.ControlAndNeedleData;

    /// <summary>Gets or sets a value indicating whether the constraint refers to a needle data item.</summary>
    public bool IsNeedleData { get; set; }

    public SearchOrReplaceOptionViewModel ParentViewModel { get; }

    /// <summary>Gets or sets the selected category.</summary>
    public SearchOrReplaceCategoryViewModel SelectedCategoryViewModel
    {
        get
        {
            return this.selectedCategoryViewModel;
        }

        set
        {
            if (!ReferenceEquals(this.SelectedCategoryViewModel, value))
            {
                var oldCategory = this.selectedCategoryViewModel;

                if (oldCategory != null && false /* other version: oldCategory.DrawingAttribute == DrawingAttributeKind.SearchAndReplaceKnittingElement */)
                {
                    if (oldCategory.Repository is SearchAndReplaceKnittingElementSelectorController searchAndReplaceKnittingElementSelectorController)
                    {
                        searchAndReplaceKnittingElementSelectorController.ViewModel.SelectionChanged -= this.OnKnittingElementSelectionChanged;
                    }
                }

                if (this.SelectedItem != null)
                {
                    // This runs before the category field is replaced, so the parent gets the
                    // removal of the item (new value null) together with the old category.
                    this.FireSelectedItemChangedEvent(this.SelectedItem, null);
                    this.DetachEventsToSelectedItem(this.SelectedItem);
                    // The field is cleared directly rather than through the SelectedItem setter,
                    // which would call the parent a second time and detach the handlers again.
                    this.selectedItem = null;
                    this.OnPropertyChanged(() => this.SelectedItem);
                }

                var newCategory = value;
                this.selectedCategoryViewModel = value;
                this.OnAutoPropertyChanged();
                // The parent gets the new category first and the old one second; either may be
                // null.
                this.ParentViewModel.UpdateSelectedCategory(newCategory, oldCategory);

                if (false /* other version: this.SelectedCategoryViewModel?.DrawingAttribute == DrawingAttributeKind.SearchAndReplaceKnittingElement */)
                {
                    if (SelectedCategoryViewModel.Repository is SearchAndReplaceKnittingElementSelectorController searchAndReplaceKnittingElementSelectorController)
                    {
                        searchAndReplaceKnittingElementSelectorController.ViewModel.KeyOrId = default;
                        this.SelectedItem = searchAndReplaceKnittingElementSelectorController.SelectedKnittingAction;
                        searchAndReplaceKnittingElementSelectorController.ViewModel.SelectionChanged += this.OnKnittingElementSelectionChanged;
                    }
                }
                else if (false /* other version: this.SelectedCategoryViewModel?.DrawingAttribute == DrawingAttributeKind.ColorFan */)
                {
                    if (SelectedCategoryViewModel.Repository is ColorSelectionViewModel colorSelectionViewModel)
                    {
                        this.SelectedItem = colorSelectionViewModel;
                    }
                }

                // IsMoveAble is computed from the category, so bindings must be told that it may
                // have changed.
                this.OnPropertyChanged(() => this.IsMoveAble);
            }
        }
    }

    /// <summary>Gets or sets the selected item of the control data repository. This item is presented in the SearchAndReplace control.</summary>
    [CanBeNull]
    public IRepositoryBindingBase SelectedItem
    {
        get
        {
            return this.selectedItem;
        }

        set
        {
            if (!ReferenceEquals(this.SelectedItem, value))
            {
                // The old item may be null; DetachEventsToSelectedItem ignores null.
                var oldItem = this.selectedItem;

                this.DetachEventsToSelectedItem(oldItem);
                this.AttachEventsToSelectedItem(value);

                var newItem = value;
                this.selectedItem = value;
                // HasAdditionalValue is computed from the item, so its change is raised after the
                // field holds the new value.
                this.OnPropertyChanged(() => this.HasAdditionalValue);
                this.FireSelectedItemChangedEvent(oldItem, newItem);

                if (newItem is SearchAndReplaceKnittingElementItemViewModel siem)
                {
                    // The item gets a reference back to the constraint that holds it.
                    siem.SearchOrReplaceConstraintViewModel = this;
                }

                this.OnAutoPropertyChanged();
            }
        }
    }

    #endregion

    #region public methods

    /// <summary>
    /// The flag is set first, so neither the detach nor the null assignment below calls the parent.
    /// </summary>
    public void Cleanup()
    {
        this.suppressSelectedItemUpdate = true;
        this.DetachEventsToSelectedItem(this.SelectedItem);
        // The setter detaches again; removing a handler that is no longer attached has no effect.
        this.SelectedItem = null;

        if (false /* other version: this.SelectedCategoryViewModel?.DrawingAttribute == DrawingAttributeKind.SearchAndReplaceKnittingElement */)
        {
            if (SelectedCategoryViewModel.Repository is SearchAndReplaceKnittingElementSelectorController searchAndReplaceKnittingElementSelectorController)
            {
                searchAndReplaceKnittingElementSelectorController.ViewModel.SelectionChanged -= this.OnKnittingElementSelectionChanged;
            }
        }
    }

    /// <summary>
    /// Removes every handler AttachEventsToSelectedItem may have added: the item's PropertyChanged,
    /// the Yc offset selector's PropertyChanged and the color change event.
    /// </summary>
    private void DetachEventsToSelectedItem([CanBeNull] IRepositoryBindingBase item)
    {
        if (item != null)
        {
            item.PropertyChanged -= this.Handler;

            if (item is IControlDataItemCheckAreaYcOffsetViewModel ycData)
            {
                ycData.SelectorValue.PropertyChanged -= this.Handler;
            }

            if (item is ColorSelectionViewModel colorSelection)
            {
                colorSelection.SelectedColorChanged -= this.OnSelectedColorChanged;
            }
        }
    }

    private void AttachEventsToSelectedItem([CanBeNull] IRepositoryBindingBase value)
    {
        if (value != null)
        {
            // This removes the handler before it is attached again below, so it is never attached
            // to the same item twice.
            value.PropertyChanged -= this.Handler;

            if (value is ColorSelectionViewModel colorSelection)
            {
                colorSelection.SelectedColorChanged += this.OnSelectedColorChanged;
            }
            else
            {
                // For a Yc offset item only its SelectorValue is watched, not the item itself;
                // Handler matches either sender.
                if (value is IControlDataItemCheckAreaYcOffsetViewModel ycData)
                {
                    ycData.SelectorValue.PropertyChanged += this.Handler;
                }
                else
                {
                    value.PropertyChanged += this.Handler;
                }
            }
        }
    }

    /// <summary>
    /// A color change keeps the same item, so it is passed to the parent as both old and new.
    /// </summary>
    private void OnSelectedColorChanged(object sender, EventArgs<Key16> e)
    {
        this.FireSelectedItemChangedEvent(this.selectedItem, this.selectedItem);
    }

    /// <summary>
    /// Raises a change for every property, so bound views read all of them again.
    /// </summary>
    public void OnLanguageChanged()
    {
        this.OnAllPropertiesChanged();
    }

    internal void ForceUpdateSelectedItem()
    {
        this.FireSelectedItemChangedEvent(this.SelectedItem, this.SelectedItem);
    }

    /// <summary>
    /// Every report to the parent goes through here; the category passed is the one selected at the
    /// time of the call.
    /// </summary>
    private void FireSelectedItemChangedEvent(IRepositoryBindingBase oldValue, IRepositoryBindingBase newValue)
    {
        if (!this.suppressSelectedItemUpdate)
        {
            this.ParentViewModel.UpdateSelectedItem(this, this.SelectedCategoryViewModel, oldValue, newValue);
        }
    }

    #endregion

    #region event processing

    /// <summary>
    /// Reacts only to the selected item or to the SelectorValue of a selected Yc offset item;
    /// events from any other sender, such as an item no longer selected, are ignored.
    /// </summary>
    private void Handler(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
        if (ReferenceEquals(sender, this.SelectedItem))
        {
            this.FireSelectedItemChangedEvent(this.SelectedItem, this.SelectedItem);
        }
        else
        {
            if (this.SelectedItem is IControlDataItemCheckAreaYcOffsetViewModel model && ReferenceEquals(model.SelectorValue, sender))
            {
                this.FireSelectedItemChangedEvent(this.SelectedItem, this.SelectedItem);
            }
        }
    }

    /// <summary>
    /// The event argument is not used; the new item is read from the selector controller and
    /// assigned through the SelectedItem setter, which moves the handlers and calls the parent.
    /// </summary>
    private void OnKnittingElementSelectionChanged(object sender, UnionKeKeyOrId? e)
    {
        if (this.SelectedCategoryViewModel.Repository is SearchAndReplaceKnittingElementSelectorController searchAndReplaceKnittingElementSelectorController)
        {
            this.SelectedItem = searchAndReplaceKnittingElementSelectorController.SelectedKnittingAction;
        }
    }

    #endregion
}
