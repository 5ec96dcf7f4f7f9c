/*
 * Base for repository entries that are links to another repository action. The link supplies id,
 * key, sort index, firmware flag and an optional name, while the kind, repository type and
 * fallback name come from the real action it points at. ReloadRepositoryItem fetches the link
 * again by id and, when a matching module view model exists in the collection, rebinds to it
 * through ReplaceRealElement. ReplaceRealElement notifies the parent view model and all bindings.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.Repository;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using System;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public abstract class KnittingActionRepositoryLinkViewModel : KnittingActionViewModelBase,
    IKnittingActionRepositoryLinkViewModel, IKnittingActionRepositoryViewModelBase,
    IComparable<IKnittingActionRepositoryViewModelBase>, IKnittingActionPropertyId
{
    public short SortIndex => RepositoryLink.SortDescription.SortIndex();

    public RepositoryItemType RepositoryType => RealAction.RepositoryType;

    public IRepositoryItemBase RepositoryItemBase { get; private set; }

    public override int CompareTo(IKnittingActionViewModelBase other)
    {
        // Same ordering rule as for repository items: sort indexes are subtracted, e.g. 5 against
        // 2 gives 3 and places this link after the other; actions that are not repository-backed
        // fall back to the name comparison.
        if (other is IKnittingActionRepositoryViewModelBase actionRepository)
            return SortIndex - actionRepository.SortIndex;
        return base.CompareTo(other);
    }

    public int CompareTo(IKnittingActionRepositoryViewModelBase? other)
    {
        return RepositorySortHelper.Compare(this, other);
    }

    private KnittingActionRepositoryFolderViewModel parentFolder;

    protected KnittingActionRepositoryLinkViewModel(KnittingActionRepositoryFolderViewModel parentFolder,
        IRepositoryLink repositoryLink, IKnittingActionRepositoryViewModelBase realAction)
    {
        this.parentFolder = parentFolder;
        this.RepositoryLink = repositoryLink;
        this.RealAction = realAction;
        RepositoryItemBase = repositoryLink;
        // Id reads RepositoryLink.ItemId, so the link must be assigned before the key is built.
        KeyOrId = new UnionKeKeyOrId(Id);
    }

    public IRepositoryLink RepositoryLink { get; set; }

    public IKnittingActionRepositoryViewModelBase RealAction { get; private set; }

    public override string Name
    {
        get
        {
            // A link whose own name is null or empty shows the name of its target.
            if (string.IsNullOrEmpty(RepositoryLink.Name))
                return RealAction.Name;
            return RepositoryLink.Name;
        }
    }

    /// <inheritdoc />
    public override UnionKeKeyOrId KeyOrId { get; }

    public override KnittingActionKind KnittingActionKind => RealAction.KnittingActionKind;

    public override IKnittingActionFolderViewModel ParentFolder
    {
        get => parentFolder;
        set
        {
            if (ParentFolder != value)
            {
                // The setter casts, so only a KnittingActionRepositoryFolderViewModel can be
                // assigned; any other folder type throws InvalidCastException here.
                parentFolder = (KnittingActionRepositoryFolderViewModel)value;
                OnAutoPropertyChanged(nameof(ParentFolder));
            }
        }
    }

    public Guid Id => RepositoryLink.ItemId;
    public override bool IsFirmware => RepositoryLink.IsFirmware;
    public override bool IsFromDb => false;
    public override bool IsJacquardSymbol => false;

    public override void Cleanup()
    {
    }

    public override void ChangeLanguage()
    {
        // Name may come from the target, so its change is raised here before the base raises
        // Translation.
        OnPropertyChanged(() => Name);
        base.ChangeLanguage();
    }

    internal void ReloadRepositoryItem(RepositoryCollectionViewModel repositoryCollectionViewModel)
    {
        IRepositoryItemBase item = repositoryCollectionViewModel.RepositoryProvider.GetItem(Id);
        if (item is IRepositoryLink link)
        {
            // The new target is looked up among the collection's ModuleRepositoryViewModel
            // elements by the link's TargetId; if the item is not a link or no such module exists,
            // the view model keeps its old link and target.
            ModuleRepositoryViewModel? repModule = repositoryCollectionViewModel.Elements.OfType<ModuleRepositoryViewModel>()
                .FirstOrDefault(m => m.Id == link.TargetId);
            if (repModule != null)
            {
                RepositoryLink = link;
                RepositoryItemBase = link;
                ReplaceRealElement(repModule);
            }
        }
    }

    internal void ReplaceRealElement(IKnittingActionRepositoryViewModelBase realAction)
    {
        RealAction = realAction;
        parentFolder.ParentViewModel.OnKnittingActionItemViewModelChanged(this);
        OnAllPropertiesChanged();
    }
}
