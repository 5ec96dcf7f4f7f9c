/*
 * Creates shape sizes for line shapes. One method adds the first size "M" and selects it. Another
 * adds an empty size, optionally positioned next to an existing one. A third duplicates a size
 * under a free name by duplicating each single shape's fabric piece into the copy. Unlike the
 * grading variant, a new size takes no measurement or table values from a reference. Only the
 * duplicate copies shape content, and it works through the fabric piece business of the shared
 * ShapingLineShape instance.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using SpacedRaglanInjectionPattern.Components.Business.Base;
using System;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// Line shape variant of the shape-size business; its Shaping property narrows the base
    /// instance to ShapingLineShape.
    /// </summary>
    class ShapeSizeBusinessForLineShape : ShapeSizeBusinessBase, IShapeSizeBusinessForLineShape
    {
        internal ShapeSizeBusinessForLineShape(ShapingLineShape shaping) : base(shaping)
        {
        }

        public ShapingLineShape Shaping { get { return base.Shaping as ShapingLineShape; } }

        /// <summary>
        /// The parameter object is used only for its name; the new size gets the start display
        /// index, becomes the selected size, and its view model is looked up by id, so one must
        /// already exist.
        /// </summary>
        public IShapeSizeDataViewModel CreateFirstShapeSizeForLineShape(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            NewShapeSizeParameter parameter = new NewShapeSizeParameter()
            {
                Name = "M",
            };

            IShapeSizeData newShapeSizeData = shapeCollectionViewModel.ShapeCollection.CreateShapeSize(parameter.Name);
            Guid shapeSizeId = newShapeSizeData.Id;
            newShapeSizeData.SortIndex = ShapeSizeStartDisplayIndex;
            shapeCollectionViewModel.ShapeCollection.Grading.SelectedShapeSizeId = shapeSizeId;

            return shapeCollectionViewModel.ShapeSizeCollection.First(size => size.Id == shapeSizeId);
        }

        /// <summary>
        /// Adds a size without copying any data; throws ArgumentException when validation fails.
        /// </summary>
        public IShapeSizeDataViewModel CreateNewShapeSizeForLineShape(IShapeCollectionViewModel shapeCollectionViewModel, NewShapeSizeParameter newShapeSizeParameter)
        {
            if (!IsNewShapeParameterValid(shapeCollectionViewModel, newShapeSizeParameter))
            {
                throw new ArgumentException("NewShapeSizeParameter is invalid!");
            }

            // FirstOrDefault lets the insert reference be missing; in that case the size keeps the
            // sort index it was created with and is not moved.
            IShapeSizeDataViewModel insertReferenceShapeSize =
                shapeCollectionViewModel.ShapeSizeCollection.FirstOrDefault
                (itm => itm.Id == newShapeSizeParameter.ReferenceSizeIdForInsert);

            IShapeSizeData newShapeSizeData = shapeCollectionViewModel.ShapeCollection.CreateShapeSize(newShapeSizeParameter.Name);
            IShapeSizeDataViewModel newShapeSize = shapeCollectionViewModel.ShapeSizeCollection.First
                (itm => itm.ShapeSize == newShapeSizeData);
            Guid newShapeSizeDataId = newShapeSizeData.Id;
            newShapeSize.Id = newShapeSizeDataId;
            newShapeSize.Name = newShapeSizeParameter.Name;
            newShapeSize.Description = string.Empty;
            newShapeSize.IsBase = false;

            // A collection with no selected size selects the new one, so a selection exists after
            // the first added size.
            if (shapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel == null)
                shapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeId = newShapeSize.Id;

            if (insertReferenceShapeSize != null)
            {
                // The new size first takes the reference's sort index and is then moved before or
                // after it.
                newShapeSize.SortIndex = insertReferenceShapeSize.SortIndex;
                if (newShapeSizeParameter.InsertBefore)
                {
                    MoveShapeSizeAfter(newShapeSize, insertReferenceShapeSize);
                }
                else
                {
                    MoveShapeSizeAfter(insertReferenceShapeSize, newShapeSize);
                }
            }

            // Garn-Verbrauch zurücksetzen
            foreach (Key16 itm in newShapeSizeData.YarnConsumption.YarnNumbers.ToList())
            {
                newShapeSizeData.YarnConsumption.Remove(itm);
            }
            newShapeSizeData.YarnConsumption.StitchCount = 0;
            newShapeSizeData.YarnConsumption.IsWeightSetByUser = false;
            newShapeSizeData.YarnConsumption.Weight = 0;

            return newShapeSize;
        }

        /// <summary>
        /// Returns null for a null source; otherwise adds a copy directly after the source and
        /// duplicates each of its single shapes into it.
        /// </summary>
        public IShapeSizeDataViewModel DuplicateShapeSizeForLineShape(IShapeSizeDataViewModel sourceShapeSize)
        {
            if (sourceShapeSize == null)
            {
                return null;
            }

            IShapeCollectionViewModel shapeCollectionViewModel = sourceShapeSize.ShapeCollectionViewModel;
            int nameIndex = 0;
            string newShapeSizeName;
            // Tries the suffixes (1), (2), and so on until the name is unused; for source "S",
            // when "S (1)" exists, the result is "S (2)".
            do
            {
                nameIndex++;
                newShapeSizeName = sourceShapeSize.Name + " (" + nameIndex.ToString() + ")";
            } while (sourceShapeSize.ShapeCollectionViewModel.ShapeSizeCollection.Any
                (size => size.Name == newShapeSizeName));

            IShapeSizeData newShapeSizeData = shapeCollectionViewModel.ShapeCollection.CreateShapeSize(newShapeSizeName);
            Guid shapeSizeId = newShapeSizeData.Id;
            // Sizes above the source are shifted up, highest first; with the source at 2 and
            // others at 3 and 4 they become 4 and 5, and the copy takes 3.
            foreach (IShapeSizeDataViewModel sizeItem in shapeCollectionViewModel.ShapeSizeCollection.Where(si => si.SortIndex > sourceShapeSize.SortIndex).OrderByDescending(si => si.SortIndex).ToList())
                sizeItem.SortIndex++;
            newShapeSizeData.SortIndex = sourceShapeSize.SortIndex + 1;

            IShapeSizeDataViewModel newShapeSize = shapeCollectionViewModel.ShapeSizeCollection.First
                (size => size.Id == shapeSizeId);

            foreach (ISingleShapeDataViewModel singleShape in sourceShapeSize.SingleShapeCollection)
            {
                Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

                // A fresh map for each single shape holds the keys of the fabric pieces copied for
                // that shape, which UpdateControlDimensionings then uses.
                System.Collections.Generic.Dictionary<Key16, Key16> copiedFabricPiecesMap = new System.Collections.Generic.Dictionary<Key16, Key16>();

                Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece.ITableItemFabricPieceViewModel
                    newFabricPiece = Shaping.FabricPieceBusinessBaseInternal.DuplicateInternal(
                        singleShape.FabricPieceViewModel,
                        singleShape.FabricPieceViewModel.Name,
                        copiedFabricPiecesMap, newShapeSize);

                Shaping.FabricPieceBusinessBaseInternal.SetSingleShapesValues(newFabricPiece, FabricPieceBusinessBase.SingleShapesChanges.Everything);

                FabricPieceBusinessBase.SetSingleShapesStitchDensityToValues(sourceShapeSize.ShapeCollectionViewModel);
                Shaping.FabricPieceBusinessBaseInternal.UpdateControlDimensionings(singleShape.FabricPieceViewModel, newFabricPiece, copiedFabricPiecesMap);

                // Suppression is set to Ignore.None here whatever value it had before the call,
                // and only then is the single shape of the new size updated.
                Shaping.IgnoreUpdate = Ignore.None;
                Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(newFabricPiece.GetSingleShapeViewModel(newShapeSize));
            }

            return newShapeSize;
        }
    }
}
