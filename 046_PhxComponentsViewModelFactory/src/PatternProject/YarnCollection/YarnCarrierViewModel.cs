/*
 * Wraps a yarn carrier's data as a yarn element view model. The carrier's Changed event is sent on
 * unchanged to this view model's weak Changed subscribers. A change to its list of
 * yarn-with-colour GUIDs invalidates the carrier's yarn texture, fires BitmapChanged and notifies
 * the parent collection. It then raises a property notification for YarnWithColorGuids.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection
{
    public class YarnCarrierViewModel : YarnElementViewModel, IYarnCarrierViewModel
    {
        #region Constructors

        /// <summary>
        /// Both carrier subscriptions made here are removed together in Cleanup.
        /// </summary>
        public YarnCarrierViewModel(YarnElementCollectionViewModel parentViewModel, IYarnCarrierData yarnCarrier)
            :base(parentViewModel, yarnCarrier)
        {
            YarnCarrier = yarnCarrier;
            YarnCarrier.Changed += YarnCarrierOnChanged;
            YarnCarrier.YarnWithColorGuidsCollectionChanged += YarnCarrierOnYarnCollectionChanged;
        }

        #endregion

        #region Public

        /// <summary>
        /// Set to null by Cleanup, after which YarnWithColorGuids must not be read.
        /// </summary>
        public IYarnCarrierData YarnCarrier { get; private set; }

        public IReadOnlyList<Guid> YarnWithColorGuids
        {
            get { return YarnCarrier.YarnWithColorGuids; }
        }

        public override System.Windows.Media.Imaging.BitmapSource LargePreview
        {
            // Carriers supply no large preview; the getter returns null in every case.
            get { return null; }
        }

        #region Events

        public event EventHandler<EventArgs> BitmapChanged
        {
            add
            {
                bitmapChanged.Add(value);
            }
            remove
            {
                bitmapChanged.Remove(value);
            }
        }

        public event EventHandler<EventArgs<YarnCarrierDataProperties>> Changed
        {
            add
            {
                changedUiWeakEvent.Add(value);
            }
            remove
            {
                changedUiWeakEvent.Remove(value);
            }
        }
        #endregion

        #region Clean up

        public override void Cleanup()
        {
            // The null check makes a second Cleanup call do nothing.
            if (YarnCarrier != null)
            {
                YarnCarrier.Changed -= YarnCarrierOnChanged;
                YarnCarrier.YarnWithColorGuidsCollectionChanged -= YarnCarrierOnYarnCollectionChanged;

                YarnCarrier = null;
            }
        }
        #endregion

        #region Change a YarnElementView
        internal override void UpdateYarn(Action action)
        {
        }
        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// The texture is invalidated first, then this view model's BitmapChanged subscribers are
        /// told, then the parent collection, so every listener is notified after the invalidation.
        /// </summary>
        private void UpdateBitmap()
        {
            YarnTextureCoordinator.InvalidateYarnTexture(this);
            bitmapChanged.FireEvent(this, EventArgs.Empty);
            ParentViewModel.FireBitmapChangedEvent(this);
        }
        #endregion

        #region Events
        private readonly UiWeakEvent bitmapChanged = new UiWeakEvent();

        private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Forwards every carrier property change as a new EventArgs with this view model as
        /// sender, without raising any property notification itself.
        /// </summary>
        private void YarnCarrierOnChanged(object sender, EventArgs<YarnCarrierDataProperties> e)
        {
            changedUiWeakEvent.FireEvent(this, new EventArgs<YarnCarrierDataProperties>(e.Argument));
        }

        private void YarnCarrierOnYarnCollectionChanged(object sender, EventArgs<YarnCarrierDataYarnWithColorGuidsCollectionChangeType, Guid> e)
        {
            UpdateBitmap();

            OnPropertyChanged(() => YarnWithColorGuids);
        }

        #endregion
    }
}
