/*
 * Duplicates a raster-form shape collection by writing its PatternProject to a temporary element
 * under the latest storage schema and reading it back into a new instance, pausing transactions
 * meanwhile.
 */
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Rasterformen-Shapes
    /// </summary>
    /// <seealso cref="ShapeCollection" />
    internal class ShapeCollectionRasterForms : ShapeCollection, IShapeCollectionRasterForms
    {
        /// <summary>
        /// Clont die Komponente
        /// </summary>
        public override IShapeCollectionRasterForms PhxClone()
        {
            bool unpause = TransactionManagerInstance.PauseTransaction();
            StorageSchema schema = new StorageSchema();
            schema.LoadLatestSchema();
            // The element only carries data from Save to Load and is not kept afterwards.
            YElement element = new YElement("Clone");
            PatternProject.Save(schema, element);
            ShapeCollectionRasterForms result = new ShapeCollectionRasterForms();            
            // The copy receives its data from the serialized element rather than from the source's
            // own PatternProject.
            result.PatternProject.Load(element);
            if (unpause)
            {
                TransactionManagerInstance.ResumeTransaction();
            }
            return result;
        }
    }
}
