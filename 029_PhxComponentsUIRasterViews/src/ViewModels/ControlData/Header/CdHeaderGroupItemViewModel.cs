/*
 * Groups the header items whose group kind matches a given control-data group kind, and keeps a
 * group-level view of their visibility. The constructor filters the supplied items and subscribes
 * to each item's PropertyChanged. From then on the handler keeps VisibleItems, the group's
 * IsVisible flag and the AllItemsVisible tri-state in step with the items. Show, hide and lock
 * calls go straight to the items, and the item notifications they cause flow back through that
 * handler. Cleanup detaches the handlers and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.ControlDataGroup;
using Phx.Extensions;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.Header;

public class CdHeaderGroupItemViewModel : ViewModelBase
{
    /// <summary>
    /// Holds only the items of this group's kind. It is filled once in the constructor and emptied
    /// by Cleanup.
    /// </summary>
    private readonly List<CdHeaderItemViewModel> cdHeaderItemViewModels;

    private bool isVisible;

    /// <summary>
    /// Maintained only by OnCdHeaderItemPropertyChanged; after a rebuild it follows the order of
    /// cdHeaderItemViewModels.
    /// </summary>
    public ObservableCollection<CdHeaderItemViewModel> VisibleItems { get; } = new ();
    
    public CdHeaderGroupItemViewModel(IControlDataGroupKindItemViewModel controlDataGroupKindItemViewModel, IEnumerable<CdHeaderItemViewModel> cdHeaderItems)
    {
        ControlDataGroupKindItemViewModel = controlDataGroupKindItemViewModel;

        // CdHeaderItemGroupKindType reads ControlDataGroupKindItemViewModel, so that property must
        // be assigned before this filter runs.
        cdHeaderItemViewModels = new List<CdHeaderItemViewModel>(
            cdHeaderItems.Where(d => d.CdHeaderItemGroupKind == CdHeaderItemGroupKindType));

        cdHeaderItemViewModels.ForEach(d => d.PropertyChanged += OnCdHeaderItemPropertyChanged);
    }

    /// <summary>
    /// Tri-state: true when every item is visible, and also for an empty group because All is true
    /// on no items; false when none is visible; null when the items are mixed.
    /// </summary>
    public bool? AllItemsVisible
    {
        get
        {
            if (cdHeaderItemViewModels.All(d => d.IsVisible))
            {
                return true;
            }

            if (cdHeaderItemViewModels.All(d => !d.IsVisible))
            {
                return false;
            }

            return null;
        }
        set
        {
            // The assigned value is not read. As in ToggleGroupItemsVisibility, a mixed or
            // all-hidden group shows every item, and an all-visible group hides its unlocked ones.
            if (AllItemsVisible == null || AllItemsVisible == false)
            {
                ShowAllHeaderItemsInGroup();
            }
            else
            {
                HideAllHeaderItemsInGroup();
            }

            OnAutoPropertyChanged();
        }
    }

    public ControlDataGroupKind CdHeaderItemGroupKindType => ControlDataGroupKindItemViewModel.Value;

    public IControlDataGroupKindItemViewModel ControlDataGroupKindItemViewModel { get; }

    /// <summary>
    /// Counts only non-null entries, so the trailing null that CdHeaderItemViewModels appends is
    /// not counted; two real items give true.
    /// </summary>
    public bool IsMoreThanOneItemInGroup => CdHeaderItemViewModels.Count(d => d != null) > 1;

    public bool IsAnySupportedItemInGroup => SupportedCdHeaderItemViewModels.Any(d => d != null);

    public bool IsVisible
    {
        get => isVisible;
        set
        {
            isVisible = value;
            OnAutoPropertyChanged();
        }
    }

    public IEnumerable<CdHeaderItemViewModel?> CdHeaderItemViewModels
    {
        get
        {
            if (true /* other version: CdHeaderItemGroupKindType != ControlDataGroupKind.First (no such group kind here) */)
            {
                // Builds a new list on each call and appends one null entry after the real items,
                // so callers that count items must skip it.
                return new List<CdHeaderItemViewModel?>(cdHeaderItemViewModels)
                {
                    null
                };
            }

            return cdHeaderItemViewModels;
        }
    }

    public IEnumerable<CdHeaderItemViewModel?> SupportedCdHeaderItemViewModels
    {
        get
        {
            if (true /* other version: CdHeaderItemGroupKindType != ControlDataGroupKind.First (no such group kind here) */)
            {
                // Keeps the items not flagged as unsupported, again followed by one null entry;
                // Any over the non-null entries is false when every item is unsupported.
                return new List<CdHeaderItemViewModel?>(cdHeaderItemViewModels.Where(
                    d => 
                        d.IsNotSupportedByCurrentConfigurationSettings == false))
                {
                    null
                };
            }

            return cdHeaderItemViewModels;
        }
    }
    
    public override void Cleanup()
    {
        base.Cleanup();

        // Detaches the handlers added in the constructor before clearing, so the items no longer
        // call back into this group.
        cdHeaderItemViewModels.ForEach(d => d.PropertyChanged -= OnCdHeaderItemPropertyChanged);
        cdHeaderItemViewModels.Clear();
    }

    public void HideAllHeaderItemsInGroup()
    {
        // Locked items keep their visibility, and a persistent item refuses the hide inside its
        // own IsVisible setter.
        cdHeaderItemViewModels.Where(d => !d.IsLocked).ForEach(d => d.IsVisible = false);
    }

    public void HideHeaderItem(RasterImageControlDataKind rasterImageControlDataKind)
    {
        var headerItem = cdHeaderItemViewModels.FirstOrDefault(d => d.RasterImageControlDataKind == rasterImageControlDataKind);
        if (headerItem != null)
        {
            headerItem.IsVisible = false;
        }
    }

    public bool IsHeaderItemLocked(RasterImageControlDataKind rasterImageControlDataKind)
    {
        // A kind not found in the group reports false rather than throwing.
        return cdHeaderItemViewModels.FirstOrDefault(d => d.RasterImageControlDataKind == rasterImageControlDataKind)
            ?.IsLocked ?? false;
    }

    public void ShowAllHeaderItemsInGroup()
    {
        cdHeaderItemViewModels.ForEach(d => d.IsVisible = true);
    }

    public void ShowHeaderItem(RasterImageControlDataKind rasterImageControlDataKind)
    {
        var headerItem = cdHeaderItemViewModels.FirstOrDefault(d => d.RasterImageControlDataKind == rasterImageControlDataKind);
        if (headerItem != null)
        {
            headerItem.IsVisible = true;
        }
    }

    [UsedImplicitly]
    public void ToggleGroupItemsVisibility()
    {
        if (AllItemsVisible == null || AllItemsVisible == false)
        {
            ShowAllHeaderItemsInGroup();
        }
        else
        {
            HideAllHeaderItemsInGroup();
        }
    }

    public void ToggleHeaderItemLock(RasterImageControlDataKind rasterImageControlDataKind)
    {
        cdHeaderItemViewModels.FirstOrDefault(d => d.RasterImageControlDataKind == rasterImageControlDataKind)
            ?.ToggleLock();
    }
    
    internal void Refresh()
    {
        // The item handler raises SupportedCdHeaderItemViewModels but not this property, so
        // callers must call Refresh to update bindings on it.
        OnPropertyChanged(() => IsAnySupportedItemInGroup);
    }

    private void OnCdHeaderItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Ignores senders that are not in this group, including items that Cleanup has already
        // removed.
        if (sender is CdHeaderItemViewModel cdHeaderItemViewModel && cdHeaderItemViewModels.Contains(cdHeaderItemViewModel))
        {
            if (e.PropertyName == nameof(CdHeaderItemViewModel.IsVisible))
            {
                // Item IsVisible setters notify even when the value does not change, so the
                // Contains checks prevent duplicate adds and repeated removals.
                if (cdHeaderItemViewModel is { IsVisible: true } && !VisibleItems.Contains(cdHeaderItemViewModel))
                {
                    // Rebuilding instead of appending keeps VisibleItems in the group's item
                    // order. For example, with items A, B and C where only C is visible, showing A
                    // gives A, C rather than C, A.
                    VisibleItems.Clear();
                    cdHeaderItemViewModels.Where(d => d.IsVisible).ForEach(d => VisibleItems.Add(d));
                    
                    // The group counts as visible while at least one of its items is visible.
                    IsVisible = VisibleItems.Any();
                    OnPropertyChanged(() => VisibleItems);
                    OnPropertyChanged(() => AllItemsVisible);
                }
                else if (cdHeaderItemViewModel is { IsVisible: false } && VisibleItems.Contains(cdHeaderItemViewModel))
                {
                    VisibleItems.Remove(cdHeaderItemViewModel);

                    IsVisible = VisibleItems.Any();
                    OnPropertyChanged(() => VisibleItems);
                    OnPropertyChanged(() => AllItemsVisible);
                }
            }

            if (e.PropertyName == nameof(CdHeaderItemViewModel.IsNotSupportedByCurrentConfigurationSettings))
            {
                OnPropertyChanged(() => SupportedCdHeaderItemViewModels);
            }
        }
    }
}
