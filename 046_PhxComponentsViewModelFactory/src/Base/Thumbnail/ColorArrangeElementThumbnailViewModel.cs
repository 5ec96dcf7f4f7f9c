using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;

namespace Phx.Components.ViewModelFactory.Base.Thumbnail
{
    /// <summary>
    /// Stellt ein <see cref="ColorArrangeElementThumbnailViewModel"/>-Objekt zur Verfügung, welches für die Verbindung der GUI-Controls <br />
    /// und den darunter liegenden Objekten (<see cref="ColorArrangeElementThumbnail"/>) zuständig ist.
    /// </summary>
    public class ColorArrangeElementThumbnailViewModel : ThumbnailBaseViewModel
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ColorArrangeElementThumbnailViewModel"/>-Klasse.
        /// </summary>
        /// <param name="parentViewModel">The <see cref="ColorArrangementMetaDataViewModel"/> that is the parent of this class.</param>
        /// <param name="thumbnail">Das zu verbindende <see cref="ColorArrangeElementThumbnail"/>-Objekt.</param>
        public ColorArrangeElementThumbnailViewModel(ColorArrangementMetaDataViewModel parentViewModel, IThumbnail thumbnail) : base(thumbnail)
        {
            ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// Gets the parent <see cref="ColorArrangementMetaDataViewModel"/> of this class.
        /// </summary>
        public ColorArrangementMetaDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        protected override byte[] GetThumbnail(Dimension<int> size)
        {
            // Each size is rendered once from the arrangement state and kept until the cache is
            // cleared on a data change or cleanup.
            if (!Thumbnails.ContainsKey(size))
            {
                // Goes through the parent's parent to reach the arrangement data, so both parents
                // must be set before a thumbnail is requested.
                Thumbnails[size] = ParentViewModel.ParentViewModel.ColorArrangementData.StateData.CreateColorThumbnail(size).ToByteArray();
            }

            return Thumbnails[size];
        }
    }
}
