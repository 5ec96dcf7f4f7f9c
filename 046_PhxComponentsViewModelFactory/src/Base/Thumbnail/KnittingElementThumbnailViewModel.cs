using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.Base.Thumbnail
{
    /// <summary>
    /// Stellt ein <see cref="KnittingElementThumbnailViewModel"/>-Objekt zur Verfügung, welches für die Verbindung der GUI-Controls <br />
    /// und den darunter liegenden Objekten (<see cref="KnittingElementThumbnail"/>) zuständig ist.
    /// </summary>
    public class KnittingElementThumbnailViewModel : ThumbnailBaseViewModel
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="KnittingElementThumbnailViewModel"/>-Klasse.
        /// </summary>
        /// <param name="parentViewModel">The <see cref="ModuleMetaDataViewModel"/> that is the parent of this class.</param>
        /// <param name="thumbnail">Das zu verbindende <see cref="KnittingElementThumbnail"/>-Objekt.</param>
        public KnittingElementThumbnailViewModel(ModuleMetaDataViewModel parentViewModel, IThumbnail thumbnail) : base(thumbnail)
        {
            ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// Gets the parent <see cref="ModuleMetaDataViewModel"/> of this class.
        /// </summary>
        public ModuleMetaDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        protected override byte[] GetThumbnail(Dimension<int> size)
        {
            if (!Thumbnails.ContainsKey(size))
            {
                // Renders from the module data reached through the parent's parent; the result is
                // cached for this size.
                Thumbnails[size] = ParentViewModel.ParentViewModel.ModuleData.StateData.CreateColorThumbnail(size).ToByteArray();
            }

            return Thumbnails[size];
        }
    }
}
