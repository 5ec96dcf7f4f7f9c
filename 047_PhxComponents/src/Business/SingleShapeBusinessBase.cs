using System;
using System.Linq;

using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business
{
    /// <summary>
    /// Common base of the single shape business of both editing modes
    /// (<see cref="SingleShapeBusinessForGrading"/>, SingleShapeBusinessForLineShape): keeps the
    /// shaping it belongs to and the single shape that the current operation works on.
    /// </summary>
    internal abstract class SingleShapeBusinessBase : ISingleShapeBusinessBase
    {
        /// <summary>
        /// What CopyShapeLineDataToOtherShapeLine copies from one shape line to another.
        /// </summary>
        internal enum InternalCopyKind
        {
            All,
            CopyGeometrie,
            CopyAttributes,
            CopyGeometrieAndAttributes
        }

        protected SingleShapeBusinessBase(ShapingBase shaping)
        {
            Shaping = shaping;
        }

        public ShapingBase Shaping { get; }

        /// <summary>
        /// The single shape the running operation works on; each operation sets it first.
        /// </summary>
        internal ISingleShapeDataViewModel SingleShapeDataViewModel { get; set; }

        /// <summary>
        /// Works out the raster information (stitch raster) of the current single shape, after its
        /// shape lines were calculated.
        /// </summary>
        internal void CalculateRasterInformation()
        {
            DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateRasterizeInformation(SingleShapeDataViewModel.SingleShape);
        }

        /// <summary>
        /// The start modules of a V neck (even and uneven numbered width, knitting wear or not)
        /// that FabricPieceBusinessBase.GetVStartModule places at the origin mark of a flare.
        /// </summary>
        private static readonly Guid[] VStartModuleIds =
        {
            ConstantId.StartVNeckEvenNumbered,
            ConstantId.StartVNeckUnevenNumbered,
            ConstantId.StartVNeckEvenNumberedKw,
            ConstantId.StartVNeckUnevenNumberedKw
        };

        /// <summary>
        /// Whether a mark's knitting element is one of the V neck start modules: given by its id,
        /// or by the key of a module of the pattern project.
        /// </summary>
        internal bool IsDalranix_V_StartModule(UnionKeKeyOrId knittingElement, IShapeCollectionViewModel shapeCollectionViewModel)
        {
            if (knittingElement.IsId)
            {
                return VStartModuleIds.Contains(knittingElement.Id);
            }

            if (!knittingElement.IsKey)
            {
                return false;
            }

            var moduleCollection = shapeCollectionViewModel?.PatternProjectDataViewModel?.ModuleCollectionViewModel?.ModuleCollection;
            var moduleRegionHost = moduleCollection?.ModuleRegionHosts
                .FirstOrDefault(host => host.Module.Key.UnFlaggedKey.Key == knittingElement.Key.Key);
            return moduleRegionHost != null && VStartModuleIds.Contains(moduleRegionHost.Module.Id);
        }

        /// <summary>
        /// Adds a grading point of the fabric piece to the grading point table, under the given key or,
        /// when none is given, the next free main key, with the shape type control id; returns its
        /// view model.
        /// </summary>
        internal ITableItemGradingPointViewModel CreateGpInTable(ITableItemFabricPieceViewModel fabricPieceViewModel, Key16 gradingPointKey = default, Guid shapeTypeControlId = default)
        {
            var gradingPointTable = fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel;
            var gradingPoint = gradingPointTable.CreateItem();
            gradingPoint.Key = gradingPointKey.Key == Key16.Empty.Key ? gradingPointTable.DataTable.GetNextFreeMainKey() : gradingPointKey;
            gradingPoint.FabricPieceKey = fabricPieceViewModel.Key;
            gradingPoint.ShapeTypeControlId = shapeTypeControlId;
            return gradingPointTable.AddItem(gradingPoint);
        }
    }
}
