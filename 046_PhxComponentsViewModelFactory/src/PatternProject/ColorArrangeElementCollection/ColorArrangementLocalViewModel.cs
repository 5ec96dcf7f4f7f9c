/*
 * Wraps one color arrangement data object for the UI, exposing its metadata, state and key through
 * sub view models and forwarded properties. The constructor subscribes to the data's Changed event
 * and builds the metadata and state view models. Cleanup removes that subscription, cleans up both
 * sub view models and clears the three weak events, so the owning collection must call it when it
 * drops the item. The used and referenced flags are pushed in from outside; each update stores the
 * value and then fires its event.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

namespace Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection
{
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + "}")]
    public class ColorArrangementLocalViewModel : ColorArrangementViewModelBase, IColorArrangementLocalViewModel
    {
        /// <summary>
        /// All three events are held as weak events, so this view model does not keep their
        /// subscribers alive; Cleanup clears them all.
        /// </summary>
        readonly UiWeakEvent exchangeWeakEvent = new UiWeakEvent("LocalColorArrangeElement Data ContentExchange");

        readonly UiWeakEvent updateReferencedUiWeakEvent =
            new UiWeakEvent("LocalColorArrangeElement Update Is Referenced");

        readonly UiWeakEvent updateUsedUiWeakEvent = new UiWeakEvent("LocalColorArrangeElement Update Is Used");

        public ColorArrangementLocalViewModel(ColorArrangementCollectionViewModel parentViewModel,
            IColorArrangementData colorArrangeElementData)
        {
            ParentViewModel = parentViewModel;

            // The data must be set before the sub view models and the key wrapper are built,
            // because all three read from it.
            ColorArrangementData = colorArrangeElementData;

            ColorArrangementData.Changed += OnColorArrangementChanged;

            MetaDataViewModel = new ColorArrangementMetaDataViewModel(this, ColorArrangementData.MetaData);
            StateViewModel = new ColorArrangementStateViewModel(this, ColorArrangementData.StateData);

            // Built from the key at construction and rebuilt when the key changes.
            keyOrId = new UnionKeKeyOrId(Key);
        }

        public string DebuggerDisplay => $"{nameof(ColorArrangementLocalViewModel)} {Name} \t {nameof(Key)} : {Key.Key}";
        public ColorArrangementCollectionViewModel ParentViewModel { get; }

        public event EventHandler<EventArgs<bool>> IsUsedChanged
        {
            add => updateUsedUiWeakEvent.Add(value);
            remove => updateUsedUiWeakEvent.Remove(value);
        }

        public event EventHandler<EventArgs<bool>> IsReferencedChanged
        {
            add => updateReferencedUiWeakEvent.Add(value);
            remove => updateReferencedUiWeakEvent.Remove(value);
        }

        public override DataColor DataColor => MetaDataViewModel.DataColor;

        public bool IsWarpSupported => ColorArrangementData.IsWarpSupported;
        public ushort NumberDesignRowsForStart => ColorArrangementData.NumberDesignRowsForStart;

        /// <summary>
        /// The key wrapper is cached rather than computed on each read; OnColorArrangementChanged
        /// replaces it when the data reports a key change.
        /// </summary>
        private UnionKeKeyOrId keyOrId;
        public override UnionKeKeyOrId KeyOrId => keyOrId;

        public override bool IsFirmware => ColorArrangementData.MetaData.IsFirmware;
        /// <summary>
        /// This kind always reports false here, and false for IsJacquardSymbol below.
        /// </summary>
        public override bool IsFileVersionIncompatible => false;
        public override bool IsFromDb => ColorArrangementData.MetaData.IsFromDb;

        public override bool IsJacquardSymbol => false;

        public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.PatternProjectDataViewModel;
        public override bool IsHidden => ColorArrangementData.MetaData.IsHiddenCps;
        /// <summary>
        /// Width is the needle count of the state data.
        /// </summary>
        public override int Width => ColorArrangementData.StateData.NrOfNeedles;
        public override string Name => ColorArrangementData.MetaData.Name;
        public override IKnittingActionFolderViewModel ParentFolder { get; set; }

        public Guid Id => ColorArrangementData.Id;
        public Key16 Key => ColorArrangementData.Key;
        public IColorArrangementCollectionViewModel ColorArrangementCollectionViewModel => ParentViewModel;
        public GlobalStatusInsertMode? ActiveGlobalStatusInsertMode { get; set; }
        public override IColorArrangementData ColorArrangementData { get; }

        public override Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail.IThumbnailViewModel ThumbnailViewModel => MetaDataViewModel.ThumbnailViewModel;
        public IColorArrangementMetaDataViewModel MetaDataViewModel { get; set; }
        public override KnittingActionKind KnittingActionKind => KnittingActionKind.LocalColorArrangeElement;

        public event EventHandler<EventArgs<IColorArrangementLocalViewModel>> ContentExchange
        {
            add => exchangeWeakEvent.Add(value);
            remove => exchangeWeakEvent.Remove(value);
        }

        /// <summary>
        /// The change is raised by hand because ParentFolder is an auto-property, whose setter
        /// raises nothing.
        /// </summary>
        public void UpdateParentFolder(KnittingActionFolderViewModel newFolder)
        {
            ParentFolder = newFolder;
            OnPropertyChanged(() => ParentFolder);
        }

        /// <summary>
        /// The changed property is not examined; every property is refreshed.
        /// </summary>
        internal void UpdateMetaData(ColorArrangementMetaDataProperties changedProperty)
        {
            OnAllPropertiesChanged();
        }

        public IColorArrangementStateViewModel StateViewModel { get; }

        /// <summary>
        /// Unsubscribing from the data first stops change events from reaching a view model that is
        /// being torn down.
        /// </summary>
        public override void Cleanup()
        {
            ColorArrangementData.Changed -= OnColorArrangementChanged;

            ((ColorArrangementMetaDataViewModel)MetaDataViewModel).Cleanup();
            ((StateBaseViewModel)StateViewModel).Cleanup();
            exchangeWeakEvent.Clear();
            updateReferencedUiWeakEvent.Clear();
            updateUsedUiWeakEvent.Clear();
        }

        /// <summary>
        /// ContentExchange listeners receive this view model as their argument. The metadata view
        /// model then signals a name change so that bindings on the name refresh.
        /// </summary>
        public void ExchangeData(IColorArrangementData eSecondArgument)
        {
            exchangeWeakEvent.FireEvent(this, new EventArgs<IColorArrangementLocalViewModel>(this));
            ((ColorArrangementMetaDataViewModel)MetaDataViewModel).FireNameChangeEvent();
        }

        public override void ChangeLanguage()
        {
            ((ColorArrangementMetaDataViewModel)MetaDataViewModel).ChangeLanguage();
            ((StateBaseViewModel)StateViewModel).ChangeLanguage();

            OnPropertyChanged(() => Name);

            OnPropertyChanged(() => Translation);
        }


        /// <summary>
        /// The property is set before the event fires, so handlers that read IsUsed see the new
        /// value; UpdateReferencedFlag below follows the same order.
        /// </summary>
        internal void UpdateUsedFlag(bool used)
        {
            IsUsed = used;
            updateUsedUiWeakEvent.FireEvent(this, new EventArgs<bool>(used));
        }

        internal void UpdateReferencedFlag(bool referenced)
        {
            IsReferenced = referenced;
            updateReferencedUiWeakEvent.FireEvent(this, new EventArgs<bool>(referenced));
        }

        /// <summary>
        /// A key change rebuilds the cached key wrapper before the notifications, so bindings that
        /// read KeyOrId get the new key. An Id change only raises the KeyOrId notification, and all
        /// other properties are ignored.
        /// </summary>
        void OnColorArrangementChanged(object sender, EventArgs<ColorArrangementDataProperties> e)
        {
            switch (e.Argument)
            {
                case ColorArrangementDataProperties.Key:
                    keyOrId = new UnionKeKeyOrId(Key);
                    OnPropertyChanged(() => KeyOrId);
                    OnPropertyChanged(() => Key);
                    break;
                case ColorArrangementDataProperties.Id:
                    OnPropertyChanged(() => KeyOrId);
                    break;
                // case ColorArrangementDataProperties.StateData: (other version)
                //     OnPropertyChanged(() => KeyOrId);
                //     break;
                // A change in opening direction refreshes IsWarpSupported because that value is
                // derived from it.
                // case ColorArrangementDataProperties.OpeningDirection: (other version)
                //     OnPropertyChanged(() => IsWarpSupported);
                //     break;
            }
        }
    }
}
