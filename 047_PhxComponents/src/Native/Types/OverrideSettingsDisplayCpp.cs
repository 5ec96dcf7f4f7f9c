/*
 * Bindable wrapper around a single DisplayOptionsCpp value whose setter stores it and calls
 * OnAutoPropertyChanged on every assignment.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types;

public class OverrideSettingsDisplayCpp : BindingBase
{
    private DisplayOptionsCpp displayOptions;

    public DisplayOptionsCpp DisplayOptions
    {
        get => displayOptions;
        set
        {
            displayOptions = value;
            OnAutoPropertyChanged();
        }
    }
}
