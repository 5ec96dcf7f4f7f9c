/*
 * Wraps one SingleShapePositionAtBody value as a repository item and sets DisplayText to the
 * translation chosen by a switch over the three listed positions. The value is stored before the
 * hooks run, since the language hook reads it.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SingleShapePositionAtBody;

public class SingleShapePositionAtBodyItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.SingleShapePositionAtBody>,
    ISingleShapePositionAtBodyItemViewModel
{
    public SingleShapePositionAtBodyItemViewModel(Data.PatternData.Tables.SingleShapePositionAtBody singleShapeKind)
    {
        this.Value = singleShapeKind;

        this.SetLanguageDependentProperties();
        this.SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        // Empty until a case matches; any position other than Front, Rear and FrontAndRear keeps
        // it empty for the lookup below.
        var resourceKey = string.Empty;
        switch (this.Value)
        {
            case Data.PatternData.Tables.SingleShapePositionAtBody.Front:
                resourceKey = nameof(StringResources.SingleShapePositionAtBodyViewModel_Item_PositionFront);
                break;

            case Data.PatternData.Tables.SingleShapePositionAtBody.Rear:
                resourceKey = nameof(StringResources.SingleShapePositionAtBodyViewModel_Item_PositionRear);
                break;

            case Data.PatternData.Tables.SingleShapePositionAtBody.FrontAndRear:
                resourceKey = nameof(StringResources.SingleShapePositionAtBodyViewModel_Item_PositionFrontAndRear);
                break;
        }

        this.DisplayText = this.Translation[resourceKey].ToString();
    }

    protected sealed override void SetFixedProperties()
    {
    }
}
