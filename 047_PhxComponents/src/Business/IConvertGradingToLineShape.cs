/*
 * Converts a shape collection to line shapes, optionally for selected sizes only, and converts a
 * single shape to grading.
 */
namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Phx.Components.Data;

    using Phx.Components.Data.PatternData.Shape;

    [Guid("3085B6B5-1CE8-426E-8285-0857E787FB7D")]
    public interface IConvertGradingToLineShape
    {
        IShapeCollection ConvertToLineShape(IShapeCollection sourceShapeData);
        /// <summary>
        /// The key list is passed by ref, so the implementation may fill or replace the caller's
        /// list.
        /// </summary>
        IShapeCollection ConvertToLineShape(IShapeCollection sourceShapeData, IList<IShapeSizeData> selectedSizes, ref List<Key16> createFabricPieceKeyList);

        /// <summary>
        /// The removal flag defaults to true when it is omitted.
        /// </summary>
        bool ConvertSingleShapeToGrading(ISingleShapeData sourceSingleShape, bool removeUserDefinedSublines = true);
    }
}
