using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;

namespace Phx.Components.ViewModelFactory.Base.Thumbnail
{
    /// <summary>
    /// Stellt ein <see cref="KnittingArrangeElementThumbnailViewModel"/>-Objekt zur Verfügung, welches für die Verbindung der GUI-Controls <br />
    /// und den darunter liegenden Objekten (<see cref="KnittingArrangeElementThumbnail"/>) zuständig ist.
    /// </summary>
    public class KnittingArrangeElementThumbnailViewModel : ThumbnailBaseViewModel
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="KnittingArrangeElementThumbnailViewModel"/>-Klasse.
        /// </summary>
        /// <param name="parentViewModel">The <see cref="ModuleArrangementMetaDataViewModel"/> that is the parent of this class.</param>
        /// <param name="thumbnail">Das zu verbindende <see cref="KnittingArrangeElementThumbnail"/>-Objekt.</param>
        public KnittingArrangeElementThumbnailViewModel(ModuleArrangementMetaDataViewModel parentViewModel, IThumbnail thumbnail) : base(thumbnail)
        {
            ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// Gets the parent <see cref="ModuleArrangementMetaDataViewModel"/> of this class.
        /// </summary>
        public ModuleArrangementMetaDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        protected override byte[] GetThumbnail(Dimension<int> size)
        {
            // Images are cached per size; a new size triggers one render from the module
            // arrangement state.
            if (!Thumbnails.ContainsKey(size))
            {
                Thumbnails[size] = ParentViewModel.ParentViewModel.ModuleArrangementData.StateData.CreateColorThumbnail(size).ToByteArray();
            }

            return Thumbnails[size];
        }
    }
}
