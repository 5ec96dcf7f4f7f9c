/*
 * Offers the two intarsia binding choices, on and off, as item view models. CreateNewEditableItems
 * builds a fresh control data object for each choice through the dependency injection factory,
 * sets its flag and wraps it through CreateNewItem.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaBinding;

/// <summary>
/// Representation of the intarsia binding control data repository
/// </summary>
public class ControlDataIntarsiaBindingViewModel 
    : ControlDataRepository<IControlDataItemIntarsiaBindingViewModel, IControlDataIntarsiaBindingRw>, IControlDataIntarsiaBindingViewModel
{

    #region [PublicConstructor]

    /// <summary>
    /// Runs the base repository setup once at construction.
    /// </summary>
    public ControlDataIntarsiaBindingViewModel() => SetBaseInformation();

    #endregion

    #region [PublicMethod]

    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewItem"/>
    public override IControlDataItemIntarsiaBindingViewModel CreateNewItem(IControlDataIntarsiaBindingRw cdItem) => new ControlDataItemIntarsiaBindingViewModel(cdItem);

    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewEditableItems"/>
    public override IEnumerable<IControlDataItemIntarsiaBindingViewModel> CreateNewEditableItems()
    {
        // Two separate instances are requested so that each item owns its own control data.
        var bindingOn = Phx.DependencyInjectionFactory.GetInstance<IControlDataIntarsiaBindingRw>();
        var bindingOff = Phx.DependencyInjectionFactory.GetInstance<IControlDataIntarsiaBindingRw>();

        bindingOn.SetIsIntarsiaBinding(true);
        bindingOff.SetIsIntarsiaBinding(false);

        // The on item comes first, then the off item.
        return
        [
            this.CreateNewItem(bindingOn),
            this.CreateNewItem(bindingOff)
        ];
    }

    #endregion
}
