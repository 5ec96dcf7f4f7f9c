/*
 * Bindable set of three floats, Height, Width and Reference, each stored as given and reported
 * through OnAutoPropertyChanged on every assignment; no field is derived from or checked against
 * the others.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types;

public class StitchDensitySettingsCpp : BindingBase
{
    private float height;
    private float width;
    private float reference;

    public float Height
    {
        get => height;
        set
        {
            height = value;
            OnAutoPropertyChanged();
        }
    }

    public float Width
    {
        get => width;
        set
        {
            width = value;
            OnAutoPropertyChanged();
        }
    }

    public float Reference
    {
        get => reference;
        set
        {
            reference = value;
            OnAutoPropertyChanged();
        }
    }
}
