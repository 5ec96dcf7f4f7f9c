using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// A fixed interface GUID. Keep it stable.
    /// </summary>
    [Guid("3540EF02-C8FE-4889-9C16-B3CEFF28D7CD")]
    public interface IShapeCollectionKw : IShapeCollection
    {
        #region Metadaten-Version (ShapeCollectionKw)
        ///|METADATA-VERSION (ShapeCollectionKw)
        // Zum ändern der Metadaten-Version siehe \Core\Metastore\Architecture\Documentation\MetaDataVersionFileUpdate.txt
        ///VERSION-START 7
        /// BEGIN Version 7
        /// Ver:2009-02-08             Erstellung
        /// END
        /// 
        /// ---------------------------------------------------------------------------------------------------------
        /// Anmerkungen/Erläuterungen zum Interface und den Eigenschaften bzw. Methoden des Interfaces IShapeCollectionKw
        /// ---------------------
        #endregion
        IShapeCollectionKw PhxClone();
    }
}
