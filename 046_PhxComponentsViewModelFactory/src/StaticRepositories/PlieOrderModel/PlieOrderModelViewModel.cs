/*
 * Builds the list of selectable plie order models, with one item per declared enum member, each
 * created through CreateNewItem.
 */
using System;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PlieOrderModel;

public class PlieOrderModelViewModel : StaticRepository<IPlieOrderModelItemViewModel, Data.PatternData.Yarn.PlieOrderModel>, IPlieOrderModelViewModel
{
    #region Constructors and Destructor

    public PlieOrderModelViewModel()
    {
        // The collection is assigned before the loop because the loop adds straight into
        // InternalItems.
        InternalItems = new AsyncObservableCollection<IPlieOrderModelItemViewModel>();

        // Enum.GetValues returns members sorted by underlying value, so the list follows that
        // order rather than declaration order.
        foreach (Data.PatternData.Yarn.PlieOrderModel i in Enum.GetValues(typeof(Data.PatternData.Yarn.PlieOrderModel)))
        {
            InternalItems.Add(CreateNewItem(i));
        }
    }

    #endregion

    #region Methods

    internal sealed override IPlieOrderModelItemViewModel CreateNewItem(Data.PatternData.Yarn.PlieOrderModel value) => new PlieOrderModelItemViewModel(value);

    protected override void SetBaseInformation()
    {
    }

    #endregion
}
