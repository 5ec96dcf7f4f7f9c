/*
 * Applies jacquard drawing to the needle area of a design or pattern-element state and keeps the
 * shared jacquard table consistent. Init takes the state, project and jacquard table from the
 * first filtered row; the State setter subscribes to the state's Changed event so that
 * OnStateDataChanged can open a config dialog for an item parked by module drawing. Table-item
 * drawing may copy the item with extra colors before it draws. Drawing with colors is split in
 * two: the pre-check runs first and edits, splits or combines table items and fills
 * changedJacquards; the post-update later consumes that set. Cleanup detaches the event handler.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;

namespace Phx.Components.Business;

/// <summary>
/// Keeps one state subscription at a time; Cleanup is the counterpart to assigning State.
/// </summary>
public class DrawingJacquardApply : IDrawingJacquardApply, Phx.Components.Infrastructure.ICleanup
{
	/// <summary>
	/// Backing field of State; assign through the property so the Changed subscription follows the
	/// value.
	/// </summary>
	Phx.Components.Data.PatternData.State.IStateDataBase? state;

	/// <summary>
	/// Unsubscribes from the current state but leaves the field set, so State still returns it
	/// afterwards.
	/// </summary>
	public void Cleanup()
	{
		if (state != null)
		{
			state.Changed -= new System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage>>(OnStateDataChanged);
		}
	}

	/// <summary>
	/// An empty array changes nothing, so a fresh instance stays uninitialized. Otherwise every
	/// derived property comes from rows[0], and assigning State moves the event subscription to
	/// that row's state.
	/// </summary>
	public void Init(Phx.Components.Data.PatternData.State.IRowData[] rows)
	{
		if (System.Linq.Enumerable.Any(rows))
		{
			this.FilteredRows = rows;
			this.State = rows[0].State;
			this.PatternData = this.State.PatternProject;
			this.JacquardTable = this.PatternData.TableJacquard;
		}
	}

	/// <summary>
	/// Builds a new, unfilled jacquard table item for the module and the colors found in the drawn
	/// area. With one color, or with a preselected color, it only selects the area and parks the
	/// item for the config dialog; otherwise it draws the item at once.
	/// </summary>
	public void ApplyDrawingWithJacquardModule(
		System.Collections.BitArray[] jacquardArea,
		Phx.Components.Data.PatternData.KnittingElements.IRegionizedModuleData jacquardModule,
		Phx.Components.Data.PatternData.Tables.JacquardPictureSide jacquardPictureSide,
		Phx.Components.Data.PatternData.Tables.ITableItemRefColor? colorTableItem,
		out string? errorPopUpMessage,
		System.Guid transactionGroupId)
	{
		// No path in this method assigns anything else, so callers always receive an empty
		// message.
		errorPopUpMessage = string.Empty;
		if (!this.IsInitialized)
		{
			return;
		}
		// Only design and pattern-element states are supported; any other state returns silently.
		if (!(this.State is Phx.Components.Data.PatternData.State.IDesignStateData) && !(this.State is Phx.Components.Data.PatternData.State.IPatternElementStateData))
		{
			return;
		}
		System.Nullable<Phx.Components.Data.Key16> key = null;
		if (colorTableItem != null)
		{
			key = new System.Nullable<Phx.Components.Data.Key16>(colorTableItem.Key);
		}
		var inst = Phx.Components.Business.DependencyInjectionFactory.GetInstance<Phx.Components.Business.ICreateDesignJacquard>();
		// Init is chosen by StateKind, while the guard above checks interface types; the cast in
		// the else branch relies on both agreeing.
		if (this.State.StateKind == Phx.Components.Data.PatternData.State.StateKind.DesignState)
		{
			inst.Init((Phx.Components.Data.PatternData.State.IDesignStateData)this.State);
		}
		else
		{
			inst.Init((Phx.Components.Data.PatternData.State.IPatternElementStateData)this.State);
		}
		// The area is set before the colors are read; t keeps their returned order, and that order
		// drives the sort numbering and the single-color test below.
		inst.JacquardArea = jacquardArea;
		var t = new System.Collections.Generic.List<Phx.Components.Data.Key16>(inst.GetColorsFromWorkingArea(false, null));
		// The active region kind of the module decides the knitting technology stored with the
		// element reference.
		var activeRegionKind = jacquardModule.MetaData.ActiveRegionKind;
		var knittingTechnologyInfo = Phx.Components.Data.PatternData.KnittingElements.ModuleRegions.GetKnittingTechnologyInfo(activeRegionKind);
		Phx.Components.Data.PatternData.UnionKeKeyOrId jacquardKnittingElement;
		// A module with an empty key is referenced by its Id instead of by its key.
		if (jacquardModule.Key.Key == Phx.Components.Data.Key16.Empty.Key)
		{
			jacquardKnittingElement = new Phx.Components.Data.PatternData.UnionKeKeyOrId(jacquardModule.Id, new System.Nullable<Phx.Components.Data.PatternData.KnittingTechnology>(knittingTechnologyInfo));
		}
		else
		{
			Phx.Components.Data.KeKey16 key2 = jacquardModule.Key;
			// Only the unflagged form of the module key is stored in the reference.
			jacquardKnittingElement = new Phx.Components.Data.PatternData.UnionKeKeyOrId(key2.UnFlaggedKey, new System.Nullable<Phx.Components.Data.PatternData.KnittingTechnology>(knittingTechnologyInfo));
		}
		var tableItemRefJacquard = ((Phx.Components.Data.PatternData.Tables.ITableRefBase<Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard>)this.JacquardTable).CreateItem();
		tableItemRefJacquard.JacquardKnittingElement = jacquardKnittingElement;
		if (key.HasValue)
		{
			var jacquardColorItemRef = tableItemRefJacquard.CreateJacquardColorItem();
			jacquardColorItemRef.ColorKey = key.Value;
			tableItemRefJacquard.AddJacquardColorItem(jacquardColorItemRef);
			// The chosen color goes first without an explicit sort index, and the others are
			// numbered from 1 while the chosen one is skipped. Example: chosen C and t = [A, C, B]
			// gives C, then A as 1 and B as 2.
			int num = 1;
			foreach (var color in t)
			{
				if (key.Value.Key != color.Key)
				{
					var jacquardColorItemRef2 = tableItemRefJacquard.CreateJacquardColorItem();
					jacquardColorItemRef2.ColorKey = color;
					int num2 = num;
					num = num2 + 1;
					jacquardColorItemRef2.SortIndexSequence1 = num2;
					tableItemRefJacquard.AddJacquardColorItem(jacquardColorItemRef2);
				}
			}
		}
		else
		{
			// Without a chosen color, numbering starts at 0. Example: t = [A, B] gives A as 0 and
			// B as 1.
			int num3 = 0;
			foreach (var color2 in t)
			{
				var jacquardColorItemRef3 = tableItemRefJacquard.CreateJacquardColorItem();
				jacquardColorItemRef3.ColorKey = color2;
				int num2 = num3;
				num3 = num2 + 1;
				jacquardColorItemRef3.SortIndexSequence1 = num2;
				tableItemRefJacquard.AddJacquardColorItem(jacquardColorItemRef3);
			}
		}
		tableItemRefJacquard.PictureSide = jacquardPictureSide;
		// Instead of drawing, the item is stored; OnStateDataChanged takes it up at the next
		// Changed event of the state and clears it again.
		if (t.Count == 1 || colorTableItem != null)
		{
			this.OpenJacquardDialogWithParam = tableItemRefJacquard;
			// The selection edit runs in a transaction tied to the caller's group id; `using var`
			// disposes it when the method returns.
			using var transactionUnit = new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.StateData_SelectionData, true, transactionGroupId);
			this.State.ClearSelection();
			// Area row i maps to state row index i, and bit j maps to needle index j of that row's
			// selection data.
			for (int i = 0; i < jacquardArea.Length; i++)
			{
				var rowByIndex = this.State.GetRowByIndex(i);
				var bitArray = jacquardArea[i];
				var writeable = rowByIndex.GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataSelection>(Phx.Components.Data.PatternData.State.NeedleDataKind.Selection).GetWriteable();
				// Set bits mark needles as selected; clear bits leave the selection cleared by
				// ClearSelection above.
				var selectionKindArray = writeable.OpenDirectData();
				bool hasChanged = false;
				for (int j = 0; j < bitArray.Length; j++)
				{
					if (bitArray.Get(j))
					{
						selectionKindArray[j] = Phx.Components.Data.PatternData.State.SelectionKind.Needle;
						hasChanged = true;
					}
				}
				// The direct buffer is closed on every row, but only rows with a set bit are
				// written back with Set.
				writeable.CloseDirectData(hasChanged);
				if (hasChanged)
				{
					rowByIndex.Set(Phx.Components.Data.PatternData.State.NeedleDataKind.Selection, writeable);
				}
			}
			return;
		}
		// On the drawing path, the relief color index is computed from the element reference, the
		// color count and the picture side before drawing in a separate transaction.
		tableItemRefJacquard.IndexOfReliefColor = inst.GetIndexOfReliefColor(tableItemRefJacquard.JacquardKnittingElement, t.Count, tableItemRefJacquard.PictureSide);
		using var transactionUnit2 = new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.StateData_DrawingJacquard, true, transactionGroupId);
		inst.DrawJacquardToWorkingArea(tableItemRefJacquard, new System.Nullable<bool>(true));
	}

	/// <summary>
	/// Draws an existing table item over the area. When the area holds colors the item lacks, the
	/// user must confirm, and a copy with those colors appended is drawn instead. When the item's
	/// user-added flags no longer match the area, a copy with recomputed flags is drawn.
	/// </summary>
	public void ApplyDrawingWithJacquardTableItem(
		System.Collections.BitArray[] jacquardArea,
		Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard drawingAttributeJacquardTableItem,
		out string? errorPopUpMessage,
		System.Guid transactionGroupId)
	{
		// Only the not-in-table branch below sets a message; every other path leaves it empty.
		errorPopUpMessage = string.Empty;
		if (!this.IsInitialized)
		{
			return;
		}
		if (!(this.State is Phx.Components.Data.PatternData.State.IDesignStateData) && !(this.State is Phx.Components.Data.PatternData.State.IPatternElementStateData))
		{
			return;
		}
		var inst = Phx.Components.Business.DependencyInjectionFactory.GetInstance<Phx.Components.Business.ICreateDesignJacquard>();
		if (this.State.StateKind == Phx.Components.Data.PatternData.State.StateKind.DesignState)
		{
			inst.Init((Phx.Components.Data.PatternData.State.IDesignStateData)this.State);
		}
		else
		{
			inst.Init((Phx.Components.Data.PatternData.State.IPatternElementStateData)this.State);
		}
		inst.JacquardArea = jacquardArea;
		var jacquards = new System.Collections.Generic.List<Phx.Components.Data.Key16>(inst.GetColorsFromWorkingArea(false, null));
		// Jacquard keys of the filtered rows are collected before the draw changes them; they are
		// rechecked after drawing.
		var jacksInTable = DrawingJacquardApply.GetJacquards(this.FilteredRows);
		// An item that is not in the project's jacquard table is rejected with a translated
		// message, and nothing is drawn.
		if (!this.JacquardTable.Contains(drawingAttributeJacquardTableItem))
		{
			var resourceString = Phx.Translation.TranslationManager.Translation["SymbolView_ErrorPopupMessage_JacquardNotInGlobalJacquardTable"];
			errorPopUpMessage = resourceString.ToString();
			return;
		}
		var selector = new System.Func<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef, Phx.Components.Data.Key16>((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef colorItem) => {
			return colorItem.ColorKey;
		});
		var array2 = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(drawingAttributeJacquardTableItem.ColorSequence1Items, selector));
		// Area colors missing from sequence 1. Example: area [A, B, C] with item colors [A, B]
		// gives [C].
		var array = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Except(jacquards, array2));
		if (System.Linq.Enumerable.Any(array))
		{
			var resourceString = Phx.Translation.TranslationManager.Translation["SymbolView_MessageBoxDescription_DrawWithJacquardItemNotEnoughColors"];
			string messageBoxText = resourceString.ToString();
			resourceString = Phx.Translation.TranslationManager.Translation["SymbolView_MessageBoxTitle_DrawWithJacquardItemNotEnoughColors"];
			// Any result other than OK ends the method without drawing.
			if (Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(messageBoxText, resourceString.ToString(), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.OK)
			{
				return;
			}
			// The copy is drawn in place of the caller's item, so the item the caller passed stays
			// unchanged.
			var tableItemRefJacquard = ((Phx.Components.Data.PatternData.Tables.ITableRefBase<Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard>)this.JacquardTable).CreateItem();
			((Phx.Components.Data.PatternData.Tables.ITableItemRefBase)drawingAttributeJacquardTableItem).CopyTo(tableItemRefJacquard, false);
			foreach (var jacquardColorItemRef in tableItemRefJacquard.ColorSequence1Items)
			{
				// A color counts as added by the user exactly when it does not occur in the drawn
				// area.
				jacquardColorItemRef.IsColorAddedByUser = !jacquards.Contains(jacquardColorItemRef.ColorKey);
			}
			// Starting one below the current count makes the first appended color take the next
			// free index. Example: 3 items (0 to 2) with missing [C, D] gives C as 3 and D as 4;
			// sequence 2 copies these indexes when it is in use.
			int num = System.Linq.Enumerable.Count(tableItemRefJacquard.ColorSequence1Items) - 1;
			foreach (var k in array)
			{
				var jacquardColorItemRef2 = tableItemRefJacquard.CreateJacquardColorItem();
				jacquardColorItemRef2.ColorKey = k;
				int num2 = num + 1;
				num = num2;
				jacquardColorItemRef2.SortIndexSequence1 = num2;
				if (tableItemRefJacquard.UseSecondColorSequence)
				{
					jacquardColorItemRef2.SortIndexSequence2 = jacquardColorItemRef2.SortIndexSequence1;
				}
				tableItemRefJacquard.AddJacquardColorItem(jacquardColorItemRef2);
			}
			drawingAttributeJacquardTableItem = tableItemRefJacquard;
		}
		else
		{
			var key2 = new System.Func<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef, bool>((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef item) => {
				return item.IsColorAddedByUser;
			});
			var key = new System.Func<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef, Phx.Components.Data.Key16>((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef item) => {
				return item.ColorKey;
			});
			// Colors flagged as user-added on the item.
			var array3 = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(drawingAttributeJacquardTableItem.ColorSequence1Items, key2), key));
			var key4 = new System.Func<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef, bool>((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef item) => {
				return !item.IsColorAddedByUser;
			});
			var key3 = new System.Func<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef, Phx.Components.Data.Key16>((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef item) => {
				return item.ColorKey;
			});
			// Colors not flagged as user-added on the item.
			var array4 = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(drawingAttributeJacquardTableItem.ColorSequence1Items, key4), key3));
			// The flags are stale when a user-added color now appears in the area, or when no
			// unflagged color appears at all. Example: item [A (user), B], area [A] gives flag
			// true, so a copy is flagged anew with A unflagged and B flagged.
			bool flag = System.Linq.Enumerable.Any(System.Linq.Enumerable.Intersect(jacquards, array3));
			bool flag2 = !System.Linq.Enumerable.Any(System.Linq.Enumerable.Intersect(jacquards, array4));
			if (flag || flag2)
			{
				var tableItemRefJacquard2 = ((Phx.Components.Data.PatternData.Tables.ITableRefBase<Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard>)this.JacquardTable).CreateItem();
				((Phx.Components.Data.PatternData.Tables.ITableItemRefBase)drawingAttributeJacquardTableItem).CopyTo(tableItemRefJacquard2, false);
				foreach (var jacquardColorItemRef3 in tableItemRefJacquard2.ColorSequence1Items)
				{
					jacquardColorItemRef3.IsColorAddedByUser = !jacquards.Contains(jacquardColorItemRef3.ColorKey);
				}
				drawingAttributeJacquardTableItem = tableItemRefJacquard2;
			}
		}
		// The draw and the follow-up check of previously present jacquards share one transaction
		// in the caller's group.
		using var transactionUnit = new Phx.Components.Data.TransactionUnit(Phx.Components.Data.TransactionId.StateData_DrawingJacquard, true, transactionGroupId);
		inst.DrawJacquardToWorkingArea(drawingAttributeJacquardTableItem, new System.Nullable<bool>(true));
		DrawingJacquardApply.UpdateJacquards(this.State, jacksInTable, inst);
	}

	/// <summary>
	/// Runs before drawing with colors inside existing jacquards. For each overdrawn jacquard it
	/// decides whether its table item is edited in place, or whether a new item is created for the
	/// touched area, based on the colors the drawing removes or adds. It fills changedJacquards for
	/// the post-update and builds evidence messages for surrounding jacquards. isCancel is set to
	/// false and never changed.
	/// </summary>
	public void DrawingWithColorsInJacquardPreCheck(
		System.Collections.BitArray[] hitPoints,
		System.Collections.Generic.List<Phx.Components.Business.JacquardColorUpdateInfo> jacquardColorUpdateInfos,
		System.Collections.Generic.HashSet<Phx.Components.Data.Key16> overdrawedJacquards2,
		System.Collections.Generic.HashSet<Phx.Components.Data.Key16> changedJacquards,
		out JacquardErrorState errorState,
		out bool isCancel)
	{
		errorState = JacquardErrorState.NoError;
		isCancel = false;
		// A missing or empty row set reports UndefinedError without touching the table.
		if (!this.IsInitialized || !System.Linq.Enumerable.Any(this.FilteredRows))
		{
			errorState = JacquardErrorState.UndefinedError;
			return;
		}
		var jacquardBusiness = Phx.Components.Business.DependencyInjectionFactory.GetInstance<Phx.Components.Business.ICreateDesignJacquard>();
		string? singlePatternName;
		// The name of the single pattern or of the pattern element is only used in the evidence
		// messages built at the end.
		var designState = this.State as Phx.Components.Data.PatternData.State.IDesignStateData;
		if (designState != null)
		{
			jacquardBusiness.Init(designState);
			singlePatternName = designState.SinglePattern.Name;
		}
		else
		{
			var patternElementState = this.State as Phx.Components.Data.PatternData.State.IPatternElementStateData;
			if (patternElementState != null)
			{
				jacquardBusiness.Init(patternElementState);
				singlePatternName = patternElementState.PatternElement.MetaData.Name;
			}
			else
			{
				errorState = JacquardErrorState.UndefinedError;
				return;
			}
		}
		var colorTable = this.PatternData.TableColor;
		// Set of states that can reference jacquards: design states of every single pattern in
		// every order, every pattern-element state, and open pattern views. The HashSet drops
		// duplicates when a state appears by more than one route.
		var statesToCheck = new System.Collections.Generic.HashSet<Phx.Components.Data.PatternData.State.IStateDataBase>();
		var patternCollection = this.PatternData.PatternCollection;
		if (patternCollection != null)
		{
			var source = patternCollection.Orders.SelectMany((Phx.Components.Data.PatternData.Pattern.IOrderData order) => order.SinglePatterns.Select((Phx.Components.Data.PatternData.Pattern.ISinglePatternData _2) => _2.DesignState));
			var action = new System.Action<Phx.Components.Data.PatternData.State.IDesignStateData>((Phx.Components.Data.PatternData.State.IDesignStateData stateData) => {
				statesToCheck.Add(stateData);
			});
			source.ForEach<Phx.Components.Data.PatternData.State.IDesignStateData>(action);
		}
		var action2 = new System.Action<Phx.Components.Data.PatternData.State.IPatternElementStateData>((Phx.Components.Data.PatternData.State.IPatternElementStateData stateData) => {
			statesToCheck.Add(stateData);
		});
		this.PatternData.PatternElementCollection.PatternElements.Select((Phx.Components.Data.PatternData.KnittingElements.IPatternElementData pe) => pe.StateData).ForEach<Phx.Components.Data.PatternData.State.IPatternElementStateData>(action2);
		var action3 = new System.Action<Phx.Components.UI.IDocumentWindowStateDataViewModelBase>((Phx.Components.UI.IDocumentWindowStateDataViewModelBase view) => {
			statesToCheck.Add(view.StateData);
		});
		System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OfType<Phx.Components.UI.IDocumentWindowStateDataViewModelBase>(Phx.Components.Business.DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetAllViews())).Where((Phx.Components.UI.IDocumentWindowStateDataViewModelBase view) => {
			Phx.Components.Data.PatternData.State.IStateDataBase? stateData = view.StateData;
			if (stateData == null)
			{
				return false;
			}
			return stateData.StateKind == Phx.Components.Data.PatternData.State.StateKind.PatternView;
		}).ForEach<Phx.Components.UI.IDocumentWindowStateDataViewModelBase>(action3);
		var drawingColorKeys = System.Linq.Enumerable.ToHashSet(jacquardColorUpdateInfos.SelectMany((Phx.Components.Business.JacquardColorUpdateInfo updateInfo) => updateInfo.DrawingColors));
		// Drawing colors are reduced to their main-number keys before the color table is looked
		// up.
		var mainColorKeys = System.Linq.Enumerable.ToHashSet(drawingColorKeys.Select((Phx.Components.Data.Key16 key) => new Phx.Components.Data.Key16(key.GetColorKeyMainNumber())));
		var drawingColorItems = System.Linq.Enumerable.ToList(mainColorKeys.Select((Phx.Components.Data.Key16 key) => colorTable[key]));
		// If any drawn main color is a multi-system color, the whole operation stops with
		// AnyMultiSystemColor.
		if (System.Linq.Enumerable.Any(drawingColorItems, (Phx.Components.Data.PatternData.Tables.ITableItemRefColor item) => item.Key.GetTableColorType() == Phx.Components.Data.PatternData.Tables.TableColorTypes.MultiSystemColor))
		{
			errorState = JacquardErrorState.AnyMultiSystemColor;
			return;
		}
		overdrawedJacquards2.Any((Phx.Components.Data.Key16 key) => !this.JacquardTable.ContainsKey(key));
		// Overdrawn jacquards whose sequence 1 already holds every drawn main color; these can
		// only lose colors. Example: sequence [A, B] with drawn [A] lands here.
		var list = new System.Collections.Generic.List<Phx.Components.Data.Key16>();
		foreach (var jacKey in overdrawedJacquards2)
		{
			var jacquardColorItemRefs = this.JacquardTable[jacKey].ColorSequence1Items;
			System.Collections.Generic.IEnumerable<Phx.Components.Data.Key16> colorIndexesOfJacquardColorSequence = jacquardColorItemRefs.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef _color) => _color.ColorKey);
			var ji = jacquardColorUpdateInfos.FirstOrDefault((Phx.Components.Business.JacquardColorUpdateInfo updateInfo) => updateInfo.JacquardKey.Key == jacKey.Key);
			if (ji != null && System.Linq.Enumerable.ToHashSet(ji.DrawingColors.Select((Phx.Components.Data.Key16 key) => new Phx.Components.Data.Key16(key.GetColorKeyMainNumber()))).All((Phx.Components.Data.Key16 _color) => colorIndexesOfJacquardColorSequence.Contains(_color)))
			{
				list.Add(jacKey);
			}
		}
		// Overdrawn jacquards that lack at least one drawn main color; these gain or swap colors.
		// Example: sequence [A, B] with drawn [A, C] lands here. Keys without an update entry land
		// in neither list.
		var list2 = new System.Collections.Generic.List<Phx.Components.Data.Key16>();
		foreach (var jacKey in overdrawedJacquards2)
		{
			var jacquardColorItemRefs2 = this.JacquardTable[jacKey].ColorSequence1Items;
			System.Collections.Generic.IEnumerable<Phx.Components.Data.Key16> colorIndexesOfJacquardColorSequence2 = jacquardColorItemRefs2.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef _color) => _color.ColorKey);
			var jacquardColorUpdateInfo2 = jacquardColorUpdateInfos.FirstOrDefault((Phx.Components.Business.JacquardColorUpdateInfo updateInfo) => updateInfo.JacquardKey.Key == jacKey.Key);
			if (jacquardColorUpdateInfo2 != null && System.Linq.Enumerable.ToHashSet(jacquardColorUpdateInfo2.DrawingColors.Select((Phx.Components.Data.Key16 key) => new Phx.Components.Data.Key16(key.GetColorKeyMainNumber()))).Any((Phx.Components.Data.Key16 _color) => !colorIndexesOfJacquardColorSequence2.Contains(_color)))
			{
				list2.Add(jacKey);
			}
		}
		// Clouds are the connected areas of each jacquard in the filtered rows; hit clouds are
		// those touched by hitPoints.
		var jacquardCloudHelper = new JacquardCloudHelper(this.FilteredRows);
		var allJacquardClouds = jacquardCloudHelper.GetAllJacquardClouds();
		var hitJacquardClouds = jacquardCloudHelper.GetHitJacquardClouds(hitPoints);
		var hitCombinedJacquardClouds = jacquardCloudHelper.GetCombinedHitJacquardClouds(hitPoints, hitJacquardClouds);
		var notHitJacquardClouds = System.Linq.Enumerable.Except(allJacquardClouds, hitJacquardClouds);
		var hitJacKeys = System.Linq.Enumerable.ToHashSet(System.Linq.Enumerable.Select(hitJacquardClouds, (System.ValueTuple<Phx.Components.Data.Key16, Phx.Components.Data.Position<int>, System.Collections.BitArray[], System.Collections.Generic.List<Phx.Components.Data.Position<int>>> tuple) => tuple.Item1));
		// True when some hit jacquard also has clouds that were not hit, meaning only part of its
		// occurrences are overdrawn. In that case the checks and redraws below work on the
		// combined hit area instead of the whole pattern.
		bool changedColors = System.Linq.Enumerable.Any(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(notHitJacquardClouds, (System.ValueTuple<Phx.Components.Data.Key16, Phx.Components.Data.Position<int>, System.Collections.BitArray[], System.Collections.Generic.List<Phx.Components.Data.Position<int>>> tuple) => hitJacKeys.Contains(tuple.Item1))));

		// Returns the combined hit area for the key; when no tuple matches, the default tuple
		// yields a null array.
		System.Collections.BitArray[] GetCombinedCloudArea(Phx.Components.Data.Key16 jacKey)
		{
			return hitCombinedJacquardClouds.FirstOrDefault((System.ValueTuple<Phx.Components.Data.Key16, System.Collections.BitArray[]> tuple) => tuple.Item1.Key == jacKey.Key).Item2;
		}

		// The update entry exists for every key reached here, because both lists only take keys
		// with a matching entry. colorsInJacquard receives the color set the jacquard would have
		// after the update.
		JacquardErrorState CanUpdateJacquard(Phx.Components.Data.Key16 jacKey, out System.Collections.Generic.HashSet<Phx.Components.Data.Key16> drawingColors, out System.Collections.Generic.HashSet<Phx.Components.Data.Key16> colorsInJacquard)
		{
			drawingColors = System.Linq.Enumerable.ToHashSet(jacquardColorUpdateInfos.FirstOrDefault((Phx.Components.Business.JacquardColorUpdateInfo updateInfo) => updateInfo.JacquardKey.Key == jacKey.Key).DrawingColors.Select((Phx.Components.Data.Key16 key) => new Phx.Components.Data.Key16(key.GetColorKeyMainNumber())));
			JacquardErrorState jacquardErrorState;
			if (changedColors)
			{
				var workingArea = GetCombinedCloudArea(jacKey);
				jacquardBusiness.CanUpdateJacquardInStateWorkArea(jacKey, workingArea, drawingColors, hitPoints, out colorsInJacquard, out _, out jacquardErrorState, statesToCheck.ToArray<Phx.Components.Data.PatternData.State.IStateDataBase>());
			}
			else
			{
				jacquardBusiness.CanUpdateJacquardInPattern(jacKey, drawingColors, hitPoints, out colorsInJacquard, out _, out jacquardErrorState, statesToCheck.ToArray<Phx.Components.Data.PatternData.State.IStateDataBase>());
			}
			return jacquardErrorState;
		}

		// Both lists are validated before this method modifies any table item, so an error stops
		// the method before any change. MinimumColors is tolerated and handled by keeping the
		// colors.
		if (System.Linq.Enumerable.Any(list))
		{
			foreach (var jacKey in list)
			{
				var jacquardErrorState = CanUpdateJacquard(jacKey, out _, out var colorsInJacquard);
				if (jacquardErrorState != JacquardErrorState.NoError && jacquardErrorState != JacquardErrorState.MinimumColors)
				{
					errorState = jacquardErrorState;
					colorsInJacquard.Clear();
					return;
				}
			}
		}
		if (System.Linq.Enumerable.Any(list2))
		{
			foreach (var jacKey in list2)
			{
				var jacquardErrorState = CanUpdateJacquard(jacKey, out _, out var colorsInJacquard);
				if (jacquardErrorState != JacquardErrorState.NoError && jacquardErrorState != JacquardErrorState.MinimumColors)
				{
					errorState = jacquardErrorState;
					colorsInJacquard.Clear();
					return;
				}
			}
		}
		// Flags and sets collected across both lists for the final message box and the evidence
		// messages.
		bool newJacquardCreated = false;
		var notEnoughColorsAddedJacquards = new System.Collections.Generic.HashSet<Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard>();
		var enoughColorsRemovedJacquards = new System.Collections.Generic.HashSet<Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard>();
		if (System.Linq.Enumerable.Any(list))
		{
			foreach (var jacKey in list)
			{
				if (this.JacquardTable.TryGetValue(jacKey, out var tableItemRefJacquard))
				{
					bool flag = false;
					Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard? tableItemRefJacquard2 = null;
					var jacquardErrorState = CanUpdateJacquard(jacKey, out _, out var colorsInJacquard);
					// Example: sequence [A, B, C] with resulting colors {A, B} counts as colors
					// removed.
					bool colorsRemoved = System.Linq.Enumerable.Count(tableItemRefJacquard.ColorSequence1Items) > colorsInJacquard.Count;
					var colorKeysBeforeUpdate = System.Linq.Enumerable.ToArray(tableItemRefJacquard.ColorSequence1Items.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef item) => item.ColorKey));
					// States whose used information lists this jacquard key.
					var stateDataBases = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(statesToCheck, (Phx.Components.Data.PatternData.State.IStateDataBase stateData) => stateData.UsedInformation.IsTableKeyUsed(Phx.Components.Data.PatternData.Tables.TableKind.Jacquard, jacKey)));
					// When the jacquard is used in more than one state, or only some of its clouds
					// were hit, a new item under the next free main key gets the reduced colors
					// and is drawn over the touched area, so the other uses keep the original
					// item.
					if (colorsRemoved && (stateDataBases.Length > 1 || changedColors))
					{
						newJacquardCreated = true;
						tableItemRefJacquard2 = ((Phx.Components.Data.PatternData.Tables.ITableRefBase<Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard>)this.JacquardTable).CreateItem(this.JacquardTable.GetNextFreeMainKey());
						tableItemRefJacquard2.SetJacquardColorPerKey();
						((Phx.Components.Data.PatternData.Tables.ITableItemRefBase)tableItemRefJacquard).CopyTo(tableItemRefJacquard2, false);
						var colorKeys = tableItemRefJacquard2.ColorSequence1Items.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef item) => item.ColorKey).ToArray<Phx.Components.Data.Key16>();
						// Under MinimumColors the copy keeps all its colors, and the original key
						// is marked as changed instead.
						if (jacquardErrorState != JacquardErrorState.MinimumColors)
						{
							foreach (var color in colorKeys)
							{
								if (!colorsInJacquard.Contains(color))
								{
									var jacquardColorItemRef = tableItemRefJacquard2.ColorSequence1Items.First((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef item) => item.ColorKey.Key == color.Key);
									tableItemRefJacquard2.RemoveJacquardColorItem(jacquardColorItemRef);
								}
							}
						}
						else
						{
							changedJacquards.Add(jacKey);
						}
						// After removal, sort indexes are renumbered 0..n-1 in both sequences, and
						// an existing relief color moves to the last index. Example: four colors
						// with one removed gives 0, 1, 2 and relief 2.
						int num2 = 0;
						foreach (var jacquardColorItemRef2 in tableItemRefJacquard2.ColorSequence1Items.ToArray<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>())
						{
							int num3 = num2;
							num2 = num3 + 1;
							jacquardColorItemRef2.SortIndexSequence1 = num3;
						}
						if (tableItemRefJacquard2.UseSecondColorSequence)
						{
							num2 = 0;
							foreach (var jacquardColorItemRef3 in tableItemRefJacquard2.ColorSequence2Items.ToArray<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>())
							{
								int num3 = num2;
								num2 = num3 + 1;
								jacquardColorItemRef3.SortIndexSequence2 = num3;
							}
						}
						if (tableItemRefJacquard2.IndexOfReliefColor >= 0)
						{
							tableItemRefJacquard2.IndexOfReliefColor = tableItemRefJacquard2.ColorSequence1Items.Count<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>() - 1;
						}
						// The new item covers either the combined hit area or, when every cloud
						// was hit, the whole area where the original key is used.
						System.Collections.BitArray[] workingArea;
						if (changedColors)
						{
							workingArea = GetCombinedCloudArea(jacKey);
						}
						else
						{
							jacquardBusiness.GetWorkingAreaFromTableKey(tableItemRefJacquard.Key, out workingArea, true, false);
						}
						jacquardBusiness.JacquardArea = workingArea;
						jacquardBusiness.DrawJacquardToWorkingArea(tableItemRefJacquard2, new System.Nullable<bool>(true));
						// The new item's colors replace the computed set, so the
						// surrounding-jacquard check below compares against them.
						colorsInJacquard = System.Linq.Enumerable.ToHashSet(tableItemRefJacquard2.ColorSequence1Items.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef item) => item.ColorKey));
						changedJacquards.Add(tableItemRefJacquard2.Key);
						flag = true;
					}
					if (flag)
					{
						// The new item may be merged into an identical existing item; if its key
						// is gone from the table afterwards, it does not count as created.
						DrawingJacquardApply.CheckAndCombineNewCreatedJacquard(this.State, jacquardBusiness, tableItemRefJacquard2);
						if (!this.JacquardTable.ContainsKey(tableItemRefJacquard2.Key))
						{
							newJacquardCreated = false;
						}
					}
					else
					{
						// In-place path. The first projected key uses sub number 0; the second is
						// built from the same numbers only when the sub number is above zero, and
						// Empty otherwise.
						if (System.Linq.Enumerable.Count(tableItemRefJacquard.ColorSequence1Items) > colorsInJacquard.Count)
						{
							jacKey.GetJacquardMainAndSubNumber(out var mainNr, out var subNr);
							var jackKeyProjected00 = jacKey.CreateJacquardKey(mainNr, 0);
							var jackKeyProjected01 = subNr > 0 ? jacKey.CreateJacquardKey(mainNr, subNr) : Phx.Components.Data.Key16.Empty;
							if (jacquardErrorState != JacquardErrorState.MinimumColors)
							{
								// When jacKey equals its projected sub-number key, the item with
								// sub number 0 of the same main number is trimmed as well.
								if (jacKey.Key == jackKeyProjected01.Key)
								{
									DrawingJacquardApply.RemoveUnusedJacquardColors(this.JacquardTable[jackKeyProjected00], colorsInJacquard);
									changedJacquards.Add(jackKeyProjected00);
								}
								DrawingJacquardApply.RemoveUnusedJacquardColors(tableItemRefJacquard, colorsInJacquard);
								changedJacquards.Add(jacKey);
							}
							else
							{
								changedJacquards.Add(jacKey);
							}
						}
						else if (tableItemRefJacquard.IndexOfReliefColor >= 0)
						{
							changedJacquards.Add(tableItemRefJacquard.Key);
						}
						DrawingJacquardApply.CheckAndCombineChangedJacquard(this.State, this.JacquardTable, jacKey, changedJacquards, jacquardBusiness);
					}
					// Surrounding jacquards that still contain a color this jacquard lost are
					// reported. Example: lost B with a surrounding item [B, D] adds that item.
					if (colorsRemoved)
					{
						var surroundedJacquards = jacquardBusiness.GetSurroundedJacquardsInPattern(tableItemRefJacquard);
						var currentState = colorsInJacquard;
						var collection = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(colorKeysBeforeUpdate, (Phx.Components.Data.Key16 key) => !currentState.Contains(key)));
						if (System.Linq.Enumerable.Any(surroundedJacquards))
						{
							foreach (var tableItemJacquard3 in surroundedJacquards)
							{
								foreach (var key2 in collection)
								{
									if (System.Linq.Enumerable.Contains(tableItemJacquard3.ColorSequence1Items.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef item) => item.ColorKey), key2))
									{
										enoughColorsRemovedJacquards.Add(this.JacquardTable[tableItemJacquard3.Key]);
									}
								}
							}
						}
					}
				}
			}
		}
		if (System.Linq.Enumerable.Any(list2))
		{
			foreach (var jacKey2 in list2)
			{
				if (this.JacquardTable.TryGetValue(jacKey2, out var tableItemRefJacquard3))
				{
					bool flag3 = false;
					Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard? tableItemRefJacquard4 = null;
					var jacquardErrorState2 = CanUpdateJacquard(jacKey2, out var drawingColors2, out var colorsInJacquard2);
					// Colors that leave the sequence.
					Phx.Components.Data.Key16[] array3 = tableItemRefJacquard3.ColorSequence1Items.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef _1) => _1.ColorKey).Except(colorsInJacquard2).ToArray<Phx.Components.Data.Key16>();
					// Colors that enter the sequence. Example: sequence [A, B] with result {A, C}
					// gives B leaving and C entering.
					Phx.Components.Data.Key16[] array4 = colorsInJacquard2.Except(tableItemRefJacquard3.ColorSequence1Items.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef _1) => _1.ColorKey)).ToArray<Phx.Components.Data.Key16>();
					var stateDataBases2 = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(statesToCheck, (Phx.Components.Data.PatternData.State.IStateDataBase stateData) => stateData.UsedInformation.IsTableKeyUsed(Phx.Components.Data.PatternData.Tables.TableKind.Jacquard, jacKey2)));
					bool flag4 = jacquardErrorState2 != JacquardErrorState.MinimumColors;
					bool colorsChanged = array3.Any<Phx.Components.Data.Key16>() || array4.Any<Phx.Components.Data.Key16>();
					bool usedElsewhere = stateDataBases2.Length > 1 || changedColors;
					if (colorsChanged && usedElsewhere)
					{
						newJacquardCreated = true;
						tableItemRefJacquard4 = ((Phx.Components.Data.PatternData.Tables.ITableRefBase<Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard>)this.JacquardTable).CreateItem(this.JacquardTable.GetNextFreeMainKey());
						tableItemRefJacquard4.SetJacquardColorPerKey();
						((Phx.Components.Data.PatternData.Tables.ITableItemRefBase)tableItemRefJacquard3).CopyTo(tableItemRefJacquard4, false);
						// Equal counts are swapped position by position, keeping the sort order.
						// Example: [B] leaving and [C] entering replaces B with C in its slot.
						if (array3.Length == array4.Length)
						{
							foreach (var jacquardColorItemRef in tableItemRefJacquard4.ColorSequence1Items)
							{
								int num = array3.IndexOf(jacquardColorItemRef.ColorKey);
								if (num >= 0)
								{
									jacquardColorItemRef.ColorKey = array4[num];
								}
							}
						}
						else
						{
							// The relief item is captured before any removal, because renumbering
							// changes the index it is looked up by; it is restored after the
							// additions.
							var jacquardColorItemRef2 = System.Linq.Enumerable.FirstOrDefault(tableItemRefJacquard4.ColorSequence1Items, (Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef itemRef) => itemRef.SortIndexSequence1 == tableItemRefJacquard4.IndexOfReliefColor);
							if (flag4 && array3.Any<Phx.Components.Data.Key16>())
							{
								foreach (var k in array3)
								{
									var jacquardColorItemRef3 = tableItemRefJacquard4.ColorSequence1Items.First((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef itemRef) => itemRef.ColorKey.Key == k.Key);
									tableItemRefJacquard4.RemoveJacquardColorItem(jacquardColorItemRef3);
								}
								int num2 = 0;
								foreach (var jacquardColorItemRef4 in tableItemRefJacquard4.ColorSequence1Items.ToArray<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>())
								{
									int num3 = num2;
									num2 = num3 + 1;
									jacquardColorItemRef4.SortIndexSequence1 = num3;
								}
								if (tableItemRefJacquard4.UseSecondColorSequence)
								{
									num2 = 0;
									foreach (var jacquardColorItemRef5 in tableItemRefJacquard4.ColorSequence2Items.ToArray<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>())
									{
										int num3 = num2;
										num2 = num3 + 1;
										jacquardColorItemRef5.SortIndexSequence2 = num3;
									}
								}
							}
							if (array4.Any<Phx.Components.Data.Key16>())
							{
								foreach (var k2 in array4)
								{
									var jacquardColorItemRef6 = tableItemRefJacquard4.CreateJacquardColorItem();
									jacquardColorItemRef6.ColorKey = k2;
									// Each added color takes the current count as its index, so it
									// goes after all existing colors.
									jacquardColorItemRef6.SortIndexSequence1 = tableItemRefJacquard4.ColorSequence1Items.Count<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>();
									if (tableItemRefJacquard4.UseSecondColorSequence)
									{
										jacquardColorItemRef6.SortIndexSequence2 = jacquardColorItemRef6.SortIndexSequence1;
									}
									tableItemRefJacquard4.AddJacquardColorItem(jacquardColorItemRef6);
								}
							}
							tableItemRefJacquard4.UpdateRefliefColor(jacquardColorItemRef2);
						}
						System.Collections.BitArray[] workingArea2;
						if (changedColors)
						{
							workingArea2 = GetCombinedCloudArea(jacKey2);
						}
						else
						{
							jacquardBusiness.GetWorkingAreaFromTableKey(tableItemRefJacquard3.Key, out workingArea2, true, false);
						}
						DrawingJacquardApply.Dump_WorkingArea(workingArea2);
						jacquardBusiness.JacquardArea = workingArea2;
						jacquardBusiness.DrawJacquardToWorkingArea(tableItemRefJacquard4, new System.Nullable<bool>(true));
						colorsInJacquard2 = System.Linq.Enumerable.ToHashSet(tableItemRefJacquard4.ColorSequence1Items.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef itemRef) => itemRef.ColorKey));
						changedJacquards.Add(tableItemRefJacquard4.Key);
						flag3 = true;
					}
					if (flag3 && tableItemRefJacquard4 != null)
					{
						DrawingJacquardApply.CheckAndCombineNewCreatedJacquard(this.State, jacquardBusiness, tableItemRefJacquard4);
						if (!this.JacquardTable.ContainsKey(tableItemRefJacquard4.Key))
						{
							newJacquardCreated = false;
						}
					}
					else
					{
						// In-place path: each drawn main color is applied through
						// UpdateColorToJacquard. A key with sub number 1 updates both its sub-0
						// and sub-1 items; a key with sub number 0 updates only itself.
						foreach (var tableItemRefColor2 in System.Linq.Enumerable.ToList(drawingColors2.Select((Phx.Components.Data.Key16 key) => colorTable[key])))
						{
							jacKey2.GetJacquardMainAndSubNumber(out var mainNr, out _);
							var jackKeyProjected00 = jacKey2.CreateJacquardKey(mainNr, 0);
							var jackKeyProjected01 = jacKey2.CreateJacquardKey(mainNr, 1);
							if (jacKey2.Key == jackKeyProjected01.Key && this.JacquardTable.ContainsKey(jackKeyProjected01))
							{
								var tableItemJacquard4 = this.JacquardTable[jackKeyProjected00];
								var tableItemJacquard5 = this.JacquardTable[jackKeyProjected01];
								DrawingJacquardApply.UpdateColorToJacquard(tableItemRefColor2, tableItemJacquard4, colorsInJacquard2, flag4);
								changedJacquards.Add(jackKeyProjected00);
								DrawingJacquardApply.UpdateColorToJacquard(tableItemRefColor2, tableItemJacquard5, colorsInJacquard2, flag4);
								changedJacquards.Add(jacKey2);
							}
							if (jacKey2.Key == jackKeyProjected00.Key)
							{
								DrawingJacquardApply.UpdateColorToJacquard(tableItemRefColor2, tableItemRefJacquard3, colorsInJacquard2, flag4);
								changedJacquards.Add(jacKey2);
							}
						}
						DrawingJacquardApply.CheckAndCombineChangedJacquard(this.State, this.JacquardTable, jacKey2, changedJacquards, jacquardBusiness);
					}
					// Surrounding jacquards that lack an added color, or still contain a removed
					// color, are collected for the evidence messages.
					if (array3.Any<Phx.Components.Data.Key16>() || array4.Any<Phx.Components.Data.Key16>())
					{
						var surroundedJacquards2 = jacquardBusiness.GetSurroundedJacquardsInPattern(tableItemRefJacquard3);
						if (surroundedJacquards2.Any<Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard>())
						{
							foreach (var tableItemJacquard6 in surroundedJacquards2)
							{
								foreach (var key4 in array4)
								{
									if (!tableItemJacquard6.ColorSequence1Items.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef itemRef) => itemRef.ColorKey).Contains(key4))
									{
										notEnoughColorsAddedJacquards.Add(this.JacquardTable[tableItemJacquard6.Key]);
									}
								}
								foreach (var key5 in array3)
								{
									if (tableItemJacquard6.ColorSequence1Items.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef itemRef) => itemRef.ColorKey).Contains(key5))
									{
										enoughColorsRemovedJacquards.Add(this.JacquardTable[tableItemJacquard6.Key]);
									}
								}
							}
						}
					}
				}
			}
		}
		// A copy is iterated because entries are removed; keys merged away by combining are
		// dropped so the post-update only sees existing items.
		foreach (var jacKey3 in changedJacquards.ToArray<Phx.Components.Data.Key16>())
		{
			if (!this.JacquardTable.ContainsKey(jacKey3))
			{
				changedJacquards.Remove(jacKey3);
			}
		}

		// Finds the first row whose jacquard occurrences contain the item's key and the column of
		// the first matching needle there; it returns Position.Empty when no row holds the key.
		Phx.Components.Data.Position<uint> GetJacquardPosition(Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard jacquardItem)
		{
			var rowData = this.state.Rows.FirstOrDefault((Phx.Components.Data.PatternData.State.IRowData row) => row.GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataJacquardKey>(Phx.Components.Data.PatternData.State.NeedleDataKind.JacquardKey).Occurrences.Select((Phx.Components.Data.JKey16 jacKey) => jacKey.UnFlaggedKey).Contains(jacquardItem.Key));
			var result = Phx.Components.Data.Position<uint>.Empty;
			if (rowData != null)
			{
				int num = rowData.GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataJacquardKey>(Phx.Components.Data.PatternData.State.NeedleDataKind.JacquardKey).GetUnflaggedData().IndexOf(jacquardItem.Key);
				if (num >= 0)
				{
					result = new Phx.Components.Data.Position<uint>(this.state.GetColumnByIndex(num).ColumnId, rowData.RowId);
				}
			}
			return result;
		}

		// One message per collected surrounding jacquard, each with a search over all rows and the
		// jacquard's position.
		var states = new System.Collections.Generic.List<Phx.Components.Infrastructure.EvidenceMessage>();
		var searchQueryBuilder = Phx.Components.Business.DependencyInjectionFactory.GetInstance<Phx.Components.Business.ISearchQueryBuilder>();
		foreach (var tableItemJacquard7 in notEnoughColorsAddedJacquards)
		{
			var searchQuery = searchQueryBuilder.SearchJacquardByIndex(tableItemJacquard7.Key, 0, this.state.NrOfRows);
			var position = GetJacquardPosition(tableItemJacquard7);
			var message = new Phx.Components.Business.Messages.CJA_AddColorToSurroundingJacquard_CorrectSurroundedJacquardMessage(
				singlePatternName, tableItemJacquard7.SortIndex.ToString(), this.state, searchQuery, new System.Nullable<Phx.Components.Data.Position<uint>>(position)
			);
			states.Add(message);
		}
		foreach (var tableItemJacquard8 in enoughColorsRemovedJacquards)
		{
			var searchQuery2 = searchQueryBuilder.SearchJacquardByIndex(tableItemJacquard8.Key, 0, this.state.NrOfRows);
			var position2 = GetJacquardPosition(tableItemJacquard8);
			var message2 = new Phx.Components.Business.Messages.CJA_RemoveColorFromSurroundingJacquard_CorrectSurroundedJacquardMessage(
				singlePatternName, tableItemJacquard8.SortIndex.ToString(), this.state, searchQuery2, new System.Nullable<Phx.Components.Data.Position<uint>>(position2)
			);
			states.Add(message2);
		}
		// The state's evidence messages are replaced as a whole, so earlier ones are dropped even
		// when both sets are empty.
		this.state.EvidenceMessages = states.Select((Phx.Components.Infrastructure.EvidenceMessage msg) => msg.Data).ToArray<Phx.Components.Data.PatternData.IEvidenceMessageData>();
		// The information box appears only if a created item survived combining.
		if (newJacquardCreated)
		{
			Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(Phx.Translation.TranslationManager.Translation["SymbolView_MessageBoxDescription_JacquardCreatedByDrawingWithColor"].ToString(), Phx.Translation.TranslationManager.Translation["SymbolView_MessageBoxTitle_JacquardCreatedByDrawingWithColor"].ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
		}
		// Every collected state is tested for jacquard references missing from the table, tagged
		// with this method's name.
		statesToCheck.ForEach<Phx.Components.Data.PatternData.State.IStateDataBase>(new System.Action<Phx.Components.Data.PatternData.State.IStateDataBase>((Phx.Components.Data.PatternData.State.IStateDataBase stateData) => {
			jacquardBusiness.TestStateForNotExistingJacquardsInTable(stateData, "DrawingWithColorsInJacquardPreCheck");
		}));
	}

	/// <summary>
	/// Runs after drawing with colors. It updates every overdrawn or changed jacquard in the
	/// pattern, refreshes used information, recomputes user-added flags across all relevant states,
	/// removes drawn colors that are still only user-added, and then clears unused jacquards from
	/// the table. Unsupported states return silently.
	/// </summary>
	public void DrawingWithColorsInJacquardPostUpdate(
		System.Collections.Generic.HashSet<Phx.Components.Data.Key16> drawingColors,
		System.Collections.Generic.HashSet<Phx.Components.Data.Key16> overdrawingJacquards2,
		System.Collections.Generic.HashSet<Phx.Components.Data.Key16> changedJacquards)
	{
		if (!this.IsInitialized || !System.Linq.Enumerable.Any(this.FilteredRows))
		{
			return;
		}
		var jacquardBusiness = Phx.Components.Business.DependencyInjectionFactory.GetInstance<Phx.Components.Business.ICreateDesignJacquard>();
		var designState = this.state as Phx.Components.Data.PatternData.State.IDesignStateData;
		if (designState != null)
		{
			jacquardBusiness.Init(designState);
		}
		else
		{
			var patternElementState = this.state as Phx.Components.Data.PatternData.State.IPatternElementStateData;
			if (patternElementState != null)
			{
				jacquardBusiness.Init(patternElementState);
			}
			else
			{
				return;
			}
		}
		// Union drops keys that appear in both sets, so each jacquard is updated once.
		var jacKeys = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Union(overdrawingJacquards2, changedJacquards));
		if (System.Linq.Enumerable.Any(jacKeys))
		{
			foreach (var jacKey in jacKeys)
			{
				jacquardBusiness.UpdateJacquardInPattern(jacKey);
			}
		}
		// Used information is refreshed after the pattern updates, so the flag recomputation below
		// sees the new usage.
		this.state.UpdateUsedInformation();
		var statesToCheck = new System.Collections.Generic.HashSet<Phx.Components.Data.PatternData.State.IStateDataBase>();
		var patternCollection = this.PatternData.PatternCollection;
		if (patternCollection != null)
		{
			var source = patternCollection.Orders.SelectMany((Phx.Components.Data.PatternData.Pattern.IOrderData order) => order.SinglePatterns.Select((Phx.Components.Data.PatternData.Pattern.ISinglePatternData _2) => _2.DesignState));
			var action = new System.Action<Phx.Components.Data.PatternData.State.IDesignStateData>((Phx.Components.Data.PatternData.State.IDesignStateData stateData) => {
				statesToCheck.Add(stateData);
			});
			source.ForEach<Phx.Components.Data.PatternData.State.IDesignStateData>(action);
		}
		var action2 = new System.Action<Phx.Components.Data.PatternData.State.IPatternElementStateData>((Phx.Components.Data.PatternData.State.IPatternElementStateData pe)  => {
			statesToCheck.Add(pe);
		});
		this.PatternData.PatternElementCollection.PatternElements.Select((Phx.Components.Data.PatternData.KnittingElements.IPatternElementData pe) => pe.StateData).ForEach<Phx.Components.Data.PatternData.State.IPatternElementStateData>(action2);
		// Unlike the pre-check, color-arrangement states and overview views are included here.
		var action3 = new System.Action<Phx.Components.Data.PatternData.State.IColorArrangementStateData>((Phx.Components.Data.PatternData.State.IColorArrangementStateData ca) => {
			statesToCheck.Add(ca);
		});
		this.PatternData.ColorArrangementCollection.ColorArrangements.Select((Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData ca) => ca.StateData).ForEach<Phx.Components.Data.PatternData.State.IColorArrangementStateData>(action3);
		var array = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OfType<Phx.Components.UI.IDocumentWindowStateDataViewModelBase>(Phx.Components.Business.DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetAllViews()));
		var action4 = new System.Action<Phx.Components.UI.IDocumentWindowStateDataViewModelBase>((Phx.Components.UI.IDocumentWindowStateDataViewModelBase view) => {
			statesToCheck.Add(view.StateData);
		});
		array.Where((Phx.Components.UI.IDocumentWindowStateDataViewModelBase view) => {
			Phx.Components.Data.PatternData.State.IStateDataBase? stateData = view.StateData;
			if (stateData == null)
			{
				return false;
			}
			return stateData.StateKind == Phx.Components.Data.PatternData.State.StateKind.PatternView;
		}).ForEach<Phx.Components.UI.IDocumentWindowStateDataViewModelBase>(action4);
		var action5 = new System.Action<Phx.Components.Data.PatternData.State.IStateDataBase>((Phx.Components.Data.PatternData.State.IStateDataBase stateData) => {
			statesToCheck.Add(stateData);
		});
		array.Where((Phx.Components.UI.IDocumentWindowStateDataViewModelBase view) => {
			Phx.Components.Data.PatternData.State.IStateDataBase? stateData = view.StateData;
			if (stateData == null)
			{
				return false;
			}
			return stateData.StateKind == Phx.Components.Data.PatternData.State.StateKind.OverviewView;
		}).Select((Phx.Components.UI.IDocumentWindowStateDataViewModelBase view) => view.StateData).ForEach<Phx.Components.Data.PatternData.State.IStateDataBase>(action5);
		foreach (var jacKey2 in System.Linq.Enumerable.ToHashSet(System.Linq.Enumerable.Union(overdrawingJacquards2, changedJacquards)))
		{
			Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard tableItemRefJacquard;
			// Keys no longer in the table are skipped.
			if (this.JacquardTable.TryGetValue(jacKey2, out tableItemRefJacquard))
			{
				jacquardBusiness.UpdateUserAddedInfoOfJacquardColors(tableItemRefJacquard, statesToCheck.ToArray<Phx.Components.Data.PatternData.State.IStateDataBase>());
				// Drawing colors are compared by full key here, not by main number; a match is
				// removed only while it is still flagged as user-added after the recomputation.
				using (var enumerator = drawingColors.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						var color = enumerator.Current;
						var jacquardColorItemRef = System.Linq.Enumerable.FirstOrDefault(tableItemRefJacquard.ColorSequence1Items, (Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef itemRef) => itemRef.ColorKey.Key == color.Key);
						if (jacquardColorItemRef != null && jacquardColorItemRef.IsColorAddedByUser)
						{
							tableItemRefJacquard.RemoveJacquardColorItem(jacquardColorItemRef);
						}
					}
				}
			}
		}
		// Unused jacquards are removed last, after every color edit above.
		jacquardBusiness.RemoveNotUsedJacuardsFromTable();
	}

	private static void Dump_WorkingArea(System.Collections.BitArray[] area)
	{
		if (area != null)
		{
			var stringBuilder = new System.Text.StringBuilder("JACQUARD AREA\n");
			for (int i = area.Length - 1; i >= 0; i--)
			{
				stringBuilder.Append($"{i,3}: ");
				for (int j = 0; j < area[i].Length - 1; j++)
				{
					stringBuilder.Append(area[i][j] ? "J" : ".");
				}
				stringBuilder.AppendLine();
			}
		}
	}

	public Phx.Components.Data.PatternData.State.IRowData[]? FilteredRows { get; set; }

	/// <summary>
	/// Only FilteredRows is checked; assigning it directly leaves State, PatternData and
	/// JacquardTable as they were.
	/// </summary>
	public bool IsInitialized
	{
		get
		{
			return this.FilteredRows != null;
		}
	}

	/// <summary>
	/// Item waiting for the config dialog; it is set by module drawing and cleared by the next
	/// state change.
	/// </summary>
	public Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard? OpenJacquardDialogWithParam { get; set; }

	public Phx.Components.Data.PatternData.PatternProject.IPatternProjectData PatternData { get; set; }

	public Phx.Components.Data.PatternData.State.IStateDataBase? State
	{
		get
		{
			return this.state;
		}
		set
		{
			// Assigning the same state is ignored, so the handler is never attached twice through
			// this setter.
			if (this.state != value)
			{
				if (this.state != null)
				{
					this.state.Changed -= new System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage>>(this.OnStateDataChanged);
				}
				this.state = value;
				if (this.state != null)
				{
					this.state.Changed += new System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage>>(this.OnStateDataChanged);
				}
			}
		}
	}

	public Phx.Components.Data.PatternData.Tables.ITableRefJacquard JacquardTable { get; set; }

	/// <summary>
	/// Any change of the state consumes the waiting item. The dialog opens only for design states
	/// and pattern views; in other kinds the item is dropped without a dialog.
	/// </summary>
	private void OnStateDataChanged(object? sender, System.EventArgs<Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage> e)
	{
		if (this.OpenJacquardDialogWithParam != null)
		{
			Phx.Components.UI.Dialogs.Common.JacquardConfig.IJacquardConfigDialog? jacquardConfigDialog = null;
			var jacquardDialogService = Phx.Components.Business.DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>().DialogContainerService.JacquardDialogService;
			if (this.State.StateKind == Phx.Components.Data.PatternData.State.StateKind.DesignState || this.State.StateKind == Phx.Components.Data.PatternData.State.StateKind.PatternView)
			{
				jacquardConfigDialog = jacquardDialogService.OpenDialog();
			}
			Phx.Components.UI.Dialogs.Common.JacquardConfig.IJacquardConfigDialog? jacquardConfigDialog2 = jacquardConfigDialog;
			var tableItemRefJacquard = this.OpenJacquardDialogWithParam;
			var itemRefJacquardProperties = new Phx.Components.Data.PatternData.Tables.TableItemRefJacquardProperties[]
			{
				Phx.Components.Data.PatternData.Tables.TableItemRefJacquardProperties.JacquardKnittingElement
			};
			if (jacquardConfigDialog2 != null)
			{
				// The dialog receives the item together with a property list that holds only
				// JacquardKnittingElement.
				jacquardConfigDialog2.InitParameter(tableItemRefJacquard, itemRefJacquardProperties);
			}
			this.OpenJacquardDialogWithParam = null;
		}
	}

	/// <summary>
	/// Collects the unflagged key of every jacquard occurrence in the rows; Empty is removed so
	/// needles without a jacquard do not count.
	/// </summary>
	internal static System.Collections.Generic.HashSet<Phx.Components.Data.Key16> GetJacquards(Phx.Components.Data.PatternData.State.IRowData[] rows)
	{
		var jacKeys = new System.Collections.Generic.HashSet<Phx.Components.Data.Key16>();
		rows.Select((Phx.Components.Data.PatternData.State.IRowData row) => {
			return row.GetOrDefault<Phx.Components.Data.PatternData.State.INeedleDataJacquardKey>(Phx.Components.Data.PatternData.State.NeedleDataKind.JacquardKey);
		}).ForEach<Phx.Components.Data.PatternData.State.INeedleDataJacquardKey>((Phx.Components.Data.PatternData.State.INeedleDataJacquardKey ndJacquard) => {
			ndJacquard.Occurrences.ForEach<Phx.Components.Data.JKey16>((Phx.Components.Data.JKey16 _jacKey) => {
				jacKeys.Add(_jacKey.UnFlaggedKey);
			});
		});
		jacKeys.Remove(Phx.Components.Data.Key16.Empty);
		return jacKeys;
	}

	/// <summary>
	/// Runs only for design or pattern-element states with at least one key; the keys are ordered
	/// by numeric value before the check.
	/// </summary>
	internal static void UpdateJacquards(Phx.Components.Data.PatternData.State.IStateDataBase stateData, System.Collections.Generic.HashSet<Phx.Components.Data.Key16> jacKeys, Phx.Components.Business.ICreateDesignJacquard jacquardBusiness)
	{
		bool flag = stateData is Phx.Components.Data.PatternData.State.IDesignStateData || stateData is Phx.Components.Data.PatternData.State.IPatternElementStateData;
		if (System.Linq.Enumerable.Any(jacKeys) && flag)
		{
			var checkIfJacInTable = System.Linq.Enumerable.ToHashSet(System.Linq.Enumerable.OrderBy(jacKeys, (Phx.Components.Data.Key16 key) => {
				return key.Key;
			}));
			jacquardBusiness.CheckAndUpdateJacquards(checkIfJacInTable, true);
		}
	}

	/// <summary>
	/// Removes sequence 1 items whose color is not in the given set, renumbers both sequences from
	/// 0, and moves an existing relief color to the last index. Example: [A, B, C] with set {A, C}
	/// gives A as 0, C as 1 and relief 1.
	/// </summary>
	private static void RemoveUnusedJacquardColors(Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard tableItemJacquard, System.Collections.Generic.HashSet<Phx.Components.Data.Key16> colorsInJacquard)
	{
		var array = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Except(tableItemJacquard.ColorSequence1Items.Select((Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef itemRef) => itemRef.ColorKey), colorsInJacquard));
		foreach (var jacquardColorItemRef in tableItemJacquard.ColorSequence1Items.ToArray<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>())
		{
			if (System.Linq.Enumerable.Contains(array, jacquardColorItemRef.ColorKey))
			{
				tableItemJacquard.RemoveJacquardColorItem(jacquardColorItemRef);
			}
		}
		int num = 0;
		foreach (var jacquardColorItemRef2 in tableItemJacquard.ColorSequence1Items.ToArray<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>())
		{
			int num2 = num;
			num = num2 + 1;
			jacquardColorItemRef2.SortIndexSequence1 = num2;
		}
		if (tableItemJacquard.UseSecondColorSequence)
		{
			num = 0;
			foreach (var jacquardColorItemRef3 in tableItemJacquard.ColorSequence2Items.ToArray<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>())
			{
				int num3 = num;
				num = num3 + 1;
				jacquardColorItemRef3.SortIndexSequence2 = num3;
			}
		}
		if (tableItemJacquard.IndexOfReliefColor >= 0)
		{
			tableItemJacquard.IndexOfReliefColor = tableItemJacquard.ColorSequence1Items.Count<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>() - 1;
		}
	}

	/// <summary>
	/// Combines a new item with an identical one only when exactly one other item has the same
	/// attributes and that item is used in this state alone. Example: one twin used only here gives
	/// a combine of [twin, new]; two twins, or a twin used elsewhere, leave things unchanged.
	/// </summary>
	private static void CheckAndCombineNewCreatedJacquard(Phx.Components.Data.PatternData.State.IStateDataBase stateData, Phx.Components.Business.ICreateDesignJacquard jacquardBusiness, Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard newjacItem)
	{
		var list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.ToArray(jacquardBusiness.FindTableItemsWithSameAttributes(newjacItem, null)));
		list.Remove(newjacItem);
		Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard? tableItemRefJacquard;
		if (list.Count != 1)
		{
			tableItemRefJacquard = null;
		}
		else
		{
			tableItemRefJacquard = list[0];
		}
		var tableItemJacquard = tableItemRefJacquard;
		if (tableItemJacquard != null)
		{
			var stateDataBases = System.Linq.Enumerable.ToArray(jacquardBusiness.GetStatesWithJacquardInNeedleArea(tableItemJacquard.Key));
			if (stateDataBases.Length == 1 && System.Linq.Enumerable.FirstOrDefault(stateDataBases) == stateData)
			{
				var list2 = new System.Collections.Generic.List<Phx.Components.Data.Key16>
				{
					Capacity = 0
				};
				list2.AddRange(System.Linq.Enumerable.Select(list, (Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard jacquard) => {
					return jacquard.Key;
				}));
				list2.Add(newjacItem.Key);
				jacquardBusiness.CombineJacquards(list2, true, new Phx.Components.Data.PatternData.State.IStateDataBase[]
				{
					stateData
				});
			}
		}
	}

	/// <summary>
	/// Works only when the checked jacquard is used in exactly this state; with no states at all,
	/// FirstOrDefault gives null, which differs from stateData, so it returns too. Candidates with
	/// the same attributes exclude every key already in changedJacquards, and a single remaining
	/// candidate used only here is combined, with the checked key listed first.
	/// </summary>
	private static void CheckAndCombineChangedJacquard(Phx.Components.Data.PatternData.State.IStateDataBase stateData, Phx.Components.Data.PatternData.Tables.ITableRefJacquard jacquardTable, Phx.Components.Data.Key16 checkJacquard, System.Collections.Generic.HashSet<Phx.Components.Data.Key16> changedJacquards, Phx.Components.Business.ICreateDesignJacquard jacquardBusiness)
	{
		var tableItemJacquard = jacquardTable[checkJacquard];
		var stateDataBases = System.Linq.Enumerable.ToArray(jacquardBusiness.GetStatesWithJacquardInNeedleArea(checkJacquard));
		if (stateDataBases.Length > 1 || System.Linq.Enumerable.FirstOrDefault(stateDataBases) != stateData)
		{
			return;
		}
		var source = jacquardBusiness.FindTableItemsWithSameAttributes(tableItemJacquard, null);
		var otherIdenticaljacquardItems = System.Linq.Enumerable.ToList(System.Linq.Enumerable.ToArray(source));
		changedJacquards.ForEach(delegate (Phx.Components.Data.Key16 key)
		{
			Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard? tableItemRefJacquard;
			if (jacquardTable.TryGetValue(key, out tableItemRefJacquard))
			{
				otherIdenticaljacquardItems.Remove(tableItemRefJacquard);
			}
		});
		Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard? tableItemRefJacquard22;
		if (otherIdenticaljacquardItems.Count != 1)
		{
			tableItemRefJacquard22 = null;
		}
		else
		{
			tableItemRefJacquard22 = otherIdenticaljacquardItems[0];
		}
		var tableItemJacquard2 = tableItemRefJacquard22;
		if (tableItemJacquard2 != null)
		{
			var stateDataBases2 = System.Linq.Enumerable.ToArray(jacquardBusiness.GetStatesWithJacquardInNeedleArea(tableItemJacquard2.Key));
			if (stateDataBases2.Length == 1 && System.Linq.Enumerable.FirstOrDefault(stateDataBases2) == stateData)
			{
				var list = new System.Collections.Generic.List<Phx.Components.Data.Key16>
				{
					checkJacquard
				};
				list.AddRange(System.Linq.Enumerable.Select(otherIdenticaljacquardItems, (Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard jacquard) => {
					return jacquard.Key;
				}));
				jacquardBusiness.CombineJacquards(list, true, new Phx.Components.Data.PatternData.State.IStateDataBase[]
				{
					stateData
				});
			}
		}
	}

	/// <summary>
	/// Fits addColor into the item. Example: sequence [A, B], resulting {A, C} and addColor C leave
	/// [A] to keep, so B is the single removed color and its slot is recolored to C. With a
	/// different number of removed colors, they are removed (when allowed) and renumbered, addColor
	/// is appended at the end, and the relief item captured beforehand is restored.
	/// </summary>
	private static void UpdateColorToJacquard(Phx.Components.Data.PatternData.Tables.ITableItemRefColor addColor, Phx.Components.Data.PatternData.Tables.ITableItemRefJacquard newJacDataItem, System.Collections.Generic.HashSet<Phx.Components.Data.Key16> colorsInJacquard, bool removeColorsFromJacquard = true)
	{
		var list = System.Linq.Enumerable.ToList(newJacDataItem.ColorSequence1Items);
		var list2 = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(list, (Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef itemRef) => itemRef.ColorKey));
		var list3 = System.Linq.Enumerable.ToList(colorsInJacquard);
		list3.Remove(addColor.Key);
		var removedColors = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Except(list2, list3));
		int num = -1;
		// With exactly one removed color, the index is never -1, because removed colors come from
		// list2 itself.
		if (removedColors.Count == 1)
		{
			num = list2.IndexOf(removedColors[0]);
		}
		if (removedColors.Count == 1)
		{
			list[num].ColorKey = addColor.Key;
			return;
		}
		var jacquardColorItemRef = System.Linq.Enumerable.FirstOrDefault(newJacDataItem.ColorSequence1Items, (Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef itemRef) => {
			return itemRef.SortIndexSequence1 == newJacDataItem.IndexOfReliefColor;
		});
		if (removeColorsFromJacquard && System.Linq.Enumerable.Any(removedColors))
		{
			System.Linq.Enumerable.Where(list, (Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef itemRef) => {
				return removedColors.Contains(itemRef.ColorKey);
			}).ForEach(delegate (Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef itemRef)
			{
				newJacDataItem.RemoveJacquardColorItem(itemRef);
			});
			int num2 = 0;
			foreach (var jacquardColorItemRef2 in newJacDataItem.ColorSequence1Items.ToArray<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>())
			{
				int num3 = num2;
				num2 = num3 + 1;
				jacquardColorItemRef2.SortIndexSequence1 = num3;
			}
			if (newJacDataItem.UseSecondColorSequence)
			{
				num2 = 0;
				foreach (var jacquardColorItemRef3 in newJacDataItem.ColorSequence2Items.ToArray<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>())
				{
					int num3 = num2;
					num2 = num3 + 1;
					jacquardColorItemRef3.SortIndexSequence2 = num3;
				}
			}
		}
		// Example with nothing removed: [A, B] with resulting {A, B, C} and addColor C gives C
		// appended at index 2.
		var jacquardColorItemRef4 = newJacDataItem.CreateJacquardColorItem();
		jacquardColorItemRef4.ColorKey = addColor.Key;
		jacquardColorItemRef4.SortIndexSequence1 = newJacDataItem.ColorSequence1Items.Count<Phx.Components.Data.PatternData.Tables.IJacquardColorItemRef>();
		if (newJacDataItem.UseSecondColorSequence)
		{
			jacquardColorItemRef4.SortIndexSequence2 = jacquardColorItemRef4.SortIndexSequence1;
		}
		newJacDataItem.AddJacquardColorItem(jacquardColorItemRef4);
		newJacDataItem.UpdateRefliefColor(jacquardColorItemRef);
	}
}
