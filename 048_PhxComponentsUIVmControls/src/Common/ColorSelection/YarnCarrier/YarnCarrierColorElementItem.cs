/*
 * Wraps one yarn-carrier table color with its optional yarn-carrier table entry and decides
 * whether it is shown. Visibility comes from an explicit value if one was set. Otherwise it is
 * true when IsAllowedInvalid is set or the entry is valid for the current machine. Every change to
 * those inputs raises a change for IsVisible.
 */
using System.Linq.Expressions;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.YarnCarrier;

public class YarnCarrierColorElementItem : ColorElementItem
{
    private bool isAllowedInvalid;
    /// <summary>
    /// Null until IsVisible is set; once set, the computed visibility is never consulted again.
    /// </summary>
    private bool? isVisible;
    private ITableItemYcViewModel ycItem;

    public YarnCarrierColorElementItem(ColorBaseViewModel colorBaseViewModel, ITableItemColorViewModel item, ITableItemYcViewModel ycItem)
        : base(colorBaseViewModel, item)
    {
        YcItem = ycItem;
        // An object initializer runs after this constructor, so the fallback path in the control
        // view model still ends with true.
        IsAllowedInvalid = false;
    }

    public bool IsAllowedInvalid
    {
        get => isAllowedInvalid;
        set
        {
            isAllowedInvalid = value;
            OnAutoPropertyChanged();
            OnPropertyChanged(() => IsVisible);
        }
    }

    public bool IsVisible
    {
        // Example: with no YcItem and IsAllowedInvalid false, the result is false; with
        // IsAllowedInvalid true, it is true regardless of the entry.
        get => isVisible ?? (IsAllowedInvalid || (YcItem?.IsValidForCurrentMachine ?? false));

        set
        {
            isVisible = value;
            OnAutoPropertyChanged();
        }
    }

    [CanBeNull]
    // Yc are not strictly recognized as mandatory for design
    public ITableItemYcViewModel YcItem
    {
        get => ycItem;
        set
        {
            ycItem = value;
            OnAllPropertiesChanged();
        }
    }

    /// <summary>
    /// Called by the owning rail when any entry on that rail changes, since an entry's machine
    /// validity feeds IsVisible.
    /// </summary>
    public void OnYcItemChanged()
    {
        OnAllPropertiesChanged();
    }

    /// <summary>
    /// Adds IsVisible to the notifications, so every refresh of all properties also re-evaluates
    /// visibility.
    /// </summary>
    protected override void OnAllPropertiesChanged()
    {
        OnPropertyChanged(() => IsVisible);
        base.OnAllPropertiesChanged();
    }
}
