/*
 * Holds the state of one control-data header column: its kind, its horizontal start and width, and
 * flags for visibility, lock, persistence and configuration support. Each setter raises a change
 * notification, and the group view model listens to these to track which items are visible.
 * Persistent items are made visible at construction and refuse to be hidden afterwards, and
 * marking an item unsupported tries to hide it.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.Header;

[DebuggerDisplay("{DebuggerDisplay}")]
public class CdHeaderItemViewModel : ViewModelBase
{
    private double iconWidth;
    private bool isIconVisible;
    private bool isLocked;
    private bool isNotSupportedByCurrentConfigurationSettings;
    private bool isPersistent;
    private bool isVisible;
    private double start;
    private ActionRibbonCommand? toggleVisibilityCommand;
    private double width;

    public CdHeaderItemViewModel(
        IRasterImageControlDataKindItemViewModel rasterImageControlDataKindItemViewModel, 
        double start, 
        double width,
        bool isPersistent = false)
    {
        RasterImageControlDataKindItemViewModel = rasterImageControlDataKindItemViewModel;
        IsPersistent = isPersistent;

        // This runs before the null check below, so a persistent item is visible even when its
        // kind has no value.
        if (IsPersistent)
        {
            IsVisible = true;
        }

        // With no kind value the constructor stops here: RasterImageControlDataKind keeps its
        // default, and Start and Width stay 0.
        if (RasterImageControlDataKindItemViewModel.Value == null)
        {
            return;
        }
        
        RasterImageControlDataKind = RasterImageControlDataKindItemViewModel.Value.Value;
        Start = start;
        Width = width;
    }
    
    public ControlDataGroupKind CdHeaderItemGroupKind => RasterImageControlDataKindItemViewModel.ControlDataGroupKind;

    /// <summary>
    /// Used by the DebuggerDisplay attribute on the class.
    /// </summary>
    public string DebuggerDisplay => $"{nameof(CdHeaderItemViewModel)} {nameof(RasterImageControlDataKind)}: {RasterImageControlDataKind} {nameof(Width)}: {Width}";

    public double IconWidth
    {
        get => iconWidth;
        set
        {
            // Changes smaller than 0.01 are ignored, which is a coarser tolerance than the 0.001
            // used by Start and Width.
            if (Math.Abs(iconWidth - value) < 0.01)
            {
                return;
            }

            iconWidth = value;
            OnAutoPropertyChanged();
        }
    }

    public bool IsIconVisible
    {
        get => isIconVisible;
        set
        {
            if (value == isIconVisible)
            {
                return;
            }

            isIconVisible = value;

            OnAutoPropertyChanged();
        }
    }

    public bool IsLocked
    {
        get => isLocked;
        set
        {
            if (isLocked == value)
            {
                return;
            }

            isLocked = value;
            OnAutoPropertyChanged();
        }
    }

    public bool IsPersistent
    {
        get => isPersistent;
        set
        {
            if (isPersistent == value)
            {
                return;
            }

            isPersistent = value;
            OnAutoPropertyChanged();
        }
    }

    public bool IsNotSupportedByCurrentConfigurationSettings
    {
        get => isNotSupportedByCurrentConfigurationSettings;
        set
        {
            // There is no equality guard, so every assignment raises a notification.
            isNotSupportedByCurrentConfigurationSettings = value;

            // A persistent item refuses this hide, so it ends up both unsupported and visible.
            if (isNotSupportedByCurrentConfigurationSettings && IsVisible)
            {
                IsVisible = false;
            }

            OnAutoPropertyChanged();
        }
    }

    public bool IsVisible
    {
        get => isVisible;
        set
        {
            if (isVisible != value)
            {
                // A request to hide a persistent item is rejected but still notifies, so bound
                // controls re-read the unchanged true value.
                if (IsPersistent)
                {
                    if (!value)
                    {
                        OnAutoPropertyChanged();
                        return;
                    }
                }

                isVisible = value;
            }

            // This is raised even when the value is unchanged; CdHeaderGroupItemViewModel relies
            // on its Contains checks to handle that.
            OnAutoPropertyChanged();
        }
    }

    public RasterImageControlDataKind RasterImageControlDataKind { get; }

    public IRasterImageControlDataKindItemViewModel RasterImageControlDataKindItemViewModel { get; }

    public double Start
    {
        get => start;
        set
        {
            // For example, a start of 10.0 set to 10.0005 is ignored, while 10.002 is stored and
            // notified.
            if (Math.Abs(start - value) < 0.001)
            {
                return;
            }

            start = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// The command is created on first access and then reused, and the icon key is read only at
    /// that moment.
    /// </summary>
    public ActionRibbonCommand ToggleVisibilityCommand => toggleVisibilityCommand ??= new ActionRibbonCommand(ToggleVisibility)
    {
        ImageSourceSmallKey = RasterImageControlDataKindItemViewModel.IndicatorIconResource
    };

    public double Width
    {
        get => width;
        set
        {
            if (Math.Abs(width - value) < 0.001)
            {
                return;
            }

            width = value;
            OnAutoPropertyChanged();
        }
    }

    public void ToggleLock()
    {
        // Goes through the IsLocked setter so that the change notifies.
        IsLocked = !isLocked;
    }

    public void ToggleVisibility()
    {
        // On a visible persistent item this requests false, and the setter rejects it.
        IsVisible = !isVisible;
    }
}
