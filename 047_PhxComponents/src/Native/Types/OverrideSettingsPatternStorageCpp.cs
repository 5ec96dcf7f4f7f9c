/*
 * Bindable holder for one bool, DisableConsistentCheck, which starts false and notifies through
 * OnAutoPropertyChanged on every assignment.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types;

public class OverrideSettingsPatternStorageCpp : BindingBase
{
    private bool disableConsistentCheck;

    public bool DisableConsistentCheck
    {
        get => disableConsistentCheck;
        set
        {
            disableConsistentCheck = value;
            OnAutoPropertyChanged();
        }
    }
}
