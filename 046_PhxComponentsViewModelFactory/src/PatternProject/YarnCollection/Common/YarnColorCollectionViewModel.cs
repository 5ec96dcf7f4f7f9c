/*
 * Presents a yarn element's color combinations to the UI and keeps them in step with the
 * underlying IYarnColorCollectionData. The constructor subscribes to the data's Changed and
 * ColorCombinationsCollectionChanged events, then builds one YarnColorCombinationViewModel per
 * data combination. From then on the handlers add, remove or re-announce items as the data
 * changes. The selected color variant is stored only in the data, is written through the parent
 * element's UpdateYarn, and decides which combination has ShowInPreview set. Cleanup releases the
 * data subscriptions and runs each child's own cleanup.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common
{
    /// <summary>
    /// Every item this class adds is a YarnColorCombinationViewModel created with this instance as
    /// its owner, so the casts to that type elsewhere in the class hold for those items.
    /// </summary>
    public class YarnColorCollectionViewModel : BindingBase,
        ICleanup,
        IYarnColorCollectionViewModel,
        IRepositoryBindingBase,
        INotifyPropertyChanged
    {
        /// <summary>
        /// Listeners of YarnColorCollectionChanged. It is fired on every data Changed notification
        /// and whenever a child reports a change through YarnColorCombinationChanged.
        /// </summary>
        private readonly UiWeakEvent collectionChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Listeners of PreviewColorVariantChanged. It is fired only from the SelectedColorVariant
        /// setter, after a real change.
        /// </summary>
        private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Marker variant meaning the colors come from the pattern. It holds int.MinValue, and
        /// GetIsColorCombinationValid accepts it without looking for a combination.
        /// </summary>
        private readonly int colorsFromPatternIndex = int.MinValue;

        /// <summary>
        /// Marker variant for colors taken from the texture. It also holds int.MinValue, so the
        /// pattern and texture checks give the same answer for any given variant.
        /// </summary>
        private readonly int colorsFromTextureIndex = int.MinValue;

        public YarnColorCollectionViewModel(
          YarnElementCollectionViewModel yarnElementCollectionViewModel,
          YarnElementViewModel parentElement,
          IYarnColorCollectionData yarnColorCollectionData)
        {
            this.ParentViewModel = parentElement;
            this.YarnElementCollectionViewModel = yarnElementCollectionViewModel;
            switch (parentElement.ElementKind)
            {
                // case YarnElementKind.Weft: (other version)
                //     this.colorsFromPatternIndex = -1;
                //     break;
                // case YarnElementKind.TextureWarp: (other version)
                //     colorsFromTextureIndex = -1;
                //     colorsFromPatternIndex = -2;
                //     break;
            }

            // The event subscriptions made here are undone in Cleanup with equal delegates (same
            // method, same target), so the removals match.
            YarnColorCollectionData = yarnColorCollectionData;
            YarnColorCollectionData.Changed += (EventHandler<EventArgs<YarnColorCollectionDataProperties>>)OnYarnColorCollectionDataChanged;
            YarnColorCollectionData.ColorCombinationsCollectionChanged +=
              (EventHandler<EventArgs<YarnColorCollectionDataColorCombinationsCollectionChangeType, IYarnColorCombinationData>>)OnColorCombinationsCollectionChanged;
            // This is the mutable list the class changes. The public collection wraps it
            // read-only, so outside code sees updates but cannot add or remove items.
            YarnColorCombinationItems =
              new ObservableCollection<IYarnColorCombinationViewModel>();
            YarnColorCombinationCollection =
              new ReadOnlyObservableCollection<IYarnColorCombinationViewModel>(YarnColorCombinationItems);
            // One view model per data combination, kept in the data's order.
            foreach (var yarnColorCombinationData in YarnColorCollectionData.ColorCombinations)
            {
                var colorCombinationViewModel = new YarnColorCombinationViewModel(this, yarnColorCombinationData);
                this.YarnColorCombinationItems.Add(colorCombinationViewModel);
            }

            // Marks the combination whose Index equals the stored selection as shown in preview.
            // If none matches, for example when the selection is a marker value or -1, no item is
            // marked.
            var viewModel = (YarnColorCombinationViewModel)this.YarnColorCombinationCollection.FirstOrDefault(itm => itm.Index == this.SelectedColorVariant);
            viewModel?.SetShowInPreview(true);
        }

        public ReadOnlyObservableCollection<IYarnColorCombinationViewModel> YarnColorCombinationCollection { get; }

        public IYarnColorCollectionData YarnColorCollectionData { get; }

        [CanBeNull]
        public YarnElementCollectionViewModel YarnElementCollectionViewModel { get; }

        public YarnElementViewModel ParentViewModel { get; }

        public IYarnElementViewModel YarnElementViewModel => ParentViewModel;

        internal ObservableCollection<IYarnColorCombinationViewModel> YarnColorCombinationItems { get; }

        /// <summary>
        /// Raised for any data change and for child change reports, whatever property changed.
        /// </summary>
        internal event EventHandler YarnColorCollectionChanged
        {
            add
            {
                collectionChangedUiWeakEvent.Add((Delegate)value);
            }
            remove
            {
                collectionChangedUiWeakEvent.Remove((Delegate)value);
            }
        }

        /// <summary>
        /// True when the stored variant equals the pattern marker.
        /// </summary>
        public bool IsColorsFromPatternActive
        {
            get
            {
                return this.SelectedColorVariant == this.colorsFromPatternIndex;
            }
            // Assigning false is ignored. Leaving this mode happens by selecting another variant,
            // after which the getter reads false.
            set
            {
                if (!value)
                    return;
                this.SelectedColorVariant = this.colorsFromPatternIndex;
            }
        }

        public bool IsColorsFromTextureActive
        {
            get
            {
                return this.SelectedColorVariant == this.colorsFromTextureIndex;
            }
            set
            {
                if (!value)
                    return;
                this.SelectedColorVariant = colorsFromTextureIndex;
            }
        }

        public bool GetIsColorCombinationValidByYarnKey(YarnKey yarnKey)
        {
            return this.GetIsColorCombinationValid(yarnKey.ColorVariant);
        }

        /// <summary>
        /// Marker values pass without a lookup; any other value needs a combination with that
        /// Index. Example: with combinations indexed 0, 1 and 2, variant 1 is valid and variant 5
        /// is not.
        /// </summary>
        public bool GetIsColorCombinationValid(int colorVariant)
        {
            if (colorVariant == this.colorsFromPatternIndex)
            {
                return true;
            }

            if (colorVariant == this.colorsFromTextureIndex)
            {
                return true;
            }

            return this.YarnColorCombinationCollection.Any(itm => itm.Index == colorVariant);
        }

        /// <summary>
        /// Selects the pattern marker, the same as setting IsColorsFromPatternActive to true.
        /// </summary>
        public void SetTransparentActive()
        {
            this.SelectedColorVariant = this.colorsFromPatternIndex;
        }

        /// <summary>
        /// Selects the texture marker, the same as setting IsColorsFromTextureActive to true.
        /// </summary>
        public void SetColorsFromTextureTransparentActive()
        {
            this.SelectedColorVariant = this.colorsFromTextureIndex;
        }

        public event EventHandler PreviewColorVariantChanged
        {
            add
            {
                this.changedUiWeakEvent.Add((Delegate)value);
            }
            remove
            {
                this.changedUiWeakEvent.Remove((Delegate)value);
            }
        }

        /// <summary>
        /// Resolves the thumbnail generator from the container on each call and renders the
        /// parent's database element in the currently selected variant.
        /// </summary>
        public BitmapSource GetSelectedColorVariantPreview()
        {
            var service = DependencyInjectionFactory.GetInstance<IYarnThumbnailGenerator2>();
            return service.CreateBitmapSource(this.ParentViewModel.YarnDataBaseElement, SelectedColorVariant);
        }
       
        /// <summary>
        /// Unhooks both data events, then cleans up each remaining child. Combinations removed
        /// earlier were already cleaned up in OnColorCombinationsCollectionChanged.
        /// </summary>
        public void Cleanup()
        {
            this.YarnColorCollectionData.Changed -= (EventHandler<EventArgs<YarnColorCollectionDataProperties>>)OnYarnColorCollectionDataChanged;
            YarnColorCollectionData.ColorCombinationsCollectionChanged -=
              (EventHandler<EventArgs<YarnColorCollectionDataColorCombinationsCollectionChangeType, IYarnColorCombinationData>>)OnColorCombinationsCollectionChanged;
            foreach (var yarnColorCombinationViewModel in this.YarnColorCombinationCollection)
            {
                var itm = (YarnColorCombinationViewModel)yarnColorCombinationViewModel;
                itm.Cleanup();
            }
        }

        private void OnYarnColorCollectionDataChanged(
          object sender,
          EventArgs<YarnColorCollectionDataProperties> e)
        {
            // The two Is…Active flags derive from SelectedColorVariant, so all three are announced
            // together.
            if (e.Argument == YarnColorCollectionDataProperties.SelectedColorVariant)
            {
                this.OnPropertyChanged<int>((System.Linq.Expressions.Expression<Func<int>>)(() => this.SelectedColorVariant));
                this.OnPropertyChanged<bool>((System.Linq.Expressions.Expression<Func<bool>>)(() => this.IsColorsFromPatternActive));
                this.OnPropertyChanged<bool>((System.Linq.Expressions.Expression<Func<bool>>)(() => this.IsColorsFromTextureActive));
            }
            // Fired for every data change, not only a change of selection.
            collectionChangedUiWeakEvent.FireEvent(this, EventArgs.Empty);
        }

        private void OnColorCombinationsCollectionChanged(
          object sender,
          EventArgs<YarnColorCollectionDataColorCombinationsCollectionChangeType, IYarnColorCombinationData> e)
        {
            // Added appends a new view model at the end. Removed finds the item by reference to
            // its data object, cleans it up and then removes it. Other change types, and data with
            // no matching item, are ignored.
            var yarnColorCombinationData = e.SecondArgument;
            switch (e.FirstArgument)
            {
                case YarnColorCollectionDataColorCombinationsCollectionChangeType.Added:
                    var viewModel = new YarnColorCombinationViewModel(this, yarnColorCombinationData);
                    YarnColorCombinationItems.Add(viewModel);
                    break;
                case YarnColorCollectionDataColorCombinationsCollectionChangeType.Removed:
                    {
                        var combinationToRemove = YarnColorCombinationItems.FirstOrDefault(itm => itm.YarnColorCombinationData == yarnColorCombinationData);
                        if (combinationToRemove != null)
                        {
                            var itm = (YarnColorCombinationViewModel)combinationToRemove;
                            itm.Cleanup();
                            this.YarnColorCombinationItems.Remove(combinationToRemove);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Called by a child whose preview flag changed. It clears the flag on every other
        /// combination, then selects the Index of the first item still flagged, or -1 when none is.
        /// Example: if the calling item with Index 2 is flagged, the selection becomes 2; if it is
        /// unflagged too, the selection becomes -1.
        /// </summary>
        internal void UpdateShowInPreview(YarnColorCombinationViewModel yarnColorCombinationViewModel, bool value)
        {
            foreach (var yarnColorCombinationViewModel1 in YarnColorCombinationCollection)
            {
                if (yarnColorCombinationViewModel1 != yarnColorCombinationViewModel)
                {
                    var itm = (YarnColorCombinationViewModel)yarnColorCombinationViewModel1;
                    itm.SetShowInPreview(false);
                }
            }
            this.SelectedColorVariant = GetColorVariantIndex();
        }

        public IYarnColorCombinationViewModel GetCombinationByYarnKey(YarnKey yarnKey)
        {
            // A combination is returned only for a key naming this collection's parent element,
            // with the same Key and Kind. Otherwise the result is null, even if some combination
            // has that Index.
            if (this.ParentViewModel.YarnKey.Key.Equals(yarnKey.Key) && this.ParentViewModel.YarnKey.Kind.Equals((object)yarnKey.Kind))
            {
                return this.YarnColorCombinationCollection.FirstOrDefault(itm => itm.Index == yarnKey.ColorVariant);
            }

            return (IYarnColorCombinationViewModel)null;
        }

        public IYarnColorCombinationViewModel GetCombinationByColorVariant(int colorVariant)
        {
            IYarnColorCombinationViewModel combinationViewModel = this.YarnColorCombinationCollection.FirstOrDefault(itm => itm.Index == colorVariant);
            return combinationViewModel;
        }

        /// <summary>
        /// Reads and writes go straight to the data, so there is no local copy to keep in sync.
        /// </summary>
        public int SelectedColorVariant
        {
            get
            {
                return this.YarnColorCollectionData.SelectedColorVariant;
            }
            set
            {
                // Equal values return early, so there is no write, no flag update and no event.
                if (this.SelectedColorVariant == value)
                {
                    return;
                }

                // The write goes through the parent's UpdateYarn. Property-changed notices come
                // from OnYarnColorCollectionDataChanged when the data raises Changed, not from
                // this setter.
                this.UpdateYarn(() => this.YarnColorCollectionData.SelectedColorVariant = value);
                // Only combinations whose Index equals the new value get ShowInPreview true; all
                // others get false. For a marker value or -1, no item is shown.
                foreach (var yarnColorCombinationViewModel in YarnColorCombinationCollection)
                {
                    var combinationViewModel = yarnColorCombinationViewModel;
                    ((YarnColorCombinationViewModel)combinationViewModel).SetShowInPreview(combinationViewModel.Index == value);
                }
                // Fired after the flags are updated, so handlers see the new preview state.
                this.changedUiWeakEvent.FireEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns -1 when no combination is flagged; otherwise the Index of the first flagged item
        /// in collection order.
        /// </summary>
        private int GetColorVariantIndex()
        {
            var returnValue = -1;
            var viewModel = this.YarnColorCombinationCollection.FirstOrDefault(itm => itm.ShowInPreview);
            if (viewModel != null)
            {
                returnValue = viewModel.Index;
            }
            return returnValue;
        }

        /// <summary>
        /// Children route their data writes through here to the parent element.
        /// </summary>
        internal void UpdateYarn(Action action)
        {
            ParentViewModel.UpdateYarn(action);
        }

        internal void YarnColorCombinationChanged(YarnColorCombinationViewModel yarnColorCombinationViewModel)
        {
            collectionChangedUiWeakEvent.FireEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing when the key belongs to another element or no combination has its
        /// ColorVariant.
        /// </summary>
        internal void UpdateUsedFlag(bool used, YarnKey yarnKey)
        {
            (this.GetCombinationByYarnKey(yarnKey) as YarnColorCombinationViewModel)?.UpdateUsedFlag(used);
        }

        /// <summary>
        /// Same lookup as UpdateUsedFlag, so a foreign or unknown key changes nothing.
        /// </summary>
        internal void UpdateReferencedFlag(bool referenced, YarnKey yarnKey)
        {
            (this.GetCombinationByYarnKey(yarnKey) as YarnColorCombinationViewModel)?.UpdateReferencedFlag(referenced);
        }
    }
}
