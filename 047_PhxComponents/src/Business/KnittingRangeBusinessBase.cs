/*
 * Keeps the knitting-range table of a shape consistent as rows are edited, added, moved and
 * removed. A range is a main item that may be split into sub items sharing its MainIndex. A main
 * item without sub items carries its own fill, factor and height. Once split, those values move to
 * the first sub item and the main item's height is derived from its sub items. UpdateKnittingRange
 * turns a changed property into height recalculation, a refresh of the single shapes that place
 * the range, or both; CalculateHeightInStitches climbs from a sub item to its main item, whose
 * linear-height step rewrites placements and updates single shapes through Shaping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.Business;

/// <summary>
/// Line-shape shapings (IShapingLineShape) take separate branches for factor handling and shape
/// refresh; every other shaping goes through SingleShapeBusinessForGrading.
/// </summary>
internal abstract class KnittingRangeBusinessBase : IKnittingRangeBusinessBase
{
	#region Constructor

	/// <summary>
	/// The shaping is shared by all operations: its IgnoreUpdate flag, placement business and
	/// single-shape business are used whenever heights or fills change.
	/// </summary>
	protected KnittingRangeBusinessBase(
		ShapingBase shaping)
	{
		Shaping = shaping;
	}

	#endregion

	#region Public methods

	public ShapingBase Shaping { get; }

	#endregion

	#region methods

	/// <summary>
	/// Maps the property that changed to the work it needs; properties in the last case group
	/// trigger nothing here.
	/// </summary>
	public void UpdateKnittingRange(
		ITableItemKnittingRangeViewModel changedTableItemKnittingRangeViewModel,
		TableItemRefKnittingRangeProperties changedValue)
	{
		bool isLineShapeShaping = Shaping is IShapingLineShape;

		switch (changedValue)
		{
			// A different fill changes the row count of one module repeat (see
			// GetModuleHeightInRows) and what the shapes draw, so both the height and the placing
			// shapes are refreshed.
			case TableItemRefKnittingRangeProperties.FillId:
			case TableItemRefKnittingRangeProperties.FillPatternElementKeyOrId:
				CalculateHeightInStitches(changedTableItemKnittingRangeViewModel);
				UpdateKnittingRanges(changedTableItemKnittingRangeViewModel);
				break;

			case TableItemRefKnittingRangeProperties.KnittingRangeEnd:
			case TableItemRefKnittingRangeProperties.IsRoundedOnTours:
				CalculateHeightInStitches(changedTableItemKnittingRangeViewModel);
				break;

			// For line shapes a main item with sub items normally derives its factor from its kept
			// height; clearing the height first makes CalculateHeightInStitches rebuild it as the
			// new factor times the sub-item sum instead.
			case TableItemRefKnittingRangeProperties.Factor:
				if (isLineShapeShaping)
				{
					changedTableItemKnittingRangeViewModel.HeightInStitches = null;
				}

				CalculateHeightInStitches(changedTableItemKnittingRangeViewModel);
				break;

			// Setting a measurement or formula height can make a split main item need a default
			// KnittingRangeEnd.
			case TableItemRefKnittingRangeProperties.HeightByMeasurementKey:
			case TableItemRefKnittingRangeProperties.HeightByFormulaKey:
				CalculateHeightInStitches(changedTableItemKnittingRangeViewModel);
				CheckForKnittingRangeEnd(changedTableItemKnittingRangeViewModel);
				break;

			case TableItemRefKnittingRangeProperties.HeightInStitches:
				CalculateHeightInStitches(changedTableItemKnittingRangeViewModel);
				break;

			// The flag is passed on when the calculation recurses to the main item.
			case TableItemRefKnittingRangeProperties.StitchDensityKey:
				CalculateHeightInStitches(changedTableItemKnittingRangeViewModel, true);
				break;

			case TableItemRefKnittingRangeProperties.StitchLengthFrontKey:
			case TableItemRefKnittingRangeProperties.StitchLengthRearKey:
			case TableItemRefKnittingRangeProperties.MachineSlow:
			case TableItemRefKnittingRangeProperties.YarnColorKey:
				UpdateKnittingRanges(changedTableItemKnittingRangeViewModel);
				break;

			case TableItemRefKnittingRangeProperties.ItemColor:
				UpdateKnittingRanges(changedTableItemKnittingRangeViewModel);
				break;

			case TableItemRefKnittingRangeProperties.LinearHeightInCm:
			case TableItemRefKnittingRangeProperties.AdditionalYarnColor1Key:
			case TableItemRefKnittingRangeProperties.AdditionalYarnColor2Key:
			case TableItemRefKnittingRangeProperties.AdditionalYarnColor3Key:
			case TableItemRefKnittingRangeProperties.Index:
			case TableItemRefKnittingRangeProperties.Description:
				break;
		}
	}

	/// <summary>
	/// Only a main item that has sub items and a measurement or formula height gets
	/// SelectedDimension, and only when no end is set yet; an existing end is kept.
	/// </summary>
	private void CheckForKnittingRangeEnd(ITableItemKnittingRangeViewModel item)
	{
		if (item.SubTableItemKnittingRangeCollection.Any() &&
			IsHeightByMeasurmentOrFormula(item))
		{
			if (!item.KnittingRangeEnd.HasValue)
			{
				item.KnittingRangeEnd = KnittingRangeEnd.SelectedDimension;
			}
		}
	}

	/// <summary>
	/// Creates a top-level row in the grading table and computes its first height, Factor times the
	/// module rows, or null when a measurement or formula applies.
	/// </summary>
	public ITableItemKnittingRangeViewModel AddKnittingRangeItem(
		IShapeCollectionViewModel shapeCollectionViewModel)
	{
		ITableKnittingRangeViewModel tableViewModel = shapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel;
		ITableItemRefKnittingRange tableItemToAdd = tableViewModel.CreateItem();
		// Set on the data item before AddItem so the view model is created with rounding already
		// on.
		tableItemToAdd.IsRoundedOnTours = true;
		ITableItemKnittingRangeViewModel newItems = tableViewModel.AddItem(tableItemToAdd);

		CalculateHeightInStitches(newItems);
		return newItems;
	}

	/// <summary>
	/// Splits a range: the first sub item takes over all of the main item's values, and later sub
	/// items start empty apart from a random color and the main item's rounding.
	/// </summary>
	public ITableItemKnittingRangeViewModel AddKnittingRangeSubItem(ITableItemKnittingRangeViewModel mainItem)
	{
		ITableKnittingRangeViewModel tableViewModel = mainItem.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel;
		ITableItemRefKnittingRange tableItemToAdd = tableViewModel.CreateItem();

		// Provisional index one past the current sub-item count, so with two sub items the new one
		// starts at 3 until renumbering below.
		var nextIndex = (ushort)(mainItem.SubTableItemKnittingRangeCollection.Count + 1);
		tableItemToAdd.Key = KnittingRangeTableKeyExtension.CreateKnittingRangeKey(mainItem.Key, mainItem.MainIndex, nextIndex);
		tableItemToAdd.Index = nextIndex;
		tableItemToAdd.ItemColor = DataColor.Random;

		//search for an unused key
		while (tableViewModel.DataTable.ContainsKey(tableItemToAdd.Key))
		{
			// Steps the key until it is free in the data table; the ushort cast wraps 65535 round
			// to 0.
			tableItemToAdd.Key = new Key16((ushort)(tableItemToAdd.Key.Key + 1));
		}

		// Only the first split moves data; the control data is cloned so the sub item does not
		// share instances with the main item.
		if (mainItem.SubTableItemKnittingRangeCollection.Count == 0)
		{
			//first sub item => transfer values from main item to the sub item
			tableItemToAdd.Factor = mainItem.Factor;
			tableItemToAdd.FillId = mainItem.FillId;
			tableItemToAdd.FillPatternElementKeyOrId = mainItem.FillPatternElementKeyOrId;
			tableItemToAdd.YarnColorKey = mainItem.YarnColorKey;
			tableItemToAdd.IsRoundedOnTours = mainItem.IsRoundedOnTours;
			tableItemToAdd.HeightInStitches = mainItem.HeightInStitches;
			tableItemToAdd.HeightByMeasurementKey = mainItem.HeightByMeasurementKey;
			tableItemToAdd.HeightByFormulaKey = mainItem.HeightByFormulaKey;

			tableItemToAdd.StitchDensityKey = mainItem.StitchDensityKey;
			tableItemToAdd.StitchLengthFrontKey = mainItem.StitchLengthFrontKey;
			tableItemToAdd.StitchLengthRearKey = mainItem.StitchLengthRearKey;
			tableItemToAdd.AdditionalYarnColor1Key = mainItem.AdditionalYarnColor1Key;
			tableItemToAdd.AdditionalYarnColor2Key = mainItem.AdditionalYarnColor2Key;
			tableItemToAdd.AdditionalYarnColor3Key = mainItem.AdditionalYarnColor3Key;

			foreach (IControlDataBase controlData in mainItem.ControlDataValues)
			{
				tableItemToAdd.AddControlDataValue(controlData.PhxClone());
			}

			// The main item is reset to neutral values (factor 1, empty keys, no heights, no
			// control data) so that it only groups its sub items and sums their heights.
			mainItem.Factor = 1;
			mainItem.FillId = new UnionKeKeyOrId(Guid.Empty);
			mainItem.FillPatternElementKeyOrId = new UnionKeyOrId(Guid.Empty);
			mainItem.YarnColorKey = Key16.Empty;
			mainItem.HeightInStitches = null;
			mainItem.HeightByMeasurementKey = null;
			mainItem.HeightByFormulaKey = null;
			mainItem.StitchDensityKey = Key16.Empty;
			mainItem.StitchLengthFrontKey = Key16.Empty;
			mainItem.StitchLengthRearKey = Key16.Empty;
			mainItem.AdditionalYarnColor1Key = Key16.Empty;
			mainItem.AdditionalYarnColor2Key = Key16.Empty;
			mainItem.AdditionalYarnColor3Key = Key16.Empty;

			mainItem.ClearAllControlData();
		}

		//Adding "IsRoundedOnTours" after setting the properties => if coming from linear/range table it isn't rounded automatically
		tableItemToAdd.IsRoundedOnTours = mainItem.IsRoundedOnTours;

		//Create new element
		ITableItemKnittingRangeViewModel newItem = tableViewModel.AddItem(tableItemToAdd);
		// Items sharing this MainIndex are renumbered 0, 1, 2… in their current Index order, which
		// closes gaps and replaces the provisional index.
		List<ITableItemKnittingRangeViewModel> mainItemCollection = tableViewModel.Items
															.Where(itm => itm.MainIndex == mainItem.MainIndex)
															.OrderBy(itm => itm.Index)
															.ToList();
		for (ushort i = 0; i < mainItemCollection.Count; i++)
		{
			mainItemCollection[i].Index = i;
		}

		// Order matters: the end check sees the new sub item, the new sub item's height is
		// computed (which also recalculates the main item), then the main item once more.
		CheckForKnittingRangeEnd(mainItem);
		CalculateHeightInStitches(newItem);
		CalculateHeightInStitches(mainItem);

		return newItem;
	}

	/// <summary>
	/// Reorders an item among the items of the same range; a move across ranges is ignored.
	/// </summary>
	public void MoveKnittingRangeItem(
		ITableItemKnittingRangeViewModel source,
		ITableItemKnittingRangeViewModel target)
	{
		if (source.MainIndex != target.MainIndex)
		{
			return;
		}

		List<ITableItemKnittingRangeViewModel> subItemCollection = source.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items
															.Where(itm => itm.MainIndex == source.MainIndex)
															.OrderBy(itm => itm.Index)
															.ToList();

		// Removing and reinserting at the target's Index shifts the others; with indices 0–3,
		// moving item 3 onto item 1 gives the order 0, 3, 1, 2, which the loop renumbers to 0–3.
		subItemCollection.Remove(source);
		subItemCollection.Insert(target.Index, source);
		for (ushort i = 0; i < subItemCollection.Count; i++)
		{
			subItemCollection[i].Index = i;
		}

		// For a sub item the recalculation also climbs to the main item, refreshing its
		// placements.
		CalculateHeightInStitches(source);
	}

	/// <summary>
	/// Removes a sub item or a whole range; an item not in the table is ignored.
	/// </summary>
	public void RemoveKnittingRangeItem(
		ITableItemKnittingRangeViewModel itemToRemove)
	{
		ITableItemKnittingRangeViewModel? mainItem = null;
		ITableKnittingRangeViewModel tableViewModel = itemToRemove.TableKnittingRangeViewModel;
		if (!tableViewModel.Items.Contains(itemToRemove))
		{
			return;
		}

		//No main item selected
		if (!itemToRemove.IsMainItem)
		{
			// Removing the last sub item folds its values and cloned control data back into the
			// main item, with rounding forced on, so the range keeps its content.
			mainItem = itemToRemove.GetMainItem();

			//only one item left => transfer the values to the main item
			if (mainItem.SubTableItemKnittingRangeCollection.Count == 1)
			{
				mainItem.YarnColorKey = itemToRemove.YarnColorKey;
				mainItem!.FillId = itemToRemove.FillId;
				mainItem!.Factor = itemToRemove.Factor;
				mainItem!.FillPatternElementKeyOrId = itemToRemove.FillPatternElementKeyOrId;
				mainItem!.StitchDensityKey = itemToRemove.StitchDensityKey;
				mainItem!.StitchLengthFrontKey = itemToRemove.StitchLengthFrontKey;
				mainItem!.StitchLengthRearKey = itemToRemove.StitchLengthRearKey;
				mainItem!.HeightInStitches = itemToRemove.HeightInStitches;
				mainItem!.HeightByMeasurementKey = itemToRemove.HeightByMeasurementKey;
				mainItem!.HeightByFormulaKey = itemToRemove.HeightByFormulaKey;
				mainItem!.IsRoundedOnTours = true;
				mainItem!.AdditionalYarnColor1Key = itemToRemove.AdditionalYarnColor1Key;
				mainItem!.AdditionalYarnColor2Key = itemToRemove.AdditionalYarnColor2Key;
				mainItem!.AdditionalYarnColor3Key = itemToRemove.AdditionalYarnColor3Key;

				foreach (IControlDataBase controlData in itemToRemove.ControlDataValues)
				{
					mainItem.AddControlDataValue(controlData.PhxClone());
				}
			}

			//remove item
			tableViewModel.RemoveItem(itemToRemove);
			// Remaining items of the range are renumbered from 0 so indices stay contiguous.
			List<ITableItemKnittingRangeViewModel> mainItemCollection = tableViewModel.Items
																.Where(itm => itm.MainIndex == mainItem.MainIndex)
																.OrderBy(itm => itm.Index)
																.ToList();
			for (ushort i = 0; i < mainItemCollection.Count; i++)
			{
				mainItemCollection[i].Index = i;
			}
		}
		else
		{
			//Main item selected => remove all items
			foreach (ITableItemKnittingRangeViewModel item in itemToRemove.SubTableItemKnittingRangeCollection.ToList())
			{
				tableViewModel.RemoveItem(item);
			}

			//Main item is not in the SubTableItemKnittingRangeCollection
			tableViewModel.RemoveItem(itemToRemove);
		}

		// Only a sub-item removal leaves a main item to recalculate.
		if (mainItem is not null)
		{
			CalculateHeightInStitches(mainItem);
		}
	}

	/// <summary>
	/// Height of one range in stitches: null for measurement or formula heights, Factor times
	/// module rows for a leaf, and for a split main item the sub-item sum, null if any sub item is
	/// unknown.
	/// </summary>
	internal void CalculateHeightInStitches(
		ITableItemKnittingRangeViewModel knittingRangeViewModel,
		bool stitchDensityChanged = false)
	{
		bool isLineShapeShaping = Shaping is IShapingLineShape;

		// Measurement or formula heights are resolved elsewhere, so no stitch count is stored.
		if (IsHeightByMeasurmentOrFormula(knittingRangeViewModel))
		{
			knittingRangeViewModel.HeightInStitches = null;
		}
		else
		{
			// A sub item or an unsplit main item is a leaf; with factor 3 and an 8-row pattern
			// element the height is 24.
			if (knittingRangeViewModel.IsSubItem || (knittingRangeViewModel.IsMainItem && !knittingRangeViewModel.SubTableItemKnittingRangeCollection.Any()))
			{
				knittingRangeViewModel.HeightInStitches = knittingRangeViewModel.Factor * GetModuleHeightInRows(knittingRangeViewModel);
			}
			else if (knittingRangeViewModel.SubTableItemKnittingRangeCollection.Any(item => !item.HeightInStitches.HasValue))
			{
				knittingRangeViewModel.HeightInStitches = null;
			}
			else
			{
				// Safe to read Value here because the branch above ruled out null heights.
				int calculatedStitches = knittingRangeViewModel.SubTableItemKnittingRangeCollection.Sum(itm => itm.HeightInStitches.Value);

				if (isLineShapeShaping)
				{
					//Aktualisierung der Factor für das Main-Item bei Lineshape
					if (calculatedStitches != 0 && knittingRangeViewModel.HeightInStitches != null)
					{
						// For line shapes the main item's stitch height is kept and the factor is
						// derived from it instead, rounded up so the repeats cover the height. For
						// example, 25 stitches over sub-items summing to 10 gives a factor of
						// ceil(2.5) = 3. A zero sum leaves the factor unchanged; an unset
						// height (cleared by a factor change) is taken from the factor instead.
						knittingRangeViewModel.Factor = (int)Math.Ceiling(knittingRangeViewModel.HeightInStitches.Value / (double)calculatedStitches);
					}
					else if (knittingRangeViewModel.HeightInStitches == null)
					{
						// Height was cleared (e.g. by a factor change), so it is rebuilt from the
						// factor.
						knittingRangeViewModel.HeightInStitches = knittingRangeViewModel.Factor * calculatedStitches;
					}
				}
				else
				{
					// With factor 2 and sub items of 10 and 14 stitches the main height is 48.
					knittingRangeViewModel.HeightInStitches = knittingRangeViewModel.Factor * calculatedStitches;
				}
			}

			//Check gerundet, Anzahl Stiche bei gerundeten Zonen sollte immer gerade sein!
			bool hasSubItems = knittingRangeViewModel.IsMainItem && knittingRangeViewModel.SubTableItemKnittingRangeCollection.Any() && !IsHeightByMeasurmentOrFormula(knittingRangeViewModel);
			if (false /* knittingRangeViewModel.ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.NeedlesToWaste (other version) */ &&
				knittingRangeViewModel.IsRoundedOnTours &&
				knittingRangeViewModel.HeightInStitches != null && (knittingRangeViewModel.HeightInStitches.Value % 2 != 0) && !hasSubItems)
			{
				knittingRangeViewModel.HeightInStitches += 1;
			}
		}
		// Runs in every case so the linear height follows the stitch height, including clearing
		// it.
		CalculateLinearHeight(knittingRangeViewModel);

		// Recursing keeps the main item's sum current; the chain stops at the main item because it
		// is not a sub item.
		if (knittingRangeViewModel.IsSubItem)
		{
			ITableItemKnittingRangeViewModel mainItem = knittingRangeViewModel.GetMainItem();
			CalculateHeightInStitches(mainItem, stitchDensityChanged);
		}
	}

	/// <summary>
	/// True when either the formula or the measurement view model is set.
	/// </summary>
	internal bool IsHeightByMeasurmentOrFormula(ITableItemKnittingRangeViewModel knittingRangeViewModel)
	{
		return knittingRangeViewModel.HeightByFormulaViewModel != null || knittingRangeViewModel.HeightByMeasurementViewModel != null;
	}

	/// <summary>
	/// Derives the height in cm from the stitch height and, for a main item, pushes the result to
	/// its placements and single shapes.
	/// </summary>
	private void CalculateLinearHeight(ITableItemKnittingRangeViewModel knittingRangeViewModel)
	{
		if (IsHeightByMeasurmentOrFormula(knittingRangeViewModel))
		{
			knittingRangeViewModel.LinearHeightInCm = null;
		}
		else
		{
			// With a stitch density a leaf converts rows to cm; a split main item sums its sub
			// items' cm and scales by Factor.
			if (knittingRangeViewModel.StitchDensityKey.Key != Key16.Empty.Key)
			{
				if (knittingRangeViewModel.IsSubItem || (knittingRangeViewModel.IsMainItem && !knittingRangeViewModel.SubTableItemKnittingRangeCollection.Any()))
				{
					// Centimetres per row: with StitchDensityTo 10 and 40 rows, 0.25 cm, so 24
					// stitches give 6 cm; a null stitch height yields null.
					double oneRowToCm = (knittingRangeViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo / knittingRangeViewModel.StitchDensityViewModel.Rows);
					knittingRangeViewModel.LinearHeightInCm = oneRowToCm * knittingRangeViewModel.HeightInStitches;
				}
				else if (knittingRangeViewModel.SubTableItemKnittingRangeCollection.Any(item => !item.LinearHeightInCm.HasValue))
				{
					knittingRangeViewModel.LinearHeightInCm = null;
				}
				else
				{
					double calculated = knittingRangeViewModel.SubTableItemKnittingRangeCollection.Sum(itm => itm.LinearHeightInCm.Value);
					knittingRangeViewModel.LinearHeightInCm = knittingRangeViewModel.Factor * calculated;
				}
			}
			else
			{
				// Without a density, leaves have no linear height, but a split main item can still
				// sum sub items that have their own density.
				if (knittingRangeViewModel.IsSubItem)
				{
					knittingRangeViewModel.LinearHeightInCm = null;
				}
				else if (knittingRangeViewModel.SubTableItemKnittingRangeCollection.Count == 0)
				{
					knittingRangeViewModel.LinearHeightInCm = null;
				}
				else
				{
					if (knittingRangeViewModel.SubTableItemKnittingRangeCollection.Any(item => !item.LinearHeightInCm.HasValue))
					{
						knittingRangeViewModel.LinearHeightInCm = null;
					}
					else
					{
						double calculated = knittingRangeViewModel.SubTableItemKnittingRangeCollection.Sum(itm => itm.LinearHeightInCm.Value);
						knittingRangeViewModel.LinearHeightInCm = knittingRangeViewModel.Factor * calculated;
					}
				}
			}
		}

		// Placements are rewritten with IgnoreUpdate set to CalculationAndRasterize and reset to
		// None after each write.
		if (knittingRangeViewModel.IsMainItem)
		{
			//Update single shape(s)
			IList<IKnittingRangePlacementDataViewModel> knittingRangeUsages = knittingRangeViewModel.GetKnittingRangeUsages();
			foreach (IKnittingRangePlacementDataViewModel item in knittingRangeUsages)
			{
				Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
				Shaping.KnittingRangePlacementBusinessInternal.WriteKnittingRangeData(item, true);
				Shaping.IgnoreUpdate = Ignore.None;
			}

			// Only the business type that matches the shaping is non-null, so each single shape
			// gets one kind of update; Distinct avoids updating a shape once per placement.
			SingleShapeBusinessForGrading? singleShapeBusinessForGrading = Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading;
			ISingleShapeBusinessForLineShape? singleShapeBusinessForLineShape = Shaping.SingleShapeBusinessBaseInternal as ISingleShapeBusinessForLineShape;
			foreach (ISingleShapeDataViewModel singleShapeViewModel in knittingRangeUsages.Select(itm => itm.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel).Distinct())
			{
				singleShapeBusinessForGrading?.UpdateSingleShapeForGrading(singleShapeViewModel /* isViewer: true - other version: no viewer mode here */);
				singleShapeBusinessForLineShape?.UpdateSingeShapeForLineShape(singleShapeViewModel);
			}
		}
	}

	/// <summary>
	/// Rows in one repeat of the fill: design rows of the active regionized module, or rows of the
	/// pattern element; 1 for needle actions and whenever no action, module or matching view model
	/// is found.
	/// </summary>
	private int GetModuleHeightInRows(ITableItemKnittingRangeViewModel knittingRangeViewModel)
	{
		IKnittingActionViewModelBase? actionViewModel = knittingRangeViewModel.FillingKnittingActionIdentifierViewModel.KnittingActionViewModel;
		if (actionViewModel != null)
		{
			switch (actionViewModel.KnittingActionKind)
			{
				case KnittingActionKind.LocalKnittingElement:
				case KnittingActionKind.RepositoryKnittingElement:
					if (actionViewModel is IModuleViewModelBase regionizedWrapper)
					{
						IRegionizedModuleData? regionizedModuleData = regionizedWrapper.ModuleRegionHost.GetActiveRegionizedDesignModule();

						if (regionizedModuleData != null)
						{
							return regionizedModuleData.StateData.NrOfDesignRows;
						}
					}
					break;

				case KnittingActionKind.LocalPatternElement:
				case KnittingActionKind.RepositoryPatternElement:
					if (actionViewModel is IPatternElementViewModelBase patternElementWrapper)
					{
						return patternElementWrapper.PatternElementData.StateData.NrOfRows;
					}
					break;

				case KnittingActionKind.RepositoryNeedleAction:
					return 1;
			}
		}

		return 1;
	}

	/// <summary>
	/// Refreshes the knitting ranges of every single shape placing the range, always working from
	/// the main item via GetMainItem.
	/// </summary>
	private void UpdateKnittingRanges(ITableItemKnittingRangeViewModel knittingRangeViewModel)
	{
		bool isLineShapeShaping = Shaping is IShapingLineShape;

		knittingRangeViewModel = knittingRangeViewModel.GetMainItem();
		IList<IKnittingRangePlacementDataViewModel> positionsUsed = knittingRangeViewModel.GetKnittingRangeUsages();

		if (isLineShapeShaping)
		{
			// The set gives one update per single shape even when it places the range several
			// times.
			HashSet<ISingleShapeDataViewModel> usedSingleShapes = new HashSet<ISingleShapeDataViewModel>();
			foreach (IKnittingRangePlacementDataViewModel item in positionsUsed)
			{
				usedSingleShapes.Add(item.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel);
			}

			foreach (ISingleShapeDataViewModel singleShape in usedSingleShapes)
			{
				(Shaping.SingleShapeBusinessBaseInternal as ISingleShapeBusinessForLineShape)?.UpdateSingleShapeKnittingRanges(singleShape);
			}
		}
		else
		{
			// Grading shapings are refreshed once per placement.
			foreach (IKnittingRangePlacementDataViewModel item in positionsUsed)
			{
				ITableItemRefPositionInfoBaseViewModel position = item.TableItemPositionInfoBaseViewModel;
				(Shaping.SingleShapeBusinessBaseInternal as SingleShapeBusinessForGrading)?.UpdateSingleShapeKnittingRangesInternal(position.SingleShapeDataViewModel);
			}
		}
	}

	#endregion
}
