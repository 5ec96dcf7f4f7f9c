using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.SingleShapeBusiness;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.Business
{
    /// <summary>
    ///     Basisklasse zur Bearbeitung der Aufgaben, wenn die StitchDensity auf den Shapings geändert wird.
    ///     Behandelt den fall für beide abgeleitete Shapings.
    /// </summary>
    internal abstract class StitchDensityBusinessBase : IStitchDensityBusinessBase
    {
        #region Interface IStitchDensityBusinessBase

        /// <inheritdoc cref="IStitchDensityBusinessBase.Shaping" />
        public ShapingBase Shaping { get; }
        #endregion

        #region Constructors
        /// <summary>
        /// The shaping is fixed for the object's lifetime; every update step below reads its
        /// sub-business objects through it.
        /// </summary>
        protected StitchDensityBusinessBase(ShapingBase shaping)
        {
            Shaping = shaping;
        }
        #endregion

        #region Internal and protected methods
        /// <inheritdoc cref="IStitchDensityBusinessBase.UpdateStitchDensity" />
        public void UpdateStitchDensity(ITableItemStitchDensityViewModel changedTableItemStitchDensityViewModel,
                                        TableItemRefStitchDensityProperties changedValue)
        {
            // Only needle or row changes affect shaping; any other changed property returns
            // without work.
            if (changedValue == TableItemRefStitchDensityProperties.Needles
                || changedValue == TableItemRefStitchDensityProperties.Rows)
            {
                //Update nur ausführen, wenn StitchDensity-Instanz auch referenziert ist
                if (changedTableItemStitchDensityViewModel.IsReferenced)
                {
                    // The public path always passes true, so single shapes of every size are
                    // refreshed after the recalculation.
                    UpdateStitchDensityInternal(changedTableItemStitchDensityViewModel, true);
                }
            }
        }
        /// <summary>
        ///     Behandelt die Änderungen, wenn eine StitchDensity geändert wird – für jedes Shaping aber individuell möglich
        /// </summary>
        /// <param name="changedTableItemStitchDensityViewModel">Der im Name angegebene TableItem-ViewModel</param>
        /// <param name="withUpdate">
        ///     Angabe, ob an dieser Stelle für die abhängigen Objekte ein
        ///     <see cref="SingleShapeBusinessForGrading.UpdateSingleShapeForGrading" /> aufgerufen werden soll.
        /// </param>
        internal void UpdateStitchDensityInternal(ITableItemStitchDensityViewModel changedTableItemStitchDensityViewModel,
                                                  bool withUpdate)
        {
            // All lookups below are scoped to the collection that owns the changed density, not to
            // the shaping's own collection.
            IShapeCollectionViewModel shapeCollectionViewModel = changedTableItemStitchDensityViewModel.ShapeCollectionViewModel;
            //MeasurementData wird für Grading benötigt - wird damit der Shape auf das aktuelle ShapeCollection-Objekt geupdated
            (Shaping.MeasurementBusinessInternal as MeasurementBusinessForGrading)?.UpdateStitchDensity(shapeCollectionViewModel);
            //Teilstückdaten holen
            foreach (ITableItemFabricPieceViewModel tableItemFabricPieceViewModel in shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items)
            {
                // A fabric piece is updated when either its pattern density or its start density
                // is the changed one; a piece using it for both is still updated once.
                if (tableItemFabricPieceViewModel.StitchDensityPatternViewModel == changedTableItemStitchDensityViewModel
                    || tableItemFabricPieceViewModel.StitchDensityStartViewModel == changedTableItemStitchDensityViewModel)
                {
                    //Alle Wertveränderungen in den SingleShapes werden durchgeführt, wenn diese von Maschenzahl oder Reihenanzahl betroffen sind
                    Shaping.FabricPieceBusinessBaseInternal.SetSingleShapesValues(tableItemFabricPieceViewModel,
                                                                                             FabricPieceBusinessBase.SingleShapesChanges.StitchDensity);
                }
            }
            //Eventuell die Abstrickraten der Abstrickbereiche neu berechnen
            foreach (ITableItemKnittingRangeViewModel tableItemKnittingRangeViewModel in shapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items)
            {
                // Only knitting ranges that use the changed density get their height in stitches
                // recalculated.
                if (tableItemKnittingRangeViewModel.StitchDensityViewModel == changedTableItemStitchDensityViewModel)
                {
                    Shaping.KnittingRangeBusinessInternal.CalculateHeightInStitches(tableItemKnittingRangeViewModel, true);
                }
            }
            // Callers passing false must refresh the single shapes themselves, or the size shapes
            // keep values from before the recalculation.
            if (withUpdate)
            {
                //Jetzt für jedes ShapeSizeDataViewModel / SingleShapeDataViewModel ein UpdateSingleShapeForGrading aufrufen
                foreach (ISingleShapeDataViewModel singleShapeDataViewModel in shapeCollectionViewModel.ShapeSizeCollection.SelectMany(itm => itm.SingleShapeCollection))
                {
                    (Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading)?.UpdateSingleShapeForGrading(singleShapeDataViewModel, true,
                                                                                                                            true, false, null);
                    (Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForLineShape)?.UpdateSingeShapeForLineShape(singleShapeDataViewModel);
                }
            }
        }
        #endregion
    }
}
