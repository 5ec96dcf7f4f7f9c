using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.Base.Thumbnail
{
    /// <summary>
    /// Stellt ein <see cref="DesignThumbnailViewModel"/>-Objekt zur Verfügung, welches für die Verbindung der GUI-Controls <br />
    /// und den darunter liegenden Objekten (<see cref="DesignThumbnail"/>) zuständig ist.
    /// </summary>
    public class DesignThumbnailViewModel : ThumbnailBaseViewModel
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="DesignThumbnailViewModel"/>-Klasse.
        /// </summary>
        /// <param name="parentViewModel">The <see cref="SinglePatternDataViewModel"/> that is the parent of this class.</param>
        /// <param name="thumbnail">Das zu verbindende <see cref="DesignThumbnail"/>-Objekt.</param>
        public DesignThumbnailViewModel(SinglePatternDataViewModel parentViewModel, IThumbnail thumbnail) : base(thumbnail)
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
            // Without a design state there is nothing to render, so no image is returned and
            // nothing is cached.
            if (ParentViewModel.DesignState != null)
            {
                if (!Thumbnails.ContainsKey(size))
                {
                    // Rendered once per size; the cached bytes are reused until the source
                    // thumbnail reports new data.
                    Thumbnails[size] = ParentViewModel.DesignState.CreateColorThumbnail(size).ToByteArray();
                }

                return Thumbnails[size];
            }
            else
            {
                return null;
            }
        }
    }
}
