/*
 * Creates an independent copy of a KW shape collection by round-tripping its PatternProject
 * through a temporary element written with the newest schema, with transactions paused around the
 * copy.
 */
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// KW-Shapes
    /// </summary>
    /// <seealso cref="ShapeCollection" />
    internal class ShapeCollectionKw : ShapeCollection, IShapeCollectionKw 
    {
        /// <summary>
        /// Clont die Komponente
        /// </summary>
        public override IShapeCollectionKw PhxClone()
        {
            bool unpause = TransactionManagerInstance.PauseTransaction();
            StorageSchema schema = new StorageSchema();
            // The schema must be loaded before Save so the element is written in the current
            // format.
            schema.LoadLatestSchema();

            YElement element = new YElement("Clone");

            PatternProject.Save(schema, element);
            ShapeCollectionKw result = new ShapeCollectionKw();
            result.PatternProject.Load(element);

            // The flag from PauseTransaction decides whether resuming happens here.
            if (unpause)
            {
                TransactionManagerInstance.ResumeTransaction();
            }

            return result;
        }
    }
}
