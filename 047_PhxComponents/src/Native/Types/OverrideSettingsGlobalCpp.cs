/*
 * Groups the pattern-storage, distortion and display override objects into one bindable object.
 * Each is held by reference in a settable property that calls OnAutoPropertyChanged when the
 * reference is replaced. None is created here, so all three read null until assigned. Edits made
 * inside a child object do not pass through these setters.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types;

public class OverrideSettingsGlobalCpp : BindingBase
{
    private OverrideSettingsPatternStorageCpp overrideSettingsPatternStorage;
    private OverrideSettingsDistortionCpp overrideSettingsDistortion;
    private OverrideSettingsDisplayCpp overrideSettingsDisplay;

    public OverrideSettingsPatternStorageCpp OverrideSettingsPatternStorage
    {
        get => overrideSettingsPatternStorage;
        set
        {
            overrideSettingsPatternStorage = value;
            OnAutoPropertyChanged();
        }
    }

    public OverrideSettingsDistortionCpp OverrideSettingsDistortion
    {
        get => overrideSettingsDistortion;
        set
        {
            overrideSettingsDistortion = value;
            OnAutoPropertyChanged();
        }
    }

    public OverrideSettingsDisplayCpp OverrideSettingsDisplay
    {
        get => overrideSettingsDisplay;
        set
        {
            overrideSettingsDisplay = value;
            OnAutoPropertyChanged();
        }
    }
}
