using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

using JetBrains.Annotations;

using NCalc;
using NCalc.Handlers;

using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.Business;

/// <summary>
/// Holds no data of its own beyond the working collection, the size under evaluation and the
/// pending change list; everything else is read from and written to the view models passed in.
/// </summary>
internal class MeasurementBusinessForGrading : MeasurementBusinessBase, IMeasurementBusinessForGrading
{
    internal MeasurementBusinessForGrading(ShapingGrading shaping)
        : base(shaping)
    {
    }

    /// <summary>
    /// The constructor only accepts a ShapingGrading, so this cast hands back the same object typed
    /// for the grading-specific business members used below (GradingPointBusinessInternal,
    /// SingleShapeBusinessBaseInternal, KnittingRangePlacementBusinessInternal, IgnoreUpdate).
    /// </summary>
    public ShapingGrading Shaping => base.Shaping as ShapingGrading;

    /// <summary>
    /// The shape size that OnEvaluateParameter reads lengths for; RecalculateFormula sets it just
    /// before each evaluation.
    /// </summary>
    protected Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.IShapeSizeDataViewModel CurrentShapeSizeDataViewModel { get; set; }

    /// <summary>
    /// The collection every private helper reads its tables from; most public entry points assign
    /// it from their argument before calling any helper, so helpers work on whichever collection
    /// was set last.
    /// </summary>
    internal IShapeCollectionViewModel ShapeCollectionViewModel { get; set; }


    /// <summary>
    /// Finds or creates the table dimensioning that binds the given measurement or formula to the
    /// start point's fabric piece and orientation, adds one concrete dimensioning between the two
    /// grading points, and redraws the affected shapes. Returns null only when the table hands out
    /// an item with an empty key.
    /// </summary>
    public ITableItemDimensioningViewModel AddDimensioning(NewDimensioningParameter newDimensioningParameter)
    {
        ShapeCollectionViewModel = newDimensioningParameter.TableItemMeasurementOrFormulaViewModel.ShapeCollectionViewModel;
        // Starts a fresh change list; UpdateDependencies at the end consumes and clears it.
        changeInfos = [];
        bool isMeasurement = newDimensioningParameter.TableItemMeasurementOrFormulaViewModel.IsMeasurement;
        ITableItemFabricPieceViewModel? tableItemFabricPieceViewModel = newDimensioningParameter.StartGradingPointViewModel.FabricPieceViewModel;
        ITableItemDimensioningViewModel? tableItemDimensioningViewModel = null;
        // When asked, any concrete dimensioning already spanning these two points in this
        // orientation (in either direction, on any table item) is removed first, so the new one
        // replaces it.
        if (newDimensioningParameter.DeleteExistingDimensioning)
        {
            IConcreteDimensioningViewModel? concreteDimensioning = GetConcreteDimensioning(newDimensioningParameter.StartGradingPointViewModel, newDimensioningParameter.EndGradingPointViewModel, newDimensioningParameter.IsDimensioningHorizontal);
            if (concreteDimensioning != null)
            {
                // canRemoveItem is false, so a table item left without concrete dimensionings
                // stays in the table and can be reused by the search below; withUpdate redraws
                // that item's fabric piece at once.
                RemoveConcreteDimensioningInternal(concreteDimensioning, false, true);
            }
        }
        // Looks for an existing table item on the same fabric piece bound to the same key; a
        // measurement request only compares MeasurementKey and a formula request only FormulaKey,
        // so a measurement and a formula with equal key numbers never match each other.
        foreach (ITableItemDimensioningViewModel tableItemDimensioning in ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items)
        {
            if (tableItemDimensioning.FabricPieceViewModel == tableItemFabricPieceViewModel)
            {
                if (isMeasurement)
                {
                    Key16? measurementKey = tableItemDimensioning.MeasurementKey;
                    if (measurementKey == null || !measurementKey.Equals(newDimensioningParameter.TableItemMeasurementOrFormulaViewModel.Key))
                    {
                        continue;
                    }
                    // One measurement may be dimensioned on a fabric piece in only one
                    // orientation; a request with the other orientation throws instead of creating
                    // a second item. GetPossibleMeasurementsForFabricPiece filters out exactly
                    // these cases beforehand.
                    if (tableItemDimensioning.IsHorizontal != newDimensioningParameter.IsDimensioningHorizontal)
                    {
                        throw new Exception("Zwei Bemaßungen mit unterschiedlicher Ausrichtung innerhalb von einen Strickteil");
                    }
                    tableItemDimensioningViewModel = tableItemDimensioning;
                    break;
                }
                // Reached only for a formula request, since the measurement branch always ends in
                // continue or break.
                Key16? formulaKey = tableItemDimensioning.FormulaKey;
                if (formulaKey != null && formulaKey.Equals(newDimensioningParameter.TableItemMeasurementOrFormulaViewModel.Key))
                {
                    if (tableItemDimensioning.IsHorizontal != newDimensioningParameter.IsDimensioningHorizontal)
                    {
                        throw new Exception("Zwei Bemaßungen mit unterschiedlicher Ausrichtung innerhalb von einen Strickteil");
                    }
                    tableItemDimensioningViewModel = tableItemDimensioning;
                    break;
                }
            }
        }
        ITableDimensioningViewModel tableDimensioningViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel;
        if (tableItemDimensioningViewModel == null)
        {
            // No matching item exists, so a new one is created from the table and filled in before
            // it is added.
            ITableItemRefDimensioning newItem = tableDimensioningViewModel.CreateItem();
            // An item whose key equals Key16.Empty is taken as a failed creation: nothing is
            // added, no concrete dimensioning is made and the change list stays empty.
            if (newItem.Key.Key == Key16.Empty.Key)
            {
                return null;
            }
            newItem.FabricPieceKey = tableItemFabricPieceViewModel.Key;
            newItem.IsHorizontal = newDimensioningParameter.IsDimensioningHorizontal;
            if (isMeasurement)
            {
                newItem.MeasurementKey = newDimensioningParameter.TableItemMeasurementOrFormulaViewModel.Key;
            }
            else
            {
                newItem.FormulaKey = newDimensioningParameter.TableItemMeasurementOrFormulaViewModel.Key;
            }
            // Every shape size needs an entry in the new item; First throws if CreateItem did not
            // supply one for a size. With a correction of 6 stitches and a stitch density factor
            // of 3 stitches per cm, each size gets CorrectionInStitches 6 and CorrectionInCm 2.
            foreach (IShapeSizeDataViewModel shapeSizeItemViewModel in ShapeCollectionViewModel.ShapeSizeCollection)
            {
                ISizeSpecificDimensioningData? sizeInfo = newItem.SizeSpecificDimensioningDataCollection.First((ISizeSpecificDimensioningData itm) => itm.ShapeSizeId == shapeSizeItemViewModel.Id);
                if (newDimensioningParameter.DimensioningCorrectionInStitches != null)
                {
                    double stitchDensity = GetStitchDensityDependentFactor(tableItemFabricPieceViewModel, newDimensioningParameter.IsDimensioningHorizontal);
                    if (newDimensioningParameter.DimensioningCorrectionInStitches.HasValue)
                    {
                        sizeInfo.CorrectionInStitches = newDimensioningParameter.DimensioningCorrectionInStitches.Value;
                        // Centimetres are derived from stitches here; SetCorrectionInCm goes the
                        // other way and rounds.
                        double correctionInCm = sizeInfo.CorrectionInStitches / stitchDensity;
                        sizeInfo.CorrectionInCm = correctionInCm;
                    }
                }
            }
            // AddItem returns the view model that wraps the stored item; the rest of the method
            // works on that view model.
            tableItemDimensioningViewModel = tableDimensioningViewModel.AddItem(newItem);
        }
        // The concrete dimensioning stores grading point keys, not view models, so the point pair
        // is matched later by key number only.
        IConcreteDimensioningData concreteDimensioningData = tableItemDimensioningViewModel.CreateConcreteDimensioningData();
        concreteDimensioningData.StartGradingPointKey = newDimensioningParameter.StartGradingPointViewModel.Key;
        concreteDimensioningData.EndGradingPointKey = newDimensioningParameter.EndGradingPointViewModel.Key;
        concreteDimensioningData.Factor = newDimensioningParameter.DimensioningFactor;
        // An explicit view offset wins; otherwise one is computed from the single shape that holds
        // the start point in the currently selected size.
        if (newDimensioningParameter.DimensioningOffsetInView.HasValue)
        {
            concreteDimensioningData.Offset = newDimensioningParameter.DimensioningOffsetInView.Value;
        }
        else
        {
            ITableItemRefPositionInfoBaseViewModel gradingPointRefPositionInfoBaseVm = newDimensioningParameter.StartGradingPointViewModel.GetRefPositionInfoBaseVm(ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel);
            ISingleShapeDataViewModel singleShapeDataViewModel = gradingPointRefPositionInfoBaseVm.SingleShapeDataViewModel;
            double offset = Shaping.SingleShapeBusinessBaseInternal.GetViewOffsetForNewDimensioning(singleShapeDataViewModel, newDimensioningParameter.StartGradingPointViewModel, newDimensioningParameter.EndGradingPointViewModel, newDimensioningParameter.IsDimensioningHorizontal, false);
            concreteDimensioningData.Offset = offset;
        }
        tableItemDimensioningViewModel.AddConcreteDimensioningData(concreteDimensioningData);
        // The first concrete dimensioning of a table item becomes its master; adding to an item
        // that already has concrete dimensionings leaves the existing master flag untouched.
        if (tableItemDimensioningViewModel.ConcreteDimensioningCollection.Count == 1)
        {
            concreteDimensioningData.IsMasterDimension = true;
        }
        // Every size is marked changed, so UpdateDependencies redraws the fabric piece's single
        // shapes in all sizes.
        foreach (IShapeSizeDataViewModel shapeSizeItemViewModel2 in ShapeCollectionViewModel.ShapeSizeCollection)
        {
            changeInfos.Add(new ChangeInfo(tableItemDimensioningViewModel, shapeSizeItemViewModel2));
        }
        UpdateDependencies();
        return tableItemDimensioningViewModel;
    }

    /// <summary>
    /// Adds a formula row and then sets its expression; the row stays in the table even when the
    /// expression is rejected, and success tells the caller which case occurred, with the reason
    /// left in FormulaError and ErrorParameters.
    /// </summary>
    public ITableItemFormulaViewModel CreateNewFormula(IShapeCollectionViewModel shapeCollectionViewModel, string newFormulaName, string formulaExpression, out bool success)
    {
        ShapeCollectionViewModel = shapeCollectionViewModel;
        ITableItemRefFormula newItem = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.CreateItem();
        newItem.Description = newFormulaName;
        // New rows go after the highest existing Index; an empty table starts at 1. With indices
        // 0, 1 and 4 present the new row gets 5.
        if (ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.Any())
        {
            newItem.Index = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.Max((ITableItemFormulaViewModel itm) => itm.Index) + 1;
        }
        else
        {
            newItem.Index = 1;
        }
        ITableItemFormulaViewModel tableItemFormulaViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.AddItem(newItem);
        // Runs the full validation, conversion and recalculation for all sizes, but does not call
        // UpdateDependencies, so no shapes are redrawn here.
        success = SetFormulaExpressionPrivate(tableItemFormulaViewModel, formulaExpression);
        return tableItemFormulaViewModel;
    }

    /// <summary>
    /// The item made here is used only for the key the table hands out;
    /// CreateNewMeasurementInternal creates and adds a second item carrying that key.
    /// </summary>
    public ITableItemMeasurementViewModel CreateNewMeasurement(IShapeCollectionViewModel shapeCollectionViewModel, string newMeasurementName)
    {
        ShapeCollectionViewModel = shapeCollectionViewModel;
        ITableItemRefMeasurement newItem = ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.CreateItem();
        return CreateNewMeasurementInternal(shapeCollectionViewModel, newMeasurementName, newItem.Key);
    }

    /// <summary>
    /// Keeps items whose IsDependentOnMeasurement equals the argument's IsMeasurement and whose
    /// MeasurementViewModel or FormulaViewModel, matching that kind, is the argument.
    /// </summary>
    public IEnumerable<ITableItemDimensioningViewModel> GetDependentDimensionings(ITableItemRefMeasurementOrFormulaBaseViewModel tableItemRefMeasurementOrFormulaBaseViewModel)
    {
        ShapeCollectionViewModel = tableItemRefMeasurementOrFormulaBaseViewModel.ShapeCollectionViewModel;
        List<ITableItemDimensioningViewModel> list = [];
        foreach (ITableItemDimensioningViewModel item in ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items)
        {
            // Compares view model references, so a dimensioning counts only when it points at this
            // exact measurement or formula instance.
            if (item.IsDependentOnMeasurement == tableItemRefMeasurementOrFormulaBaseViewModel.IsMeasurement && (tableItemRefMeasurementOrFormulaBaseViewModel.IsMeasurement ? item.MeasurementViewModel == tableItemRefMeasurementOrFormulaBaseViewModel : item.FormulaViewModel == tableItemRefMeasurementOrFormulaBaseViewModel))
            {
                list.Add(item);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns each bracketed name in the text that resolves to no formula or measurement, by key
    /// token or by untranslated description; an empty result means every reference is known.
    /// </summary>
    public IEnumerable<string> GetInvalidMeasurements(IShapeCollectionViewModel shapeCollectionViewModel, string unformattedFormula)
    {
        ShapeCollectionViewModel = shapeCollectionViewModel;
        return GetBadNames(unformattedFormula);
    }

    /// <summary>
    /// Lists fabric pieces the copied dimensioning could be pasted onto: all pieces, minus those
    /// where the same measurement or formula is already dimensioned in the other orientation, since
    /// AddDimensioning would throw there.
    /// </summary>
    public IEnumerable<ITableItemFabricPieceViewModel> GetPossibleFabricPiecesForInsertCopiedDimensioning(ITableItemDimensioningViewModel tableItemDimensioningViewModel)
    {
        ShapeCollectionViewModel = tableItemDimensioningViewModel.ShapeCollectionViewModel;
        List<ITableItemFabricPieceViewModel> list = [];
        list.AddRange(ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items);
        foreach (ITableItemDimensioningViewModel item in ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items)
        {
            // A null MeasurementViewModel or FormulaViewModel never matches, so a
            // measurement-bound source is compared only with measurement-bound items and a
            // formula-bound one only with formula-bound items.
            if ((tableItemDimensioningViewModel.MeasurementViewModel != null && tableItemDimensioningViewModel.MeasurementViewModel == item.MeasurementViewModel) || (tableItemDimensioningViewModel.FormulaViewModel != null && tableItemDimensioningViewModel.FormulaViewModel == item.FormulaViewModel))
            {
                // The source's own fabric piece is never removed by this check. Example: source on
                // piece A horizontal, same measurement vertical on piece B, horizontal on piece C;
                // B is removed, A and C stay.
                if (tableItemDimensioningViewModel.FabricPieceViewModel != item.FabricPieceViewModel && tableItemDimensioningViewModel.IsHorizontal != item.IsHorizontal)
                {
                    list.Remove(item.FabricPieceViewModel);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// All formulas minus those already dimensioned on this fabric piece in the other orientation,
    /// matching the orientation rule AddDimensioning enforces.
    /// </summary>
    public IEnumerable<ITableItemFormulaViewModel> GetPossibleFormulasForFabricPiece(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel, bool isHorizontal)
    {
        ShapeCollectionViewModel = tableItemFabricPieceViewModel.ShapeCollectionViewModel;
        List<ITableItemFormulaViewModel> list = [];
        list.AddRange(ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items);
        foreach (ITableItemDimensioningViewModel item in ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items)
        {
            if (item.IsDependentOnFormula && item.FabricPieceViewModel == tableItemFabricPieceViewModel && item.IsHorizontal != isHorizontal)
            {
                list.Remove(item.FormulaViewModel);
            }
        }
        return list;
    }

    /// <summary>
    /// All measurements minus those already dimensioned on this fabric piece in the other
    /// orientation, matching the orientation rule AddDimensioning enforces.
    /// </summary>
    public IEnumerable<ITableItemMeasurementViewModel> GetPossibleMeasurementsForFabricPiece(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel, bool isHorizontal)
    {
        ShapeCollectionViewModel = tableItemFabricPieceViewModel.ShapeCollectionViewModel;
        List<ITableItemMeasurementViewModel> list = [];
        list.AddRange(ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items);
        foreach (ITableItemDimensioningViewModel item in ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items)
        {
            if (item.IsDependentOnMeasurement && item.FabricPieceViewModel == tableItemFabricPieceViewModel && item.IsHorizontal != isHorizontal)
            {
                list.Remove(item.MeasurementViewModel);
            }
        }
        return list;
    }

    /// <summary>
    /// Rebuilds every formula of a loaded collection in two passes: first the reference lists and
    /// display text, then a full re-set of each stored expression with recalculation for all sizes.
    /// </summary>
    public void InitFormulaDependencies(IShapeCollectionViewModel shapeViewModel)
    {
        ShapeCollectionViewModel = shapeViewModel;
        changeInfos = [];
        foreach (ITableItemFormulaViewModel item in ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items)
        {
            // The first pass fills UsedMeasurementOrFormula for all formulas before any
            // recalculation starts; PrepareFormulaForCalculation reads those lists when it reaches
            // into formulas not yet handled by the second pass.
            UpdateFormulaDependenciesAndSetUserFormatedExpression(item, item.FormulaExpression);
        }
        foreach (ITableItemFormulaViewModel formula in ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items)
        {
            // Turns the stored [P value] tokens back into plain centimetre text so the expression
            // can go through SetFormulaExpressionPrivate again. Example: "[M3] * [P2.5]" becomes
            // "[M3] * 2.5 cm", which is then converted back to "[M3] * [P2.5]". The success flag
            // is not checked.
            string unformattedFormula = GetSubStrings(formula.FormulaExpression, "[P").Distinct().ToList().Aggregate(formula.FormulaExpression, (current, v) => current.Replace("[P" + v + "]", v + " cm"));
            SetFormulaExpressionPrivate(formula, unformattedFormula);
        }
    }

    /// <summary>
    /// Reorders by list position: rows are sorted by Index, the source is taken out and reinserted
    /// at the target's Index, and all rows are renumbered from 0. Example with A0 B1 C2 D3: moving
    /// A onto C gives B C A D (after the target), moving D onto B gives A D B C (before the
    /// target).
    /// </summary>
    public void MoveFormulaItem(ITableItemFormulaViewModel source, ITableItemFormulaViewModel target)
    {
        List<ITableItemFormulaViewModel> list = source.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.OrderBy((ITableItemFormulaViewModel itm) => itm.Index).ToList();
        list.Remove(source);
        // target.Index is read as a position in the list after the source was removed, so it must
        // not exceed that list's count.
        list.Insert(target.Index, source);
        for (ushort newIndex = 0; newIndex < list.Count; newIndex++)
        {
            list[newIndex].Index = newIndex;
        }
    }

    /// <summary>
    /// Same reordering as MoveFormulaItem for the measurement table: sort by Index, remove,
    /// reinsert at the target's Index, renumber from 0.
    /// </summary>
    public void MoveMeasurementItem(ITableItemMeasurementViewModel source, ITableItemMeasurementViewModel target)
    {
        List<ITableItemMeasurementViewModel> list = source.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.OrderBy((ITableItemMeasurementViewModel itm) => itm.Index).ToList();
        list.Remove(source);
        list.Insert(target.Index, source);
        for (ushort newIndex = 0; newIndex < list.Count; newIndex++)
        {
            list[newIndex].Index = newIndex;
        }
    }

    /// <summary>
    /// Removes one concrete dimensioning, drops its table item when none remain, and redraws that
    /// item's fabric piece immediately.
    /// </summary>
    public void RemoveConcreteDimensioning(IConcreteDimensioningViewModel concreteDimensioningViewModel)
    {
        ShapeCollectionViewModel = concreteDimensioningViewModel.TableItemDimensioningViewModel.ShapeCollectionViewModel;
        RemoveConcreteDimensioningInternal(concreteDimensioningViewModel, true, true);
    }

    /// <summary>
    /// Batch removal: each concrete dimensioning is removed without redrawing, then each distinct
    /// single shape of the affected fabric pieces is redrawn once.
    /// </summary>
    public void RemoveConcreteDimensionings(IEnumerable<IConcreteDimensioningViewModel> itemsToRemove)
    {
        // The input is copied first because it may be a live view of a collection that the
        // removals below change.
        List<IConcreteDimensioningViewModel> list = itemsToRemove.ToList();
        foreach (IConcreteDimensioningViewModel itemToRemove in list)
        {
            ShapeCollectionViewModel = itemToRemove.TableItemDimensioningViewModel.ShapeCollectionViewModel;
            RemoveConcreteDimensioningInternal(itemToRemove, true, false);
        }
        // Distinct collapses shapes shared by several removed dimensionings on the same fabric
        // piece, so each is updated only once.
        foreach (ISingleShapeDataViewModel item in list.SelectMany((itm) => itm.TableItemDimensioningViewModel.FabricPieceViewModel.GetSingleShapeViewModels()).Distinct())
        {
            Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(item, true, false, false);
        }
    }

    /// <summary>
    /// Removes the concrete dimensioning running from the start to the end point and drops the
    /// table item when it ends up empty; no shapes are redrawn here.
    /// </summary>
    public void RemoveDimensioningBetweenGradingPoints(ITableItemDimensioningViewModel tableItemDimensioningViewModel, ITableItemGradingPointViewModel startGradingPointViewModel, ITableItemGradingPointViewModel endGradingPointViewModel)
    {
        ShapeCollectionViewModel = tableItemDimensioningViewModel.ShapeCollectionViewModel;
        RemoveDimensioningBetweenGradingPointsInternal(tableItemDimensioningViewModel, startGradingPointViewModel, endGradingPointViewModel, true);
    }

    /// <summary>
    /// Removes the formula row and renumbers the remaining rows by their previous order from 0.
    /// Example: indices 1, 3, 4 left become 0, 1, 2.
    /// </summary>
    public void RemoveFormula(ITableItemFormulaViewModel tableItemFormulaViewModel)
    {
        ShapeCollectionViewModel = tableItemFormulaViewModel.ShapeCollectionViewModel;
        ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.RemoveItem(tableItemFormulaViewModel);
        List<ITableItemFormulaViewModel> list = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.OrderBy((ITableItemFormulaViewModel itm) => itm.Index).ToList();
        list.Remove(tableItemFormulaViewModel);
        for (ushort newIndex = 0; newIndex < list.Count; newIndex++)
        {
            list[newIndex].Index = newIndex;
        }
    }

    /// <summary>
    /// Removes the measurement row and renumbers the remaining rows by their previous order from 0,
    /// as RemoveFormula does.
    /// </summary>
    public void RemoveMeasurement(ITableItemMeasurementViewModel tableItemMeasurementViewModel)
    {
        ShapeCollectionViewModel = tableItemMeasurementViewModel.ShapeCollectionViewModel;
        ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.RemoveItem(tableItemMeasurementViewModel);
        List<ITableItemMeasurementViewModel> list = ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.OrderBy((ITableItemMeasurementViewModel itm) => itm.Index).ToList();
        list.Remove(tableItemMeasurementViewModel);
        for (ushort newIndex = 0; newIndex < list.Count; newIndex++)
        {
            list[newIndex].Index = newIndex;
        }
    }

    /// <summary>
    /// Sets one size's correction in centimetres, derives the stitch count from the fabric piece's
    /// stitch density, and redraws that piece for that size.
    /// </summary>
    public void SetCorrectionInCm(ITableItemDimensioningViewModel tableItemDimensioningViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel, double newValue)
    {
        ShapeCollectionViewModel = tableItemDimensioningViewModel.ShapeCollectionViewModel;
        changeInfos = [];
        // A dimensioning must carry a size entry for every size it is edited in; a missing entry
        // throws with the size and key in the message.
        ISizeSpecificDimensioningViewModel? sizeDataViewModel = tableItemDimensioningViewModel.SizeSpecificDimensioningCollection.FirstOrDefault((ISizeSpecificDimensioningViewModel itm) => itm.ShapeSizeDataViewModel == shapeSizeDataViewModel);
        if (sizeDataViewModel == null)
        {
            throw new Exception($"No Size Data for Size {shapeSizeDataViewModel.Description} in Dimensioning {tableItemDimensioningViewModel.Key}");
        }
        // An unchanged value records nothing, so the UpdateDependencies call below finds an empty
        // list and redraws nothing.
        if (!sizeDataViewModel.CorrectionInCm.Equals(newValue))
        {
            sizeDataViewModel.CorrectionInCm = newValue;
            double stitchDensity = GetStitchDensityDependentFactor(tableItemDimensioningViewModel.FabricPieceViewModel, tableItemDimensioningViewModel.IsHorizontal);
            // Stitches are rounded with Math.Round's default to-even rule. With a factor of 3
            // stitches per cm, 2.5 cm gives 7.5 and rounds to 8; 2.4 cm gives 7.2 and rounds to 7.
            short correctionInStitches = (short)Math.Round(newValue * stitchDensity);
            sizeDataViewModel.CorrectionInStitches = correctionInStitches;
            ChangeInfo info = new(tableItemDimensioningViewModel, shapeSizeDataViewModel);
            if (!changeInfos.Contains(info))
            {
                changeInfos.Add(info);
            }
        }
        UpdateDependencies();
    }

    /// <summary>
    /// Sets one size's correction in stitches, derives centimetres from the fabric piece's stitch
    /// density, and redraws that piece for that size.
    /// </summary>
    public void SetCorrectionInStitches(ITableItemDimensioningViewModel tableItemDimensioningViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel, short newValue)
    {
        ShapeCollectionViewModel = tableItemDimensioningViewModel.ShapeCollectionViewModel;
        changeInfos = [];
        ISizeSpecificDimensioningViewModel? sizeDataViewModel = tableItemDimensioningViewModel.SizeSpecificDimensioningCollection.FirstOrDefault((ISizeSpecificDimensioningViewModel itm) => itm.ShapeSizeDataViewModel == shapeSizeDataViewModel);
        if (sizeDataViewModel == null)
        {
            throw new Exception($"No Size Data for Size {shapeSizeDataViewModel.Description} in Dimensoning {tableItemDimensioningViewModel.Key}");
        }
        if (!sizeDataViewModel.CorrectionInStitches.Equals(newValue))
        {
            sizeDataViewModel.CorrectionInStitches = newValue;
            double stitchDensity = GetStitchDensityDependentFactor(tableItemDimensioningViewModel.FabricPieceViewModel, tableItemDimensioningViewModel.IsHorizontal);
            // Centimetres are not rounded. With a factor of 3, 8 stitches give 2.666…, so a value
            // entered in cm and converted to stitches need not come back to the same cm value.
            double cmValue = newValue / stitchDensity;
            sizeDataViewModel.CorrectionInCm = cmValue;
            ChangeInfo info = new(tableItemDimensioningViewModel, shapeSizeDataViewModel);
            if (!changeInfos.Contains(info))
            {
                changeInfos.Add(info);
            }
        }
        UpdateDependencies();
    }

    /// <summary>
    /// Validates and stores a new expression for the formula, recalculates it for all sizes and,
    /// when accepted, redraws everything the changed lengths reach. A rejected expression leaves
    /// FormulaExpression unchanged and returns false.
    /// </summary>
    public bool SetFormulaExpression(ITableItemFormulaViewModel tableItemFormulaViewModel, string unformattedFormula)
    {
        ShapeCollectionViewModel = tableItemFormulaViewModel.ShapeCollectionViewModel;
        changeInfos = [];
        bool changed = SetFormulaExpressionPrivate(tableItemFormulaViewModel, unformattedFormula);
        if (changed)
        {
            UpdateDependencies();
        }
        return changed;
    }

    /// <summary>
    /// Sets one size's length of a measurement, reruns formulas that use it, and redraws the
    /// dimensionings and knitting ranges the changes reach.
    /// </summary>
    public void SetLengthInCm(ITableItemMeasurementViewModel tableItemRefMeasurementOrFormula, IShapeSizeDataViewModel shapeSizeDataViewModel, double newValue)
    {
        ShapeCollectionViewModel = tableItemRefMeasurementOrFormula.ShapeCollectionViewModel;
        changeInfos = [];
        SetLengthInCmPrivate(tableItemRefMeasurementOrFormula, shapeSizeDataViewModel, newValue);
        UpdateDependencies();
    }

    /// <summary>
    /// Keeps the start/end order of two grading points along the dimension axis the same in every
    /// size as in the currently selected size, by mirroring or inverting points in sizes where the
    /// order is reversed.
    /// </summary>
    public void CheckAndCorrectOrientationOfGps(IShapeCollectionViewModel shapeDataVM, ITableItemGradingPointViewModel startGp, ITableItemGradingPointViewModel endGp, bool isHorizontal)
    {
        ITableItemRefPositionInfoBaseViewModel originalPosStartTemp = startGp.GetRefPositionInfoBaseVm(shapeDataVM.GradingDataViewModel.SelectedShapeSizeDataViewModel);
        ITableItemRefPositionInfoBaseViewModel originalPosEndTemp = endGp.GetRefPositionInfoBaseVm(shapeDataVM.GradingDataViewModel.SelectedShapeSizeDataViewModel);
        // Set when, in the selected size, start lies before end along the axis: smaller X for
        // horizontal dimensions, smaller Y for vertical ones.
        bool invertOrMirror = false;
        if (isHorizontal && originalPosStartTemp.AbsolutePositionInCm.X < originalPosEndTemp.AbsolutePositionInCm.X)
        {
            invertOrMirror = true;
        }
        else if (!isHorizontal && originalPosStartTemp.AbsolutePositionInCm.Y < originalPosEndTemp.AbsolutePositionInCm.Y)
        {
            invertOrMirror = true;
        }
        // The selected size is the reference and is never changed.
        foreach (IShapeSizeDataViewModel shapeSizeDataViewModel in shapeDataVM.ShapeSizeCollection)
        {
            if (shapeSizeDataViewModel != shapeDataVM.GradingDataViewModel.SelectedShapeSizeDataViewModel)
            {
                originalPosStartTemp = startGp.GetRefPositionInfoBaseVm(shapeSizeDataViewModel);
                originalPosEndTemp = endGp.GetRefPositionInfoBaseVm(shapeSizeDataViewModel);
                if (isHorizontal)
                {
                    // Works out to: with invertOrMirror set, sizes where start.X > end.X are
                    // corrected; without it, sizes where start.X < end.X are corrected; equal
                    // positions are always skipped. Example: selected size start 10 and end 20,
                    // other size start 25 and end 15, so that size is corrected.
                    if (originalPosStartTemp.AbsolutePositionInCm.X <= originalPosEndTemp.AbsolutePositionInCm.X || !invertOrMirror)
                    {
                        if (originalPosStartTemp.AbsolutePositionInCm.X >= originalPosEndTemp.AbsolutePositionInCm.X || invertOrMirror)
                        {
                            continue;
                        }
                    }
                    // Which point is passed first depends on which one has its X fixed across all
                    // sizes: start fixed puts end first, end fixed puts start first, neither uses
                    // InvertToGradingPoint.
                    if (originalPosStartTemp.IsAbsolutePositionXFixedAllSizes)
                    {
                        Shaping.GradingPointBusinessInternal.MirrorOnGradingPoint(endGp, startGp, isHorizontal, shapeSizeDataViewModel);
                    }
                    else if (originalPosEndTemp.IsAbsolutePositionXFixedAllSizes)
                    {
                        Shaping.GradingPointBusinessInternal.MirrorOnGradingPoint(startGp, endGp, isHorizontal, shapeSizeDataViewModel);
                    }
                    else
                    {
                        Shaping.GradingPointBusinessInternal.InvertToGradingPoint(startGp, endGp, isHorizontal, shapeSizeDataViewModel);
                    }
                }
                else
                {
                    // Same decision as the horizontal branch, on Y and the Y-fixed flags.
                    if (originalPosStartTemp.AbsolutePositionInCm.Y <= originalPosEndTemp.AbsolutePositionInCm.Y || !invertOrMirror)
                    {
                        if (originalPosStartTemp.AbsolutePositionInCm.Y >= originalPosEndTemp.AbsolutePositionInCm.Y || invertOrMirror)
                        {
                            continue;
                        }
                    }
                    if (originalPosStartTemp.IsAbsolutePositionYFixedAllSizes)
                    {
                        Shaping.GradingPointBusinessInternal.MirrorOnGradingPoint(endGp, startGp, isHorizontal, shapeSizeDataViewModel);
                    }
                    else if (originalPosEndTemp.IsAbsolutePositionYFixedAllSizes)
                    {
                        Shaping.GradingPointBusinessInternal.MirrorOnGradingPoint(startGp, endGp, isHorizontal, shapeSizeDataViewModel);
                    }
                    else
                    {
                        Shaping.GradingPointBusinessInternal.InvertToGradingPoint(startGp, endGp, isHorizontal, shapeSizeDataViewModel);
                    }
                }
            }
        }
    }

    /// <inheritdoc />
    public void SetMasterDimensioning(IConcreteDimensioningViewModel concreteDimensioningViewModel)
    {
        // Makes the given concrete dimensioning the only master of its table item by setting every
        // sibling's flag to whether it is that instance; all flags end up false if it is not in
        // the collection.
        IConcreteDimensioningViewModel masterDimensioning = concreteDimensioningViewModel;
        foreach (IConcreteDimensioningViewModel cdim in concreteDimensioningViewModel.TableItemDimensioningViewModel.ConcreteDimensioningCollection)
        {
            cdim.IsMasterDimension = masterDimensioning == cdim;
        }
    }

    /// <inheritdoc />
    public void SetMasterDimensioning(ITableItemDimensioningViewModel tableItemDimensioningViewModel, ITableItemGradingPointViewModel startGradingPointViewModel, ITableItemGradingPointViewModel endGradingPointViewModel)
    {
        // Finds the concrete dimensioning between the two points in either direction by key
        // number; if none exists, every concrete dimensioning of the item loses its master flag.
        IConcreteDimensioningViewModel? masterConcreteDimensioning = tableItemDimensioningViewModel.ConcreteDimensioningCollection.FirstOrDefault((IConcreteDimensioningViewModel itm) => (itm.StartGradingPointKey.Key == startGradingPointViewModel.Key.Key && itm.EndGradingPointKey.Key == endGradingPointViewModel.Key.Key) || (itm.StartGradingPointKey.Key == endGradingPointViewModel.Key.Key && itm.EndGradingPointKey.Key == startGradingPointViewModel.Key.Key));
        foreach (IConcreteDimensioningViewModel item in tableItemDimensioningViewModel.ConcreteDimensioningCollection)
        {
            item.IsMasterDimension = masterConcreteDimensioning == item;
        }
    }

    /// <summary>
    /// Reads the measurement keys a stored expression refers to. Each [M…] token's text is parsed
    /// with Key16.Parse and the set removes repeats, so "[M3]+[M3]*[M5]" yields two keys.
    /// </summary>
    public IEnumerable<Key16> GetDependentMeasurementKeys(string formulaExpression)
    {
        // The text is expected in stored form; in display form a bracketed name starting with M
        // would be handed to Key16.Parse as well.
        List<string> unique = GetSubStrings(formulaExpression, "[M").Distinct().ToList();
        HashSet<Key16> hashset = [];
        foreach (string str in unique)
        {
            hashset.Add(Key16.Parse(str));
        }
        return hashset;
    }

    /// <summary>
    /// Same as GetDependentMeasurementKeys for [F…] tokens, giving the keys of the formulas this
    /// expression uses.
    /// </summary>
    public IEnumerable<Key16> GetDependentFormulaKeys(string formulaExpression)
    {
        List<string> unique = GetSubStrings(formulaExpression, "[F").Distinct().ToList();
        HashSet<Key16> hashset = [];
        foreach (string str in unique)
        {
            hashset.Add(Key16.Parse(str));
        }
        return hashset;
    }

    /// <summary>
    /// After a measurement or formula is renamed, rebuilds the display text of each formula whose
    /// reference list contains its key.
    /// </summary>
    public void UpdateDescription(ITableItemRefMeasurementOrFormulaBaseViewModel tableItem)
    {
        // Both loops iterate over copies, since the rebuild can assign a new array to
        // UsedMeasurementOrFormula while the loop is still running over it.
        foreach (ITableItemFormulaViewModel formula in tableItem.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.ToList())
        {
            foreach (UsedMeasurementOrFormulaReference usedItem in formula.UsedMeasurementOrFormula.ToList())
            {
                // Only the key is compared, not whether the reference is a measurement or a
                // formula, and a formula with several matching references is rebuilt once per
                // match.
                if (usedItem.TableItemKey.Equals(tableItem.Key))
                {
                    UpdateFormulaDependenciesAndSetUserFormatedExpression(formula, formula.FormulaExpression);
                }
            }
        }
    }

    /// <summary>
    /// Adds a formula row with a key chosen by the caller and no expression; nothing is validated
    /// or calculated here.
    /// </summary>
    internal ITableItemFormulaViewModel CreateNewFormulaInternal(IShapeCollectionViewModel shapeViewModel, string newFormulaName, Key16 newKey)
    {
        ShapeCollectionViewModel = shapeViewModel;
        ITableItemRefFormula newItem = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.CreateItem();
        newItem.Key = newKey;
        newItem.Description = newFormulaName;
        // An empty formula table starts at 1, as in CreateNewFormula.
        if (ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.Any())
        {
            newItem.Index = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.Max((ITableItemFormulaViewModel itm) => itm.Index) + 1;
        }
        else
        {
            newItem.Index = 1;
        }
        ITableItemFormulaViewModel tableItemFormulaViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.AddItem(newItem);
        return tableItemFormulaViewModel;
    }

    /// <summary>
    /// Adds a measurement row with a caller-supplied key; it reads the table from the given
    /// collection and does not change ShapeCollectionViewModel.
    /// </summary>
    internal ITableItemMeasurementViewModel CreateNewMeasurementInternal(IShapeCollectionViewModel shapeViewModel, string newMeasurementName, Key16 newKey)
    {
        ITableItemRefMeasurement newItem = shapeViewModel.GradingDataViewModel.TableMeasurementViewModel.CreateItem();
        newItem.Key = newKey;
        // New measurements start with IsPrintOut off.
        newItem.IsPrintOut = false;
        newItem.Description = newMeasurementName;
        if (shapeViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.Count == 0)
        {
            newItem.Index = 1;
        }
        else
        {
            newItem.Index = shapeViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.Max((ITableItemMeasurementViewModel itm) => itm.Index) + 1;
        }
        ITableItemMeasurementViewModel tableItemMeasurementViewModel = shapeViewModel.GradingDataViewModel.TableMeasurementViewModel.AddItem(newItem);
        return tableItemMeasurementViewModel;
    }

    /// <summary>
    /// Ends a batch begun with StartSizeCalculation: runs UpdateDependencies with updates switched
    /// on and then restores the caller's Ignore setting, so the redraw happens even inside a
    /// suppressed update scope. Returns whether any single shape was redrawn.
    /// </summary>
    internal bool EndSizeCalculation()
    {
        Ignore before = Shaping.IgnoreUpdate;
        Shaping.IgnoreUpdate = Ignore.None;
        bool updated = UpdateDependencies();
        Shaping.IgnoreUpdate = before;
        return updated;
    }

    /// <summary>
    /// Turns each stored [P value] token, always in centimetres, into display text with two
    /// decimals and a unit. Example: "[P2.54]" becomes "2.54 cm" for centimetre input and "1.00
    /// inch" otherwise; "[P2.5]" becomes "2.50 cm".
    /// </summary>
    internal static string GetUserFormatFormulaExpression(string tempStr, bool isInputInCm)
    {
        List<string> unique = GetSubStrings(tempStr, @"[P").Distinct().ToList();
        foreach (string number in unique)
        {
            double tempValue;
            // Only a plain decimal with a dot parses; a token whose text fails this parse is left
            // in the result unchanged.
            if (double.TryParse(number, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out tempValue))
            {
                tempValue = isInputInCm ? tempValue : tempValue / 2.54;
                string outValue = string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1}", tempValue, isInputInCm ? "cm" : "inch");
                string inValue = "[P" + number + "]";
                tempStr = tempStr.Replace(inValue, outValue);
            }
        }
        return tempStr;
    }

    /// <summary>
    /// Recalculates one formula for one size within a batch; changes go into the current change
    /// list, which the caller must have reset with StartSizeCalculation.
    /// </summary>
    internal void RecalculateFormulaInternal(ITableItemFormulaViewModel tableItemFormulaViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        ShapeCollectionViewModel = tableItemFormulaViewModel.ShapeCollectionViewModel;
        RecalculateFormula(tableItemFormulaViewModel, shapeSizeDataViewModel);
    }

    /// <summary>
    /// Removes one concrete dimensioning; a null argument does nothing. canRemoveItem drops the
    /// table item when it becomes empty, withUpdate redraws the item's fabric piece right away.
    /// </summary>
    internal void RemoveConcreteDimensioningInternal(IConcreteDimensioningViewModel concreteDimensioningViewModel, bool canRemoveItem, bool withUpdate)
    {
        if (concreteDimensioningViewModel != null)
        {
            ShapeCollectionViewModel = concreteDimensioningViewModel.TableItemDimensioningViewModel.ShapeCollectionViewModel;
            ITableItemDimensioningViewModel tableItemDimensioningViewModel = concreteDimensioningViewModel.TableItemDimensioningViewModel;
            // The master flag is handed to another remaining sibling before removal so the item
            // keeps a master; when no sibling remains, nothing takes it over.
            if (concreteDimensioningViewModel.IsMasterDimension)
            {
                IConcreteDimensioningViewModel? cdim = tableItemDimensioningViewModel.ConcreteDimensioningCollection.FirstOrDefault((IConcreteDimensioningViewModel cdim) => cdim != concreteDimensioningViewModel);
                if (cdim != null)
                {
                    cdim.IsMasterDimension = true;
                }
            }
            tableItemDimensioningViewModel.RemoveConcreteDimensioningData(concreteDimensioningViewModel.ConcreteDimensioningData);
            // A table item with no concrete dimensionings left is deleted only when the caller
            // allows it; AddDimensioning keeps it so it can be reused.
            if (canRemoveItem && !tableItemDimensioningViewModel.ConcreteDimensioningCollection.Any())
            {
                ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.RemoveItem(tableItemDimensioningViewModel);
            }
            if (withUpdate)
            {
                foreach (ISingleShapeDataViewModel item in tableItemDimensioningViewModel.FabricPieceViewModel.GetSingleShapeViewModels())
                {
                    Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(item, true, false, false);
                }
            }
        }
    }

    /// <summary>
    /// Sets one size's length within a batch, without resetting changeInfos and without redrawing;
    /// EndSizeCalculation does the redraw.
    /// </summary>
    internal void SetLengthInCmInternal(ITableItemMeasurementViewModel tableItemRefMeasurementOrFormula, IShapeSizeDataViewModel shapeSizeDataViewModel, double newValue)
    {
        ShapeCollectionViewModel = tableItemRefMeasurementOrFormula.ShapeCollectionViewModel;
        SetLengthInCmPrivate(tableItemRefMeasurementOrFormula, shapeSizeDataViewModel, newValue);
    }

    /// <summary>
    /// Starts a batch. changeInfos has no initial value, so it must be assigned here or by an
    /// editing entry point before any internal setter adds to it.
    /// </summary>
    internal void StartSizeCalculation()
    {
        changeInfos = [];
    }

    /// <summary>
    /// After a stitch density change, recomputes each dimensioning's stitch corrections from the
    /// stored centimetre values; the cm values stay as they are.
    /// </summary>
    internal void UpdateStitchDensity(IShapeCollectionViewModel shapeCollectionViewModelPara)
    {
        ShapeCollectionViewModel = shapeCollectionViewModelPara;
        foreach (ITableItemDimensioningViewModel dimensioning in ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items)
        {
            foreach (ISizeSpecificDimensioningViewModel sizeDataViewModel in dimensioning.SizeSpecificDimensioningCollection)
            {
                double stitchDensity = GetStitchDensityDependentFactor(dimensioning.FabricPieceViewModel, dimensioning.IsHorizontal);
                // Same rounding as SetCorrectionInCm: 1.5 cm at a factor of 5 gives 7.5 and rounds
                // to 8.
                short stichValue = (short)Math.Round(sizeDataViewModel.CorrectionInCm * stitchDensity);
                sizeDataViewModel.CorrectionInStitches = stichValue;
            }
        }
    }

    /// <summary>
    /// Rebuilds the display text of every formula, with numbers shown in the unit the grading
    /// properties currently select.
    /// </summary>
    internal void UpdateUserFormattedExpression(IShapeCollectionViewModel shapeCollectionViewModelPara)
    {
        ShapeCollectionViewModel = shapeCollectionViewModelPara;
        foreach (ITableItemFormulaViewModel item in shapeCollectionViewModelPara.GradingDataViewModel.TableFormulaViewModel.Items)
        {
            UpdateFormulaDependenciesAndSetUserFormatedExpression(item, item.FormulaExpression);
        }
    }

    /// <summary>
    /// Returns false when the pair shares the start point and a chain of pairs leads from the
    /// pair's other point on to the end point; a null start or end point counts as true.
    /// </summary>
    private static bool CheckDimensioningForStartEndDimensioningPair(ITableItemGradingPointViewModel startGradingPoint, ITableItemGradingPointViewModel endGradingPoint, KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> pointPair, List<KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel>> pointPairList)
    {
        if (startGradingPoint == null || endGradingPoint == null)
        {
            return true;
        }
        if (startGradingPoint == pointPair.Key || startGradingPoint == pointPair.Value)
        {
            // The pair's point that is not the start becomes the first step of the search.
            // Example: pairs (A,B) and (B,C), start A, end C, pair (A,B): the search from B finds
            // (B,C) and the result is false.
            ITableItemGradingPointViewModel intermediatePoint = ((startGradingPoint != pointPair.Key) ? pointPair.Key : pointPair.Value);
            if (!SearchCycleDependencyFromStartToEnd(pointPairList, startGradingPoint.Key, intermediatePoint.Key, endGradingPoint.Key))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Runs the centimetre pass first and the inch pass second, so every number marked with a unit
    /// ends up as a [P value-in-cm] token.
    /// </summary>
    private static string ConvertFormulaExpressionNumbersToCm(string inputString)
    {
        return ConvertFormulaExpressionNumbersToCm(ConvertFormulaExpressionNumbersToCm(inputString, true), false);
    }

    /// <summary>
    /// Replaces each "number unit" in the text with " [Pcm]". Example for cm: "[M5] + 2.5 cm" finds
    /// "cm", walks back over " ", "5", ".", "2", " " until "+", parses " 2.5 " as 2.5 and replaces
    /// " 2.5 cm" with " [P2.5]", giving "[M5] +  [P2.5]".
    /// </summary>
    private static string ConvertFormulaExpressionNumbersToCm(string inputString, bool inCm)
    {
        string tempIndicator = (inCm ? "cm" : "inch");
        string outputString = inputString;
        // The unit is searched case-insensitively, and the search restarts after each replacement
        // until no unit text is left, so every occurrence of the unit text in the expression must
        // carry a number.
        int foundPosition = outputString.IndexOf(tempIndicator, StringComparison.OrdinalIgnoreCase);
        while (foundPosition != -1)
        {
            // The suffix is cut from the text itself so its original casing is kept and matches in
            // the Replace below.
            string suffix = outputString.Substring(foundPosition, inCm ? 2 : 4);
            string crop = outputString[..foundPosition];
            string number = string.Empty;
            // Walks left from the unit while characters are digits, whitespace or dots, building
            // the number text in original order, including its surrounding spaces.
            for (int i = crop.Length - 1; i >= 0; i--)
            {
                if (!IsCharValid(crop[i]))
                {
                    break;
                }
                number = number.Insert(0, crop[i].ToString(CultureInfo.InvariantCulture));
            }
            // A unit with nothing parsable before it, or a number with two dots, throws;
            // SetFormulaExpressionPrivate catches this and reports a bad expression.
            if (!double.TryParse(number.Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out var tempValue))
            {
                throw new Exception("Cannot parse '" + number + "' to a double");
            }
            // Inches are stored as centimetres: "2 inch" becomes " [P5.08]".
            tempValue = (inCm ? tempValue : (tempValue * 2.54));
            string inValue = number + suffix;
            string outValue = string.Format(CultureInfo.InvariantCulture, " [P{0}]", tempValue);
            // Replace changes every occurrence of the same "number unit" text at once, which also
            // removes the occurrence just found.
            outputString = outputString.Replace(inValue, outValue);
            foundPosition = outputString.IndexOf(tempIndicator, StringComparison.OrdinalIgnoreCase);
        }
        return outputString;
    }

    /// <summary>
    /// Swaps each bracketed display name for the item's untranslated description; formulas are
    /// searched before measurements, and names matching neither are left as they are for
    /// GetBadNames to report.
    /// </summary>
    private string ConvertUserFormatToCalculationFormat(string formulaExpression)
    {
        foreach (string name in GetSubStrings(formulaExpression, "["))
        {
            ITableItemRefMeasurementOrFormulaBaseViewModel? tableItemRefMeasurementOrFormulaBaseViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.FirstOrDefault((ITableItemFormulaViewModel itm) => itm.Description == name);
            if (tableItemRefMeasurementOrFormulaBaseViewModel == null)
            {
                tableItemRefMeasurementOrFormulaBaseViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.FirstOrDefault((ITableItemMeasurementViewModel itm) => itm.Description == name);
            }
            if (tableItemRefMeasurementOrFormulaBaseViewModel != null)
            {
                string descriptionWithoutTranslation = tableItemRefMeasurementOrFormulaBaseViewModel.DescriptionWithoutTranslation;
                string inValue = "[" + name + "]";
                string outValue = "[" + descriptionWithoutTranslation + "]";
                formulaExpression = formulaExpression.Replace(inValue, outValue);
            }
        }
        return formulaExpression;
    }

    /// <summary>
    /// True when the two key pairs are the same in either direction. Example: (3,7) against (3,7)
    /// or (7,3) is true, against (3,8) false.
    /// </summary>
    private static bool ExistsDimensioning(ushort startKey, ushort endKey, ushort startTargetKey, ushort endTargetKey)
    {
        if (startKey != startTargetKey || endKey != endTargetKey)
        {
            if (startKey == endTargetKey)
            {
                return endKey == startTargetKey;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Compares the point pair with the target pair, also trying the mirror partners of points
    /// mirrored on the vertical origin axis: end replaced, then start and end replaced, then start
    /// alone; any match returns true.
    /// </summary>
    private bool ExistsDimensioning(ITableItemGradingPointViewModel startPoint, ITableItemGradingPointViewModel endPoint, ITableItemGradingPointViewModel startTargetPoint, ITableItemGradingPointViewModel endTargetPoint)
    {
        ushort startKey = startPoint.Key.Key;
        ushort endKey = endPoint.Key.Key;
        ushort startTargetKey = startTargetPoint.Key.Key;
        ushort endTargetKey = endTargetPoint.Key.Key;
        if (ExistsDimensioning(startKey, endKey, startTargetKey, endTargetKey))
        {
            return true;
        }
        // The replacement key comes from the point's first mirror dependency on that axis; without
        // an axis key the original key is tested again.
        if (endPoint.IsMirroredOnVerticalOriginAxis)
        {
            IGradingPointDependencyViewModel? mirroredPoint = endPoint.GradingPointDependenciesCollection.FirstOrDefault((itm) => itm.IsMirroredOnVerticalOriginAxis);
            if (mirroredPoint != null && mirroredPoint.KindMirrorGradingPointAxis.HasValue)
            {
                endKey = mirroredPoint.KindMirrorGradingPointAxis.Value.Key;
            }
            if (ExistsDimensioning(startKey, endKey, startTargetKey, endTargetKey))
            {
                return true;
            }
            if (startPoint.IsMirroredOnVerticalOriginAxis)
            {
                IGradingPointDependencyViewModel? mirroredStartPoint = startPoint.GradingPointDependenciesCollection.FirstOrDefault((itm) => itm.IsMirroredOnVerticalOriginAxis);
                if (mirroredStartPoint != null && mirroredStartPoint.KindMirrorGradingPointAxis.HasValue)
                {
                    startKey = mirroredStartPoint.KindMirrorGradingPointAxis.Value.Key;
                }
                if (ExistsDimensioning(startKey, endKey, startTargetKey, endTargetKey))
                {
                    return true;
                }
                // Restores the end key so the last try uses the mirrored start with the original
                // end.
                endKey = endPoint.Key.Key;
                if (ExistsDimensioning(startKey, endKey, startTargetKey, endTargetKey))
                {
                    return true;
                }
            }
        }
        else if (startPoint.IsMirroredOnVerticalOriginAxis)
        {
            IGradingPointDependencyViewModel? mirroredStartPoint = startPoint.GradingPointDependenciesCollection.FirstOrDefault((itm) => itm.IsMirroredOnVerticalOriginAxis);
            if (mirroredStartPoint != null && mirroredStartPoint.KindMirrorGradingPointAxis.HasValue)
            {
                startKey = mirroredStartPoint.KindMirrorGradingPointAxis.Value.Key;
            }
            if (ExistsDimensioning(startKey, endKey, startTargetKey, endTargetKey))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects the point pairs dimensioned on the fabric piece in the given orientation and adds
    /// pairs implied by mirror dependencies of its grading points.
    /// </summary>
    private List<KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel>> GetAllDependingPairs(ITableItemFabricPieceViewModel fabricPieceViewModel, bool isHorizontal)
    {
        ShapeCollectionViewModel = fabricPieceViewModel.ShapeCollectionViewModel;
        List<ITableItemDimensioningViewModel> tableItemDimensioningViewModels = ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.Where((ITableItemDimensioningViewModel itm) => itm.FabricPieceViewModel == fabricPieceViewModel && itm.IsHorizontal == isHorizontal).ToList();
        // Two identical lists are built: result grows while the loop runs, while
        // listOrigDimensionings stays fixed so the loop below walks only the originally
        // dimensioned pairs.
        List<KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel>> listOrigDimensionings = (from m in tableItemDimensioningViewModels.SelectMany((ITableItemDimensioningViewModel m) => m.ConcreteDimensioningCollection, (ITableItemDimensioningViewModel m, IConcreteDimensioningViewModel p) => new KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel>(p.StartGradingPointViewModel, p.EndGradingPointViewModel))
                                                                                              select m).ToList();
        List<KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel>> result = (from m in tableItemDimensioningViewModels.SelectMany((ITableItemDimensioningViewModel m) => m.ConcreteDimensioningCollection, (ITableItemDimensioningViewModel m, IConcreteDimensioningViewModel p) => new KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel>(p.StartGradingPointViewModel, p.EndGradingPointViewModel))
                                                                                        select m).ToList();
        foreach (ITableItemGradingPointViewModel gp in fabricPieceViewModel.GetGradingPoints())
        {
            if (!gp.GradingPointDependenciesCollection.Any((IGradingPointDependencyViewModel itm) => itm.Kind == GradingPointDependendyKind.Mirror))
            {
                continue;
            }
            foreach (IGradingPointDependencyViewModel gpdep in gp.GradingPointDependenciesCollection.Where((IGradingPointDependencyViewModel itm) => itm.Kind == GradingPointDependendyKind.Mirror))
            {
                // A vertical-axis mirror without an axis key is skipped; a point missing its
                // mirrored or axis view model is skipped in the next check.
                if (gpdep.Orientation == GradingPointDependencyOrientation.OnVerticalAxis)
                {
                    if (!gpdep.KindMirrorGradingPointAxis.HasValue)
                    {
                        continue;
                    }
                }
                ITableItemGradingPointViewModel gradingPointMirrored = gpdep.KindMirrorGradingPointMirroredViewModel;
                ITableItemGradingPointViewModel gradingPointAxisPoint = gpdep.KindMirrorGradingPointAxisViewModel;
                if (gradingPointMirrored == null || gradingPointAxisPoint == null)
                {
                    continue;
                }
                // When the mirror axis lies across the dimension direction, the point, its axis
                // point and its mirrored point form a triangle; if any one of its three pairs
                // exists in either direction, the other two are added.
                if ((gpdep.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && isHorizontal) || (gpdep.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis && !isHorizontal))
                {
                    KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> dimPair1 = new(gp, gradingPointAxisPoint);
                    KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> dimPair1Rev = new(gradingPointAxisPoint, gp);
                    KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> dimPair2 = new(gp, gradingPointMirrored);
                    KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> dimPair2Rev = new(gradingPointMirrored, gp);
                    KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> dimPair3 = new(gradingPointAxisPoint, gradingPointMirrored);
                    KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> dimPair3Rev = new(gradingPointMirrored, gradingPointAxisPoint);
                    // Example: with (gp, axis) present, (gp, mirrored) and (axis, mirrored) are
                    // added; with none of the three present, nothing is added.
                    if (result.Contains(dimPair1) || result.Contains(dimPair1Rev))
                    {
                        if (!result.Contains(dimPair2) && !result.Contains(dimPair2Rev))
                        {
                            result.Add(dimPair2);
                        }
                        if (!result.Contains(dimPair3) && !result.Contains(dimPair3Rev))
                        {
                            result.Add(dimPair3);
                        }
                    }
                    if (result.Contains(dimPair2) || result.Contains(dimPair2Rev))
                    {
                        if (!result.Contains(dimPair1) && !result.Contains(dimPair1Rev))
                        {
                            result.Add(dimPair1);
                        }
                        if (!result.Contains(dimPair3) && !result.Contains(dimPair3Rev))
                        {
                            result.Add(dimPair3);
                        }
                    }
                    if (result.Contains(dimPair3) || result.Contains(dimPair3Rev))
                    {
                        if (!result.Contains(dimPair1) && !result.Contains(dimPair1Rev))
                        {
                            result.Add(dimPair1);
                        }
                        if (!result.Contains(dimPair2) && !result.Contains(dimPair2Rev))
                        {
                            result.Add(dimPair2);
                        }
                    }
                    continue;
                }
                // When the axis runs along the dimension direction, each original pair touching gp
                // gets a counterpart from its other end to gp's mirrored point. Example: (X, gp)
                // adds (X, mirrored) unless it is already there in either direction.
                int max = listOrigDimensionings.Count;
                for (int i = 0; i < max; i++)
                {
                    KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> itm = listOrigDimensionings[i];
                    if (gp == itm.Key)
                    {
                        KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> dimPair1 = new(itm.Value, gradingPointMirrored);
                        KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> dimPair1Rev = new(gradingPointMirrored, itm.Value);
                        if (!result.Contains(dimPair1) && !result.Contains(dimPair1Rev))
                        {
                            result.Add(dimPair1);
                        }
                    }
                    if (gp == itm.Value)
                    {
                        KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> dimPair1 = new(itm.Key, gradingPointMirrored);
                        KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> dimPair1Rev = new(gradingPointMirrored, itm.Key);
                        if (!result.Contains(dimPair1) && !result.Contains(dimPair1Rev))
                        {
                            result.Add(dimPair1);
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// A name is valid when it equals an indicator letter plus an item's key text or an item's
    /// untranslated description, in either table; every other name is returned, once per
    /// occurrence.
    /// </summary>
    private IEnumerable<string> GetBadNames(string unformattedFormula)
    {
        List<string> strings = [];
        List<string> stringArray = GetSubStrings(unformattedFormula, @"[").ToList();
        // Text without brackets has nothing to check and yields an empty result.
        if (stringArray.Count <= 0)
        {
            return strings;
        }
        foreach (string name in stringArray)
        {
            // Key tokens are tried first so stored expressions such as "[M3]" pass without a
            // description lookup.
            ITableItemFormulaViewModel tableItemFormulaViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.FirstOrDefault((ITableItemFormulaViewModel itm) => FormulaExpressionFormulaIndicator + itm.Key.ToString() == name);
            ITableItemMeasurementViewModel tableItemMeasurementViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.FirstOrDefault((ITableItemMeasurementViewModel itm) => FormulaExpressionMeasurementIndicator + itm.Key.ToString() == name);
            if (tableItemFormulaViewModel == null)
            {
                tableItemFormulaViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.FirstOrDefault((ITableItemFormulaViewModel itm) => itm.DescriptionWithoutTranslation == name);
            }
            if (tableItemMeasurementViewModel == null)
            {
                tableItemMeasurementViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.FirstOrDefault((ITableItemMeasurementViewModel itm) => itm.DescriptionWithoutTranslation == name);
            }
            if (tableItemFormulaViewModel == null && tableItemMeasurementViewModel == null)
            {
                strings.Add(name);
            }
        }
        return strings;
    }

    /// <summary>
    /// Returns the first concrete dimensioning in the given orientation that spans the two points
    /// in either direction, on any table item and fabric piece, or null when none does; points are
    /// compared by key number.
    /// </summary>
    [CanBeNull]
    private IConcreteDimensioningViewModel GetConcreteDimensioning(ITableItemGradingPointViewModel startPoint, ITableItemGradingPointViewModel endPoint, bool isHorizontal)
    {
        foreach (ITableItemDimensioningViewModel tableItemDimensioning in ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items)
        {
            if (tableItemDimensioning.IsHorizontal != isHorizontal)
            {
                continue;
            }
            foreach (IConcreteDimensioningViewModel concreteDimensionData in tableItemDimensioning.ConcreteDimensioningCollection)
            {
                if (((concreteDimensionData.StartGradingPointKey.Key == startPoint.Key.Key) && (concreteDimensionData.EndGradingPointKey.Key == endPoint.Key.Key)) || ((concreteDimensionData.StartGradingPointKey.Key == endPoint.Key.Key) && (concreteDimensionData.EndGradingPointKey.Key == startPoint.Key.Key)))
                {
                    return concreteDimensionData;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Resolves each bracketed name to a measurement or a formula, depending on isMeasurement:
    /// untranslated description first, then indicator letter plus key text. Unresolved names are
    /// skipped and a name used twice is added twice.
    /// </summary>
    private List<T> GetFormulaOrMeasurementDependencies<T>(string unformattedFormula, bool isMeasurement)
        where T : ITableItemRefMeasurementOrFormulaBaseViewModel
    {
        List<T> result = [];
        List<string> stringArray = GetSubStrings(unformattedFormula, @"[").ToList();
        foreach (string name in stringArray)
        {
            ITableItemRefMeasurementOrFormulaBaseViewModel? tableItemRefMeasurementOrFormulaBaseViewModel;
            if (isMeasurement)
            {
                tableItemRefMeasurementOrFormulaBaseViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.FirstOrDefault((ITableItemMeasurementViewModel itm) => itm.DescriptionWithoutTranslation == name);
                if (tableItemRefMeasurementOrFormulaBaseViewModel == null)
                {
                    tableItemRefMeasurementOrFormulaBaseViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.FirstOrDefault((ITableItemMeasurementViewModel itm) => FormulaExpressionMeasurementIndicator + itm.Key.ToString() == name);
                }
            }
            else
            {
                tableItemRefMeasurementOrFormulaBaseViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.FirstOrDefault((ITableItemFormulaViewModel itm) => itm.DescriptionWithoutTranslation == name);
                if (tableItemRefMeasurementOrFormulaBaseViewModel == null)
                {
                    tableItemRefMeasurementOrFormulaBaseViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.FirstOrDefault((ITableItemFormulaViewModel itm) => FormulaExpressionFormulaIndicator + itm.Key.ToString() == name);
                }
            }
            if (tableItemRefMeasurementOrFormulaBaseViewModel != null)
            {
                // The cast matches the table searched, since the caller asks for measurements
                // together with ITableItemMeasurementViewModel and for formulas together with
                // ITableItemFormulaViewModel.
                result.Add((T)tableItemRefMeasurementOrFormulaBaseViewModel);
            }
        }
        return result;
    }

    /// <summary>
    /// When the reference point and the start point lie on the same side, returns false and leaves
    /// both points as they are; otherwise replaces each of start and end that is mirrored on the
    /// vertical origin axis by its mirror partner and returns true.
    /// </summary>
    private bool GetNewDimensioningMirroredStartEndPoint(ITableItemGradingPointViewModel referenceToPoint, ref ITableItemGradingPointViewModel start, ref ITableItemGradingPointViewModel end)
    {
        if (LocationOfGradingPointIsLeft(referenceToPoint) == LocationOfGradingPointIsLeft(start))
        {
            return false;
        }
        if (start.IsMirroredOnVerticalOriginAxis)
        {
            start = Shaping.GradingPointBusinessInternal.GetMirroredGradingPointOfVerticalOriginAxis(start);
        }
        if (end.IsMirroredOnVerticalOriginAxis)
        {
            end = Shaping.GradingPointBusinessInternal.GetMirroredGradingPointOfVerticalOriginAxis(end);
        }
        return true;
    }

    private static int GetPosition(string s)
    {
        int crTemp = -1;
        if (s.Contains("at line"))
        {
            string[] iy = s.Split(':');
            string p = iy.Last();
            if (!int.TryParse(p, out crTemp))
            {
                crTemp = -1;
            }
        }
        return crTemp;
    }

    /// <summary>
    /// Gives stitches per centimetre for the fabric piece: needles for horizontal or rows for
    /// vertical, divided by StitchDensityTo. Example: 30 needles over StitchDensityTo 10 gives 3.
    /// </summary>
    private double GetStitchDensityDependentFactor(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel, bool isHorizontal)
    {
        double multiplyStitchDensity = ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
        ITableItemStitchDensityViewModel tableItemStitchDensityPattern = tableItemFabricPieceViewModel.StitchDensityPatternViewModel;
        // A fabric piece without a stitch density pattern throws with its name in the message;
        // every correction conversion passes through here.
        if (tableItemStitchDensityPattern == null)
        {
            throw new Exception("No StitchDensity in FabricPiece: " + tableItemFabricPieceViewModel.Name);
        }
        if (isHorizontal)
        {
            return tableItemStitchDensityPattern.Needles / multiplyStitchDensity;
        }
        return tableItemStitchDensityPattern.Rows / multiplyStitchDensity;
    }

    /// <summary>
    /// Returns the text between each start marker and the next "]", without the markers. Example:
    /// "[M5] + [P2.5]" with "[P" gives "2.5"; with "[" it gives "M5" and "P2.5". The lazy match
    /// stops at the first "]", so nested brackets are cut short.
    /// </summary>
    private static IEnumerable<string> GetSubStrings(string input, string start)
    {
        Regex regex = new(Regex.Escape(start) + "(.*?)" + Regex.Escape("]"));
        return from match in regex.Matches(input).Cast<Match>()
               select match.Groups[1].Value;
    }

    /// <summary>
    /// For two points both mirrored on the vertical origin axis, returns false if a pair already
    /// joins their mirror partners, the start with the end's partner, or the end with the start's
    /// partner, in either direction; otherwise true.
    /// </summary>
    private bool HasDimensioningsForStartEndToMirroredPoints(List<KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel>> pointPairList, ITableItemGradingPointViewModel startGradingPoint, ITableItemGradingPointViewModel endGradingPoint)
    {
        if (startGradingPoint.IsMirroredOnVerticalOriginAxis && endGradingPoint.IsMirroredOnVerticalOriginAxis)
        {
            ITableItemGradingPointViewModel mirroredStartGradingPoint = Shaping.GradingPointBusinessInternal.GetMirroredGradingPointOfVerticalOriginAxis(startGradingPoint);
            ITableItemGradingPointViewModel mirroredEndGradingPoint = Shaping.GradingPointBusinessInternal.GetMirroredGradingPointOfVerticalOriginAxis(endGradingPoint);
            if (pointPairList.Any((pointPair) => (pointPair.Key == mirroredStartGradingPoint && pointPair.Value == mirroredEndGradingPoint) || (pointPair.Value == mirroredStartGradingPoint && pointPair.Key == mirroredEndGradingPoint)))
            {
                return false;
            }
            if (pointPairList.Any((pointPair) => (pointPair.Key == startGradingPoint && pointPair.Value == mirroredEndGradingPoint) || (pointPair.Value == startGradingPoint && pointPair.Key == mirroredEndGradingPoint)))
            {
                return false;
            }
            if (pointPairList.Any((pointPair) => (pointPair.Key == endGradingPoint && pointPair.Value == mirroredStartGradingPoint) || (pointPair.Value == endGradingPoint && pointPair.Key == mirroredStartGradingPoint)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Characters that may belong to a number written before a unit: digits, whitespace and the
    /// dot.
    /// </summary>
    private static bool IsCharValid(char t)
    {
        return char.IsNumber(t) || char.IsWhiteSpace(t) || t == '.';
    }

    private bool LocationOfGradingPointIsLeft(ITableItemGradingPointViewModel gradingPoint)
    {
        IShapeSizeDataViewModel shapeSizeDataViewModel = ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel;
        ITableItemRefPositionInfoBaseViewModel tableItemRefPositionInfoBaseViewModel = Shaping.GradingPointBusinessInternal.GetRefPositionInfoBaseVm(gradingPoint, shapeSizeDataViewModel);
        // A shape mark counts as left when its X offset at the shape line is below zero: -1.5
        // gives true, 0.0 gives false.
        if (tableItemRefPositionInfoBaseViewModel.IsShapeMark)
        {
            ITableItemShapeMarkViewModel tableItemShapeMarkViewModel = (ITableItemShapeMarkViewModel)tableItemRefPositionInfoBaseViewModel;
            if (tableItemShapeMarkViewModel.OffsetXInUnitAtShapeLine < 0.0)
            {
                return true;
            }
        }
        else
        {
            ITableItemShapeLineViewModel tableItemShapeLineViewModel = (ITableItemShapeLineViewModel)tableItemRefPositionInfoBaseViewModel;
            if (false /* tableItemShapeLineViewModel.LineLocationForMainLine == ShapeLineLocationKind.Start (other version) */)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resolves an NCalc parameter such as "M12" to a length: the first letter chooses the table,
    /// the rest is parsed as a ushort key, and the result is that item's LengthInCm for
    /// CurrentShapeSizeDataViewModel.
    /// </summary>
    private void OnEvaluateParameter(string name, ParameterEventArgs args)
    {
        // The name is what NCalc took from a [M…] or [F…] token, so "M12" means measurement 12 and
        // "F4" formula 4; a rest that is not a ushort throws from Parse.
        char measurementOrFormula = name[..1][0];
        string nameNumber = name.Remove(0, 1);
        Key16 key = new(ushort.Parse(nameNumber));
        ITableItemRefMeasurementOrFormulaBaseViewModel? tableItemMeasurementOrFormulaViewModel = null;
        if (measurementOrFormula == FormulaExpressionMeasurementIndicator)
        {
            tableItemMeasurementOrFormulaViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.FirstOrDefault((ITableItemMeasurementViewModel itm) => itm.Key.Equals(key));
        }
        else if (measurementOrFormula == FormulaExpressionFormulaIndicator)
        {
            tableItemMeasurementOrFormulaViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.FirstOrDefault((ITableItemFormulaViewModel itm) => itm.Key.Equals(key));
        }
        if (tableItemMeasurementOrFormulaViewModel != null)
        {
            // Leaves Result unset when the key is not found; First throws when the item has no
            // entry for the current size.
            args.Result = tableItemMeasurementOrFormulaViewModel.SizeSpecificMeasurementOrFormulaCollection.First((ISizeSpecificMeasurementOrFormulaViewModel itm) => itm.ShapeSizeDataViewModel == CurrentShapeSizeDataViewModel).LengthInCm;
        }
    }

    /// <summary>
    /// Builds the NCalc expression from the stored text and makes sure formulas this one depends on
    /// have lengths before it is evaluated.
    /// </summary>
    private void PrepareFormulaForCalculation(ITableItemFormulaViewModel tableItemFormulaViewModel)
    {
        string formulaExpression = tableItemFormulaViewModel.FormulaExpression;
        // [P value] tokens become bare numbers, so "[M3] * [P2.5]" is compiled as "[M3] * 2.5",
        // leaving only measurement and formula tokens as parameters.
        formulaExpression = GetSubStrings(formulaExpression, "[P").Distinct().ToList().Aggregate(formulaExpression, (current, v) => current.Replace("[P" + v + "]", v));
        // If the text cannot be turned into an Expression, the step ends here and
        // CalculationExpression keeps whatever it held before.
        try
        {
            tableItemFormulaViewModel.CalculationExpression = new Expression(formulaExpression);
        }
        catch (Exception)
        {
            return;
        }
        foreach (UsedMeasurementOrFormulaReference usedMeasurementOrFormula in tableItemFormulaViewModel.UsedMeasurementOrFormula.ToList())
        {
            if (usedMeasurementOrFormula.IsFormula)
            {
                ITableItemFormulaViewModel formulaDependency = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.First((ITableItemFormulaViewModel itm) => itm.Key.Equals(usedMeasurementOrFormula.TableItemKey));
                // A formula dependency with any size's length below zero is recalculated for all
                // sizes first; this recursion runs through the same code, so chained formulas are
                // filled from the bottom up.
                if (formulaDependency.SizeSpecificMeasurementOrFormulaDataCollection.Any((ISizeSpecificMeasurementOrFormulaData itm) => itm.LengthInCm < 0.0))
                {
                    RecalculateFormulaForAllSizes(formulaDependency);
                }
            }
            // A zero is stored under each used key's text in the expression's Parameters.
            tableItemFormulaViewModel.CalculationExpression.Parameters[usedMeasurementOrFormula.TableItemKey.ToString()] = 0;
        }
    }

    /// <summary>
    /// Evaluates the formula for one size and writes the result as that size's length, which in
    /// turn reruns formulas that use this one; on failure the formula is flagged and the message
    /// kept.
    /// </summary>
    private void RecalculateFormula(ITableItemFormulaViewModel tableItemFormulaViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        PrepareFormulaForCalculation(tableItemFormulaViewModel);
        // Set after preparation because preparing can recalculate other formulas for all sizes,
        // which changes this field on the way.
        CurrentShapeSizeDataViewModel = shapeSizeDataViewModel;
        if (tableItemFormulaViewModel.CalculationExpression == null)
        {
            return;
        }
        // The handler is attached only for this evaluation and detached below, so parameter
        // lookups always read the size set just above.
        tableItemFormulaViewModel.CalculationExpression.EvaluateParameter += OnEvaluateParameter;
        try
        {
            double result = Convert.ToDouble(tableItemFormulaViewModel.CalculationExpression.Evaluate());
            // Storing the result can start a cascade into formulas that use this one; an exception
            // anywhere in it lands in the catch below and marks this formula.
            SetLengthInCmPrivate(tableItemFormulaViewModel, shapeSizeDataViewModel, result);
        }
        catch (Exception ex)
        {
            // ErrorParameters holds the position taken from the message, as found and only when
            // one is found, followed by the message itself.
            tableItemFormulaViewModel.FormulaError = FormulaError.BadExpression;
            int position = GetPosition(ex.Message);
            List<string> result = [];
            if (position >= 0)
            {
                result.Add(position.ToString(CultureInfo.InvariantCulture));
            }
            result.Add(ex.Message);
            tableItemFormulaViewModel.ErrorParameters = result;
        }
        tableItemFormulaViewModel.CalculationExpression.EvaluateParameter -= OnEvaluateParameter;
    }

    /// <summary>
    /// Prepares once, then recalculates every size the formula has an entry for; each
    /// RecalculateFormula call prepares again and so evaluates a freshly built Expression.
    /// </summary>
    private void RecalculateFormulaForAllSizes(ITableItemFormulaViewModel tableItemFormulaViewModel)
    {
        PrepareFormulaForCalculation(tableItemFormulaViewModel);
        foreach (ISizeSpecificMeasurementOrFormulaData pair in tableItemFormulaViewModel.SizeSpecificMeasurementOrFormulaDataCollection)
        {
            // The size view model is found by Id; an entry with no matching size passes null on to
            // RecalculateFormula.
            IShapeSizeDataViewModel? shapeSizeData = ShapeCollectionViewModel.ShapeSizeCollection.FirstOrDefault((itm) => itm.Id == pair.ShapeSizeId);
            RecalculateFormula(tableItemFormulaViewModel, shapeSizeData);
        }
    }

    /// <summary>
    /// Removes the concrete dimensioning running from start to end in that order; a pair stored the
    /// other way round is not found. The empty-item check runs whether or not anything was removed.
    /// </summary>
    private void RemoveDimensioningBetweenGradingPointsInternal(ITableItemDimensioningViewModel tableItemDimensioningViewModel, ITableItemGradingPointViewModel startGradingPointViewModel, ITableItemGradingPointViewModel endGradingPointViewModel, bool canRemoveItem)
    {
        IConcreteDimensioningViewModel concreteDimensioningViewModel = null;
        foreach (IConcreteDimensioningViewModel item in tableItemDimensioningViewModel.ConcreteDimensioningCollection)
        {
            if (item.StartGradingPointKey.Key == startGradingPointViewModel.Key.Key && item.EndGradingPointKey.Key == endGradingPointViewModel.Key.Key)
            {
                concreteDimensioningViewModel = item;
                break;
            }
        }
        if (concreteDimensioningViewModel != null)
        {
            tableItemDimensioningViewModel.RemoveConcreteDimensioningData(concreteDimensioningViewModel.ConcreteDimensioningData);
        }
        if (canRemoveItem && !tableItemDimensioningViewModel.ConcreteDimensioningCollection.Any())
        {
            ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.RemoveItem(tableItemDimensioningViewModel);
        }
    }

    /// <summary>
    /// Searches pairs, treated as undirected edges, for a path from intermediatePointKey to
    /// targetEndPointKey without stepping straight back to previousPointKey; returns false when the
    /// target is reachable and true otherwise.
    /// </summary>
    private static bool SearchCycleDependencyFromStartToEnd(List<KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel>> pointPairList, Key16 previousPointKey, Key16 intermediatePointKey, Key16 targetEndPointKey, List<KeyValuePair<Key16, Key16>>? alreadySearchedList = null)
    {
        alreadySearchedList ??= [];
        KeyValuePair<Key16, Key16> alreadySearchedPair = new(previousPointKey, intermediatePointKey);
        // Each (previous, intermediate) step is followed once; an already searched step reports no
        // path, which stops the search in loops of pairs.
        if (alreadySearchedList.Contains(alreadySearchedPair))
        {
            return true;
        }
        alreadySearchedList.Add(alreadySearchedPair);
        foreach (KeyValuePair<ITableItemGradingPointViewModel, ITableItemGradingPointViewModel> pointPair in pointPairList)
        {
            // An edge joining the current point directly to the target ends the search with false.
            if ((intermediatePointKey.Key == pointPair.Value.Key.Key && targetEndPointKey.Key == pointPair.Key.Key.Key) || (intermediatePointKey.Key == pointPair.Key.Key.Key && targetEndPointKey.Key == pointPair.Value.Key.Key))
            {
                return false;
            }
            // Otherwise the search continues along each edge leaving the current point, in either
            // direction, and any branch that reaches the target makes the whole call false.
            if (intermediatePointKey.Key == pointPair.Key.Key.Key && previousPointKey.Key != pointPair.Value.Key.Key)
            {
                if (!SearchCycleDependencyFromStartToEnd(pointPairList, pointPair.Key.Key, pointPair.Value.Key, targetEndPointKey, alreadySearchedList))
                {
                    return false;
                }
            }
            else if (intermediatePointKey.Key == pointPair.Value.Key.Key && previousPointKey.Key != pointPair.Key.Key.Key && !SearchCycleDependencyFromStartToEnd(pointPairList, pointPair.Value.Key, pointPair.Key.Key, targetEndPointKey, alreadySearchedList))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Validates and stores a formula expression: names are resolved, unit numbers converted, the
    /// text test-parsed, tokens substituted and the formula recalculated for all sizes. Returns
    /// false with FormulaError set for unknown names, self-reference or unparsable text.
    /// </summary>
    private bool SetFormulaExpressionPrivate(ITableItemFormulaViewModel tableItemFormulaViewModel, string unformattedFormula)
    {
        // Clears errors of the previous attempt; each failure path below sets its own.
        tableItemFormulaViewModel.ErrorParameters = [];
        // Display names are changed to untranslated descriptions first, because the dependency
        // lookup and GetBadNames match against those.
        unformattedFormula = ConvertUserFormatToCalculationFormat(unformattedFormula);
        List<ITableItemMeasurementViewModel> dependingMeasurements = GetFormulaOrMeasurementDependencies<ITableItemMeasurementViewModel>(unformattedFormula, true);
        List<ITableItemFormulaViewModel> dependingFormulas = GetFormulaOrMeasurementDependencies<ITableItemFormulaViewModel>(unformattedFormula, false);
        List<ITableItemRefMeasurementOrFormulaBaseViewModel> allDependencies = [];
        allDependencies.AddRange(dependingMeasurements);
        allDependencies.AddRange(dependingFormulas);
        // Unknown names stop the attempt before any conversion, and the list of those names is
        // handed back in ErrorParameters.
        List<string> invalids = GetBadNames(unformattedFormula).ToList();
        if (invalids.Any())
        {
            tableItemFormulaViewModel.FormulaError = FormulaError.InvalidMeasurements;
            tableItemFormulaViewModel.ErrorParameters = invalids;
            return false;
        }
        // Only direct self-use is rejected here: a formula naming itself gives SelfUsage.
        foreach (ITableItemFormulaViewModel dependingFormula in dependingFormulas)
        {
            if (dependingFormula == tableItemFormulaViewModel)
            {
                tableItemFormulaViewModel.FormulaError = FormulaError.SelfUsage;
                return false;
            }
        }
        try
        {
            // Numbers with cm or inch become [P value] tokens before the trial parse, so a missing
            // number before a unit also ends up as BadExpression.
            unformattedFormula = ConvertFormulaExpressionNumbersToCm(unformattedFormula);
            // The trial parse of text that may be invalid goes through the factory, which keeps
            // nothing in NCalc's expression cache.
            NCalc.Factories.LogicalExpressionFactory.Create(unformattedFormula);
        }
        catch (Exception ex)
        {
            tableItemFormulaViewModel.FormulaError = FormulaError.BadExpression;
            int position = GetPosition(ex.Message);
            List<string> result = [];
            if (position >= 0)
            {
                // The position taken from the message is reported one higher. Example: a parsed 7
                // is stored as "8".
                result.Add((position + 1).ToString(CultureInfo.InvariantCulture));
            }
            result.Add(ex.Message);
            tableItemFormulaViewModel.ErrorParameters = result;
            return false;
        }
        // Display text is built from the converted text, so unit numbers show as "2.50 cm" or in
        // inches according to IsInputInCm.
        string formatValue = GetUserFormatFormulaExpression(unformattedFormula, ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm);
        // The reference list is rebuilt from scratch, so references no longer used in the text
        // disappear.
        tableItemFormulaViewModel.UsedMeasurementOrFormula = [];
        // Measurements come first in allDependencies, so when a name exists in both tables the
        // stored text gets the measurement token, while both items still end up in the reference
        // list.
        foreach (ITableItemRefMeasurementOrFormulaBaseViewModel item in allDependencies)
        {
            string substituteName = string.Format(CultureInfo.InvariantCulture, "[{0}]", item.DescriptionWithoutTranslation);
            string substituteFormatValue = string.Format(CultureInfo.InvariantCulture, "[{0}]", item.Description);
            string substituteValue = string.Format(CultureInfo.InvariantCulture, "[M{0}]", item.Key);
            if (item.IsFormula)
            {
                substituteValue = string.Format(CultureInfo.InvariantCulture, "[F{0}]", item.Key);
            }
            // In the stored text a name "[Chest]" becomes "[M3]" or "[F3]"; in the display text
            // both that name and an already typed key token become the current Description.
            unformattedFormula = unformattedFormula.Replace(substituteName, substituteValue);
            formatValue = formatValue.Replace(substituteName, substituteFormatValue);
            formatValue = formatValue.Replace(substituteValue, substituteFormatValue);
            // A name used several times adds only one reference.
            if (!tableItemFormulaViewModel.UsedMeasurementOrFormula.Any((UsedMeasurementOrFormulaReference itm) => (itm.IsFormula == item.IsFormula) && itm.TableItemKey.Equals(item.Key)))
            {
                List<UsedMeasurementOrFormulaReference> usedMeasurementAndFormula = tableItemFormulaViewModel.UsedMeasurementOrFormula.ToList();
                usedMeasurementAndFormula.Add(new UsedMeasurementOrFormulaReference(item.IsMeasurement, item.Key));
                tableItemFormulaViewModel.UsedMeasurementOrFormula = usedMeasurementAndFormula.ToArray();
            }
        }
        tableItemFormulaViewModel.UserFormatFormulaExpression = formatValue;
        tableItemFormulaViewModel.FormulaExpression = unformattedFormula;
        // The new text is in place before recalculating, since PrepareFormulaForCalculation reads
        // FormulaExpression.
        RecalculateFormulaForAllSizes(tableItemFormulaViewModel);
        tableItemFormulaViewModel.FormulaError = FormulaError.None;
        tableItemFormulaViewModel.ErrorParameters = [];
        return true;
    }

    /// <summary>
    /// Stores one size's length and records what it affects: the item itself, every dimensioning
    /// bound to it, and, by recalculation, every formula that lists it.
    /// </summary>
    private void SetLengthInCmPrivate(ITableItemRefMeasurementOrFormulaBaseViewModel tableItemRefMeasurementOrFormula, IShapeSizeDataViewModel shapeSizeDataViewModel, double newValue)
    {
        ITableDimensioningViewModel tableDimensioningViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel;
        bool isMeasurement = tableItemRefMeasurementOrFormula.IsMeasurement;
        ISizeSpecificMeasurementOrFormulaData sizeData = tableItemRefMeasurementOrFormula.SizeSpecificMeasurementOrFormulaDataCollection.First((ISizeSpecificMeasurementOrFormulaData itm) => itm.ShapeSizeId == shapeSizeDataViewModel.Id);
        // An exact zero is stored as 0.0001, so a length of 0 never appears in the data.
        if (newValue.Equals(0.0))
        {
            newValue = 0.0001;
        }
        // An unchanged value stops here, which ends recalculation cascades at formulas whose
        // result stays the same.
        if (!sizeData.LengthInCm.Equals(newValue))
        {
            sizeData.LengthInCm = newValue;
            changeInfos.Add(new ChangeInfo(tableItemRefMeasurementOrFormula, shapeSizeDataViewModel));
            // Dimensionings are matched by key on the formula side or, for a measurement, on the
            // measurement side; each one is recorded for the size just changed.
            IEnumerable<ITableItemDimensioningViewModel> result = tableDimensioningViewModel.Items.Where((ITableItemDimensioningViewModel itm) => itm.FormulaKey.Equals(tableItemRefMeasurementOrFormula.Key));
            if (isMeasurement)
            {
                result = tableDimensioningViewModel.Items.Where((ITableItemDimensioningViewModel itm) => itm.MeasurementKey.Equals(tableItemRefMeasurementOrFormula.Key));
            }
            foreach (ITableItemDimensioningViewModel tableItemDimensioningViewModel in result)
            {
                ChangeInfo info = new(tableItemDimensioningViewModel, shapeSizeDataViewModel);
                if (!changeInfos.Contains(info))
                {
                    changeInfos.Add(info);
                }
            }
            // Formulas that list this item with the same kind are rerun for all sizes, and each
            // changed result comes back through this method.
            foreach (ITableItemFormulaViewModel formula in ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items)
            {
                if (formula.UsedMeasurementOrFormula.Any((UsedMeasurementOrFormulaReference itm) => itm.IsFormula == tableItemRefMeasurementOrFormula.IsFormula && itm.TableItemKey.Equals(tableItemRefMeasurementOrFormula.Key)))
                {
                    RecalculateFormulaForAllSizes(formula);
                }
            }
        }
    }

    /// <summary>
    /// Consumes changeInfos: finds the single shapes touched by changed dimensionings and by
    /// knitting ranges whose height follows a changed measurement or formula, redraws each once,
    /// and clears the list. Returns true when at least one shape was redrawn.
    /// </summary>
    private bool UpdateDependencies()
    {
        bool changed = false;
        if (changeInfos.Any())
        {
            List<ISingleShapeDataViewModel> listToUpdate = [];
            // A changed dimensioning touches only the single shapes of its own fabric piece in the
            // size recorded with the change.
            foreach (ChangeInfo currentChangeInfo in changeInfos.Where((itm) => itm.IsDimensioning))
            {
                ITableItemFabricPieceViewModel tableItemFabricPieceViewModel = currentChangeInfo.TableItemDimensioningViewModel.FabricPieceViewModel;
                foreach (ISingleShapeDataViewModel singleShapeItemViewModel in currentChangeInfo.ShapeSizeDataViewModel.SingleShapeCollection)
                {
                    if (singleShapeItemViewModel.FabricPieceViewModel == tableItemFabricPieceViewModel && !listToUpdate.Contains(singleShapeItemViewModel))
                    {
                        listToUpdate.Add(singleShapeItemViewModel);
                    }
                }
            }
            // Calculation and rasterizing are held back while knitting range data is rewritten;
            // the previous setting is restored before the shapes are redrawn below.
            Ignore beforeIgnore = Shaping.IgnoreUpdate;
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
            foreach (ChangeInfo changeInfo in changeInfos.Where((itm) => itm.IsMeasurementOrFormula))
            {
                // Knitting ranges are found whose height is tied to the changed measurement or
                // formula, matched by view model reference.
                List<ITableItemKnittingRangeViewModel> tableItemRefKnittingRangeViewModels = ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items.Where((itm) => itm.HeightByMeasurementViewModel == changeInfo.TableItemMeasurementOrFormulaBaseViewModel).ToList();
                tableItemRefKnittingRangeViewModels.AddRange(ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items.Where((itm) => itm.HeightByFormulaViewModel == changeInfo.TableItemMeasurementOrFormulaBaseViewModel));
                foreach (ITableItemKnittingRangeViewModel tableItemKnittingRangeViewModel in tableItemRefKnittingRangeViewModels)
                {
                    ITableItemKnittingRangeViewModel mainKr = tableItemKnittingRangeViewModel;
                    // A sub item is handled through its main item, whose usages are rewritten and
                    // whose placements' single shapes are queued.
                    if (tableItemKnittingRangeViewModel.IsSubItem)
                    {
                        mainKr = tableItemKnittingRangeViewModel.GetMainItem();
                    }
                    foreach (IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel in mainKr.GetKnittingRangeUsages())
                    {
                        Shaping.KnittingRangePlacementBusinessInternal.WriteKnittingRangeData(knittingRangePlacementDataViewModel, true);
                        listToUpdate.Add(knittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel);
                    }
                }
            }
            Shaping.IgnoreUpdate = beforeIgnore;
            if (listToUpdate.Any())
            {
                changed = true;
                // Distinct is needed because the knitting range step adds shapes without checking
                // for repeats.
                foreach (ISingleShapeDataViewModel item in listToUpdate.Distinct())
                {
                    Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(item, true, false, false);
                }
            }
        }
        // The list is cleared even when nothing was redrawn, so the next editing call starts
        // empty.
        changeInfos.Clear();
        return changed;
    }

    /// <summary>
    /// Rebuilds a formula's display text and adds missing entries to its reference list, without
    /// validating, converting units, changing the stored expression or recalculating.
    /// </summary>
    private void UpdateFormulaDependenciesAndSetUserFormatedExpression(ITableItemFormulaViewModel tableItemFormulaViewModel, string unformattedFormula)
    {
        unformattedFormula = ConvertUserFormatToCalculationFormat(unformattedFormula);
        List<ITableItemMeasurementViewModel> dependingMeasurements = GetFormulaOrMeasurementDependencies<ITableItemMeasurementViewModel>(unformattedFormula, true);
        List<ITableItemFormulaViewModel> dependingFormulas = GetFormulaOrMeasurementDependencies<ITableItemFormulaViewModel>(unformattedFormula, false);
        List<ITableItemRefMeasurementOrFormulaBaseViewModel> allDependencies = [];
        allDependencies.AddRange(dependingMeasurements);
        allDependencies.AddRange(dependingFormulas);
        string formatValue = GetUserFormatFormulaExpression(unformattedFormula, ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm);
        foreach (ITableItemRefMeasurementOrFormulaBaseViewModel item in allDependencies)
        {
            string substituteName = string.Format(CultureInfo.InvariantCulture, "[{0}]", item.DescriptionWithoutTranslation);
            string substituteFormatValue = string.Format(CultureInfo.InvariantCulture, "[{0}]", item.Description);
            string substituteValue = string.Format(CultureInfo.InvariantCulture, "[M{0}]", item.Key);
            if (item.IsFormula)
            {
                substituteValue = string.Format(CultureInfo.InvariantCulture, "[F{0}]", item.Key);
            }
            unformattedFormula = unformattedFormula.Replace(substituteName, substituteValue);
            formatValue = formatValue.Replace(substituteName, substituteFormatValue);
            formatValue = formatValue.Replace(substituteValue, substituteFormatValue);
            if (!tableItemFormulaViewModel.UsedMeasurementOrFormula.Any((UsedMeasurementOrFormulaReference itm) => (itm.IsFormula == item.IsFormula) && itm.TableItemKey.Equals(item.Key)))
            {
                List<UsedMeasurementOrFormulaReference> usedMeasurementAndFormula = tableItemFormulaViewModel.UsedMeasurementOrFormula.ToList();
                usedMeasurementAndFormula.Add(new UsedMeasurementOrFormulaReference(item.IsMeasurement, item.Key));
                tableItemFormulaViewModel.UsedMeasurementOrFormula = usedMeasurementAndFormula.ToArray();
            }
        }
        tableItemFormulaViewModel.UserFormatFormulaExpression = formatValue;
    }

    /// <summary>
    /// Records one changed item for one shape size; the constructor used decides whether it is a
    /// dimensioning change or a measurement/formula change, and UpdateDependencies treats the two
    /// kinds separately.
    /// </summary>
    internal class ChangeInfo
    {
        public ChangeInfo(ITableItemDimensioningViewModel tableItemDimensioningViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel)
        {
            TableItemDimensioningViewModel = tableItemDimensioningViewModel;
            ShapeSizeDataViewModel = shapeSizeDataViewModel;
        }

        public ChangeInfo(ITableItemRefMeasurementOrFormulaBaseViewModel tableItemRefMeasurementOrFormulaBaseViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel)
        {
            TableItemMeasurementOrFormulaBaseViewModel = tableItemRefMeasurementOrFormulaBaseViewModel;
            ShapeSizeDataViewModel = shapeSizeDataViewModel;
        }

        /// <summary>
        /// Exactly one of the two references is set by each constructor, so these two flags sort an
        /// entry into one of the two passes of UpdateDependencies.
        /// </summary>
        internal bool IsDimensioning => TableItemDimensioningViewModel != null;

        internal bool IsMeasurementOrFormula => TableItemMeasurementOrFormulaBaseViewModel != null;

        internal IShapeSizeDataViewModel ShapeSizeDataViewModel { get; }

        internal ITableItemDimensioningViewModel TableItemDimensioningViewModel { get; }

        internal ITableItemRefMeasurementOrFormulaBaseViewModel TableItemMeasurementOrFormulaBaseViewModel { get; }
    }

    /// <summary>
    /// The letter in front of a key in stored formula tokens, as in "[F4]"; GetBadNames,
    /// GetFormulaOrMeasurementDependencies and OnEvaluateParameter use it, while
    /// SetFormulaExpressionPrivate and GetDependentFormulaKeys spell out the same letter in their
    /// own text.
    /// </summary>
    protected const char FormulaExpressionFormulaIndicator = 'F';

    /// <summary>
    /// The measurement counterpart, as in "[M3]", used by the same methods and spelled out in the
    /// same literals.
    /// </summary>
    protected const char FormulaExpressionMeasurementIndicator = 'M';

    /// <summary>
    /// Pending changes for the current operation; assigned empty by the editing entry points and
    /// StartSizeCalculation, filled by the setters, and emptied by UpdateDependencies.
    /// </summary>
    protected List<ChangeInfo> changeInfos;
}
