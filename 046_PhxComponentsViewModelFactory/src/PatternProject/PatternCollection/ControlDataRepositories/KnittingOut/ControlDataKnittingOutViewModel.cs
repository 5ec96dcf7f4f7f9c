/*
 * Offers the two knitting-out choices, knit out and suppress, as item view models.
 * CreateNewEditableItems asks the dependency injection factory for two separate control data
 * objects, sets one flag to true and one to false, and wraps each through CreateNewItem.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingOut;

/// <summary>
/// Representation of the knitting out control data repository
/// </summary>
public class ControlDataKnittingOutViewModel 
    : ControlDataRepository<IControlDataItemKnittingOutViewModel, IControlDataKnittingOutRw>, IControlDataKnittingOutViewModel
{

    #region [PublicConstructor]

    /// <summary>
    /// Runs the base repository setup once at construction.
    /// </summary>
    public ControlDataKnittingOutViewModel() => SetBaseInformation();

    #endregion

    #region [PublicMethod]

    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewItem"/>>
    public override IControlDataItemKnittingOutViewModel CreateNewItem(IControlDataKnittingOutRw cdItem) => new ControlDataItemKnittingOutViewModel(cdItem);

    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewEditableItems"/>
    public override IEnumerable<IControlDataItemKnittingOutViewModel> CreateNewEditableItems()
    {
        var knittingOutData = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingOutRw>();
        var noKnittingOutData = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingOutRw>();

        // Distinct instances matter because each item wraps and edits its own control data.
        knittingOutData.SetIsKnittingOut(true);
        noKnittingOutData.SetIsKnittingOut(false);

        // The knit-out item comes first, then the suppress item.
        return 
        [
            this.CreateNewItem(knittingOutData),
            this.CreateNewItem(noKnittingOutData)
        ];
    }
    #endregion
}
