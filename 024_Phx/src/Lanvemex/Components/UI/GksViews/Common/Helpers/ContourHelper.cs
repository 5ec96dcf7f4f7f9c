/*
 * Splits a shape's main contour lines into a stretch around the start geometry and the remaining
 * body lines. GetMainLinesFromStart takes the left-half lines up to the last start line and the
 * right-half lines from the first start line onward. GetMainLinesFromBody keeps the lines that are
 * neither start geometry nor in that stretch.
 */
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    internal static class ContourHelper
    {
        #region Методы

        /// <summary>
        /// Lazy iterator that keeps the input order within each half. Lines in neither half are
        /// never returned.
        /// </summary>
        internal static IEnumerable<MainShapeLineViewModel> GetMainLinesFromStart(IReadOnlyList<MainShapeLineViewModel> mainLineViewModels)
        {
            List<MainShapeLineViewModel> leftLines = mainLineViewModels.Where(item =>
            item.IsLineLocationLeftHalf
            ).ToList();
            List<MainShapeLineViewModel> rightLines = mainLineViewModels.Where(item =>
            item.IsLineLocationRightHalf
            ).ToList();

            List<MainShapeLineViewModel> lstartup = leftLines.Where(item =>
            item.IsStartGeometry
            ).ToList();
            List<MainShapeLineViewModel> rstartup = rightLines.Where(item =>
            item.IsStartGeometry
            ).ToList();
            if (!lstartup.Any())
            {
                // Without a start line on the left half the sequence is empty.
                yield break;
            }

            // If the right half has no start line while the left half does, only the left lines
            // are returned.
            int lastLeftIndexOfStartUp = leftLines.IndexOf(lstartup.Last());
            int firstRightIndexOfStartUp = rstartup.Any() ? rightLines.IndexOf(rstartup.First()) : rightLines.Count;
            // Example: left [A, B*, C] and right [D, E*, F], with * marking start geometry, yields
            // A, B, E, F.
            for (int i = 0; i <= lastLeftIndexOfStartUp; i++)
            {
                yield return leftLines[i];
            }
            for (int i = firstRightIndexOfStartUp; i < rightLines.Count; i++)
            {
                yield return rightLines[i];
            }
        }

        /// <summary>
        /// Filtering is deferred, so both sequences are enumerated only when the result is read.
        /// </summary>
        internal static IEnumerable<MainShapeLineViewModel> GetMainLinesFromBody(IEnumerable<MainShapeLineViewModel> mainLineViewModels,
            IEnumerable<MainShapeLineViewModel> startUpMainLineViewModels)
        {
            return mainLineViewModels.Where(item =>
            !item.IsStartGeometry
            && !startUpMainLineViewModels.Contains(item));
        }
        #endregion
    }
}
