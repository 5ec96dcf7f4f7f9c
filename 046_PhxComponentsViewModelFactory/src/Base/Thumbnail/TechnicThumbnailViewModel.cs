using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.Base.Thumbnail
{
    /// <summary>
    /// Stellt ein <see cref="TechnicThumbnailViewModel"/>-Objekt zur Verfügung, welches für die Verbindung der GUI-Controls <br />
    /// und den darunter liegenden Objekten (<see cref="TechnicThumbnail"/>) zuständig ist.
    /// </summary>
    public class TechnicThumbnailViewModel : ThumbnailBaseViewModel
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="TechnicThumbnailViewModel"/>-Klasse.
        /// </summary>
        /// <param name="parentViewModel">The <see cref="SinglePatternDataViewModel"/> that is the parent of this class.</param>
        /// <param name="thumbnail">Das zu verbindende <see cref="TechnicThumbnail"/>-Objekt.</param>
        public TechnicThumbnailViewModel(SinglePatternDataViewModel parentViewModel, IThumbnail thumbnail) : base(thumbnail)
        {
            ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// Gets the parent <see cref="SinglePatternDataViewModel"/> of this class.
        /// </summary>
        public SinglePatternDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        protected override byte[] GetThumbnail(Dimension<int> size)
        {
            // Without a technic state no new image is rendered, but an image cached for this size
            // is still returned.
            if (ParentViewModel.TechnicState != null)
            {
                if (!Thumbnails.ContainsKey(size))
                {
                    Thumbnails[size] = ParentViewModel.TechnicState.CreateColorThumbnail(size).ToByteArray();
                }
            }

            // TryGetValue covers the case where the state is missing and nothing was cached for
            // this size, which gives null.
            return Thumbnails.TryGetValue(size, out byte[] thumbnail) ? thumbnail : null;
        }
    }
}
