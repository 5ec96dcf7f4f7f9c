/*
 * Wraps one SteppingHeight value and derives its DisplayText from a resource key built from the
 * enum's own names, rather than from a per-value switch.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SteppingHeight;

public class SteppingHeightItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.SteppingHeight>,
    ISteppingHeightItemViewModel
{
    public SteppingHeightItemViewModel(Data.PatternData.Shape.SteppingHeight steppingHeight)
    {
        this.Value = steppingHeight;

        this.SetLanguageDependentProperties();
        this.SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        // The key is "EnumToString_SteppingHeight_" plus the member name, so a member named X
        // looks up "EnumToString_SteppingHeight_X"; a renamed member needs a matching resource.
        string displayName = "EnumToString_" + nameof(Data.PatternData.Shape.SteppingHeight) +
                             "_" + this.Value.ToString();
        this.DisplayText = this.Translation[displayName].ToString();
    }

    protected sealed override void SetFixedProperties()
    {
    }
}
