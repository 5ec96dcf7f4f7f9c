/*
 * Declares the grading operations on a shape collection's measurements, formulas and
 * dimensionings: creating, removing and reordering table items, setting per-size lengths and
 * corrections, and finding which items a formula or fabric piece depends on. Formula text is
 * passed as plain strings and comes back as keys or strings, while the other methods take or
 * return table-item view models.
 */
using System.Collections.Generic;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Implementers must also supply every member of the three base interfaces listed here.
    /// </summary>
    public interface IMeasurementBusinessForGrading : IShapingBusinessForGradingBase, IShapingBusinessBase, IMeasurementBusinessBase
    {
        ITableItemDimensioningViewModel AddDimensioning(NewDimensioningParameter newDimensioningParameter);
        /// <summary>
        /// Success is reported through the out flag rather than the return value, so callers check
        /// it before relying on the returned item.
        /// </summary>
        ITableItemFormulaViewModel CreateNewFormula(IShapeCollectionViewModel shapeCollectionViewModel, string newFormulaName, string formulaExpression, out bool success);
        ITableItemMeasurementViewModel CreateNewMeasurement(IShapeCollectionViewModel shapeCollectionViewModel, string newMeasurementName);
        /// <summary>
        /// Accepts the shared reference base type, so one method serves both measurement and
        /// formula items.
        /// </summary>
        IEnumerable<ITableItemDimensioningViewModel> GetDependentDimensionings(ITableItemRefMeasurementOrFormulaBaseViewModel tableItemRefMeasurementOrFormulaBaseViewModel);
        /// <summary>
        /// Formula text is passed unformatted, as in SetFormulaExpression, and the result is plain
        /// strings rather than table items.
        /// </summary>
        IEnumerable<string> GetInvalidMeasurements(IShapeCollectionViewModel shapeCollectionViewModel, string unformattedFormula);
        IEnumerable<ITableItemFabricPieceViewModel> GetPossibleFabricPiecesForInsertCopiedDimensioning(ITableItemDimensioningViewModel tableItemDimensioningViewModel);
        /// <summary>
        /// isHorizontal selects the direction here and in the measurement counterpart below, so
        /// each fabric piece is queried once per direction.
        /// </summary>
        IEnumerable<ITableItemFormulaViewModel> GetPossibleFormulasForFabricPiece(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel, bool isHorizontal);
        IEnumerable<ITableItemMeasurementViewModel> GetPossibleMeasurementsForFabricPiece(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel, bool isHorizontal);
        void MoveFormulaItem(ITableItemFormulaViewModel source, ITableItemFormulaViewModel target);
        void MoveMeasurementItem(ITableItemMeasurementViewModel source, ITableItemMeasurementViewModel target);
        void RemoveConcreteDimensionings(IEnumerable<IConcreteDimensioningViewModel> itemsToRemove);
        void RemoveDimensioningBetweenGradingPoints(ITableItemDimensioningViewModel tableItemDimensioningViewModel, ITableItemGradingPointViewModel startGradingPointViewModel, ITableItemGradingPointViewModel endGradingPointViewModel);
        void RemoveFormula(ITableItemFormulaViewModel tableItemFormulaViewModel);
        void RemoveMeasurement(ITableItemMeasurementViewModel tableItemMeasurementViewModel);
        /// <summary>
        /// Corrections are set per dimensioning and per shape size, either in cm as a double or in
        /// stitches as a short.
        /// </summary>
        void SetCorrectionInCm(ITableItemDimensioningViewModel tableItemDimensioningViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel, double newValue);
        void SetCorrectionInStitches(ITableItemDimensioningViewModel tableItemDimensioningViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel, short newValue);
        /// <summary>
        /// Unlike CreateNewFormula, success is reported here as the return value.
        /// </summary>
        bool SetFormulaExpression(ITableItemFormulaViewModel tableItemFormulaViewModel, string unformattedFormula);
        void SetLengthInCm(ITableItemMeasurementViewModel tableItemRefMeasurementOrFormula, IShapeSizeDataViewModel shapeSizeDataViewModel, double newValue);
        void CheckAndCorrectOrientationOfGps(IShapeCollectionViewModel shapeDataVM, ITableItemGradingPointViewModel startGp, ITableItemGradingPointViewModel endGp, bool isHorizontal);
        void SetMasterDimensioning(IConcreteDimensioningViewModel concreteDimensioningViewModel);
        /// <summary>
        /// Works from the expression string alone and returns keys, not items;
        /// GetDependentFormulaKeys does the same for formulas.
        /// </summary>
        IEnumerable<Key16> GetDependentMeasurementKeys(string formulaExpression);
        IEnumerable<Key16> GetDependentFormulaKeys(string formulaExpression);
        void UpdateDescription(ITableItemRefMeasurementOrFormulaBaseViewModel tableItem);
    }
}
