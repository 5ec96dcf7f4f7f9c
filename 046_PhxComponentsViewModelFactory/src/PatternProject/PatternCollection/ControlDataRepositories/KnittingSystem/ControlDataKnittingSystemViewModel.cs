/*
 * Offers every knitting system instruction choice as an item view model: S1 to S6, the empty
 * stroke S0 and the two YCA variants. CreateNewEditableItems asks the dependency injection factory
 * for one fresh control data object per choice, sets its instruction and wraps each object through
 * CreateNewItem.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;

/// <summary>
/// Representation of the knitting system control data repository
/// </summary>
public class ControlDataKnittingSystemViewModel
    : ControlDataRepository<IControlDataItemKnittingSystemViewModel, IControlDataKnittingSystemRw>, IControlDataKnittingSystemViewModel
{

    #region [PublicConstructor]

    /// <summary>
    /// Runs the base repository setup once at construction.
    /// </summary>
    public ControlDataKnittingSystemViewModel() => SetBaseInformation();

    #endregion

    #region [PublicMethod]

    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewItem"/>>
    public override IControlDataItemKnittingSystemViewModel CreateNewItem(IControlDataKnittingSystemRw cdItem) => new ControlDataItemKnittingSystemViewModel(cdItem);

    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewEditableItems"/>
    public override IEnumerable<IControlDataItemKnittingSystemViewModel> CreateNewEditableItems()
    {
        // Nine separate instances are requested so that each item owns its own control data.
        var systemS0 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var systemS1 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var systemS2 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var systemS3 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var systemS4 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var systemS5 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var systemS6 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var ycaWithOverrunPath = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var ycaWithoutOverrunPath = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();

        // Each object receives exactly one instruction, and the order of these calls does not
        // affect the order of the returned list.
        systemS0.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S0);
        systemS1.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S1);
        systemS2.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S2);
        systemS3.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S3);
        systemS4.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S4);
        systemS5.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S5);
        systemS6.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S6);
        ycaWithOverrunPath.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.YCAWithOverrunPath);
        ycaWithoutOverrunPath.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.YCAWithoutOverrunPath);
            
        // Callers see this list order: S1 to S6 first, then S0, then YCA with overrun path and YCA
        // without overrun path, nine items in all.
        return
        [
            this.CreateNewItem(systemS1),
            this.CreateNewItem(systemS2),
            this.CreateNewItem(systemS3),
            this.CreateNewItem(systemS4),
            this.CreateNewItem(systemS5),
            this.CreateNewItem(systemS6),
            this.CreateNewItem(systemS0),
            this.CreateNewItem(ycaWithOverrunPath),
            this.CreateNewItem(ycaWithoutOverrunPath)
        ];
    }

    #endregion
}
