using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.Business
{
    /// <summary>
    /// Size operations both editing modes share: the order of the sizes (SortIndex, counted from
    /// <see cref="ShapeSizeStartDisplayIndex"/> without gaps), removing a size, the names offered
    /// for a new size, and removing pattern elements that shape marks no longer use.
    /// </summary>
    internal abstract class ShapeSizeBusinessBase : IShapeSizeBusinessBase
    {
        /// <summary>
        /// The size names offered for a new size, from the smallest to the largest.
        /// </summary>
        private static readonly string[] SizeNameSeries = { "XXXS", "XXS", "XS", "S", "M", "L", "XL", "XXL", "XXXL" };

        protected ShapeSizeBusinessBase(ShapingBase shaping)
        {
            Shaping = shaping;
        }

        public ShapingBase Shaping { get; }

        /// <summary>
        /// The SortIndex of the first (top) size.
        /// </summary>
        internal int ShapeSizeStartDisplayIndex => 0;

        /// <summary>
        /// Exchanges the places of the two sizes in the size order. Two sizes that share one
        /// SortIndex (a size just created from another) are placed first before second. The
        /// sizes are then numbered again from <see cref="ShapeSizeStartDisplayIndex"/>.
        /// </summary>
        public void MoveShapeSizeAfter(IShapeSizeDataViewModel first, IShapeSizeDataViewModel second)
        {
            if (first == null || second == null || first == second)
            {
                return;
            }

            var ordered = first.ShapeCollectionViewModel.ShapeSizeCollection
                .OrderBy(size => size.SortIndex)
                .ThenBy(size => size == second ? 0 : 1)
                .ToList();
            int indexOfFirst = ordered.IndexOf(first);
            int indexOfSecond = ordered.IndexOf(second);
            if (indexOfFirst < 0 || indexOfSecond < 0)
            {
                return;
            }

            ordered[indexOfFirst] = second;
            ordered[indexOfSecond] = first;
            Renumber(ordered);
        }

        /// <summary>
        /// Removes the size with its single shapes (the data refuses it while one of them is used
        /// in a pattern), numbers the remaining sizes again and, when the removed size was the
        /// selected one, selects the size that took its place (or the last one).
        /// </summary>
        public void RemoveShapeSize(IShapeSizeDataViewModel shapeSizeDataViewModel)
        {
            if (shapeSizeDataViewModel == null)
            {
                return;
            }

            IShapeCollectionViewModel shapeCollectionViewModel = shapeSizeDataViewModel.ShapeCollectionViewModel;
            var ordered = shapeCollectionViewModel.ShapeSizeCollection.OrderBy(size => size.SortIndex).ToList();
            int removedPosition = ordered.IndexOf(shapeSizeDataViewModel);
            bool wasSelected = shapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeId == shapeSizeDataViewModel.Id;

            if (!shapeCollectionViewModel.ShapeCollection.RemoveShapeSizeWithUnsedShapes(shapeSizeDataViewModel.ShapeSize))
            {
                return;
            }

            ordered.Remove(shapeSizeDataViewModel);
            Renumber(ordered);

            if (wasSelected && ordered.Any())
            {
                shapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeId =
                    ordered[Math.Min(Math.Max(removedPosition, 0), ordered.Count - 1)].Id;
            }
        }

        /// <summary>
        /// The names of the size series that come before the first size, nearest last; empty when
        /// the first size's name is not in the series.
        /// </summary>
        public IEnumerable<string> GetSizeNamesBeforeFirstExisting(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            var firstSize = shapeCollectionViewModel.ShapeSizeCollection.OrderBy(size => size.SortIndex).FirstOrDefault();
            int position = IndexInSizeNameSeries(firstSize?.Name);
            return position < 0 ? Enumerable.Empty<string>() : SizeNameSeries.Take(position).ToList();
        }

        /// <summary>
        /// The names of the size series that come after the last size, nearest first; empty when
        /// the last size's name is not in the series.
        /// </summary>
        public IEnumerable<string> GetSizeNamesAfterLastExisting(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            var lastSize = shapeCollectionViewModel.ShapeSizeCollection.OrderBy(size => size.SortIndex).LastOrDefault();
            int position = IndexInSizeNameSeries(lastSize?.Name);
            return position < 0 ? Enumerable.Empty<string>() : SizeNameSeries.Skip(position + 1).ToList();
        }

        /// <summary>
        /// Removes those of the given pattern elements (left over from removed shape marks) that
        /// nothing in the pattern project uses any more.
        /// </summary>
        internal void CheckAndDeletePatternElements(IShapeCollectionViewModel shapeCollectionViewModel, IEnumerable<Key16> patternElementKeys)
        {
            var patternProject = shapeCollectionViewModel.ShapeCollection.PatternProject;
            var existingKeys = patternProject.PatternElementCollection.PatternElementKeys.Select(key => key.Key).ToList();

            foreach (Key16 patternElementKey in patternElementKeys.ToList())
            {
                if (existingKeys.Contains(patternElementKey.Key) && !patternProject.UsedInformation.IsPatternElementUsed(patternElementKey))
                {
                    patternProject.PatternElementCollection.RemovePatternElement(patternElementKey);
                }
            }
        }

        /// <summary>
        /// A new size needs a name that no size of the collection has, and the sizes it is placed
        /// by and graded from must exist (an empty id means none).
        /// </summary>
        protected bool IsNewShapeParameterValid(IShapeCollectionViewModel shapeCollectionViewModel, NewShapeSizeParameter newShapeSizeParameter)
        {
            if (shapeCollectionViewModel == null || string.IsNullOrWhiteSpace(newShapeSizeParameter.Name))
            {
                return false;
            }

            var sizes = shapeCollectionViewModel.ShapeSizeCollection;
            if (sizes.Any(size => size.Name == newShapeSizeParameter.Name))
            {
                return false;
            }

            return IsEmptyOrExisting(newShapeSizeParameter.ReferenceSizeIdForInsert) &&
                   IsEmptyOrExisting(newShapeSizeParameter.ReferenceSizeIdForGrading);

            bool IsEmptyOrExisting(Guid id) => id == Guid.Empty || sizes.Any(size => size.Id == id);
        }

        private void Renumber(IList<IShapeSizeDataViewModel> ordered)
        {
            for (int i = 0; i < ordered.Count; i++)
            {
                if (ordered[i].SortIndex != ShapeSizeStartDisplayIndex + i)
                {
                    ordered[i].SortIndex = ShapeSizeStartDisplayIndex + i;
                }
            }
        }

        private static int IndexInSizeNameSeries(string name)
        {
            return name == null ? -1 : Array.FindIndex(SizeNameSeries, item => string.Equals(item, name.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
