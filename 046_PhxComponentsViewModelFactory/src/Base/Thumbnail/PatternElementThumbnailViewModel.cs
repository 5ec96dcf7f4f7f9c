using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

namespace Phx.Components.ViewModelFactory.Base.Thumbnail
{
    /// <summary>
    /// Stellt ein <see cref="PatternElementThumbnailViewModel"/>-Objekt zur Verfügung, welches für die Verbindung der GUI-Controls <br />
    /// und den darunter liegenden Objekten (<see cref="PatternElementThumbnail"/>) zuständig ist.
    /// </summary>
    public class PatternElementThumbnailViewModel : ThumbnailBaseViewModel
    {
        /// <summary>
        /// Gets the parent <see cref="PatternElementLocalViewModel"/> of this class.
        /// </summary>
        public PatternElementLocalViewModel ParentViewModel
        {
            get;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="PatternElementThumbnailViewModel"/>-Klasse.
        /// </summary>
        /// <param name="parentViewModel">The <see cref="PatternElementLocalViewModel"/> that is the parent of this class.</param>
        /// <param name="thumbnail">Das zu verbindende <see cref="PatternElementThumbnail"/>-Objekt.</param>
        public PatternElementThumbnailViewModel(PatternElementLocalViewModel parentViewModel, IThumbnail thumbnail) : base(thumbnail)
        {
            ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        protected override byte[] GetThumbnail(Dimension<int> size)
        {
            // Each requested size is rendered once from the parent's state and then served from
            // the cache.
            if (!Thumbnails.ContainsKey(size))
            {
                Thumbnails[size] = ParentViewModel.State.CreateColorThumbnail(size).ToByteArray();
            }

            return Thumbnails[size];
        }
    }
}
