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

    public ControlDataKnittingSystemViewModel() => SetBaseInformation();

    #endregion

    #region [PublicMethod]

    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewItem"/>>
    public override IControlDataItemKnittingSystemViewModel CreateNewItem(IControlDataKnittingSystemRw cdItem) => new ControlDataItemKnittingSystemViewModel(cdItem);

    /// <inheritdoc cref="ControlDataRepository{TControlDataItem,TControlData}.CreateNewEditableItems"/>
    public override IEnumerable<IControlDataItemKnittingSystemViewModel> CreateNewEditableItems()
    {
        // Each choice needs its own control data instance, so nine separate instances are
        // requested.
        var item0 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var item1 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var item2 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var item3 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var item4 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var item5 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var item6 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var item7 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
        var item8 = Phx.DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();

        item0.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S0);
        item1.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S1);
        item2.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S2);
        item3.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S3);
        item4.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S4);
        item5.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S5);
        item6.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S6);
        item7.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.YCAWithOverrunPath);
        item8.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.YCAWithoutOverrunPath);
            
        // The menu order differs from the creation order: S1 to S6 first, then S0, then the two
        // YCA choices. Reordering this list changes the order shown to the user.
        return
        [
            this.CreateNewItem(item1),
            this.CreateNewItem(item2),
            this.CreateNewItem(item3),
            this.CreateNewItem(item4),
            this.CreateNewItem(item5),
            this.CreateNewItem(item6),
            this.CreateNewItem(item0),
            this.CreateNewItem(item7),
            this.CreateNewItem(item8)
        ];
    }

    #endregion
}
