using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;

namespace Phx.Components.ViewModelFactory.Base.Thumbnail
{
    /// <summary>
    /// Stellt ein <see cref="ThumbnailBaseViewModel"/>-Objekt zur Verfügung, welches für die Verbindung der GUI-Controls <br />
    /// und den darunter liegenden Objekten (<see cref="IThumbnail"/>) zuständig ist.
    /// </summary>
    public abstract class ThumbnailBaseViewModel : RepositoryBindingBase, IThumbnailViewModel
    {
        /// <summary>
        /// True only while ThumbnailStream64X64 reads the stored data, so a Data change raised by
        /// that read does not clear the cache.
        /// </summary>
        private bool isPossibleLoadThumbnail;

        /// <summary>
        /// Diese Liste enthält alle Thumbnails nach Größe.
        /// </summary>
        protected readonly Dictionary<Dimension<int>, byte[]> Thumbnails = new Dictionary<Dimension<int>, byte[]>();

        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        protected abstract byte[] GetThumbnail(Dimension<int> size);

        /// <summary>
        /// WeakEvent that is raised when thumbnail has changed.
        /// </summary>
        private readonly UiWeakEvent changeWeakEvent = new UiWeakEvent("Thumbnail Change Event");

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ThumbnailBaseViewModel"/>-Klasse.
        /// </summary>
        /// <param name="thumbnail">Das zu verbindende Thumbnail.</param>
        protected ThumbnailBaseViewModel(IThumbnail thumbnail)
        {
            // Subscribes to the source thumbnail; Cleanup removes the handler again.
            Thumbnail = thumbnail;
            Thumbnail.Changed += OnChanged;
        }

        /// <summary>
        /// Gets/Sets a value indicatung whether the thumbnail data is set by user .
        /// </summary>
        public bool IsUserDefined
        {
            get { return Thumbnail.IsUserDefined; }
            set
            {
                if (IsUserDefined != value)
                {
                    // Changing this flag runs inside a transaction so that it can be undone.
                    TransactionManagerHelper.UseTransaction(TransactionId.ThumbnailIsUserDefined, () => Thumbnail.IsUserDefined = value);
                }
            }
        }

        /// <summary>
        /// Gets the Thumbnail.
        /// </summary>
        public IThumbnail Thumbnail { get; }

        /// <summary>
        /// Gets the Fabric Thumbnail as binary stream.
        /// </summary>
        public byte[] FabricThumbnailStream
        {
            get { return Thumbnail.ThumbnailDataFabric; }
        }

        /// <summary>
        /// Gets the Thumbnail as binary stream 128 X 168.
        /// </summary>
        public byte[] ThumbnailStream128X168
        {
            get
            {
                // A user defined image replaces the rendered one at every size, so the stored 64 x
                // 64 data is returned instead.
                if (IsUserDefined)
                {
                    return ThumbnailStream64X64;
                }
                Dimension<int> size = new Dimension<int>(128, 168);
                return GetThumbnail(size);
            }
        }

        /// <summary>
        /// Gets the Thumbnail as binary stream 16 X 16.
        /// </summary>
        public byte[] ThumbnailStream16X16
        {
            get
            {
                if (IsUserDefined)
                {
                    return ThumbnailStream64X64;
                }
                return GetThumbnail(new Dimension<int>(16, 16));
            }
        }

        /// <summary>
        /// Gets the Thumbnail as binary stream 32 X 32.
        /// </summary>
        public byte[] ThumbnailStream32X32
        {
            get
            {
                if (IsUserDefined)
                {
                    return ThumbnailStream64X64;
                }
                Dimension<int> size = new Dimension<int>(32, 32);
                return GetThumbnail(size);
            }
        }

        /// <summary>
        /// Gets the Thumbnail as binary stream 64 X 64.
        /// </summary>
        public byte[] ThumbnailStream64X64
        {
            get
            {
                // Reading ThumbnailData can load it and raise a Data change; the flag stops
                // OnChanged from treating that as new data.
                isPossibleLoadThumbnail = true;
                byte[] val = Thumbnail.ThumbnailData;
                isPossibleLoadThumbnail = false;

                return val;
            }
        }

        /// <summary>
        /// Ereignis, welches gefeuert wird, wenn sich das Thumbnail geändert hat.
        /// </summary>
        public event EventHandler<EventArgs<ThumbnailProperties>> Changed
        {
            add { changeWeakEvent.Add(value); }
            remove { changeWeakEvent.Remove(value); }
        }

        public override void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }

        public override void Cleanup()
        {
            // The handler is removed so the source thumbnail no longer calls into this view model
            // after cleanup.
            Thumbnail.Changed -= OnChanged;
            Thumbnails.Clear();
        }

        private void OnChanged(object sender, EventArgs<ThumbnailProperties> e)
        {
            switch (e.Argument)
            {
                case ThumbnailProperties.ThumbnailImage:
                    // Data changes raised while the stored data is being read are ignored here;
                    // any other data change clears all cached sizes so they are rendered again.
                    if (!isPossibleLoadThumbnail)
                    {
                        Thumbnails.Clear();

                        OnPropertyChanged(() => ThumbnailStream16X16);
                        OnPropertyChanged(() => ThumbnailStream32X32);
                        OnPropertyChanged(() => ThumbnailStream64X64);
                        OnPropertyChanged(() => ThumbnailStream128X168);
                    }
                    break;
                case ThumbnailProperties.IsUserDefined:
                    OnPropertyChanged(() => IsUserDefined);
                    break;
                case ThumbnailProperties.FabricThumbnailImage:
                    OnPropertyChanged(() => FabricThumbnailStream);
                    break;
            }
            // Subscribers are notified for every property kind, including data changes ignored
            // during a load.
            changeWeakEvent.FireEvent(this, new EventArgs<ThumbnailProperties>(e.Argument));
        }
    }
}
