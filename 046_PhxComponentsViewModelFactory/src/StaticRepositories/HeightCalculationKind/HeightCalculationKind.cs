using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.HeightCalculationKind;

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.Tables.HeightCalculationKind"/>.
/// </summary>
public class HeightCalculationKindItemViewModel :
    StaticRepositoryItem<Data.PatternData.Tables.HeightCalculationKind>,
    IHeightCalculationKindItemViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HeightCalculationKindItemViewModel"/> class.
    /// </summary>
    /// <param name="heightCalculationKind">The value for this ViewModel.</param>
    public HeightCalculationKindItemViewModel(Data.PatternData.Tables.HeightCalculationKind heightCalculationKind)
    {
        // Value has to be set first, because the key is built from Value.ToString().
        Value = heightCalculationKind;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }



    #region Protected Methods

    protected override sealed void SetLanguageDependentProperties()
    {
        // The key is built from the member name, so Accurate gives
        // "HeightCalculationKind_Accurate". Renaming a member therefore changes its key and needs
        // a matching translation entry.
        var key = "HeightCalculationKind_"+Value.ToString();    
        DisplayText = Translation[key].ToString();   
    }

    protected override sealed void SetFixedProperties()
    {
        // Every case is empty, so no indicator text is set for any member.
        switch (Value)
        {    
            // case Data.PatternData.Tables.HeightCalculationKind.Heuristic: (other version)
            //     break;
            // case Data.PatternData.Tables.HeightCalculationKind.Accurate: (other version)
            //     break;
            // case Data.PatternData.Tables.HeightCalculationKind.InclTechnologyAdditions: (other version)
            //     break;
        }
    }

    #endregion
}

/// <summary>
/// ViewModel for a <see cref="Data.PatternData.Tables.HeightCalculationKind"/>.
/// </summary>
public class HeightCalculationKindViewModel : StaticRepository<IHeightCalculationKindItemViewModel, Data.PatternData.Tables.HeightCalculationKind>, 
                                     IHeightCalculationKindViewModel
{
    /// <summary>
    /// Inits a new instance of the <see cref="HeightCalculationKindViewModel"/> class.
    /// </summary>
    public HeightCalculationKindViewModel()
    {
        InternalItems = new AsyncObservableCollection<IHeightCalculationKindItemViewModel>();
        // Every enum member becomes an item, in declaration order.
        var values = Enum.GetValues(typeof(Data.PatternData.Tables.HeightCalculationKind));
        foreach (Data.PatternData.Tables.HeightCalculationKind value in values)
        {
            InternalItems.Add(CreateNewItem(value));
        }
    }

    internal sealed override IHeightCalculationKindItemViewModel CreateNewItem(Data.PatternData.Tables.HeightCalculationKind value)
    {
        return new HeightCalculationKindItemViewModel(value);
    }

    #region Protected Methods

    /// <summary>
    /// Unlike most of the sibling repositories, this one sets no display name.
    /// </summary>
    protected override void SetBaseInformation()
    {
        // empty by intention
    }

    #endregion
}
