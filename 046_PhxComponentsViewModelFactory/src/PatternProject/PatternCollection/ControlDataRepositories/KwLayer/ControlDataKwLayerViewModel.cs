using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KwLayer;

using KwLayer = Phx.Components.Data.PatternData.State.KwLayer;

/// <summary>
/// This class will hold all knitting layer items.
/// </summary>
public class ControlDataKwLayerViewModel : ControlDataRepository<IControlDataItemKwLayerViewModel, IControlDataKwLayerRw>, IControlDataKwLayerViewModel
{

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    public ControlDataKwLayerViewModel()
    {
        // Repository for knitting layer items. Each item wraps one control data holder through
        // CreateNewItem.
        SetBaseInformation();
    }

    /// <summary>
    /// Creates a new item for this repository.
    /// </summary>
    /// <param name="cdItem">Control data item as value holder.</param>
    /// <returns>Newly created item.</returns>
    public override IControlDataItemKwLayerViewModel CreateNewItem(IControlDataKwLayerRw cdItem) => new ControlDataItemKwLayerViewModel(cdItem);

    /// <summary>
    /// Creates new items for this repository that do not exist yet, but are accessible within the editor if necessary. This is required for system side editing entries.
    /// </summary>
    /// <returns>Enumeration that supplies potential additional items.</returns>
    public override IEnumerable<IControlDataItemKwLayerViewModel> CreateNewEditableItems()
    {
        // One entry is offered per KwLayer member, so an added member also needs cases in the
        // item's text and indicator switches. Being yielded, fresh instances are made on each
        // enumeration.
        foreach (var kwLayerKind in Enum.GetValues(typeof(KwLayer)))
        {
            IControlDataKwLayerRw controlDataKwLayer = DependencyInjectionFactory.GetInstance<IControlDataKwLayerRw>();
            controlDataKwLayer.SetKnittingLayer((KwLayer)kwLayerKind);
            yield return CreateNewItem(controlDataKwLayer);
        }
    }

}
