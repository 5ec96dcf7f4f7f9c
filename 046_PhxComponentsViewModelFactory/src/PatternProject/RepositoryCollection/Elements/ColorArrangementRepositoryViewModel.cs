/*
 * Presents one color arrangement from the repository as a view model inside a repository folder.
 * Most properties read straight from the wrapped IRepositoryColorArrangement. Width, DataColor and
 * ColorArrangementData need its metadata, so they call LoadMetaData first, which loads it only
 * while it is not yet initialized. The thumbnail view model and the color arrangement data are
 * cached lazily. ReloadRepositoryItem swaps in a fresh repository item by id, drops the data
 * cache, refreshes an existing thumbnail in place and notifies the parent view model and bindings,
 * while Cleanup discards the thumbnail so the next read rebuilds it.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public class ColorArrangementRepositoryViewModel : ColorArrangementViewModelBase, IColorArrangementRepositoryViewModel,
    IColorArrangementViewModelBase, IKnittingElementViewModelBase, IKnittingActionViewModelBase,
    Base.IRepositoryBindingBase, System.ComponentModel.INotifyPropertyChanged,
    IComparable<IKnittingActionViewModelBase>,
    Base.IHighlightMouseOverInformation, IComparable<IKnittingElementViewModelBase>,
    Base.IDocumentContentInformation, IKnittingActionRepositoryViewModelBase,
    IComparable<IKnittingActionRepositoryViewModelBase>, IKnittingActionPropertyId
{
    public short SortIndex => RepositoryColorArrangement.SortDescription.SortIndex();

    public RepositoryItemType RepositoryType => RepositoryColorArrangement.RepositoryItemType;

    public IRepositoryItemBase RepositoryItemBase { get; private set; }

    public override int CompareTo(IKnittingActionViewModelBase other)
    {
        // Against other repository-backed actions the order comes from the sort indexes alone;
        // both are shorts, so the difference always fits in an int, e.g. 3 against 7 gives -4 and
        // sorts this item first. Any other action falls back to the base class's name comparison.
        if (other is IKnittingActionRepositoryViewModelBase actionRepository)
            return SortIndex - actionRepository.SortIndex;
        return base.CompareTo(other);
    }

    public int CompareTo(IKnittingActionRepositoryViewModelBase? other)
    {
        return RepositorySortHelper.Compare(this, other);
    }

    private KnittingActionRepositoryFolderViewModel parentFolderViewModel;

    public ColorArrangementRepositoryViewModel(KnittingActionRepositoryFolderViewModel parentFolderViewModel,
        IRepositoryColorArrangement repositoryColorArrangement)
    {
        // PatternProjectDataViewModel and ReloadRepositoryItem reach the folder's ParentViewModel
        // through this typed field, not through the settable ParentFolder property.
        this.parentFolderViewModel = parentFolderViewModel;
        ParentFolder = parentFolderViewModel;
        RepositoryItemBase = repositoryColorArrangement;
        RepositoryColorArrangement = repositoryColorArrangement;
        // Id reads RepositoryColorArrangement.ItemId, so the repository item must be assigned
        // before the key is built here.
        KeyOrId = new UnionKeKeyOrId(Id);
    }

    /// <inheritdoc />
    public override IPatternProjectDataViewModel PatternProjectDataViewModel =>
        parentFolderViewModel.ParentViewModel.PatternProjectDataViewModel;

    /// <inheritdoc />
    public override UnionKeKeyOrId KeyOrId { get; }

    public override bool IsFirmware => RepositoryColorArrangement.IsFirmware;

    public override bool IsFileVersionIncompatible => IsFileVersionNewer();

    public override bool IsFromDb => false;

    public override bool IsJacquardSymbol => false;

    public override bool IsHidden => RepositoryColorArrangement.IsHiddenCps;

    public override string Name
    {
        get
        {
            // Firmware items take their display text from the translation manager, looked up by
            // the item id; all others use the name stored in the repository.
            if (IsFirmware)
                return Phx.Translation.TranslationManager.GetTextByKDB(RepositoryColorArrangement.ItemId);
            return RepositoryColorArrangement.Name;
        }
    }

    public override int Width
    {
        get
        {
            if (!RepositoryColorArrangement.IsInitializedMetaData)
                LoadMetaData();
            // An item without a stored width counts as one column wide, e.g. metadata loaded but
            // Width null gives 1.
            return RepositoryColorArrangement.Width ?? 1;
        }
    }

    public override KnittingActionKind KnittingActionKind => KnittingActionKind.RepositoryColorArrangement;

    public sealed override IKnittingActionFolderViewModel ParentFolder { get; set; }

    public Guid Id => RepositoryColorArrangement.ItemId;

    public override DataColor DataColor
    {
        get
        {
            LoadMetaData();
            return RepositoryColorArrangement.Color;
        }
    }

    public override IThumbnailViewModel ThumbnailViewModel
    {
        get
        {
            if (thumbnailViewModel == null)
            {
                // The same byte array feeds all four sizes; the view model is built once and
                // reused until Cleanup clears it.
                byte[] thumbnail = RepositoryColorArrangement.ThumbnailStream;
                thumbnailViewModel = new DefaultThumbnailViewModel
                {
                    ThumbnailStream16X16 = thumbnail,
                    ThumbnailStream32X32 = thumbnail,
                    ThumbnailStream64X64 = thumbnail,
                    ThumbnailStream128X168 = thumbnail
                };
            }

            return thumbnailViewModel;
        }
    }

    private IColorArrangementData? colorArrangeElementData;

    public override IColorArrangementData ColorArrangementData
    {
        get
        {
            LoadMetaData();
            // A null from the repository item is not cached, so each later read asks the
            // repository item again.
            if (RepositoryColorArrangement != null && colorArrangeElementData == null)
                colorArrangeElementData = RepositoryColorArrangement.ColorArrangementData;
            return colorArrangeElementData!;
        }
    }

    public IRepositoryColorArrangement RepositoryColorArrangement { get; private set; }

    internal void ReloadRepositoryItem(RepositoryCollectionViewModel repositoryCollectionViewModel)
    {
        // If the id no longer resolves to a color arrangement, nothing is changed or raised.
        if (repositoryCollectionViewModel.RepositoryProvider.GetItem(this.Id) is IRepositoryColorArrangement
            colorArrangement)
        {
            RepositoryColorArrangement = colorArrangement;
            RepositoryItemBase = colorArrangement;
            // Clearing the cache makes the next ColorArrangementData read take the data of the new
            // item.
            colorArrangeElementData = null;
            parentFolderViewModel.ParentViewModel.OnKnittingActionItemViewModelChanged(this);

            if (thumbnailViewModel != null)
            {
                // Reading ColorArrangementData here loads the new item's metadata and refills the
                // cache; the existing thumbnail object is updated in place rather than replaced,
                // and if none was built yet it is created later from ThumbnailStream.
                byte[] thumb = ColorArrangementData.MetaData.Thumbnail.ThumbnailData;
                thumbnailViewModel.ThumbnailStream16X16 = thumb;
                thumbnailViewModel.ThumbnailStream32X32 = thumb;
                thumbnailViewModel.ThumbnailStream64X64 = thumb;
                thumbnailViewModel.ThumbnailStream128X168 = thumb;
            }

            OnAllPropertiesChanged();
        }
    }

    public override void Cleanup()
    {
        // Nulling the field makes the next ThumbnailViewModel read build a new one.
        thumbnailViewModel?.Cleanup();
        thumbnailViewModel = null;
    }

    /// <summary>
    /// FÜr die Treibung von Repository Objekten
    /// </summary>
    public void LoadMetaData()
    {
        if (!RepositoryColorArrangement.IsInitializedMetaData)
            RepositoryColorArrangement.LoadMetaData();
    }

    #region IsFileVersionIteration

    private DefaultThumbnailViewModel? thumbnailViewModel;

    private bool IsFileVersionNewer()
    {
        // The item counts as incompatible when the storage schema, resolved through dependency
        // injection, returns a value above zero from CompareToCurrent for the item's file schema.
        return DependencyInjectionFactory.GetInstance<IStorageSchema>()
                   .CompareToCurrent(RepositoryColorArrangement.FileSchema)
               > 0;
    }

    #endregion
}
