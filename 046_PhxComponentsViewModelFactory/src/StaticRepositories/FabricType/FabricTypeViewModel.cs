/*
 * Builds the selectable list of fabric types for the UI. The repository constructor creates one
 * item per offered FabricType, and each item translates its value into DisplayText as soon as it
 * is built. FullyFashion is always offered, while Kw is added only when the
 * EnableMachineClassKwWithoutFrontBay feature is enabled. Both classes are typed on a nullable
 * FabricType, but the constructor creates items only from non-null values.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Framework;

namespace Phx.Components.ViewModelFactory.StaticRepositories.FabricType;

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.FabricType"/>.
/// </summary>
public class FabricTypeItemViewModel :
    StaticRepositoryItem<Data.PatternData.FabricType?>,
    IFabricTypeItemViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FabricTypeItemViewModel"/> class.
    /// </summary>
    /// <param name="fabricType">The value for this ViewModel.</param>
    public FabricTypeItemViewModel(Data.PatternData.FabricType fabricType)
    {
        // Value must be set first, because SetLanguageDependentProperties switches on it to pick
        // the translation key.
        Value = fabricType;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }



    #region Protected Methods

    protected override sealed void SetLanguageDependentProperties()
    {
        // Values without a case leave DisplayText untouched.
        switch (Value)
        {    
            case Data.PatternData.FabricType.FullyFashion:

                DisplayText = Translation["FabricTypeFullyFashion"].ToString();
                break;

            case Data.PatternData.FabricType.Kw:

                DisplayText = Translation["FabricTypeKw"].ToString();
                break;
        }
    }

    protected override sealed void SetFixedProperties()
    {
    }

    #endregion
}

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.FabricType"/>.
/// </summary>
public class FabricTypeViewModel : StaticRepository<IFabricTypeItemViewModel, Data.PatternData.FabricType?>,
                                    IFabricTypeViewModel
{
    /// <summary>
    /// Inits a new instance of the <see cref="FabricTypeViewModel"/> class.
    /// </summary>
    public FabricTypeViewModel()
    {
        // FullyFashion is added before the collection is assigned, so it stays the first entry
        // whether or not Kw follows.
        var items = new AsyncObservableCollection<IFabricTypeItemViewModel>();
        items.Add(CreateNewItem(Data.PatternData.FabricType.FullyFashion));
        InternalItems = items;

        if (Features.IsFeatureEnabled(FeatureKind.EnableMachineClassKwWithoutFrontBay))
        {
            InternalItems.Add(CreateNewItem(Data.PatternData.FabricType.Kw));
        }
    }

    internal sealed override IFabricTypeItemViewModel CreateNewItem(Data.PatternData.FabricType? value)
    {
        // Unwraps the nullable argument, so passing null throws InvalidOperationException from
        // Nullable.Value.
        return new FabricTypeItemViewModel(value.Value);
    }

    #region Protected Methods

    protected override void SetBaseInformation()
    {
    }

    #endregion
}
