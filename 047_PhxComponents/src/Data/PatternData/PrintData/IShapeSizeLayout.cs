using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// The print layout for one ShapeSize. Its items are copies of the default layout.
    /// </summary>
    public interface IShapeSizeLayout : IDataContract, IPrintItemsPresenter
    {
        /// <summary>
        /// Dieser IPrintItemsPresenter ist der Parent der PrintItems
        /// </summary>
        [NotNull]
        IShapeSizeData ShapeSize { get; }

        /// <summary>
        /// Never null. It comes from the default layout it was created from.
        /// </summary>
        [NotNull]
        string PaperId { get; }

        /// <summary>
        /// Setzt das ShapeSizeLayout von DefaultLayout (erzeugt PrintItems und Headers/Footers 1 : 1 als KopieendesDefaultLayouts)
        /// </summary>
        void Create(IDefaultLayout defaultLayout);


        /// <summary>
        /// Aktualisiert die Items des Default Layouts
        /// </summary>
        void Update(IDefaultLayout defaultLayout);

        /// <summary>
        /// Copies items and settings into an existing target layout.
        /// </summary>
        void CopyTo(IShapeSizeLayout targetLayout);
    }
}
