/*
 * Clones a grading shape collection by saving its PatternProject into a fresh element under the
 * latest storage schema, then loading that element into a new instance while transaction recording
 * is paused.
 */
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Gradeierungs-Shapes
    /// </summary>
    internal class ShapeCollectionGrading : ShapeCollection, IShapeCollectionGrading
    {
        /// <summary>
        ///     Clont die Komponente
        /// </summary>
        public override IShapeCollectionGrading PhxClone()
        {
            bool unpause = TransactionManagerInstance.PauseTransaction();
            StorageSchema schema = new StorageSchema();
            schema.LoadLatestSchema();

            YElement element = new YElement("Clone");

            PatternProject.Save(schema, element);
            ShapeCollectionGrading result = new ShapeCollectionGrading();
            // The new instance gets its pattern data only from this saved element.
            result.PatternProject.Load(element);

            // Resumes only when PauseTransaction returned true; otherwise the transaction state is
            // left as found.
            if (unpause)
            {
                TransactionManagerInstance.ResumeTransaction();
            }

            return result;
        }
    }
}
