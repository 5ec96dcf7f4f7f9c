/*
 * Wraps one repository pattern element as a pattern element view model inside a repository folder.
 * Metadata loads lazily: DataColor and PatternElementData call LoadMetaData first, and it asks the
 * item to load only while IsInitializedMetaData is false. Pattern data and the thumbnail view
 * model are cached in fields. ReloadRepositoryItem fetches the item again by the same Id, clears
 * the data cache and refreshes an existing thumbnail in place, then raises change notices. Cleanup
 * drops the thumbnail, so the next read builds a new one.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Repository;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public class PatternElementRepositoryViewModel : PatternElementViewModelBase, IPatternElementRepositoryViewModel
{
    private readonly KnittingActionRepositoryFolderViewModel parentFolderViewModel;
    private IPatternElementData patternElementData;
    private DefaultThumbnailViewModel thumbnailViewModel;

    public PatternElementRepositoryViewModel(KnittingActionRepositoryFolderViewModel parentFolderViewModel, IRepositoryPatternElement repositoryPatternElement)
    {
        this.parentFolderViewModel = parentFolderViewModel;
        // ParentFolder is a plain settable property, separate from the readonly field.
        // PatternProjectDataViewModel and reload notices use the field, so they keep using this
        // constructor folder even if ParentFolder is set later.
        ParentFolder = parentFolderViewModel;
        RepositoryItemBase = repositoryPatternElement;
        RepositoryPatternElement = repositoryPatternElement;
        // Id reads RepositoryPatternElement.ItemId, so the assignment on the line above must come
        // first.
        KeyOrId = new UnionKeKeyOrId(Id);
    }

    public override IPatternProjectDataViewModel PatternProjectDataViewModel =>
        parentFolderViewModel.ParentViewModel.PatternProjectDataViewModel;

    public short SortIndex => RepositoryPatternElement.SortDescription.SortIndex();

    public RepositoryItemType RepositoryType => RepositoryPatternElement.RepositoryItemType;
    
    public IRepositoryItemBase RepositoryItemBase { get; private set; }

    public override int CompareTo(IKnittingActionViewModelBase other)
    {
        if (other is IKnittingActionRepositoryViewModelBase vm1)
        {
            // Both sort indexes are shorts widened to int. For example, 3 - 1 gives 2, so this
            // item sorts after the other one.
            return SortIndex - vm1.SortIndex;
        }
        return base.CompareTo(other);
    }

    /// <summary>
    /// Same semantik as Compare(othe)
    /// </summary>
    public int CompareTo(IKnittingActionRepositoryViewModelBase other) =>
        RepositorySortHelper.Compare(this, other);

    public override UnionKeKeyOrId KeyOrId { get; }

    public override bool IsFirmware => RepositoryPatternElement.IsFirmware;

    /// <summary>
    /// This is true when the storage schema, resolved from dependency injection on each read,
    /// returns a positive CompareToCurrent result for the item's FileSchema.
    /// </summary>
    public override bool IsFileVersionIncompatible => IsFileVersionNewer();

    public override bool IsFromDb => false;

    public override bool IsJacquardSymbol => false;

    public override bool IsHidden => RepositoryPatternElement.IsHiddenCps;

    public override string Name => IsFirmware ? TranslationManager.GetTextByKDB(RepositoryPatternElement.ItemId) : RepositoryPatternElement.Name;

    public override KnittingActionKind KnittingActionKind => KnittingActionKind.RepositoryPatternElement;

    public override sealed IKnittingActionFolderViewModel ParentFolder { get; set; }

    public override Guid Id => RepositoryPatternElement.ItemId;

    public override DataColor DataColor
    {
        get
        {
            LoadMetaData();
            return RepositoryPatternElement.Color;
        }
    }

    public override IThumbnailViewModel ThumbnailViewModel
    {
        get
        {
            // The thumbnail is built once, on the first read. All four sizes share the item's
            // single ThumbnailStream, and only the fabric stream has a separate source.
            if (thumbnailViewModel == null)
            {
                var itm = RepositoryPatternElement.ThumbnailStream;
                thumbnailViewModel = new DefaultThumbnailViewModel
                {
                    ThumbnailStream16X16  = itm,
                    ThumbnailStream32X32  = itm,
                    ThumbnailStream64X64  = itm,
                    ThumbnailStream128X168  = itm,
                    FabricThumbnailStream = RepositoryPatternElement.FabricThumbnailStream
                };
            }

            return thumbnailViewModel;
        }
    }

    /// <summary>
    /// Cached after the first read. A reload clears the cache, so the next read comes from the
    /// new item.
    /// </summary>
    public override IPatternElementData PatternElementData
    {
        get
        {
            LoadMetaData();
            // The cache fills only while it is empty. If the item returns null, the cache stays
            // empty and the next read asks the item again.
            if (RepositoryPatternElement != null && patternElementData == null)
            {
                patternElementData = RepositoryPatternElement.PatternElementData;
            }

            return patternElementData;
        }
    }

    public IRepositoryPatternElement RepositoryPatternElement { get; private set; }

    internal void ReloadRepositoryItem(RepositoryCollectionViewModel repositoryCollectionViewModel)
    {
        if (repositoryCollectionViewModel.RepositoryProvider.GetItem(Id) is not IRepositoryPatternElement newItem) return;
        RepositoryPatternElement = newItem;
        RepositoryItemBase = newItem;
        // Clearing the cache here makes the PatternElementData reads below return the new item's
        // data instead of the old cached data.
        patternElementData = null;
        parentFolderViewModel.ParentViewModel.OnKnittingActionItemViewModelChanged(this);
        // Only a thumbnail that has already been built is updated in place. Without one, the next
        // ThumbnailViewModel read builds it from the new item.
        if (thumbnailViewModel != null)
        {
            // Reading PatternElementData here also loads the new item's metadata, because the
            // getter calls LoadMetaData.
            var newThumb = PatternElementData.MetaData.Thumbnail.ThumbnailData;
            thumbnailViewModel.ThumbnailStream16X16   = newThumb;
            thumbnailViewModel.ThumbnailStream32X32   = newThumb;
            thumbnailViewModel.ThumbnailStream64X64   = newThumb;
            thumbnailViewModel.ThumbnailStream128X168 = newThumb;
            thumbnailViewModel.FabricThumbnailStream  = PatternElementData.MetaData.Thumbnail.ThumbnailDataFabric;
        }
        OnAllPropertiesChanged();
    }

    public override void Cleanup()
    {
        // After this, ThumbnailViewModel builds a fresh thumbnail on its next read.
        thumbnailViewModel?.Cleanup();
        thumbnailViewModel = null;
    }

    public void LoadMetaData()
    {
        // Each item loads its metadata at most once. After a reload, the check runs against the
        // new item's own flag.
        if (!RepositoryPatternElement.IsInitializedMetaData)
        {
            RepositoryPatternElement.LoadMetaData();
        }
    }
    
    private bool IsFileVersionNewer()
    {
        return DependencyInjectionFactory.GetInstance<IStorageSchema>().CompareToCurrent(RepositoryPatternElement.FileSchema) > 0;
    }
}
