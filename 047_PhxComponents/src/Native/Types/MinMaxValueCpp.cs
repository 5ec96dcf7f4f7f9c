/*
 * Bindable pair of floats, Min and Max, each notifying through OnAutoPropertyChanged on every set;
 * nothing keeps Min at or below Max.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types;

public class MinMaxValueCpp : BindingBase
{
    private float min;
    private float max;

    public float Min
    {
        get => min;
        set
        {
            min = value;
            OnAutoPropertyChanged();
        }
    }

    public float Max
    {
        get => max;
        set
        {
            max = value;
            OnAutoPropertyChanged();
        }
    }
}
