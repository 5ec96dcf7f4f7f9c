using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Data.PatternData.State;
using System;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;

/// <summary>
/// Wraps an additional take-down setting, given either as a table index (shown by its key) or as a
/// direct value (shown as W0 with the value).
/// </summary>
public class ControlDataItemTakeDownMainAdditionalViewModel : ControlDataRepositoryItem<IControlDataTakeDownMainRw>, IControlDataItemTakeDownMainAdditionalViewModel
{
    #region "Constructor"

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="controlData">the control data</param>
    public ControlDataItemTakeDownMainAdditionalViewModel(IControlDataTakeDownMainRw controlData)
        : base(controlData)
    {
        // Label and indicators are taken from the instruction at construction only.
        SetLanguageDependentProperties();
        SetFixedProperties();

        SetDisplayTextWithValue();
    }

    #endregion

    #region "properties"

    #region "CdRepositoryItem interface requirements"

    /// <summary>
    /// Gets and sets the parent ViewModel.
    /// </summary>
    public ITableRefBaseViewModel ParentViewModel { get; set; }

    /// <summary>
    /// Gets the IsUsed of the Control Data.
    /// </summary>
    public bool IsUsed => true; //IControlData itself does not have an IsUsed property because there can be instances which are not yet used, but some control data always must be used in any case.

    /// <summary>
    /// Gets the IsFavorite of the Control Data.
    /// </summary>
    public bool IsFavorite => false;
    /// <summary>
    /// Gets the true if the item is in Setup and need special processing.
    /// </summary>
    public bool IsInSetup => false;

    /// <summary>
    /// Gets the IsUsedInSintralFunction of the Control Data.
    /// </summary>
    public bool IsUsedInSintralFunction => false;

    #endregion
    /// <summary>
    /// Gets and sets the TakeDownMainInstruction of the Control Data.
    /// </summary>
    public IControlDataEnums.TakeDownMain ? TakeDownMainInstruction
    {
        get => ControlData.TakeDownMainInstruction;
        set
        {
            // Null is ignored, and an unchanged value raises no notification.
            if (value != null && value != ControlData.TakeDownMainInstruction)
            {
                ControlData.SetTakeDownMainInstruction((IControlDataEnums.TakeDownMain)value);
                OnAutoPropertyChanged();
            }
        }
    }

    public int SortIndex => 0;
    
    /// <summary>Gets and sets the WValue of the Control Data.</summary>
    public ushort ? Value
    {
        get => ControlData.Value;
        set
        {
            if (value != null)
            {
                // The early return for an unchanged value only applies when a key is stored.
                if (ControlData.Key != null)
                {
                    if (((ushort)value) == ControlData.Value)
                        return;
                }
                // Writing a value also switches the instruction to Value, so the stored number is
                // read as a value and not a table index.
                ControlData.SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain.W0);
                ControlData.SetKeyOrValue((ushort)value);
            }
        }
    }

    /// <summary>Gets the minumum possible value for the element.</summary>
    public ushort ValueRangeMinimum => ValueRanges.Cd_TakeDownMainAdditional_MinValue;

    /// <summary>Gets the maximum possible value for the element.</summary>
    public ushort ValueRangeMaximum => ValueRanges.Cd_TakeDownMainAdditional_MaxValue;


    /// <summary>Gets and sets the PossibleKeys of the Control Data.</summary>
    public Data.Key16 ? Key
    {
        get => ControlData.Key;
        set
        {
            if (value != null)
            {
                // A null stored key always counts as a change.
                if (ControlData.Key == null || ((Data.Key16)value).Key != ControlData.Key.Value.Key)
                {
                    // Writing a key switches the instruction to TableIndex; key and value share
                    // the same stored field.
                    ControlData.SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain.Index);
                    ControlData.SetKeyOrValue(((Data.Key16)value).Key);
                }
            }
        }
    }

    /// <summary>
    /// Gets all possible value for the element in a list
    /// </summary>
    public IEnumerable<ushort> PossibleValues => Enumerable.Range(ValueRanges.Cd_TakeDownMainAdditional_MinValue, ValueRanges.Cd_TakeDownMainAdditional_MaxValue - ValueRanges.Cd_TakeDownMainAdditional_MinValue + 1).Select(i => (ushort)i);

    #endregion

    #region "methods"

    /// <summary>
    /// Sets the language-dependent properties. <br></br>
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
        //default
        string usedString = string.Empty;

        // With no instruction the label comes from the translation lookup of an empty key.
        if (TakeDownMainInstruction != null)
        {
            switch (TakeDownMainInstruction)
            {
                case IControlDataEnums.TakeDownMain.Index:
                    usedString = "ViewModelFactory_ControlDataTakeDownMainAdditional_RepositoryItemDisplayTextTableIndex";
                    break;
                case IControlDataEnums.TakeDownMain.W0:
                    usedString = "ViewModelFactory_ControlDataTakeDownMainAdditional_RepositoryItemDisplayTextW0";
                    break;
            }
        }

        DisplayText = Translation[usedString].ToString();
    }

    /// <summary>
    /// Sets all properties which do not depend on actual data msut not be language dependent.<br></br>
    /// Properties that shoulde be set are:<br></br>
    /// - IndicatorText<br></br>
    /// - IndicatorColor<br></br>
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        if (TakeDownMainInstruction != null)
        {
            switch (TakeDownMainInstruction)
            {
                case IControlDataEnums.TakeDownMain.Index:

                    // For a table index the indicator shows the key number, formatted
                    // culture-independently so it reads the same in every language. A key must be
                    // present here or this throws.
                    IndicatorText = Key!.Value.Key.ToString(System.Globalization.CultureInfo.InvariantCulture)!;
                    IndicatorColor = System.Windows.Media.Colors.Transparent;
                    IndicatorValue = string.Empty;
                    break;
                case IControlDataEnums.TakeDownMain.W0:

                    // The direct-value form shows the fixed code W0 on white with the value as the
                    // indicator value.
                    IndicatorText = "W0";
                    IndicatorColor = System.Windows.Media.Colors.White;
                    IndicatorValue = Value.ToString()!;
                    break;
            }
        }
    }


    private void SetDisplayTextWithValue()
    {
        // Only the direct-value form gets a label with the number, e.g. value 12 gives the
        // translated W0 text followed by " 12".
        if (TakeDownMainInstruction == IControlDataEnums.TakeDownMain.W0)
        {
            DisplayTextWithValue = $"{Translation["ViewModelFactory_ControlDataTakeDownMainAdditional_RepositoryItemDisplayTextW0"]} {Value}";
        }
    }
    #endregion
}
