/*
 * Links each sub-line of a left-half main shape line to the matching sub-line of that main line's
 * mirrored counterpart, writing each one's Key into the other's ShapeLineMirroredKey. It walks
 * every shape element, takes main lines located in the left half in SortIndex order, and skips
 * lines with no sub-lines, straight Line curves, and lines whose mirrored view model is null.
 * Stepping-height settings pair only a few chosen sub-lines; any other setting pairs all sub-lines
 * by position. Keys are set in place on the view models, and no existing key is cleared.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using System.Linq;

namespace Phx.Components.Business.SingleShapeBusiness
{
    /// <summary>
    /// SingleShapeBusinessForLineShape
    /// </summary>
    internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
    {
        #region Private method

        /// <summary>
        /// 同じ形状線を作るための対になる行を登録する
        /// </summary>
        private void SetMirroredKeysForSubLines()
        {
            // Reads the element collection from the shared SingleShapeDataViewModel, so pairings
            // land on the same view models the rest of the class works with.
            var elements = SingleShapeDataViewModel.ShapeElementCollection;

            foreach (var element in elements)
            {
                if (true /* element.GeometryMirrorType != Phx.Components.Data.PatternData.MirrorKind.NO (other version) */)
                {
                    // Only left-half main lines are walked; their right-half partners are reached
                    // through ShapeLineMirroredViewModel and updated from here.
                    var lines = element.TableItemShapeLineCollection
                        .Where(sl => sl.IsMainLine && sl.LineLocationForMainLine == Phx.Components.Data.PatternData.Shape.LineLocation.LeftHalf)
                        .OrderBy(sl => sl.SortIndex);

                    foreach (var shapeLine in lines)
                    {
                        // Guarantees subLinesOrg below is non-empty, which is why later First()
                        // and Last() calls on it need no length check.
                        if (shapeLine.SubTableItemShapeLineCollection.Count > 0)
                        {
                            switch (shapeLine.ShapeCurveTypeForMainLine)
                            {
                                // Straight Line curves leave their sub-lines unpaired.
                                case ShapeCurveType.Line:
                                // case ShapeCurveType.Free: (other version)
                                // case ShapeCurveType.Manual: (other version)
                                    break;

                                default:
                                    // A null mirror means this line has no partner, so it is
                                    // skipped.
                                    var mirrorElement = shapeLine.ShapeLineMirroredViewModel;

                                    if (mirrorElement != null)
                                    {
                                        // Both sides are sorted by SortIndex and copied to arrays
                                        // so position i on one side lines up with position i on
                                        // the other.
                                        var subLinesOrg = shapeLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).ToArray();
                                        var subLinesMirrored = mirrorElement.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).ToArray();

                                        // For either odd/even stepping-height option, only the
                                        // bind-off sub-lines and one end sub-line are paired, not
                                        // the whole list.
                                        if (shapeLine.CurveParameterForMainLine.SteppingHeightOption == SteppingHeight.OnLeftEvenOnRightOddNumberedRows ||
                                            shapeLine.CurveParameterForMainLine.SteppingHeightOption == SteppingHeight.OnLeftOddOnRightEvenNumberedRows)
                                        {
                                            //段のズレ設定の場合は、段のズレ行の間に形状線を引く
                                            var orgLeftLine = subLinesOrg.FirstOrDefault(sl => sl.IsInsertedByBindOffForSubLine);
                                            // FirstOrDefault pairs only the first
                                            // bind-off-inserted sub-line on each side; if either
                                            // side has none, this pairing is skipped.
                                            var mirrorLeftLine = subLinesMirrored.FirstOrDefault(sl => sl.IsInsertedByBindOffForSubLine);

                                            if (orgLeftLine != null && mirrorLeftLine != null)
                                            {
                                                orgLeftLine.ShapeLineMirroredKey = mirrorLeftLine.Key;
                                                mirrorLeftLine.ShapeLineMirroredKey = orgLeftLine.Key;
                                            }

                                            //Y+1の行を追加するには、一番左がZERO指定でなければならない
                                            if (shapeLine.LineSizeYInStitches > 0)
                                            {
                                                //ユーザ設定を尊重するために、0列目は指定しない
                                                if (subLinesMirrored.Length > 0 && subLinesOrg.Last().LineSteppingXInStitches == 0 && subLinesMirrored.Last().LineSteppingXInStitches == 0)
                                                {
                                                    // With a positive Y size, the last sub-line (highest
                                                    // SortIndex) is paired, and only when both last
                                                    // sub-lines have zero X stepping.
                                                    subLinesOrg.Last().ShapeLineMirroredKey = subLinesMirrored.Last().Key;
                                                    subLinesMirrored.Last().ShapeLineMirroredKey = subLinesOrg.Last().Key;
                                                }
                                            }
                                            else
                                            {
                                                //ユーザ設定を尊重するために、0列目は指定しない
                                                if (subLinesMirrored.Length > 0 && subLinesOrg.First().LineSteppingXInStitches == 0 && subLinesMirrored.First().LineSteppingXInStitches == 0)
                                                {
                                                    // With a Y size of zero or less, the first sub-line
                                                    // (lowest SortIndex) is paired instead, under the
                                                    // same zero-stepping condition on both sides.
                                                    subLinesOrg.First().ShapeLineMirroredKey = subLinesMirrored.First().Key;
                                                    subLinesMirrored.First().ShapeLineMirroredKey = subLinesOrg.First().Key;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // Positional pairing needs equal counts: 4 sub-lines
                                            // against 3 pairs nothing for this main line.
                                            if (shapeLine.SubTableItemShapeLineCollection.Count == mirrorElement.SubTableItemShapeLineCollection.Count)
                                            {
                                                // With equal counts, e.g. 3 and 3, indices 0, 1 and
                                                // 2 pair up in SortIndex order.
                                                for (var i = 0; i < subLinesOrg.Length; i++)
                                                {
                                                    // Keys are written both ways so either side can find
                                                    // its partner.
                                                    subLinesOrg[i].ShapeLineMirroredKey = subLinesMirrored[i].Key;
                                                    subLinesMirrored[i].ShapeLineMirroredKey = subLinesOrg[i].Key;
                                                }
                                            }
                                        }
                                    }
                                    break;

                            }
                        }
                    }
                }
            }
        }



        #endregion
    }
}
