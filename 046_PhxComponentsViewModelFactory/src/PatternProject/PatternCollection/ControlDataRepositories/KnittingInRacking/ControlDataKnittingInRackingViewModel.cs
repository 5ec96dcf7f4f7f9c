/*
 * Offers a single editable knitting-in-racking choice with its flag set to true.
 * CreateNewEditableItems builds a fresh control data object through the dependency injection
 * factory, sets the flag and wraps the object through CreateNewItem.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingInRacking;

/// <summary>
/// Representation of the knitting in racking control data repository
/// </summary>
public class ControlDataKnittingInRackingViewModel
    :ControlDataRepository<IControlDataItemKnittingInRackingViewModel, IControlDataKnittingInRackingRw>, IControlDataKnittingInRackingViewModel
{

    #region [PublicConstructor]

    /// <summary>
    /// Runs the base repository setup once at construction.
    /// </summary>
    public ControlDataKnittingInRackingViewModel() => SetBaseInformation();

    #endregion

    #region [PublicMethod]

    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewItem"/>>
    public override IControlDataItemKnittingInRackingViewModel CreateNewItem(IControlDataKnittingInRackingRw cdItem) => new ControlDataItemKnittingInRackingViewModel(cdItem);

    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewEditableItems"/>
    public override IEnumerable<IControlDataItemKnittingInRackingViewModel> CreateNewEditableItems()
    {
        var item1 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingInRackingRw>();
        item1.SetIsVjaV(true);

        // The list holds exactly one item, so a false entry can never be picked from it.
        return 
        [
            this.CreateNewItem(item1)
        ];
    }

    #endregion
}
