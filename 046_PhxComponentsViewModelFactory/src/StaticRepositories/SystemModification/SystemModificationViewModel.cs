/*
 * Offers the four recognised front and rear system modification pairs as a fixed list of item view
 * models, with a translated repository name and a placeholder icon. The constructor sets that base
 * information first and then builds the items through CreateNewItem.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;

/// <summary>
/// <see cref="IStaticRepository{TItem}"/> for using e.g. in DataGrids for enumerating system modifications
/// </summary>
public class SystemModificationViewModel : StaticRepository<ISystemModificationItemViewModel, (SystemModificationKind, SystemModificationKind)>, ISystemModificationViewModel
{
    /// <summary>
    /// Creates a new instance of <see cref="SystemModificationViewModel"/>.
    /// </summary>
    public SystemModificationViewModel()
    {
        SetBaseInformation();
        // The items go into a local list, and InternalItems is assigned only after all four are
        // added, in this order: front NotSunken, rear NotSunken, front MotivThread, rear
        // MotivThread.
        var tempList = new AsyncObservableCollection<ISystemModificationItemViewModel>();
        tempList.Add(CreateNewItem((SystemModificationKind.NotSunken, SystemModificationKind.None)));
        tempList.Add(CreateNewItem((SystemModificationKind.None, SystemModificationKind.NotSunken)));
        tempList.Add(CreateNewItem((SystemModificationKind.MotivThread, SystemModificationKind.None)));
        tempList.Add(CreateNewItem((SystemModificationKind.None, SystemModificationKind.MotivThread)));
        InternalItems = tempList;
    }

    internal sealed override ISystemModificationItemViewModel CreateNewItem((SystemModificationKind, SystemModificationKind) value)
    {
        return new SystemModificationItemViewModel(value);
    }

    /// <inheritdoc/>
    protected override void SetBaseInformation()
    {
        DisplayName = this.Translation["ComponentControlsNaSymbolsControl_Expander_HeaderNotSunken"].ToString();
        IconResource = "Dummy16";
        // The white icon name is derived by appending _White, which gives Dummy16_White.
        IconWhiteResource = IconResource + "_White";
    }
}
