using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.SetupEditor.SetupProject.Tables;

/// <summary>
/// One row of the fournisseur group assignment table (SFYGA): the group of a carrier and the
/// fournisseur model of that group.
/// </summary>
public class SetupTableSFYGAItem : SetupTableItemBase
{
    private string yarnCarrierName = string.Empty;
    private ushort fournisseurGroup;
    private int fournisseurModelItem;

    public string YarnCarrierName
    {
        get => yarnCarrierName;
        set
        {
            if (yarnCarrierName != value)
            {
                yarnCarrierName = value;
                SetModified();
                OnAutoPropertyChanged(nameof(YarnCarrierName));
            }
        }
    }

    public ushort FournisseurGroup
    {
        get => fournisseurGroup;
        set
        {
            if (fournisseurGroup != value)
            {
                fournisseurGroup = value;
                SetModified();
                OnAutoPropertyChanged(nameof(FournisseurGroup));
            }
        }
    }

    /// <summary>
    /// The number of the <see cref="FournisseurModel"/>.
    /// </summary>
    public int FournisseurModelItem
    {
        get => fournisseurModelItem;
        set
        {
            if (fournisseurModelItem != value)
            {
                fournisseurModelItem = value;
                SetModified();
                OnAutoPropertyChanged(nameof(FournisseurModelItem));
            }
        }
    }

    /// <summary>
    /// The models to choose from, by number and name.
    /// </summary>
    public IList<KeyValuePair<int, string>> PossibleFournisseurModels { get; } =
        Enum.GetValues<FournisseurModel>().Select(model => new KeyValuePair<int, string>((int)model, model.ToString())).ToList();

    /// <summary>
    /// Nothing listens to the changes of this row beyond its bindings.
    /// </summary>
    protected override void FireChangedEvent(SetupTableItemBaseProperties property)
    {
    }
}
