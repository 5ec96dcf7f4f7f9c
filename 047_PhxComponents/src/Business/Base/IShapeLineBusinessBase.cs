/*
 * Declares, on top of IShapingBusinessBase, the shape line operations that work on table item
 * shape line view models, on a whole shape element or on a single shape. Most changing members
 * report through a bool, and CheckIfDecomposingOfGroupsIsPossible takes the same kind of line list
 * as DecomposeGroups.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Shape line operations shared by the grading and the line shape shaping: sub lines,
    /// mirrored lines, groups, stitch density and the line parameters.
    /// </summary>
    public interface IShapeLineBusinessBase : IShapingBusinessBase
    {
        bool InsertSubLine(ITableItemShapeLineViewModel currentShapeLine, bool afterCurrent, bool insertMirrored);
        /// <summary>
        /// updateMainCoordinates defaults to true when omitted.
        /// </summary>
        bool RemoveSubLines(ITableItemShapeLineViewModel currentShapeLine, bool updateMainCoordinates = true);
        void SetLineFunctionsForAllLinesInShapeElement(IShapeElementDataViewModel shapeElementDataViewModel);
        void MirrorAttributesOfMirroredShapeLines(IShapeElementDataViewModel shapeElementDataViewModel, bool preserveLeft);
        bool CopyAttributesToMirroredLine(ITableItemShapeLineViewModel sourceTableItemShapeLineViewModel);
        bool Group(IList<ITableItemShapeLineViewModel> shapeLinesVms);
        bool Ungroup(IList<ITableItemShapeLineViewModel> shapeLinesVms);
        bool DecomposeGroups(IList<ITableItemShapeLineViewModel> shapeLinesVms);
        bool CheckIfDecomposingOfGroupsIsPossible(IList<ITableItemShapeLineViewModel> shapeLinesVms);
        /// <summary>
        /// The only asynchronous member. Callers get a Task and must await it to know that the
        /// update has finished.
        /// </summary>
        Task UpdateStitchDensityAsync(ISingleShapeDataViewModel singleShapeDataViewModel);
        /// <summary>
        /// The mirrored line is optional and defaults to null. The result is returned as a Key16.
        /// </summary>
        Key16 CopyMarksToMirroredShapeLine(ITableItemShapeLineViewModel shapeLineViewModel, ITableItemShapeLineViewModel mirroredShapeLineViewModel = null);
        IShapeLineParameter GetShapeLineParameter(ITableItemShapeLineViewModel shapeLineViewModel);
        HashSet<Key16> GetShapeLinesWithAnchor(List<ITableItemShapeLineViewModel> linesToCheck);
    }
}
