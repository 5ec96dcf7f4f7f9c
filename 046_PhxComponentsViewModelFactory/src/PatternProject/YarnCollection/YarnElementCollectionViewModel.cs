/*
 * Mirrors a yarn element data collection as four observable lists of view models (yarn types,
 * textures, carriers and platings), each exposed to consumers through a read-only wrapper. The
 * constructor feeds every existing data item through the same change handlers that later serve
 * live change events, so initial loading and later updates build view models in one way. Once the
 * lists are filled, it applies the used and referenced flags reported by the project's status view
 * model to the matching elements. Lookups by key pick a list by element kind, Cleanup detaches
 * from the data collection and cleans up each child, and two weak events are raised through
 * internal Fire methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

public class YarnElementCollectionViewModel : RepositoryBindingBase, IYarnElementCollectionViewModel
{
    /// <summary>
    /// Backing stores for the two public events: their add and remove accessors register handlers
    /// with these UiWeakEvent instances, not with an ordinary delegate field.
    /// </summary>
    private readonly UiWeakEvent bitmapChanged = new();
    private readonly UiWeakEvent stitchGeometryModelChanged = new();

    /// <summary>
    /// Only this class changes these four lists, through the change handlers; the public read-only
    /// collections wrap them, so consumers see each change but cannot add or remove items
    /// themselves.
    /// </summary>
    private readonly AsyncObservableCollection<IYarnTypeViewModel>
        internalYarnTypeItems = new();

    private readonly AsyncObservableCollection<IYarnTextureViewModel>
        internalYarnTextureItems = new();

    private readonly AsyncObservableCollection<IYarnCarrierViewModel>
        internalYarnCarrierItems = new();

    private readonly AsyncObservableCollection<IYarnPlatingViewModel>
        internalYarnPlatingItems = new();


    /// <summary>
    /// The order matters: the read-only wrappers exist before any item is added, the current data
    /// is replayed before subscribing so each existing item is added once, and the status flags
    /// come last because they look up view models that must already be in the lists.
    /// </summary>
    public YarnElementCollectionViewModel(PatternProjectDataViewModel parentViewModel,
        IYarnElementCollection yarnElementCollection)
    {
        ParentViewModel = parentViewModel;
        YarnElementCollection = yarnElementCollection;

        YarnPlatingCollection = new ReadOnlyObservableCollection<IYarnPlatingViewModel>(internalYarnPlatingItems);
        YarnCarrierCollection = new ReadOnlyObservableCollection<IYarnCarrierViewModel>(internalYarnCarrierItems);
        YarnTextureCollection = new ReadOnlyObservableCollection<IYarnTextureViewModel>(internalYarnTextureItems);
        YarnTypeCollection = new ReadOnlyObservableCollection<IYarnTypeViewModel>(internalYarnTypeItems);

        // Each existing item is passed to its handler as an Added change with a null sender, which
        // the handlers never read.
        foreach (var itm in YarnElementCollection.YarnTypes)
        {
            this.OnYarnTypeCollectionChanged(null,
                new EventArgs<YarnTypeCollectionChangeType, IYarnTypeData>(YarnTypeCollectionChangeType.Added, itm));
        }

        foreach (var itm in YarnElementCollection.YarnPlatings)
        {
            this.OnYarnPlatingCollectionChanged(null,
                new EventArgs<YarnPlatingCollectionChangeType, IYarnPlatingData>(YarnPlatingCollectionChangeType.Added,
                    itm));
        }

        foreach (var itm in YarnElementCollection.YarnTextures)
        {
            this.OnYarnTextureCollectionChanged(null,
                new EventArgs<YarnTextureCollectionChangeType, IYarnTextureData>(YarnTextureCollectionChangeType.Added,
                    itm));
        }

        foreach (var itm in YarnElementCollection.YarnCarriers)
        {
            this.OnYarnCarrierCollectionChanged(null,
                new EventArgs<YarnCarrierCollectionChangeType, IYarnCarrierData>(YarnCarrierCollectionChangeType.Added,
                    itm));
        }

        // Cleanup detaches these same four handlers.
        YarnElementCollection.YarnTypeCollectionChanged += OnYarnTypeCollectionChanged;
        YarnElementCollection.YarnPlatingCollectionChanged += OnYarnPlatingCollectionChanged;
        YarnElementCollection.YarnTextureCollectionChanged += OnYarnTextureCollectionChanged;
        YarnElementCollection.YarnCarrierCollectionChanged += OnYarnCarrierCollectionChanged;

        InitUsedFlags();
        InitReferencedFlags();
    }

    /// <summary>
    /// For each yarn key that the used-information view model reports, looks up the matching view
    /// model and has that same view model set its used status to true; the lookup can give null
    /// when no view model matches, and that null is passed on unchanged. The cast needs the status
    /// view model's used information to be the concrete UsedInformationViewModel, or it throws
    /// InvalidCastException.
    /// </summary>
    private void InitUsedFlags()
    {
        foreach (var key in ((UsedInformationViewModel)PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel)
                     .GetAllUsedYarnKeys())
        {
            var usedElementViewModel = GetYarnElementViewModel(key) as YarnElementViewModel;

            ((UsedInformationViewModel)PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel)
                .UpdateYarnElementStatus(usedElementViewModel, key, true);
        }
    }

    /// <summary>
    /// Same pattern as InitUsedFlags, for the keys the referenced-information view model reports;
    /// being internal, other code in the assembly can call it again to reapply the referenced
    /// flags.
    /// </summary>
    internal void InitReferencedFlags()
    {
        foreach (var yarnKey in ((StatusViewModel)PatternProjectDataViewModel.StatusViewModel).ReferencedInformationViewModel
                     .GetAllReferencedYarnKeys())
        {
            var refElementViewModel = GetYarnElementViewModel(yarnKey) as YarnElementViewModel;
            ((StatusViewModel)PatternProjectDataViewModel.StatusViewModel).ReferencedInformationViewModel.UpdateYarnElementStatus(
                refElementViewModel, yarnKey, true);
        }
    }

    /// <summary>
    /// Subscribers are kept by the UiWeakEvent, and FireBitmapChangedEvent raises the event with
    /// this collection as sender.
    /// </summary>
    public event EventHandler<EventArgs<IYarnElementViewModel>>? YarnElementBitmapChanged
    {
        add => bitmapChanged.Add(value);
        remove => bitmapChanged.Remove(value);
    }

    public event EventHandler<EventArgs<IYarnElementViewModel>>? StitchGeometryModelChanged
    {
        add => stitchGeometryModelChanged.Add(value);
        remove => stitchGeometryModelChanged.Remove(value);
    }

    public IYarnCarrierViewModel GetYarnCarrierViewModel(Key16 key)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Picks the list from the key's Kind and returns the first view model whose YarnKey.Key equals
    /// the given Key; only Kind and Key take part, so other parts of a YarnKey do not change the
    /// result. An unknown kind or a key with no match both give null.
    /// </summary>
    public IYarnElementViewModel GetYarnElementViewModel(YarnKey yarnKey)
    {
        switch (yarnKey.Kind)
        {
            case YarnElementKind.YarnType:
                return internalYarnTypeItems.FirstOrDefault(itm => itm.YarnKey.Key.Equals(yarnKey.Key));

            case YarnElementKind.YarnCarrier:
                return internalYarnCarrierItems.FirstOrDefault(itm => itm.YarnKey.Key.Equals(yarnKey.Key));
            case YarnElementKind.Plating:
                return internalYarnPlatingItems.FirstOrDefault(itm => itm.YarnKey.Key.Equals(yarnKey.Key));

            case YarnElementKind.YarnTexture:
                return internalYarnTextureItems.FirstOrDefault(itm => itm.YarnKey.Key.Equals(yarnKey.Key));
            default:
                return null;
        }
    }

    public IYarnElementViewModel GetYarnElementViewModel(IYarnBaseElementData yarnBaseElementData)
    {
        // The third constructor argument, -1, has no effect on the result, since the lookup above
        // compares only Kind and Key.
        return GetYarnElementViewModel(new YarnKey(yarnBaseElementData.Key, yarnBaseElementData.ElementKind, -1));
    }

    public ReadOnlyObservableCollection<IYarnTypeViewModel> YarnTypeCollection { get; }

    public ReadOnlyObservableCollection<IYarnTextureViewModel> YarnTextureCollection { get; }

    public ReadOnlyObservableCollection<IYarnCarrierViewModel> YarnCarrierCollection { get; }

    public ReadOnlyObservableCollection<IYarnPlatingViewModel> YarnPlatingCollection { get; }

    /// <summary>
    /// Yields lazily in a fixed order: all yarn types, then textures, then carriers, then platings;
    /// the lists are read only when the caller enumerates.
    /// </summary>
    public IEnumerable<IYarnElementViewModel> GetAllYarnElements()
    {
        foreach (var yarnTypeViewModel in internalYarnTypeItems)
        {
            yield return yarnTypeViewModel;
        }

        foreach (var yarnTextureViewModel in internalYarnTextureItems)
        {
            yield return yarnTextureViewModel;
        }

        foreach (var yarnCarrierViewModel in internalYarnCarrierItems)
        {
            yield return yarnCarrierViewModel;
        }

        foreach (var yarnPlatingViewModel in internalYarnPlatingItems)
        {
            yield return yarnPlatingViewModel;
        }
    }

    public IYarnTypeViewModel GetYarnTypeViewModel(Key16 key)
    {
        // Matches on the key of the wrapped data rather than on YarnKey; gives null when no yarn
        // type has that key, and the texture and plating lookups below work the same way.
        return internalYarnTypeItems.FirstOrDefault(itm => itm.YarnTypeData.Key.Equals(key));
    }

    public IYarnTextureViewModel GetYarnTextureViewModel(Key16 key)
    {
        return internalYarnTextureItems.FirstOrDefault(itm => itm.YarnTextureData.Key.Equals(key));
    }

    public IYarnPlatingViewModel GetYarnPlatingViewModel(Key16 key)
    {
        return internalYarnPlatingItems.FirstOrDefault(itm => itm.YarnPlating.Key.Equals(key));
    }

    public IYarnElementCollection YarnElementCollection { get; }

    public PatternProjectDataViewModel ParentViewModel { get; }

    public IPatternProjectDataViewModel PatternProjectDataViewModel => this.ParentViewModel;


    /// <summary>
    /// Handlers are detached first, so no data change arrives while the children are being cleaned
    /// up. Only items of the concrete view model types are cleaned; the lists themselves are not
    /// cleared.
    /// </summary>
    public override void Cleanup()
    {
        YarnElementCollection.YarnTypeCollectionChanged -= OnYarnTypeCollectionChanged;
        YarnElementCollection.YarnPlatingCollectionChanged -= OnYarnPlatingCollectionChanged;
        YarnElementCollection.YarnTextureCollectionChanged -= OnYarnTextureCollectionChanged;
        YarnElementCollection.YarnCarrierCollectionChanged -= OnYarnCarrierCollectionChanged;

        foreach (var itm in internalYarnTextureItems.OfType<YarnTextureViewModel>())
        {
            itm.Cleanup();
        }

        foreach (var yarnPlating in internalYarnPlatingItems.OfType<YarnPlatingViewModel>())
        {
            yarnPlating.Cleanup();
        }

        foreach (var yarnCarrier in internalYarnCarrierItems.OfType<YarnCarrierViewModel>())
        {
            yarnCarrier.Cleanup();
        }

        foreach (var yarnType in internalYarnTypeItems.OfType<YarnTypeViewModel>())
            yarnType.Cleanup();
    }

    public override void ChangeLanguage()
    {
        // Each item of the concrete YarnElementViewModel type refreshes its own texts before this
        // class raises a change for its Translation property.
        this.internalYarnTypeItems.OfType<YarnElementViewModel>().ForEach(itm => itm.OnLanguageChanged());
        this.internalYarnCarrierItems.OfType<YarnElementViewModel>().ForEach(itm => itm.OnLanguageChanged());
        this.internalYarnPlatingItems.OfType<YarnElementViewModel>().ForEach(itm => itm.OnLanguageChanged());
        this.internalYarnTextureItems.OfType<YarnElementViewModel>().ForEach(itm => itm.OnLanguageChanged());
        OnPropertyChanged(() => Translation);
    }

    /// <summary>
    /// A null list does nothing; keys without a view model, or whose view model is not a
    /// YarnElementViewModel, are skipped, and each match has UpdatePreview called on it.
    /// </summary>
    public void UpdateYarnBitmaps(IReadOnlyList<YarnKey>? changedYarns)
    {
        if (changedYarns is null)
            return;
        foreach (var changedYarn in changedYarns)
        {
            if (GetYarnElementViewModel(changedYarn) is YarnElementViewModel itm)
                itm.UpdatePreview();
        }
    }


    /// <summary>
    /// Internal, so that code in this assembly can raise the public event with this collection as
    /// sender and the changed element in the arguments.
    /// </summary>
    internal void FireBitmapChangedEvent(YarnElementViewModel yarnElementViewModel)
    {
        bitmapChanged.FireEvent(this, new EventArgs<IYarnElementViewModel>(yarnElementViewModel));
    }

    internal void FireStitchGeometryModelChangedEvent(YarnElementViewModel yarnBaseViewModel)
    {
        stitchGeometryModelChanged.FireEvent(this, new EventArgs<IYarnElementViewModel>(yarnBaseViewModel));
    }

    /// <summary>
    /// Added wraps the data in a new carrier view model. Removed looks for the view model by
    /// reference equality with the data object, not by key: a different instance with the same key
    /// matches nothing, and then nothing happens. A found item is cleaned up before it leaves the
    /// list.
    /// </summary>
    private void OnYarnCarrierCollectionChanged(object? sender,
        EventArgs<YarnCarrierCollectionChangeType, IYarnCarrierData> e)
    {
        switch (e.FirstArgument)
        {
            case YarnCarrierCollectionChangeType.Added:
            {
                (internalYarnCarrierItems).AddSyncToUiThread(new YarnCarrierViewModel(this, e.SecondArgument));
                break;
            }
            case YarnCarrierCollectionChangeType.Removed:
            {
                var item = internalYarnCarrierItems.OfType<YarnCarrierViewModel>()
                    .FirstOrDefault(itm => itm.YarnCarrier == e.SecondArgument);

                if (item != null)
                {
                    item.Cleanup();
                    (internalYarnCarrierItems).RemoveSyncToUiThread(item);
                }

                break;
            }
            case YarnCarrierCollectionChangeType.Exchanged:
                // Looks the carrier up by key, not by reference.
                if (internalYarnCarrierItems.OfType<YarnCarrierViewModel>()
                        .FirstOrDefault(itm => itm.YarnCarrier.Key.Equals(e.SecondArgument.Key)) != null)
                {
                    throw new NotImplementedException();
                }

                break;
        }
    }

    /// <summary>
    /// Follows the carrier handler for Added and Removed; Exchanged instead finds the texture view
    /// model by key and has it take over the exchanged data.
    /// </summary>
    private void OnYarnTextureCollectionChanged(object? sender,
        EventArgs<YarnTextureCollectionChangeType, IYarnTextureData> e)
    {
        switch (e.FirstArgument)
        {
            case YarnTextureCollectionChangeType.Added:
            {
                (internalYarnTextureItems).AddSyncToUiThread(
                    new YarnTextureViewModel(this, e.SecondArgument));
                break;
            }
            case YarnTextureCollectionChangeType.Removed:
            {
                var item = internalYarnTextureItems.OfType<YarnTextureViewModel>()
                    .FirstOrDefault(itm => itm.YarnTextureData == e.SecondArgument);

                if (item != null)
                {
                    item.Cleanup();
                    (internalYarnTextureItems).RemoveSyncToUiThread(item);
                }

                break;
            }
            case YarnTextureCollectionChangeType.Exchanged:
                var textureViewModel = internalYarnTextureItems.OfType<YarnTextureViewModel>()
                    .FirstOrDefault(itm => itm.YarnTextureData.Key.Equals(e.SecondArgument.Key));
                // Returning here is the same as breaking, since nothing runs after the switch.
                if (textureViewModel is null)
                    return;
                textureViewModel.ExchangeData();
                break;
        }
    }

    /// <summary>
    /// Follows the carrier handler, including the reference match on Removed and the key match on
    /// Exchanged.
    /// </summary>
    private void OnYarnPlatingCollectionChanged(object? sender,
        EventArgs<YarnPlatingCollectionChangeType, IYarnPlatingData> e)
    {
        switch (e.FirstArgument)
        {
            case YarnPlatingCollectionChangeType.Added:
            {
                (internalYarnPlatingItems).AddSyncToUiThread(
                    new YarnPlatingViewModel(this, e.SecondArgument));
                break;
            }
            case YarnPlatingCollectionChangeType.Removed:
            {
                var item = internalYarnPlatingItems.OfType<YarnPlatingViewModel>()
                    .FirstOrDefault(itm => itm.YarnPlating == e.SecondArgument);

                if (item != null)
                {
                    item.Cleanup();
                    (internalYarnPlatingItems).RemoveSyncToUiThread(item);
                }

                break;
            }
            case YarnPlatingCollectionChangeType.Exchanged:
                if (internalYarnPlatingItems.OfType<YarnPlatingViewModel>()
                        .FirstOrDefault(itm => itm.YarnPlating.Key.Equals(e.SecondArgument.Key)) != null)
                {
                    throw new NotImplementedException();
                }

                break;
        }
    }

    /// <summary>
    /// Follows the texture handler: Added wraps the data, Removed matches the data object by
    /// reference and cleans up before removing, and Exchanged finds the view model by key and calls
    /// ExchangeData on it, doing nothing when no key matches.
    /// </summary>
    private void OnYarnTypeCollectionChanged(object? sender,
        EventArgs<YarnTypeCollectionChangeType, IYarnTypeData> e)
    {
        switch (e.FirstArgument)
        {
            case YarnTypeCollectionChangeType.Added:
            {
                (internalYarnTypeItems).AddSyncToUiThread(
                    new YarnTypeViewModel(this, e.SecondArgument));
                break;
            }
            case YarnTypeCollectionChangeType.Removed:
            {
                var item = internalYarnTypeItems.OfType<YarnTypeViewModel>()
                    .FirstOrDefault(itm => itm.YarnTypeData == e.SecondArgument);

                if (item != null)
                {
                    item.Cleanup();
                    (internalYarnTypeItems).RemoveSyncToUiThread(item);
                }

                break;
            }
            case YarnTypeCollectionChangeType.Exchanged:
                var itm = internalYarnTypeItems.OfType<YarnTypeViewModel>()
                    .FirstOrDefault(itm => itm.YarnTypeData.Key.Equals(e.SecondArgument.Key));
                if (itm is null)
                    return;
                itm.ExchangeData();
                break;
        }
    }
}
