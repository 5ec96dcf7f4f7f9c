using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// A fixed interface GUID. Keep it stable.
    /// </summary>
    [Guid("86C9F94D-B0FE-47CC-8199-018E172BB33B")]
    public interface IShapeCollectionGrading : IShapeCollection
    {
        #region Metadaten-Version (ShapeCollectionRw)
        ///|METADATA-VERSION (ShapeCollectionRw)
        // Zum ändern der Metadaten-Version siehe \Core\Metastore\Architecture\Documentation\MetaDataVersionFileUpdate.txt
        ///VERSION-START 6
        /// BEGIN Version 6
        /// Ver:2009-01-29             Erstellung
        /// 
        /// BEGIN Version 7
        /// Ver:2009-02-09             Performance-Verbeserung
        /// END
        /// 
        /// ---------------------------------------------------------------------------------------------------------
        /// Anmerkungen/Erläuterungen zum Interface und den Eigenschaften bzw. Methoden des Interfaces IShapeCollectionR
        /// ---------------------
        #endregion

        IShapeCollectionGrading PhxClone();
    }
}
