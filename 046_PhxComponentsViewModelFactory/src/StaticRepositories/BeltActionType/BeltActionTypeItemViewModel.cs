/*
 * Wraps one belt action value, or no value, as a list item whose display text is looked up in the
 * translation table under a key chosen by that value. The constructor stores the value first, then
 * fills the text and the fixed properties.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;
using BeltActionTypeEnum = Phx.Components.Data.PatternData.Tables.BeltActionType;

#nullable enable

namespace Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;

public class BeltActionTypeItemViewModel
    : StaticRepositoryItem<BeltActionTypeEnum?>, IBeltActionTypeItemViewModel
{
    public BeltActionTypeItemViewModel(BeltActionTypeEnum? beltActionType)
    {
        // Value has to be assigned before the two setup calls, because
        // SetLanguageDependentProperties switches on it.
        Value = beltActionType;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        // A null or unlisted value matches no case, so the lookup below runs with this empty key.
        string langField = String.Empty;

        switch (Value)
        {
            case BeltActionTypeEnum.Wb:
                langField = "TakeDownMain_BeltActionType_Wb";
                break;
            case BeltActionTypeEnum.WbRelieve:
                langField = "TakeDownMain_BeltActionType_WbRelieve";
                break;
            case BeltActionTypeEnum.WbOpen:
                langField = "TakeDownMain_BeltActionType_WbOpen";
                break;
        }

        DisplayText = Translation[langField].ToString();
    }

    /// <summary>
    /// Belt action items get no indicator icons, so there is nothing fixed to set.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
    }
}
