/*
 * Wraps one repository needle action as a knitting-action view model that lives in a repository
 * folder. Identity, sort index, hidden state, front and rear needle actions and the name are read
 * from the wrapped IRepositoryNeedleAction on every access. Because of that, when
 * ReloadRepositoryItem swaps in a new item, all of them change together. The project data view
 * model is reached through the parent folder's ParentViewModel. ChangeLanguage raises a change for
 * Name so that translated firmware names are read again.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Repository;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public class NeedleActionRepositoryViewModel : KnittingActionViewModelBase, INeedleActionRepositoryViewModel
{
    private KnittingActionRepositoryFolderViewModel parentFolderViewModel;

    public NeedleActionRepositoryViewModel(KnittingActionRepositoryFolderViewModel parentFolderViewModel, IRepositoryNeedleAction repositoryNeedleAction)
    {
        this.parentFolderViewModel = parentFolderViewModel;
        RepositoryNeedleAction = repositoryNeedleAction;
        RepositoryItemBase = repositoryNeedleAction;
        // KeyOrId is built from Id, which reads RepositoryNeedleAction.ItemId, so the assignment
        // above must come first. KeyOrId is get-only and keeps this value after a reload, and the
        // reload fetches its item by this same Id.
        KeyOrId = new UnionKeKeyOrId(Id);
    }

    public override IPatternProjectDataViewModel PatternProjectDataViewModel =>
        parentFolderViewModel.ParentViewModel.PatternProjectDataViewModel;

    public short SortIndex => RepositoryNeedleAction.SortDescription.SortIndex();

    public RepositoryItemType RepositoryType => RepositoryNeedleAction.RepositoryItemType;
    
    public IRepositoryItemBase RepositoryItemBase { get; private set; }

    public override int CompareTo(IKnittingActionViewModelBase other)
    {
        if (other is IKnittingActionRepositoryViewModelBase vm1)
        {
            // Both sort indexes are shorts and are widened to int, so the subtraction cannot
            // overflow. For example, 5 - 12 gives -7, which puts this item first. Items that are
            // not repository items fall back to the base comparison.
            return SortIndex - vm1.SortIndex;
        }
        return base.CompareTo(other);
    }

    /// <summary>
    /// Same semantik as Compare(othe)
    /// </summary>
    public int CompareTo(IKnittingActionRepositoryViewModelBase other) =>
        RepositorySortHelper.Compare(this, other);

    public Guid Id => RepositoryNeedleAction.ItemId;

    public override UnionKeKeyOrId KeyOrId { get; }

    public override bool IsFirmware => RepositoryNeedleAction.IsFirmware;

    public override bool IsFileVersionIncompatible => false;

    public override bool IsFromDb => false;
    public override bool IsJacquardSymbol => false;

    public override bool IsHidden => RepositoryNeedleAction.IsHiddenCps;

    public NeedleActionId FrontNeedleAction => RepositoryNeedleAction.FrontNeedleAction;

    /// <summary>
    /// Firmware items take their display text from the translation table, keyed by ItemId. All
    /// other items show the name stored in the repository.
    /// </summary>
    public override string Name => RepositoryNeedleAction.IsFirmware ? TranslationManager.GetTextByKDB(RepositoryNeedleAction.ItemId) : RepositoryNeedleAction.Name;

    public override KnittingActionKind KnittingActionKind => KnittingActionKind.RepositoryNeedleAction;

    public override IKnittingActionFolderViewModel ParentFolder
    {
        get => parentFolderViewModel;
        set
        {
            // Setting the folder it already has raises no change. The cast below throws for any
            // non-null folder that is not a KnittingActionRepositoryFolderViewModel.
            if (ParentFolder != value)
            {
                parentFolderViewModel = (KnittingActionRepositoryFolderViewModel)value;
                OnAutoPropertyChanged();
            }
        }
    }

    public NeedleActionId RearNeedleAction => RepositoryNeedleAction.RearNeedleAction;

    public IRepositoryNeedleAction RepositoryNeedleAction { get; private set; }

    /// <summary>
    /// This searches the factory's needle-action list for the first entry whose front and rear ids
    /// both equal this item's ids. When nothing matches, the result is an empty string.
    /// </summary>
    public string IndicatorIconResource =>
        ViewModel.Factory.GetNeedleActionViewModel().Items.FirstOrDefault(itm => itm.NeedleActionIds.Front == FrontNeedleAction && itm.NeedleActionIds.Rear == RearNeedleAction)
            ?.IndicatorIconResource
        ?? string.Empty;

    public override void Cleanup()
    {
    }

    public override void ChangeLanguage()
    {
        OnPropertyChanged(() => Name);
        base.ChangeLanguage();
    }

    internal void ReloadRepositoryItem(RepositoryCollectionViewModel repositoryCollectionViewModel)
    {
        // The item is fetched again by the same Id. If the result is missing or is not a needle
        // action, the method returns and nothing changes.
        if (repositoryCollectionViewModel.RepositoryProvider.GetItem(Id) is not IRepositoryNeedleAction newItem) return;
        RepositoryNeedleAction = newItem;
        RepositoryItemBase = newItem;
        // The parent is told about the change after the new item is in place, and the property
        // notices come after that, so both see the new data.
        parentFolderViewModel.ParentViewModel.OnKnittingActionItemViewModelChanged(this);
        OnAllPropertiesChanged();
    }
}
