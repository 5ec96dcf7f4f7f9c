/*
 * Wraps one SingleShapeKind value as a repository item whose DisplayText is the translated name of
 * that kind. The constructor stores the value first and only then runs the two setup hooks,
 * because the language hook switches on Value to pick a resource key. The translation of that key
 * becomes the display text.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SingleShapeKind;

public class SingleShapeKindItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.SingleShapeKind>,
    ISingleShapeKindItemViewModel
{
    public SingleShapeKindItemViewModel(Data.PatternData.Tables.SingleShapeKind singleShapeKind)
    {
        this.Value = singleShapeKind;

        this.SetLanguageDependentProperties();
        this.SetFixedProperties();
    }

    /// <summary>
    /// Sealed because the constructor calls it, so no derived override can run before the derived
    /// constructor has run.
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
        // Starts empty so the variable is definitely assigned at the lookup; a value with no case
        // below reaches the lookup with this empty key.
        var resourceKey = string.Empty;
        switch (this.Value)
        {
            case Data.PatternData.Tables.SingleShapeKind.None:
                // nameof turns the resource member into its name at compile time, so renaming the
                // resource property breaks the build instead of silently changing the key.
                resourceKey = nameof(StringResources.SingleShapeTypeViewModel_Item_ShapeKindNone);
                break;

            case Data.PatternData.Tables.SingleShapeKind.Torso:
                // Torso uses the resource named for Body; the key names do not follow the enum
                // member names one to one.
                resourceKey = nameof(StringResources.SingleShapeTypeViewModel_Item_ShapeKindBody);
                break;

            case Data.PatternData.Tables.SingleShapeKind.Sleeve:
                resourceKey = nameof(StringResources.SingleShapeTypeViewModel_Item_ShapeKindSleeve);
                break;

            case Data.PatternData.Tables.SingleShapeKind.Collar:
                resourceKey = nameof(StringResources.SingleShapeTypeViewModel_Item_ShapeKindCollar);
                break;

            case Data.PatternData.Tables.SingleShapeKind.SleeveLeft:
                resourceKey = nameof(StringResources.SingleShapeTypeViewModel_Item_ShapeKindLeftSleeve);
                break;

            case Data.PatternData.Tables.SingleShapeKind.SleeveRight:
                resourceKey = nameof(StringResources.SingleShapeTypeViewModel_Item_ShapeKindRightSleeve);
                break;

            case Data.PatternData.Tables.SingleShapeKind.Blend:
                resourceKey = nameof(StringResources.SingleShapeTypeViewModel_Item_ShapeKindBlend);
                break;

            case Data.PatternData.Tables.SingleShapeKind.LeftLeg:
                resourceKey = nameof(StringResources.SingleShapeTypeViewModel_Item_ShapeKindLeftLeg);
                break;

            case Data.PatternData.Tables.SingleShapeKind.RightLeg:
                resourceKey = nameof(StringResources.SingleShapeTypeViewModel_Item_ShapeKindRightLeg);
                break;

            case Data.PatternData.Tables.SingleShapeKind.Skirt:
                resourceKey = nameof(StringResources.SingleShapeTypeViewModel_Item_ShapeKindSkirt);
                break;

            case Data.PatternData.Tables.SingleShapeKind.Head:
                resourceKey = nameof(StringResources.SingleShapeTypeViewModel_Item_ShapeKindHead);
                break;
        }

        // The lookup is by key string, and ToString turns the translated entry into the text that
        // is shown.
        this.DisplayText = this.Translation[resourceKey].ToString();
    }

    protected sealed override void SetFixedProperties()
    {
    }
}
