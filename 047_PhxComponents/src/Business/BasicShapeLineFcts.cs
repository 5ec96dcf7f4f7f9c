using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    internal static partial class BasicShapeLineFcts
    {

        #region InsertLine methods

        /// <summary>
        /// Insert a mainLine for all sizes
        /// </summary>
        /// <param name="shapeElement">ShapeElement</param>
        /// <param name="shapeLineTable"></param>
        /// <param name="currentLineKey">Insert before or after this main line </param>
        /// <param name="afterCurrent">insert after? if false insert before</param>
        /// <param name="insertMirrored">insert lines, also for mirrored size</param>
        /// <returns>key of first inserted line or Key16.Empty</returns>
        internal static Key16 InsertMainLineCom(this IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable,  Key16 currentLineKey, bool afterCurrent, LineLocation lineLocation, bool insertMirrored)
        {
            // A null table or element makes the method return Key16.Empty without inserting
            // anything or touching the mirror type.
            if (shapeLineTable == null || shapeElement == null) return Key16.Empty;

            // An unmirrored insert into an element marked Mirrored sets it to NotMirrored before
            // inserting. A mirrored insert leaves the mirror type as it is.
            if (!insertMirrored && shapeElement.GeometryMirrorType == MirrorKind.Mirrored)
            {
                shapeElement.GeometryMirrorType = MirrorKind.NotMirrored;
            }

            // lineLocation and the trailing true go only to the unmirrored helper. The mirrored
            // helper gets neither.
            if (insertMirrored)
                return InsertMainLineMirrored(shapeLineTable, shapeElement, currentLineKey, afterCurrent);
            else
                return InsertMainLineUnmirrored(shapeLineTable, shapeElement, currentLineKey, afterCurrent, lineLocation, true);
        }

       
        /// <summary>
        /// insert a sub line for regular or mirrored size
        /// calls an internal method with differences for regular or mirrored size
        /// </summary>
        /// <param name="singleShape">SingleShape</param>
        /// <param name="shapeElement">ShapeElement</param>
        /// <param name="shapeLineTable">singleShape.ShapeCollection.ShapeLineTable</param>
        /// <param name="currentLine">after or before this line will a new sub line be inserted</param>
        /// <param name="afterCurrent">insert after? if false insert before</param>
        /// <param name="insertMirrored">insert for mirrored size?</param>
        /// <returns></returns>
        internal static bool InsertSubLineCom(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 currentLine, bool afterCurrent, bool insertMirrored)
        {
            // A currentLine that is not among the element's ShapeLineKeys returns false, so
            // nothing is inserted for a key from another element. shapeLineTable itself is not
            // checked here.
            if (singleShape == null || shapeElement == null || !shapeElement.ShapeLineKeys.Contains(currentLine)) return false;

            // This downgrade runs before the sub-number test below, so it also takes effect when
            // that test then returns false.
            if (!insertMirrored && shapeElement.GeometryMirrorType == MirrorKind.Mirrored)
            {
                shapeElement.GeometryMirrorType = MirrorKind.NotMirrored;
            }

            // The key encodes a main number and a sub number. A sub number of 0 means currentLine
            // is a main line.
            currentLine.GetShapeLineMainAndSubNumber(out var main, out var sub);
            // A sub line may follow a main line but never precede it. For example, main 4 sub 0
            // with afterCurrent false returns false, while afterCurrent true goes on to insert.
            if (sub == 0 && !afterCurrent) return false;

            if (insertMirrored)
                InsertSubLineMirrored(singleShape, shapeElement, shapeLineTable, currentLine, afterCurrent);
            else
                InsertSubLineUnmirrored(singleShape, shapeElement, shapeLineTable, currentLine, afterCurrent);
            // The result only says that an insert was attempted. What the helper did is not passed
            // on.
            return true;
        }

        #endregion

        #region RemoveLine methods

        /// <summary>
        /// Remove a Line without mirrored linecheck.
        /// </summary>
        /// <param name="singleShape">SingleShape</param>
        /// <param name="shapeElement">ShapeElement</param>
        /// <param name="shapeLineTable">singleShape.ShapeCollection.ShapeLineTable</param>
        /// <param name="line">the line to remove</param>
        /// <param name="updateMainLineCoordinates">update coordinates for main line</param>
        /// <returns></returns>
        internal static bool RemoveLineCom(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 line, bool updateMainLineCoordinates = true)
        {
            // The single key is wrapped in a one-element List so the list overload handles it,
            // with the caller's coordinate flag.
            return RemoveLinesCom(singleShape, shapeElement, shapeLineTable, new List<Key16> { line }, updateMainLineCoordinates);
        }

        /// <summary>
        /// Remove lines without mirrored linecheck.
        /// </summary>
        /// <param name="singleShape"></param>
        /// <param name="shapeElement"></param>
        /// <param name="shapeLineTable"></param>
        /// <param name="lines"></param>
        /// <returns></returns>
        internal static bool RemoveLinesCom(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, IList<Key16> lines)
        {
            // The 5-argument overload is called with coordinate updating fixed to true. The cast
            // requires the caller's IList to be a List<Key16> instance; any other implementation
            // throws InvalidCastException.
            return RemoveLinesCom(singleShape, shapeElement, shapeLineTable, (List<Key16>)lines, true);
        }

        /// <summary>
        /// Remove all SubLines of certain MainLine
        /// </summary>
        /// <param name="singleShape">SingleShape</param>
        /// <param name="shapeElement">ShapeElement</param>
        /// <param name="shapeLineTable">singleShape.ShapeCollection.ShapeLineTable</param>
        /// <param name="mainLine">MainLine</param>
        /// <param name="updateMainCoordinates">Update coordinates of main line according to sub line coordinates?</param>
        /// <returns>true when subLines are deleted or none available</returns>
        internal static bool RemoveSubLinesCom(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 mainLine, bool updateMainCoordinates = true)
        {
            // Null arguments or an empty main key return false. A main line that has no sub lines
            // still returns true.
            if (singleShape == null || shapeElement == null || mainLine.Key == Key16.Empty.Key) return false;
            var subLines = GetSubLines(shapeLineTable, shapeElement, mainLine);

            // An existing list is reused; otherwise the sequence is materialised once, so Any and
            // the removal do not enumerate GetSubLines twice.
            IList<Key16> subLineList = subLines as IList<Key16> ?? subLines.ToList();
            if (subLineList.Any())
            {
                // ToList produces the List<Key16> that the removing overload takes, as a copy
                // separate from subLineList.
                RemoveLinesCom(singleShape, shapeElement, shapeLineTable, subLineList.ToList(), updateMainCoordinates);
            }
            return true;
        }

        #endregion

        #region Get BaseLines

        /// <summary>
        /// getting the base line of the left line side
        /// </summary>
        /// <param name="shapeElement">ShapeElement</param>
        /// <param name="shapeLineTable">TableRefShapeLine</param>
        /// <returns></returns>
        internal static ITableItemRefShapeLine GetLeftBaseLineCom(IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable)
        {
            // A null element, or one without line references, yields null. The table itself is not
            // null-checked.
            if (shapeElement != null && shapeElement.ShapeLinesRef.Any())
            {
                // FindFirstLeftKey signals "no left line" with Key16.Empty, and keys are compared
                // by their raw Key value.
                var ref_key = FindFirstLeftKey(shapeLineTable, shapeElement);
                if (ref_key.Key != Key16.Empty.Key)
                    return shapeLineTable[ref_key];
            }

            return null;
        }

        /// <summary>
        /// getting the base line of the right line side
        /// </summary>
        /// <param name="shapeLineTable">TableRefShapeLine</param>
        /// <param name="shapeElement">ShapeElement</param>
        /// <returns></returns>
        internal static ITableItemRefShapeLine GetRightBaseLineCom(IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable)
        {
            if (shapeElement != null && shapeElement.ShapeLinesRef.Any())
            {
                // Same as GetLeftBaseLineCom, but the key comes from FindFirstRightKey.
                var ref_key = FindFirstRightKey(shapeLineTable, shapeElement);
                if (ref_key.Key != Key16.Empty.Key)
                    return shapeLineTable[ref_key];
            }

            return null;
        }

        #endregion

        #region SetLineFunction methods

        /// <summary>
        /// Picks the turning direction of the line's side: LeftHalf uses
        /// IsClockwiseTurningForLeftLines and every other location uses
        /// IsClockwiseTurningForRightLines, then the overload below decides the function.
        /// </summary>
        internal static void SetLineFunctionCom(
            IShapeElementData shapeElement,
            ITableRefShapeLine shapeLineTable,
            ITableItemRefShapeLine shapeLine,
            int maxNarrowingStep = 3)
        {
            SetLineFunctionCom(
                shapeLine.LineLocationForMainLine == LineLocation.LeftHalf
                    ? shapeElement.IsClockwiseTurningForLeftLines
                    : shapeElement.IsClockwiseTurningForRightLines,
                shapeElement, shapeLineTable, shapeLine, maxNarrowingStep);
        }

        /// <summary>
        /// Sets shapeLine.ShapeLineFunctionType through a chain of early returns. Lines with zero X
        /// size follow the main line; sub lines of a non-dynamic main line copy its type; lines
        /// whose direction widens get Widening or MultiStepWidening; sub lines inserted by bind-off
        /// get Gore; FairIsle gets MultiStepNarrowing; the rest narrow or gore by stepping width.
        /// </summary>
        internal static void SetLineFunctionCom(
            bool isClockwiseTurning,
            IShapeElementData shapeElement,
            ITableRefShapeLine shapeLineTable,
            ITableItemRefShapeLine shapeLine,
            int maxNarrowingStep = 3)
        {

            if (false /* shapeElement.ShapeElementType == ShapeElementType.Circle (other version) */)
            {
                var isODD = false;
                var previousLineKey = GetPreviousLineCom(
                    shapeLineTable,
                    shapeElement, shapeLine.Key, true);

                if (shapeLine.LineLocationForMainLine == LineLocation.RightHalf
                    && previousLineKey.Key != Key16.Empty.Key)
                {
                    if (shapeLineTable[previousLineKey].IsRowForOddNumberedWidthForMainLine)
                        isODD = true;
                }

                if ((shapeLine.Key.Key == shapeElement.ShapeLineKeys.First().Key
                    || shapeLine.Key.Key == FindFirstRightKey(shapeLineTable,shapeElement).Key)
                    || (isODD))
                {
                    if (shapeLine.IsDynamicLineFunction)
                        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                    return;
                }
            }

            var shapeFabricPiece = shapeLineTable.SingleShape.ShapeCollection.Grading.TableFabricPiece[shapeLineTable.SingleShape.FabricPieceKey];
            if (false /* shapeElement.ShapeElementType == ShapeElementType.Circle (other version) */
                && shapeFabricPiece.IsUnevenNumberedWidth
                && shapeLine.IsDynamicLineFunction
                && shapeLine.IsCompletionLine
                && Math.Abs(shapeLine.LineSteppingXInStitches) == 1
                )
            {
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                return;
            }

            if (false /* shapeElement.ShapeElementType == ShapeElementType.Heel (other version) */ ||
                false /* shapeElement.ShapeElementType == ShapeElementType.Gusset (other version) */)
            {
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                shapeLine.IsDynamicLineFunction = true;
                return;
            }

            if (false /* shapeElement.ShapeElementType == ShapeElementType.Rectangle (other version) */ ||
                false /* shapeElement.ShapeElementType == ShapeElementType.HalfCircle (other version) */)
            {
                if (shapeLine.LineSizeXInStitches > 0 &&
                    (shapeLine.Key.Key == FindLastLeftKey(shapeLineTable, shapeElement).Key
                     || shapeLine.Key.Key == FindLastRightKey(shapeLineTable, shapeElement).Key))
                {
                    return;
                }
            }

            // Rebuilding the key with sub 0 gives the owning main line. For example, main 5 sub 2
            // maps to main 5 sub 0, and a main line maps to itself.
            var subFunctionNumber = shapeLine.Key.GetShapeLineMainNumber();
            var main_key = shapeLine.Key.CreateShapeLineKey(subFunctionNumber, 0);
            var mainLine = shapeLineTable[main_key];
            // The main line's type is read once, before any assignment below, so later branches
            // use this value even when mainLine and shapeLine are the same row.
            var shapeLineFunctionType = mainLine.ShapeLineFunctionType;

            // Zero horizontal size on a single-step main line: a sub line copies the main type,
            // and a main line gets WithoutFunction. UserDefined main curves leave the line's type
            // unchanged.
            if (shapeLine.LineSizeXInStitches == 0 && !mainLine.IsMultiStep)
            {
                // Individually corrected SubLines are handled by the SubLines:
                if (mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined)
                {
                    shapeLine.ShapeLineFunctionType = shapeLine.IsSubItem
                        ? shapeLineFunctionType
                        : ShapeLineFunctionType.WithoutFunction;
                }

                return;
            }

            if (false /* shapeElement.ShapeElementType == ShapeElementType.HalfCircle (other version) */
                && shapeLine.ShapeLineFunctionType == ShapeLineFunctionType.BindOff)
            {
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
                return;
            }

            /*
            * sub lines are handled by main line
            */
            if (shapeLine.IsSubItem)
            {
                if (!mainLine.IsDynamicLineFunction)    // die Arbeitseinsatzdefinition gilt für alle SubLines
                {
                    shapeLine.ShapeLineFunctionType = shapeLineFunctionType;
                    return;
                }
                // Only the main line gets new precedence
                // For UserDefined mainline  SubLines with IsDynamicLineFunction = false: SubLines with user-defined individual job definition must not be set.
                if (mainLine.ShapeCurveTypeForMainLine ==ShapeCurveType.UserDefined && !shapeLine.IsDynamicLineFunction)
                {
                    return;
                }
                // For main curves other than UserDefined and PresetStepping, a dynamic sub line is
                // made non-dynamic here and then falls through to the direction rules below.
                if (mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined
                    && mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping
                    && shapeLine.IsDynamicLineFunction)
                {
                    shapeLine.IsDynamicLineFunction = false;
                }
            }
            else
            {
                if (!mainLine.IsDynamicLineFunction)    // die Arbeitseinsatzdefinition gilt für alle SubLines
                {
                    // For a main line that is not dynamic, this writes back the type captured
                    // above, so the value stays the same and nothing further is decided.
                    mainLine.ShapeLineFunctionType = shapeLineFunctionType;
                    return;
                }

                // changes for instance of PresteppingWidening and Narrowing to PresteppingMultiStepWidening and Narrowing
                if (mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.FairIsle)
                {
                    // A dynamic main line with a multi-step type is first lowered to the
                    // single-step type. The direction rules below can still overwrite that.
                    if (mainLine.ShapeLineFunctionType == ShapeLineFunctionType.MultiStepNarrowing &&
                        mainLine.IsDynamicLineFunction)
                    {
                        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    }

                    if (mainLine.ShapeLineFunctionType == ShapeLineFunctionType.MultiStepWidening &&
                        mainLine.IsDynamicLineFunction)
                    {
                        shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Widening;
                    }
                }
            }

            // The XOR is true when an odd number of the three tests hold, which means widening.
            // Example: X size positive, counterclockwise, LeftHalf gives true^false^true = false,
            // so the line does not widen; the same line in RightHalf gives true^false^false =
            // true, so it widens.
            if ((shapeLine.LineSizeXInStitches > 0) ^ isClockwiseTurning ^
                (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf))
            {
                // FairIsle curves widen in multiple steps; all other curves widen in single steps.
                shapeLine.ShapeLineFunctionType = mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle
                    ? ShapeLineFunctionType.MultiStepWidening
                    : ShapeLineFunctionType.Widening;
                return;
            }

            // A sub line inserted by a bind-off that does not widen is set to Gore, before the
            // FairIsle and stepping rules can apply.
            if (shapeLine.IsInsertedByBindOffForSubLine)
            {
                shapeLine.ShapeLineFunctionType = false /* shapeElement.ShapeElementType == ShapeElementType.HalfCircle (other version) */
                    ? ShapeLineFunctionType.WithoutFunction
                    : ShapeLineFunctionType.Gore;
                return;
            }

            // Narrowing-direction lines on a FairIsle main curve always use MultiStepNarrowing,
            // whatever their stepping width.
            if (mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle)
            {
                shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.MultiStepNarrowing;
                return;
            }
            // A main line with a PresetStepping curve narrows whatever its stepping width is.
            if (!shapeLine.IsSubItem)
            {
                if (shapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
                {
                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                    return;
                }
            }



            // With no Y stepping, the X stepping is scaled by SteppingFactor. Example: X 2, Y 0,
            // factor 3 gives 6; X 2, Y 1 gives 2.
            var steppingStitches = shapeLine.LineSteppingYInStitches == 0
                ? shapeLine.LineSteppingXInStitches * shapeLine.SteppingFactor
                : shapeLine.LineSteppingXInStitches;

            // maxStep equals maxNarrowingStep: 3 by default, or MaxNarrowingStep as built in
            // GetShapeLineParameterCom.
            var maxStep = false /* shapeElement.ShapeElementType == ShapeElementType.HalfCircle (other version) */ ? 6 : maxNarrowingStep;
            // Steps up to maxStep in absolute value narrow, and an existing BindOffNarrowing is
            // kept. With maxStep 3, a step of -2 narrows and a step of 6 goes to the else branch.
            if (Math.Abs(steppingStitches) <= maxStep)
            {
                if (shapeLine.ShapeLineFunctionType != ShapeLineFunctionType.Narrowing
                    && shapeLine.ShapeLineFunctionType != ShapeLineFunctionType.BindOffNarrowing)
                    shapeLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
            }
            else
            {
                // Steps wider than maxStep become Gore, unless the line already holds BindOff or
                // BindOffNarrowing.
                if (shapeLine.ShapeLineFunctionType != ShapeLineFunctionType.BindOff
                    && shapeLine.ShapeLineFunctionType != ShapeLineFunctionType.BindOffNarrowing)
                    shapeLine.ShapeLineFunctionType = false /* shapeElement.ShapeElementType == ShapeElementType.HalfCircle (other version) */
                        ? ShapeLineFunctionType.WithoutFunction
                        : ShapeLineFunctionType.Gore;
            }
        }

        #endregion

        #region IsCorrectLineFunction methods

        /// <summary>
        /// Checks that a line's function agrees with its direction, using the same XOR as
        /// SetLineFunctionCom. It returns false only when a widening line carries a narrowing or
        /// bind-off type, or a narrowing line carries a widening type.
        /// </summary>
        internal static bool IsCorrectLineFunction(
            bool isClockwiseTurning,
            IShapeElementData shapeElement,
            ITableRefShapeLine shapeLineTable,
            ITableItemRefShapeLine shapeLine
        )
        {
            // Gore and WithoutFunction are accepted on any line, whatever its direction.
            if (shapeLine.ShapeLineFunctionType == ShapeLineFunctionType.Gore ||
                shapeLine.ShapeLineFunctionType == ShapeLineFunctionType.WithoutFunction)
                return true;

            if (false /* shapeElement.ShapeElementType == ShapeElementType.Circle (other version) */
                && (shapeLine.Key.Key == shapeElement.ShapeLineKeys.First().Key
                    || shapeLine.Key.Key == FindFirstRightKey(shapeLineTable,shapeElement).Key)
                )
            {
                return true;
            }

            if (false /* shapeElement.ShapeElementType == ShapeElementType.Heel (other version) */ ||
                false /* shapeElement.ShapeElementType == ShapeElementType.Gusset (other version) */) return true;

            if (false /* shapeElement.ShapeElementType == ShapeElementType.Rectangle (other version) */ &&
                shapeLine.LineSizeXInStitches > 0 &&
                (shapeLine.Key.Key == FindLastLeftKey(shapeLineTable, shapeElement).Key
                 || shapeLine.Key.Key == FindLastRightKey(shapeLineTable, shapeElement).Key)
               )
            {
                return true;
            }

            // A line with no horizontal size is accepted whatever its type, since it has no
            // direction to match.
            if (shapeLine.LineSizeXInStitches == 0) return true;

            if (shapeLine.ShapeLineFunctionType == ShapeLineFunctionType.WithoutFunction &&
                false /* shapeElement.ShapeElementType == ShapeElementType.HalfCircle (other version) */) return true;

            // True here means the line widens, exactly as in SetLineFunctionCom.
            if ((shapeLine.LineSizeXInStitches > 0) ^ isClockwiseTurning ^
                (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf))
            {
                // error case: narrowing or bind off
                if (shapeLine.ShapeLineFunctionType == ShapeLineFunctionType.BindOff ||
                    shapeLine.ShapeLineFunctionType == ShapeLineFunctionType.Narrowing ||
                    shapeLine.ShapeLineFunctionType == ShapeLineFunctionType.MultiStepNarrowing ||
                    shapeLine.ShapeLineFunctionType == ShapeLineFunctionType.BindOffNarrowing)
                {
                    return false;
                }
            }
            else
            {
                // error case: widening 
                if (shapeLine.ShapeLineFunctionType == ShapeLineFunctionType.Widening ||
                    shapeLine.ShapeLineFunctionType == ShapeLineFunctionType.MultiStepWidening)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region GetPreviousLine methods


        /// <summary>
        /// get the previous line of a line
        /// </summary>
        /// <param name="shapeLineTable"></param>
        /// <param name="shapeElement"></param>
        /// <param name="line"></param>
        /// <param name="onlyMain">only the prev. main line (no sub line)</param>
        /// <returns>key of line or Key16.Empty if there is no previous line</returns>
        internal static Key16 GetPreviousLineCom(ITableRefShapeLine shapeLineTable, IShapeElementData shapeElement, Key16 line,
                                                 bool onlyMain = false)
        {
            // An empty key returns Key16.Empty without reading the table.
            if (line.Key == Key16.Empty.Key) return Key16.Empty;

            // The order of ShapeLineKeys defines "previous". With onlyMain, sub lines are filtered
            // out, so the sub lines in between are skipped and the previous main line is found.
            List<Key16> list = !onlyMain
                                   ? shapeElement.ShapeLineKeys.ToList()
                                   : shapeElement.ShapeLineKeys.Where(k => !shapeLineTable[k].IsSubItem).ToList();

            // IndexOf gives -1 for a key not in the list, which makes the index -2. The first
            // entry gives -1. Both return Empty; with onlyMain, a sub line key therefore also
            // returns Empty.
            int index = list.IndexOf(line) - 1;
            // A neighbour in the other half does not count, so the first line of the right half
            // has no predecessor. Because of short-circuit evaluation, the table is only read when
            // index is at least 0.
            if (index < 0 || shapeLineTable[list[index]].LineLocationForMainLine !=
                shapeLineTable[line].LineLocationForMainLine) return Key16.Empty;

            return list[index];
        }

        #endregion

        #region GetShapeLineParameter

        internal static IShapeLineParameter GetShapeLineParameterCom(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableItemRefShapeLine shapeLine)
        {
            // A new parameter object for this shape and element comes from the factory, and the
            // line's values are copied onto it.
            var skp = DependencyInjectionFactory.GetInstance<IShapeLineParameter>(singleShape, shapeElement);
            // A null preset leaves the Stepping that the new instance already has.
            if (shapeLine.SteppingPreset != null)
            {
                skp.Stepping = shapeLine.SteppingPreset;
            }
                
            skp.CurveType = shapeLine.ShapeCurveTypeForMainLine;
            // The stored line type is mapped to a ShapeLineFunction, refined by the multi-step jag
            // type and flag.
            skp.LineFunction = GetShapeLineFunctionCom(shapeLine.ShapeLineFunctionType, shapeLine.MultiStepNarrowing.JagType, shapeLine.IsMultiStep);

            // MaxNarrowingStep is one below the grading default BindingOffFromStepWidth when that
            // is positive, otherwise 3. For example, a width of 5 gives 4 and a width of 0 gives
            // 3.
            int max = 3;
            if (singleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues.BindingOffFromStepWidth > 0)
            {
                max = singleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues.BindingOffFromStepWidth - 1;
            }
            skp.MaxNarrowingStep = max;

            return skp;
        }


        internal static ShapeLineFunction GetShapeLineFunctionCom(ShapeLineFunctionType mainLineType, ShapeMultiStepJagType multiStepNarrowingSpikeType, bool isMultiStep)
        {
            // Types without a case of their own, such as MultiStepNarrowing, MultiStepWidening and
            // BindOffNarrowing, fall through and return WithoutFunction.
            ShapeLineFunction func = ShapeLineFunction.WithoutFunction;

            switch (mainLineType)
            {
                case ShapeLineFunctionType.BindOff:
                    func = ShapeLineFunction.BindOff;
                    break;
                case ShapeLineFunctionType.Gore:
                    func = ShapeLineFunction.Gore;
                    break;
                case ShapeLineFunctionType.Narrowing:
                    func = ShapeLineFunction.Narrowing;
                    // In multi-step mode the jag type picks the spike, pleat or multi-step
                    // narrowing function. A jag type not listed keeps plain Narrowing.
                    if (isMultiStep)
                    {
                        switch (multiStepNarrowingSpikeType)
                        {
                            case ShapeMultiStepJagType.Trapeze:
                                func = ShapeLineFunction.SpikeV;
                                break;
                            case ShapeMultiStepJagType.SawTeeth:
                                func = ShapeLineFunction.SpikeLeft;
                                break;
                            case ShapeMultiStepJagType.Pleat:
                                func = ShapeLineFunction.Pleat;
                                break;
                            case ShapeMultiStepJagType.Default:
                                func = ShapeLineFunction.MultiStepNarrowing;
                                break;
                        }
                    }
                    break;
                case ShapeLineFunctionType.Widening:
                    // Widening maps to MultiStepWiden when the line is multi-step, and to Widen
                    // otherwise.
                    if (isMultiStep)
                    {
                        func = ShapeLineFunction.MultiStepWiden;
                    }
                    else
                    {
                        func = ShapeLineFunction.Widen;
                    }
                    break;
                case ShapeLineFunctionType.WithoutFunction:
                    func = ShapeLineFunction.WithoutFunction;
                    break;
                // Both Kw narrowing types leave func at its initial WithoutFunction.
                case ShapeLineFunctionType.KwCollarNarrowing:
                    break;
                case ShapeLineFunctionType.KwRemainNarrowing:
                    break;
            }

            return func;
        }

        #endregion

        #region SetMainlineFromLineObject

        /// <summary>
        /// write coordinates from line object to mainLine in shapeLineTable
        /// </summary>
        /// <param name="shapeLine">row of mainLine (TableRefShapeLine)</param>
        /// <param name="lineObject">line object</param>
        internal static void SetMainlineFromLineObjectCom(ITableItemRefShapeLine shapeLine, ILineObject lineObject, bool withoutChangingLineFunction = false, CoordinateType? baseCoordinates = null)
        {
            // With baseCoordinates given, the overload that takes the coordinate type writes the
            // coordinates; otherwise the default overload does.
            if (baseCoordinates.HasValue)
                lineObject.CoordinatesToShapeLine(shapeLine, baseCoordinates.Value);
            else
                lineObject.CoordinatesToShapeLine(shapeLine);

            // Unless withoutChangingLineFunction is set, the curve type is reset to Undefined
            // after the coordinates are written.
            if (!withoutChangingLineFunction)
            {
                shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.Undefined;
            }
        }
        #endregion

        #region Grouping methodes

        /// <summary>
        /// Joins at least two contiguous lines into one group sharing a GroupFactorId, and groups
        /// the mirrored counterparts too on mirrored elements. It returns false when the selection
        /// cannot form a group.
        /// </summary>
        internal static bool GroupCom(
            ISingleShapeData singleShape,
            IShapeElementData shapeElement,
            ITableRefShapeLine shapeLineTable,
            IList<Key16> lines)
        {
            // Fewer than two lines cannot form a group.
            if (singleShape == null || shapeElement == null || lines == null || lines.Count < 2) return false;

            // reorder lines due to either sub line selection or main line selection 
            IList<Key16> list = SortLines(shapeElement, lines);

            // The selection is narrowed: one main line with several sub lines groups only the sub
            // lines, and several main lines group only the main lines. Example: 3.0, 3.1, 3.2
            // becomes 3.1, 3.2.
            var ListofSubline = GetSubLines(list).ToList();
            var listOfMainLines = GetMainLines(list).ToList();

            if (listOfMainLines.Count == 1 && ListofSubline.Count > 1)
                list = ListofSubline;
            else if (listOfMainLines.Count > 1) list = listOfMainLines;
            
            // Every group created here gets a factor of 1.
            ushort factor = 1;
            list[0].GetShapeLineMainAndSubNumber(out var mainNokSchritt, out var subNokSchritt);
            list[list.Count - 1].GetShapeLineMainAndSubNumber(out var mainNokSchritt1, out var subNokSchritt1);
            // First and last of the sorted list are compared: a sub-line group spanning different
            // main numbers, or any selection with gaps, is rejected. Example: 3.1 and 4.2 returns
            // false.
            if ((subNokSchritt != 0 && mainNokSchritt != mainNokSchritt1) || !IsContiguous(shapeLineTable, shapeElement, list))
                return false;

            // Lines that are not grouped together may already be part of a group.
            // In this case they must be removed from the old group before joining
            UngroupCom(singleShape, shapeElement, shapeLineTable, list);

            // The first line's raw key value becomes the id shared by every member.
            var id = list[0].Key;
            foreach (Key16 key in list)
            {
                shapeLineTable[key].GroupFactor = factor;
                shapeLineTable[key].GroupFactorId = id;
            }

            // Main lines are updated only after all ids are written, so each update sees the
            // finished group.
            IEnumerable<Key16> mainLines = GetAffectedMainLines(list);
            foreach (var key in mainLines)
            {
                UpdateMainLine(singleShape, shapeElement, shapeLineTable, key);
            }

            // On mirrored elements, the counterparts from GetMissingMirroredLines form a separate
            // group whose id is the first counterpart's key.
            if (shapeElement.GeometryMirrorType == MirrorKind.Mirrored)
            {
                var mislines = GetMissingMirroredLines(shapeLineTable, list).ToList();

                if (mislines.Any())
                {
                    id = mislines[0].Key;
                    foreach (var key in mislines)
                    {
                        shapeLineTable[key].GroupFactor = factor;
                        shapeLineTable[key].GroupFactorId = id;
                    }
                }

                // This loop runs even with no counterparts, in which case it updates nothing.
                foreach (var key in GetAffectedMainLines(mislines))
                {
                    UpdateMainLine(singleShape, shapeElement, shapeLineTable, key);
                }
            }
            return true;
        }

        /// <summary>
        /// Dissolves every group touched by the given lines or their mirrored counterparts. Each
        /// member of those groups in the whole element is reset to id 0 and factor 1, not only the
        /// selected lines.
        /// </summary>
        internal static bool UngroupCom(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, IList<Key16> linesOfOneSide)
        {
            if (singleShape == null || shapeElement == null || linesOfOneSide == null) return false;

            List<ushort> groupedRows = new List<ushort>();
            List<Key16> list = linesOfOneSide.ToList();

            // ToArray snapshots the counterparts before they are appended to list.
            foreach (var key in GetMissingMirroredLines(shapeLineTable,list).ToArray())
            {
                list.Add(key);
            }
            foreach (var key in list)
            {
                var gfId = shapeLineTable[key].GroupFactorId;
                // Id 0 means ungrouped and is skipped; duplicate ids are collected once.
                if (gfId != 0 && !groupedRows.Contains(gfId))
                    groupedRows.Add(shapeLineTable[key].GroupFactorId);
            }

            // All of the element's lines are scanned, so members outside the selection also leave
            // their group.
            foreach (Key16 key in shapeElement.ShapeLineKeys)
            {
                if (groupedRows.Contains(shapeLineTable[key].GroupFactorId))
                {
                    shapeLineTable[key].GroupFactorId = 0;
                    shapeLineTable[key].GroupFactor = 1;
                }
            }
            // Main lines are taken from list, which already includes the mirrored counterparts
            // added above.
            IEnumerable<Key16> mainLines = GetAffectedMainLines(list); 
            foreach (var key in mainLines)
            {
                UpdateMainLine(singleShape, shapeElement, shapeLineTable, key);
            }           
            return true;
        }
        #endregion
    }
}
