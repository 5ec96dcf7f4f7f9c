/*
 * Holds the row and column state of one knitting element, together with the regions that group its
 * rows. A row belongs to a region when its RegionOrSinglePatternKey matches the region's Key, so
 * region membership is found by scanning rows for that key rather than through any stored list.
 * Region edits (copy, add, remove, move) and row insert and remove change the rows list, renumber
 * rows, refresh region SortIndex values through UpdateRegionSortIndexes, mark the state modified
 * and raise flags on ChangeReport. While a transaction is open, each edit records a task item
 * whose Parameters are later read by position in HandleUndoOperation and HandleRedoOperation, so
 * the order in which values are added must match the order in which they are read back. Save and
 * Load write and read the regions next to the base state data in a YElement tree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Phx.Components.Data.PatternData.KnittingElements;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.Collections;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Native;
using Phx.Extensions;
namespace Phx.Components.Data.PatternData.State;

[DebuggerDisplay("ModuleStateData: {this.Module?.MetaData.Name} IsInEditMode={this.Module?.IsInEditMode}")]
internal class ModuleStateData : StateDataBase, IModuleStateData
{
	/// <summary>
	/// Region keys handed out by GetUniqueRegionKey or registered by AddUniqueRegionKey, always
	/// read and written under a lock on this set. GetNextFreeRegionKey does not consult it and
	/// checks the regions list instead.
	/// </summary>
	private readonly HashSet<ushort> uniqueKeys = new HashSet<ushort>();

	/// <summary>
	/// Regions in display order. SortIndex counts from the end of this list, so the last region
	/// gets 1 (see UpdateRegionSortIndexes).
	/// </summary>
	private readonly List<ModuleRegionData> regions = new List<ModuleRegionData>();

	public override StateKind StateKind => StateKind.KnittingElement;

	internal override PatternProjectData PatternProject => Module.PatternProject;

	/// <summary>
	/// Scans every row on each read and counts those flagged IsTechnicalRow; nothing is cached.
	/// </summary>
	public int NrOfTechnicalRows
	{
		get
		{
			int count = 0;
			foreach (RowData row in rows)
			{
				if (row.IsTechnicalRow)
				{
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Scans every row on each read and counts those flagged IsDesignRow.
	/// </summary>
	public int NrOfDesignRows
	{
		get
		{
			int count = 0;
			foreach (RowData row in rows)
			{
				if (row.IsDesignRow)
				{
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Builds a new list on each read, so the caller gets a snapshot that does not follow later row
	/// edits.
	/// </summary>
	public IReadOnlyList<IRowData> TechnicalRows
	{
		get
		{
			List<IRowData> list = new List<IRowData>();
			foreach (RowData rows_t in rows)
			{
				if (rows_t.IsTechnicalRow)
				{
					list.Add(rows_t);
				}
			}
			return list;
		}
	}

	/// <summary>
	/// Same snapshot behaviour as TechnicalRows, filtered on IsDesignRow.
	/// </summary>
	public IReadOnlyList<IRowData> DesignRows
	{
		get
		{
			List<IRowData> list = new List<IRowData>();
			foreach (RowData rows_t in rows)
			{
				if (rows_t.IsDesignRow)
				{
					list.Add(rows_t);
				}
			}
			return list;
		}
	}

	/// <summary>
	/// When Module is null, the null-conditional comparison yields false.
	/// </summary>
	public override bool IsStateKw => Module?.MetaData.FabricType == FabricType.Kw;

	/// <summary>
	/// Presenter is not set here. Members that go through Module, such as PatternProject and the
	/// Find methods, dereference it and need Presenter assigned first.
	/// </summary>
	public ModuleStateData()
	{
		colorsAndSettingsForRasterViews = new ColorsAndSettingsForRasterViewsData(this);
	}

	/// <summary>
	/// Appends copies of the source region's rows from FirstRow to LastRow through AddRow, tags
	/// them with the new region's key, appends the region and renumbers rows from its first row.
	/// Returns null when the source has no first or last row. The undo item is created before the
	/// rows are added but handed to the transaction only afterwards, with the region appended as
	/// its second parameter, which redo of Added/Regions reads back.
	/// </summary>
	public IModuleRegionData CopyRegion(IModuleRegionData sourceRegion)
	{
		IRowData firstRow = sourceRegion.FirstRow;
		IRowData lastRow = sourceRegion.LastRow;
		if (firstRow != null && lastRow != null)
		{
			int rowIndex = firstRow.RowIndex;
			int rowIndex2 = lastRow.RowIndex;
			// A transaction is recorded only when one exists and is open; with no transaction
			// manager the copy still happens, without undo data.
			ITransactionTask current = TransactionManagerAccess.Instance?.Current;
			ITaskItemDataObject iTaskItemDataObject = null;
			if (current != null && current.IsOpened)
			{
				iTaskItemDataObject = current.CreateDataObjectElement(this);
				iTaskItemDataObject.Type = TransactionModification.Added;
				iTaskItemDataObject.Reference = this;
				iTaskItemDataObject.Parameters.Add(TransactionChangedTopic.Regions);
			}
			ModuleRegionData moduleRegionData = CreateRegion();
			for (int i = rowIndex; i <= rowIndex2; i++)
			{
				RowData rowByIndex = GetRowByIndex(i);
				IRowData iRowData = AddRow(rowByIndex);
				iRowData.RegionOrSinglePatternKey = moduleRegionData.Key;
			}
			if (current != null && current.IsOpened && iTaskItemDataObject != null)
			{
				iTaskItemDataObject.Parameters.Add(moduleRegionData);
				current.Add(iTaskItemDataObject);
			}
			// This provisional SortIndex is overwritten right away by UpdateRegionSortIndexes.
			moduleRegionData.SortIndex = regions.Count;
			regions.Add(moduleRegionData);
			UpdateRegionSortIndexes();
			// Falls back to renumbering from row 0 when the new region has no first row.
			RenumberRows(moduleRegionData.FirstRow?.RowIndex ?? 0);
			SetModified();
			if (ChangeReport != null)
			{
				ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionAdded;
			}
			return moduleRegionData;
		}
		return null;
	}

	/// <summary>
	/// Copies the first region whose RegionKind equals regionKind and returns null when no region
	/// has that kind.
	/// </summary>
	public IModuleRegionData CopyRegion(ModuleRegionKind regionKind)
	{
		IModuleRegionData moduleRegionData = Regions.FirstOrDefault((ModuleRegionData reg) => reg.RegionKind == regionKind);
		if (moduleRegionData == null)
		{
			return null;
		}
		return CopyRegion(moduleRegionData);
	}

	/// <summary>
	/// Matches on the raw ushort Key value and returns false when no region carries it.
	/// </summary>
	public bool RemoveRegion(Key16 regionKey)
	{
		IModuleRegionData moduleRegionData = Regions.FirstOrDefault((ModuleRegionData reg) => reg.Key.Key == regionKey.Key);
		if (moduleRegionData == null)
		{
			return false;
		}
		return RemoveRegion(moduleRegionData);
	}

	/// <summary>
	/// Removes the span of rows from FirstRow to LastRow, which assumes the region's rows are
	/// contiguous. The count is LastRow.RowIndex - FirstRow.RowIndex + 1; for example rows 3 to 5
	/// give 3. A region with no first or last row skips row removal, and only the sort indexes are
	/// refreshed.
	/// </summary>
	public bool RemoveRegion(IModuleRegionData region)
	{
		IRowData firstRow = region.FirstRow;
		IRowData lastRow = region.LastRow;
		if (firstRow != null && lastRow != null)
		{
			int rowIndex = firstRow.RowIndex;
			int rowCount = lastRow.RowIndex - rowIndex + 1;
			RemoveRows(rowIndex, rowCount);
		}
		UpdateRegionSortIndexes();
		return true;
	}

	public override BitmapSource CreateThumbnail(Dimension<int> thumbnailDimension)
	{
		using IRasterImageThumbnail rasterImageThumbnail = DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>();
		// The filter decides which rows and which region kind the thumbnail renders; it is
		// configured below and then paired with this state.
		IKnittingElementStateFilter instance = DependencyInjectionFactory.GetInstance<IKnittingElementStateFilter>();
		// The preview prefers the region kind that has the default enum value, then the kind of
		// the first region (the other version's CustomerModule next has no kind here). With no
		// regions the default kind is passed.
		ModuleRegionKind regionKind = default(ModuleRegionKind);
		if (Regions.Count > 0 && Regions.All((ModuleRegionData region) => region.RegionKind != regionKind))
		{
			// regionKind = ModuleRegionKind.CustomerModule; (other version: ModuleRegionKind holds no CustomerModule)
			if (Regions.All((ModuleRegionData region) => region.RegionKind != regionKind))
			{
				regionKind = Regions.First().RegionKind;
			}
		}
		switch (Module.ModuleType)
		{
		// other version: case ModuleTypes.KE: (no such kind here)
		// other version: case ModuleTypes.ShortRowingModule: (no such kind here)
			// A module with connections and exactly one design row is previewed from its design
			// rows; otherwise these types show technical rows only.
			// if (Module.MetaData.HasConnections && NrOfDesignRows == 1)
			// {
				// instance.Init(this, tryShowTechnicalRows: false, tryShowDesignRows: true, regionKind);
			// }
			// else
			// {
				// instance.Init(this, tryShowTechnicalRows: true, tryShowDesignRows: false, regionKind);
			// }
			// break;
		// other version: case ModuleTypes.KittHeel: (no such kind here)
			// instance.Init(this, tryShowTechnicalRows: true, tryShowDesignRows: true, regionKind);
			// break;
		// other version: case ModuleTypes.CylinderIntarsiaKnitting: (no such kind here)
		// other version: case ModuleTypes.KR: (no such kind here)
			// instance.Init(this, tryShowTechnicalRows: true, tryShowDesignRows: false, regionKind);
			// break;
		default:
			// Both design and technical rows are made visible, limited to the single region kind
			// chosen above.
			instance.Init(this, isDesignRowsVisible: true, isTechnicRowsVisible: true, new[] { regionKind });
			break;
		}
		rasterImageThumbnail.SetStateAndFilter(this, instance);
		// The bitmap is rendered at the requested width and height from the state and filter set
		// just before.
		return rasterImageThumbnail.CreateThumbnail(thumbnailDimension.Width, thumbnailDimension.Height);
	}

	public override void UpdateTransactionClient()
	{
		// The module thumbnail is refreshed before the base class handles the transaction client
		// update.
		Module.UpdateThumbnail();
		base.UpdateTransactionClient();
	}

	/// <summary>
	/// The target must be a ModuleStateData, otherwise the cast throws InvalidCastException. With
	/// withRows, the target's regions and unique keys are replaced by copies built through the
	/// target's own CreateRegion, so each copy belongs to the target, and each copied key is
	/// registered in the target's key set. Without rows, the target's regions are left as they
	/// were.
	/// </summary>
	public override void CopyContent(IStateDataBase targetState, bool withRows)
	{
		ModuleStateData moduleStateData = (ModuleStateData)targetState;
		base.CopyContent(moduleStateData, withRows);
		if (withRows)
		{
			moduleStateData.regions.Clear();
			moduleStateData.uniqueKeys.Clear();
			foreach (ModuleRegionData region in regions)
			{
				ModuleRegionData moduleRegionData = moduleStateData.CreateRegion();
				region.CopyTo(moduleRegionData);
				moduleStateData.regions.Add(moduleRegionData);
				moduleStateData.AddUniqueRegionKey(moduleRegionData.Key);
			}
		}
	}

	/// <summary>
	/// Direct cast: throws when Presenter holds another type. The Presenter property below uses as
	/// and yields null instead.
	/// </summary>
	IModuleData IModuleStateData.Module => (IModuleData)base.Presenter;

	internal ModuleData Module => (ModuleData)base.Presenter;

	/// <summary>
	/// Hides the base Presenter with a ModuleData-typed view. The setter stores the value in the
	/// base property that Module and the interface member read.
	/// </summary>
	internal ModuleData Presenter
	{
		get
		{
			return base.Presenter as ModuleData;
		}
		set
		{
			base.Presenter = value;
		}
	}

	/// <summary>
	/// Returns null when the pattern project has no PatternCollection. Like the other Find methods
	/// it needs Module, and so Presenter, to be set.
	/// </summary>
	public override IMachineData FindMachineData()
	{
		return PatternProject.PatternCollection?.MachineData;
	}

	public override IConfigurationData FindConfigurationData()
	{
		return PatternProject.PatternCollection?.PatternConfiguration;
	}

	public override IModuleCollection FindModulesDataPresenter()
	{
		return PatternProject.ModuleCollection;
	}

	public override IColorArrangementCollection FindColorArrangementDataPresenter()
	{
		return PatternProject.ColorArrangementCollection;
	}

	public override IModuleArrangementCollection FindModuleArrangementDataPresenter()
	{
		return PatternProject.ModuleArrangementCollection;
	}

	/// <summary>
	/// Creates a region bound to this state without assigning a key or adding it to the regions
	/// list; callers do both.
	/// </summary>
	public ModuleRegionData CreateRegion()
	{
		return new ModuleRegionData(this);
	}

	/// <summary>
	/// Exposes the live list read-only, so later region changes show through to holders of this
	/// reference.
	/// </summary>
	IReadOnlyList<IModuleRegionData> IModuleStateData.Regions => regions;

	public IReadOnlyList<ModuleRegionData> Regions => regions;

	/// <summary>
	/// Reads the key of the row at rowIndex and returns the first region with the same key, or null
	/// when the key matches none.
	/// </summary>
	public IModuleRegionData GetRegionByRowIndex(int rowIndex)
	{
		ushort key = GetRowByIndex(rowIndex).RegionOrSinglePatternKey.Key;
		foreach (ModuleRegionData region in regions)
		{
			if (region.Key.Key == key)
			{
				return region;
			}
		}
		return null;
	}

	/// <summary>
	/// Deferred: rows are scanned only when the sequence is enumerated, so callers that need a
	/// fixed set call ToArray, as GetWidthOfRegion does.
	/// </summary>
	public IEnumerable<IRowData> GetRowsOfRegion(IModuleRegionData region)
	{
		ushort theRegionKey = region.Key.Key;
		foreach (RowData row in rows)
		{
			if (row.RegionOrSinglePatternKey.Key == theRegionKey)
			{
				yield return row;
			}
		}
	}

	int IModuleStateData.IndexOfRegion(IModuleRegionData region)
	{
		return IndexOfRegion((ModuleRegionData)region);
	}

	/// <summary>
	/// Returns -1 when the region is not in the list.
	/// </summary>
	internal int IndexOfRegion(ModuleRegionData region)
	{
		return regions.IndexOf(region);
	}

	/// <summary>
	/// The new region gets the smallest key from 1 upward that no existing region uses. The rows
	/// from startRowId to endRowId are tagged only when the state has any rows. The undo item holds
	/// the topic and then the region object; undo of Added/Regions removes the last region in the
	/// list, which is where AddRegionToCollection appends this one.
	/// </summary>
	public IModuleRegionData AddRegion(uint startRowId, uint endRowId)
	{
		ModuleRegionData region = CreateRegion();
		region.Key = GetNextFreeRegionKey();
		// Provisional value; AddRegionToCollection recomputes every SortIndex.
		region.SortIndex = regions.Count + 1;
		ITransactionTask current = TransactionManagerAccess.Instance?.Current;
		if (current != null && current.IsOpened)
		{
			ITaskItemDataObject iTaskItemDataObject = current.CreateDataObjectElement(this);
			iTaskItemDataObject.Type = TransactionModification.Added;
			iTaskItemDataObject.Reference = this;
			iTaskItemDataObject.Parameters.Add(TransactionChangedTopic.Regions);
			iTaskItemDataObject.Parameters.Add(region);
			current.Add(iTaskItemDataObject);
		}
		if (rows.Any())
		{
			// Rows are selected by row id, not index, and each gets the new region's key.
			GetRowRange(startRowId, endRowId).ForEach(delegate(IRowData range)
			{
				range.RegionOrSinglePatternKey = region.Key;
			});
		}
		AddRegionToCollection(region);
		return region;
	}

	/// <summary>
	/// Same flow as the id-range overload, but tags exactly the rows passed. The rows.Any check
	/// looks at the state's rows, not at regionRows.
	/// </summary>
	public IModuleRegionData AddRegion(IRowData[] regionRows)
	{
		ModuleRegionData region = CreateRegion();
		region.Key = GetNextFreeRegionKey();
		region.SortIndex = regions.Count + 1;
		ITransactionTask current = TransactionManagerAccess.Instance?.Current;
		if (current != null && current.IsOpened)
		{
			ITaskItemDataObject iTaskItemDataObject = current.CreateDataObjectElement(this);
			iTaskItemDataObject.Type = TransactionModification.Added;
			iTaskItemDataObject.Reference = this;
			iTaskItemDataObject.Parameters.Add(TransactionChangedTopic.Regions);
			iTaskItemDataObject.Parameters.Add(region);
			current.Add(iTaskItemDataObject);
		}
		if (rows.Any())
		{
			regionRows.ForEach(delegate(IRowData row)
			{
				row.RegionOrSinglePatternKey = region.Key;
			});
		}
		AddRegionToCollection(region);
		return region;
	}

	/// <summary>
	/// Returns 0 for a region with no rows; otherwise the width comes from the highest used needle
	/// index across its rows.
	/// </summary>
	public int GetWidthOfRegion(IModuleRegionData region)
	{
		IRowData[] regionRows = GetRowsOfRegion(region).ToArray();
		if (regionRows.Length == 0)
		{
			return 0;
		}
		return GetWidthOfRegionRows(regionRows);
	}

	void IModuleStateData.MoveRegion(IModuleRegionData region, int newSortIndex)
	{
		MoveRegion((ModuleRegionData)region, newSortIndex);
	}

	/// <summary>
	/// Moves the region's block of rows so that the region lands at newSortIndex. Moving down
	/// inserts the block after the last row of the region now at newSortIndex; moving up inserts it
	/// before that region's first row. Example: regions [A,B,C], moving A from 0 to 2 anchors on
	/// C's last row, so A's rows end up after C and the list becomes [B,C,A]. Does nothing when the
	/// index is unchanged.
	/// </summary>
	internal void MoveRegion(ModuleRegionData region, int newSortIndex)
	{
		int oldIndex = regions.IndexOf(region);
		uint anchorRowId;
		bool insertAfterAnchor = false;
		if (newSortIndex > oldIndex)
		{
			// The anchor is kept as a RowId rather than an index, because indices shift once the
			// moved block is taken out of the list.
			anchorRowId = (uint)(regions[newSortIndex].LastRow?.RowId ?? 0);
			insertAfterAnchor = true;
		}
		else
		{
			if (newSortIndex >= oldIndex)
			{
				return;
			}
			anchorRowId = (uint)(regions[newSortIndex].FirstRow?.RowId ?? 0);
		}
		List<RowData> reorderedRows = rows.ToList();
		// The block is taken from FirstRow to LastRow, which assumes the region's rows are
		// contiguous.
		int blockStart = reorderedRows.IndexOf((RowData)region.FirstRow);
		int blockLength = reorderedRows.IndexOf((RowData)region.LastRow) - blockStart + 1;
		List<RowData> movedRows = new List<RowData>();
		for (int i = 0; i < blockLength; i++)
		{
			movedRows.Add(reorderedRows[blockStart + i]);
		}
		reorderedRows.RemoveRange(blockStart, blockLength);
		// The anchor is looked up after removal; one is added when the block goes after the
		// anchor.
		int insertIndex = reorderedRows.IndexOf((RowData)GetRowByUid(anchorRowId)) + (insertAfterAnchor ? 1 : 0);
		reorderedRows.InsertRange(insertIndex, movedRows);
		rows = reorderedRows;
		// Renumbers from row 0, since every row between the old and new positions may have moved.
		RenumberRows(0);
		regions.Remove(region);
		regions.Insert(newSortIndex, region);
		// The undo item holds the key, the Order topic, oldIndex and newSortIndex in that order.
		// Undo reads oldIndex at index 2 and redo reads newSortIndex at index 3.
		if (IsUndoAbility)
		{
			ITransactionTask current = TransactionManagerAccess.Instance?.Current;
			if (current != null && current.IsOpened)
			{
				ITaskItemDataObject iTaskItemDataObject = current.CreateDataObjectElement(this);
				iTaskItemDataObject.Type = TransactionModification.RegionPositionChanged;
				iTaskItemDataObject.Reference = this;
				iTaskItemDataObject.Parameters.Add(region.Key);
				iTaskItemDataObject.Parameters.Add(TransactionChangedTopic.Order);
				iTaskItemDataObject.Parameters.Add(oldIndex);
				iTaskItemDataObject.Parameters.Add(newSortIndex);
				current.Add(iTaskItemDataObject);
			}
		}
		UpdateRegionSortIndexes();
		SetModified();
		if (ChangeReport != null)
		{
			ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionChanged;
		}
	}

	/// <summary>
	/// Builds a standalone state that holds only the region's rows, attached to newPresenter.
	/// Returns null for an empty region. Rows are copied by index starting at the region's first
	/// row, which assumes they are contiguous. Width is measured on the technical rows when any
	/// exist, otherwise on all rows.
	/// </summary>
	[SuppressMessage("Usage", "PH3009:IProject is not captured into a closure - So it is ok", Justification = "project was checked keep it as it is.")]
	internal ModuleStateData CreateStateFromRegion([JetBrains.Annotations.NotNull] IModuleRegionData region, [JetBrains.Annotations.NotNull] IModuleData newPresenter)
	{
		IRowData[] regionRows = GetRowsOfRegion(region).ToArray();
		if (regionRows.Length == 0)
		{
			return null;
		}
		int rowIndex = regionRows[0].RowIndex;
		int width;
		if (regionRows.Any((IRowData row) => row.IsTechnicalRow))
		{
			width = GetWidthOfRegionRows((from row in regionRows
				where row.IsTechnicalRow
				select row).ToArray());
		}
		else
		{
			width = GetWidthOfRegionRows(regionRows);
		}
		ModuleStateData moduleStateData = new ModuleStateData();
		moduleStateData.defaultNeedleData.InitFrom(defaultNeedleData);
		// The default needle buffers of the new state are sized to the measured width rather than
		// to the full needle count.
		moduleStateData.defaultNeedleData.AllocDefaultBuffers(width);
		moduleStateData.defaultControlDataOfState.InitFrom(defaultControlDataOfState);
		// Rows are first created at the full NrOfNeedles and trimmed to width further down.
		moduleStateData.CreateStateData(NrOfNeedles, regionRows.Length);
		// withRows is false, so CopyContent does not touch regions; they are cleared explicitly
		// after the presenter is set.
		CopyContent(moduleStateData, false);
		moduleStateData.Presenter = (ModuleData)newPresenter;
		moduleStateData.regions.Clear();
		for (int i = 0; i < regionRows.Length; i++)
		{
			moduleStateData.SetRowByIndex(i, GetRowByIndex(rowIndex + i));
		}
		// The id map is rebuilt from the copied rows; ToDictionary throws if two rows share a
		// RowId.
		moduleStateData.rowsById = moduleStateData.rows.ToDictionary((RowData row) => row.RowId);
		// Example: with 200 needles and a width of 120, RemoveNeedles(120, 80, false) drops the
		// unused right part.
		if (width < NrOfNeedles)
		{
			moduleStateData.RemoveNeedles(width, NrOfNeedles - width, false);
		}
		// Loops over the new state's column count, so only the first width columns are copied from
		// this state.
		for (int j = 0; j < moduleStateData.Columns.Count; j++)
		{
			ColumnData sourceColumn = Columns[j];
			ColumnData targetColumn = moduleStateData.Columns[j];
			sourceColumn.CopyTo(targetColumn);
		}
		ModuleRegionData moduleRegionData = moduleStateData.CreateRegion();
		region.CopyTo(moduleRegionData);
		moduleStateData.regions.Add(moduleRegionData);
		// The region copy is pointed at the new state so that its row lookups resolve there.
		moduleStateData.Regions.First().ModuleStateData = moduleStateData;
		return moduleStateData;
	}

	/// <summary>
	/// Returns the largest index reported by the per-row LastIndexOf checks, plus one. The symbol
	/// check looks for the two divide symbols and the color checks look for non-empty keys. Because
	/// the maximum starts at 0, the result is at least 1, including for an empty array; callers
	/// handle empty regions beforehand. Example: a last colored needle at index 119 gives 120.
	/// </summary>
	private static int GetWidthOfRegionRows(IRowData[] sourceRows)
	{
		int lastUsedIndex = 0;
		foreach (IRowData iRowData in sourceRows)
		{
			INeedleDataNeedleAction frontActions = iRowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
			lastUsedIndex = Math.Max(lastUsedIndex, frontActions.LastIndexOf((NeedleActionId a) => true /* a != NeedleActionId.kActNone: other version, no such member here */));
			INeedleDataNeedleAction rearActions = iRowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
			lastUsedIndex = Math.Max(lastUsedIndex, rearActions.LastIndexOf((NeedleActionId a) => true /* a != NeedleActionId.kActNone: other version, no such member here */));
			INeedleDataSymbolId symbols = iRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
			lastUsedIndex = Math.Max(lastUsedIndex, symbols.LastIndexOf((SymbolId a) => a == SymbolId.kSymboDivideHalfDark || a == SymbolId.kSymboDivideHalfLight));
			INeedleDataColorIndexFront frontColors = iRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
			lastUsedIndex = Math.Max(lastUsedIndex, frontColors.LastIndexOf((Key16 a) => a.Key != Key16.Empty.Key));
			INeedleDataColorIndexRear rearColors = iRowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
			lastUsedIndex = Math.Max(lastUsedIndex, rearColors.LastIndexOf((Key16 a) => a.Key != Key16.Empty.Key));
		}
		return lastUsedIndex + 1;
	}

	/// <summary>
	/// Takes the smallest key from 1 upward that is not in the set and reserves it. Example: with
	/// {1, 2, 4} already taken it returns 3 and adds 3.
	/// </summary>
	internal Key16 GetUniqueRegionKey()
	{
		lock (uniqueKeys)
		{
			ushort candidateKey = 1;
			while (uniqueKeys.Contains(candidateKey))
			{
				candidateKey++;
			}
			uniqueKeys.Add(candidateKey);
			return new Key16(candidateKey);
		}
	}

	/// <summary>
	/// Returns false when the key was already registered, following HashSet.Add.
	/// </summary>
	internal bool AddUniqueRegionKey(Key16 key)
	{
		lock (uniqueKeys)
		{
			return uniqueKeys.Add(key.Key);
		}
	}

	/// <summary>
	/// Numbers regions from the end of the list. Example: [A,B,C] gives C=1, B=2, A=3. Callers run
	/// this after every change to the list's order or size.
	/// </summary>
	private void UpdateRegionSortIndexes()
	{
		int sortIndex = 1;
		foreach (ModuleRegionData region in regions.AsEnumerable().Reverse())
		{
			region.SortIndex = sortIndex++;
		}
	}

	/// <summary>
	/// Appends at the end, so the new region gets SortIndex 1 and every earlier region shifts up by
	/// one.
	/// </summary>
	internal void AddRegionToCollection([JetBrains.Annotations.NotNull] ModuleRegionData region)
	{
		regions.Add(region);
		UpdateRegionSortIndexes();
		SetModified();
		if (ChangeReport != null)
		{
			ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionAdded;
		}
	}

	/// <summary>
	/// An index outside the list is ignored, for example -1 when undo runs on an empty list.
	/// </summary>
	private void RemoveRegionFromCollection(int index)
	{
		if (index >= 0 && index < regions.Count)
		{
			regions.RemoveAt(index);
			SetModified();
			if (ChangeReport != null)
			{
				ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionRemoved;
			}
		}
	}

	/// <summary>
	/// Scans the regions list for each candidate from 1 up to 65534 and returns the first key no
	/// region uses. Example: regions keyed {1, 3} give 2. Throws NotFiniteNumberException once
	/// every candidate is taken.
	/// </summary>
	protected Key16 GetNextFreeRegionKey()
	{
		ushort candidateKey = 1;
		while (candidateKey < ushort.MaxValue)
		{
			if (regions.All((ModuleRegionData region) => region.Key.Key != candidateKey))
			{
				return new Key16(candidateKey);
			}
			candidateKey++;
		}
		throw new NotFiniteNumberException("No free region key anymore");
	}

	[SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression", Justification = "Resharper cases an error in an old version")]
	[SuppressMessage("ReSharper", "RedundantSuppressNullableWarningExpression", Justification = "Resharper cases an error in an old version")]
	public override void HandleUndoOperation(ITaskItemDataBase taskItemBase)
	{
		// Items that are not data-object items carry nothing this method can use and are ignored.
		if (!(taskItemBase is ITaskItemDataObject iTaskItemDataObject))
		{
			return;
		}
		if (iTaskItemDataObject.Reference is List<CommentData>)
		{
			base.HandleUndoOperation(taskItemBase);
		}
		if (iTaskItemDataObject.Reference is StateDataBase)
		{
			switch (iTaskItemDataObject.Type)
			{
			case TransactionModification.Added:
			{
				switch ((TransactionChangedTopic)iTaskItemDataObject.Parameters[0])
				{
				case TransactionChangedTopic.Regions:
					// Relies on the added region having been appended at the end, as
					// AddRegionToCollection and CopyRegion do.
					RemoveRegionFromCollection(regions.Count - 1);
					base.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionRemoved;
					break;
				case TransactionChangedTopic.Rows:
				{
					// Undoing an added row drops the last row, matching redo, which appends rows
					// at the end.
					List<RowData> rowList = rows.ToList();
					rowList.RemoveAt(rows.Count - 1);
					rows = rowList;
					break;
				}
				}
				break;
			}
			case TransactionModification.Inserted:
			{
				switch ((TransactionChangedTopic)iTaskItemDataObject.Parameters[0])
				{
				case TransactionChangedTopic.Columns:
				{
					// Layout: [1] start needle, [2] count, [3] insertAfter, [4] copy flag (not
					// needed to undo), [5] racking, [6] new columns. Example: start 10, count 2
					// with insertAfter removes at index 11 twice, taking out columns 11 and 12.
					int startNeedle = (int)iTaskItemDataObject.Parameters[1];
					int needleCount = (int)iTaskItemDataObject.Parameters[2];
					bool insertAfter = (bool)iTaskItemDataObject.Parameters[3];
					bool considerRacking = (bool)iTaskItemDataObject.Parameters[5];
					if (insertAfter)
					{
						// With insertAfter set the inserted columns begin one position after the
						// stored index, which matches redo inserting at startNeedle + 1 when
						// insertAfter is set.
						startNeedle++;
					}
					for (int n = needleCount; n > 0; n--)
					{
						columns.RemoveAt(startNeedle);
					}
					// The needle count and the default buffers shrink before the rows drop their
					// needles, so all of them agree on the new width.
					nrOfNeedles -= needleCount;
					defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);
					foreach (RowData row in rows)
					{
						row.RemoveNeedles(startNeedle, needleCount, considerRacking);
					}
					// Needle-bar row numbers are refreshed from the first affected needle onward.
					RenumberNeedleBarRowNumbers(startNeedle);
					break;
				}
				case TransactionChangedTopic.Rows:
				{
					List<RowData> rowList = rows.ToList();
					// Example: rowIndex 4, count 2 with insertAbove removes at index 5 twice, the
					// same positions redo inserts at (rowIndex + 1 + i).
					int rowIndex = (int)iTaskItemDataObject.Parameters[1];
					int rowCount = (int)iTaskItemDataObject.Parameters[2];
					bool insertAbove = (bool)iTaskItemDataObject.Parameters[3];
					rowIndex += (insertAbove ? 1 : 0);
					for (int n = rowCount; n > 0; n--)
					{
						rowList.RemoveAt(rowIndex);
					}
					rows = rowList;
					if (rowIndex > rows.Count)
					{
						RenumberRows(rowIndex);
					}
					break;
				}
				case TransactionChangedTopic.Range:
				{
					// Only Left and Right shifts are reversed. Rows missing from the stored range
					// are skipped, and a blank row with empty needle actions and colors is used as
					// the paste source to fill the span the move leaves behind.
					StateDirection stateDirection = (StateDirection)iTaskItemDataObject.Parameters[1];
					Dictionary<int, List<PhxSpan<int>>> range = (Dictionary<int, List<PhxSpan<int>>>)iTaskItemDataObject.Parameters[2];
					GetBoundariesOfArea(range, out var outputBoundingBox, out var outputRowRanges, out var outputOriginalNeedleRows);
					int topRow = (int)outputBoundingBox.Top;
					int bottomRow = (int)outputBoundingBox.Bottom;
					if (stateDirection != StateDirection.Left && stateDirection != StateDirection.Right)
					{
						break;
					}
					ushort addedNeedleCount = (ushort)iTaskItemDataObject.Parameters[3];
					RowData rowData = new RowData(this);
					rowData.CreateEmptyNeedleActionAndColor();
					for (int i = topRow; i <= bottomRow; i++)
					{
						if (!range.TryGetValue(i, out _))
						{
							continue;
						}
						int segmentCount = outputRowRanges[i].Count;
						int segmentStart = outputRowRanges[i].Start;
						int srcIndex;
						int tgtIndex;
						int moveCount;
						if (stateDirection == StateDirection.Left)
						{
							segmentStart += addedNeedleCount - segmentCount;
							srcIndex = 0;
							tgtIndex = segmentCount;
							moveCount = segmentStart;
						}
						else
						{
							segmentStart += segmentCount;
							srcIndex = segmentStart + segmentCount;
							tgtIndex = segmentStart;
							moveCount = NrOfNeedles - srcIndex;
						}
						rows[i].MoveNeedles(srcIndex, tgtIndex, moveCount);
						if (srcIndex > tgtIndex)
						{
							int pasteCount = srcIndex - tgtIndex;
							int pasteIndex = tgtIndex + moveCount;
							PasteNeedles(pasteIndex, pasteIndex, pasteCount, false, rowData, rows[i]);
						}
						else
						{
							int pasteIndex = srcIndex;
							int pasteCount = tgtIndex - srcIndex;
							PasteNeedles(pasteIndex, pasteIndex, pasteCount, false, rowData, rows[i]);
						}
					}
					break;
				}
				}
				break;
			}
			case TransactionModification.Removed:
			{
				switch ((TransactionChangedTopic)iTaskItemDataObject.Parameters[0])
				{
				case TransactionChangedTopic.Columns:
				{
					// Layout: [1] column indices, [2] removed columns, [3] racking, [4] saved
					// needle elements. Columns are reinserted in list order, so each index applies
					// to the list as restored so far; the saved needle data is then pasted back
					// from the first index.
					List<int> columnIndices = (List<int>)iTaskItemDataObject.Parameters[1];
					List<IColumnData> removedColumns = (List<IColumnData>)iTaskItemDataObject.Parameters[2];
					bool considerRacking = (bool)iTaskItemDataObject.Parameters[3];
					IPatternElementData sourceElements = (IPatternElementData)iTaskItemDataObject.Parameters[4];
					nrOfNeedles += removedColumns.Count;
					defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);
					for (int i = 0; i < columnIndices.Count; i++)
					{
						columns.Insert(columnIndices[i], (ColumnData)removedColumns[i]);
					}
					int insertPos = columnIndices[0];
					foreach (RowData row in rows)
					{
						row.UndoRemoveNeedles(columnIndices, considerRacking);
					}
					PasteNeedles(sourceElements, insertPos, considerRacking);
					RenumberNeedleBarRowNumbers(insertPos);
					break;
				}
				case TransactionChangedTopic.Rows:
				{
					// RemoveRows stores indices and rows sorted by ascending index, so inserting
					// them in order puts each row back at its original position. Example: removed
					// indices [2, 5] insert at 2 and then at 5.
					List<int> rowIndices = (List<int>)iTaskItemDataObject.Parameters[1];
					List<IRowData> removedRows = (List<IRowData>)iTaskItemDataObject.Parameters[2];
					// Regions that lost all their rows, each stored with the list index it had
					// just before removal.
					List<ValueTuple<int, ModuleRegionData>> removedRegions = (List<ValueTuple<int, ModuleRegionData>>)iTaskItemDataObject.Parameters[3];
					List<RowData> rowList = rows.ToList();
					for (int i = 0; i < rowIndices.Count; i++)
					{
						rowList.Insert(rowIndices[i], (RowData)removedRows[i]);
					}
					rows = rowList;
					if (removedRegions.Any())
					{
						// The stored list is walked in reverse without changing it, so every undo
						// sees the same order. Redo only removes them by reference, so the order
						// does not matter there.
						foreach (var (index, region) in removedRegions.AsEnumerable().Reverse())
						{
							regions.Insert(index, region);
						}
						UpdateRegionSortIndexes();
						SetModified();
						base.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionAdded;
					}
					if (rowIndices[0] > rowList.Count)
					{
						RenumberRows(rowIndices[0]);
					}
					break;
				}
				}
				break;
			}
			case TransactionModification.Duplicate:
			{
				switch ((TransactionChangedTopic)iTaskItemDataObject.Parameters[0])
				{
				case TransactionChangedTopic.Columns:
				{
					// A duplicate added srcNeedleCount × insertCount columns at targetNeedleIndex.
					// Example: 3 needles duplicated twice removes 6 columns at that index.
					int srcNeedleCount = (int)iTaskItemDataObject.Parameters[2];
					int targetNeedleIndex = (int)iTaskItemDataObject.Parameters[3];
					int insertCount = (int)iTaskItemDataObject.Parameters[4];
					bool considerRacking = (bool)iTaskItemDataObject.Parameters[6];
					for (int l = srcNeedleCount * insertCount; l > 0; l--)
					{
						columns.RemoveAt(targetNeedleIndex);
					}
					nrOfNeedles -= srcNeedleCount * insertCount;
					defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);
					foreach (RowData row in rows)
					{
						row.RemoveNeedles(targetNeedleIndex, srcNeedleCount * insertCount, considerRacking);
					}
					RenumberNeedleBarRowNumbers(targetNeedleIndex);
					break;
				}
				case TransactionChangedTopic.Rows:
				{
					// Removes srcRowCount × insertCount rows at targetRowIndex, the block redo
					// inserts there.
					int srcRowCount = (int)iTaskItemDataObject.Parameters[2];
					int targetRowIndex = (int)iTaskItemDataObject.Parameters[3];
					int insertCount = (int)iTaskItemDataObject.Parameters[4];
					List<RowData> rowList = rows.ToList();
					int firstCopyIndex = targetRowIndex;
					for (int j = srcRowCount * insertCount; j > 0; j--)
					{
						rowList.RemoveAt(firstCopyIndex);
					}
					rows = rowList;
					if (firstCopyIndex > rows.Count)
					{
						RenumberRows(firstCopyIndex);
					}
					break;
				}
				}
				break;
			}
			case TransactionModification.RegionPositionChanged:
			{
				// Layout: [0] region key, [1] topic, [2] old index, [3] new index. The region is
				// moved back to its old index, and FixRegionOrder then re-sorts the list by first
				// row index.
				Key16 regionKey = (Key16)iTaskItemDataObject.Parameters[0];
				ModuleRegionData region = regions.FirstOrDefault((ModuleRegionData itm) => itm.Key.Key == regionKey.Key);
				TransactionChangedTopic topic = (TransactionChangedTopic)iTaskItemDataObject.Parameters[1];
				if (region != null && topic == TransactionChangedTopic.Order)
				{
					int oldIndex = (int)iTaskItemDataObject.Parameters[2];
					MoveRegion(region, oldIndex);
					FixRegionOrder();
				}
				base.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionChanged;
				break;
			}
			}
			// Raised after every structural undo, whatever the topic, so views re-measure the
			// state.
			StateSizeChangedArgument sizeChangedArgument = new StateSizeChangedArgument();
			OnSizeChanged(sizeChangedArgument);
			// The rows list has been replaced, so the id map is rebuilt from scratch; a duplicate
			// RowId would throw here.
			rowsById = rows.ToDictionary((RowData rowData) => rowData.RowId);
		}
		// Only rows still in this state are touched; items for rows removed since then are
		// skipped.
		if (iTaskItemDataObject.Reference is RowData changedRow && rows.Contains(changedRow))
		{
			switch (iTaskItemDataObject.Type)
			{
			case TransactionModification.Changed:
				// Parameters[0] holds either a needle-data kind or a control-data kind; [1] holds
				// the old value.
				if (iTaskItemDataObject.Parameters[0] is NeedleDataKind)
				{
					NeedleDataBase needleData = (NeedleDataBase)iTaskItemDataObject.Parameters[1];
					NeedleDataKind needleBoardKind = (NeedleDataKind)iTaskItemDataObject.Parameters[0];
					changedRow.Set(needleBoardKind, needleData);
				}
				else
				{
					changedRow.Set((ControlDataKind)iTaskItemDataObject.Parameters[0], (IControlDataBaseRw)iTaskItemDataObject.Parameters[1]);
				}
				break;
			case TransactionModification.Removed:
				if (iTaskItemDataObject.Parameters[0] is ControlDataKind)
				{
					changedRow.Set((ControlDataKind)iTaskItemDataObject.Parameters[0], (IControlDataBaseRw)iTaskItemDataObject.Parameters[1]);
				}
				break;
			// Undoing a select deselects, and undoing a deselect selects.
			case TransactionModification.Select:
				if (iTaskItemDataObject.Parameters[0] is ControlDataKind)
				{
					changedRow.DeselectCd((ControlDataKind)iTaskItemDataObject.Parameters[0]);
				}
				break;
			case TransactionModification.Deselect:
				if (iTaskItemDataObject.Parameters[0] is ControlDataKind)
				{
					changedRow.SelectCd((ControlDataKind)iTaskItemDataObject.Parameters[0]);
				}
				break;
			}
		}
		// Columns only carry control data, so [0] is cast to ControlDataKind without a type check
		// in the Changed case.
		if (iTaskItemDataObject.Reference is ColumnData columnData && columns.Contains(columnData))
		{
			switch (iTaskItemDataObject.Type)
			{
			case TransactionModification.Changed:
				columnData.Set((ControlDataKind)iTaskItemDataObject.Parameters[0], (IControlDataBaseRw)iTaskItemDataObject.Parameters[1]);
				break;
			case TransactionModification.Removed:
				if (iTaskItemDataObject.Parameters[0] is ControlDataKind)
				{
					columnData.Set((ControlDataKind)iTaskItemDataObject.Parameters[0], (IControlDataBaseRw)iTaskItemDataObject.Parameters[1]);
				}
				break;
			}
		}
		// The default control data is restored only when the stored old value is not null.
		if (iTaskItemDataObject.Reference is DefaultControlDataOfState && iTaskItemDataObject.Type == TransactionModification.Changed && iTaskItemDataObject.Parameters[0] is ControlDataKind && iTaskItemDataObject.Parameters[1] != null)
		{
			DefaultControlData.Set((IControlDataBaseRw)iTaskItemDataObject.Parameters[1]);
		}
	}

	[SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression", Justification = "Resharper cases an error in an old version")]
	[SuppressMessage("ReSharper", "RedundantSuppressNullableWarningExpression", Justification = "Resharper cases an error in an old version")]
	public override void HandleRedoOperation(ITaskItemDataBase taskItemBase)
	{
		if (!(taskItemBase is ITaskItemDataObject iTaskItemDataObject))
		{
			return;
		}
		if (iTaskItemDataObject.Reference is List<CommentData>)
		{
			base.HandleRedoOperation(taskItemBase);
		}
		if (iTaskItemDataObject.Reference is StateDataBase)
		{
			switch (iTaskItemDataObject.Type)
			{
			case TransactionModification.Added:
			{
				switch ((TransactionChangedTopic)iTaskItemDataObject.Parameters[0])
				{
				case TransactionChangedTopic.Rows:
				{
					List<RowData> rowList = rows.ToList();
					// "Clone" appends a fresh unattached copy of the stored source row, "Default"
					// appends the stored row itself, and any other mode adds nothing.
					string addMode = (string)iTaskItemDataObject.Parameters[1];
					if (!(addMode == "Clone"))
					{
						if (addMode == "Default")
						{
							RowData storedRow = (RowData)iTaskItemDataObject.Parameters[2];
							rowList.Add(storedRow);
						}
					}
					else
					{
						RowData sourceRow = (RowData)iTaskItemDataObject.Parameters[2];
						RowData clonedRow = CreateUnattachedRow();
						sourceRow.CopyTo(clonedRow);
						rowList.Add(clonedRow);
					}
					rows = rowList;
					break;
				}
				case TransactionChangedTopic.Regions:
				{
					// Re-appends the very region object recorded by AddRegion or CopyRegion,
					// keeping its key.
					ModuleRegionData region = (ModuleRegionData)iTaskItemDataObject.Parameters[1];
					AddRegionToCollection(region);
					break;
				}
				}
				break;
			}
			case TransactionModification.Inserted:
			{
				switch ((TransactionChangedTopic)iTaskItemDataObject.Parameters[0])
				{
				case TransactionChangedTopic.Columns:
				{
					int startNeedle = (int)iTaskItemDataObject.Parameters[1];
					int needleCount = (int)iTaskItemDataObject.Parameters[2];
					bool insertAfter = (bool)iTaskItemDataObject.Parameters[3];
					bool copyNeedleData = (bool)iTaskItemDataObject.Parameters[4];
					bool considerRacking = (bool)iTaskItemDataObject.Parameters[5];
					ColumnData[] newColumns = (ColumnData[])iTaskItemDataObject.Parameters[6];
					for (int k = 0; k < needleCount; k++)
					{
						// Example: start 10 with insertAfter places the k-th new column at 11 + k;
						// without insertAfter at 10 + k.
						int index = ((!insertAfter) ? startNeedle : (startNeedle + 1)) + k;
						columns.Insert(index, newColumns[k]);
					}
					nrOfNeedles += needleCount;
					defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);
					foreach (RowData row in rows)
					{
						row.InsertNeedles(startNeedle, needleCount, insertAfter, copyNeedleData, considerRacking);
					}
					RenumberNeedleBarRowNumbers(startNeedle);
					break;
				}
				case TransactionChangedTopic.Rows:
				{
					int rowIndex = (int)iTaskItemDataObject.Parameters[1];
					int rowCount = (int)iTaskItemDataObject.Parameters[2];
					bool insertAbove = (bool)iTaskItemDataObject.Parameters[3];
					IRowData[] newRows = (IRowData[])iTaskItemDataObject.Parameters[4];
					List<RowData> rowList = rows.ToList();
					for (int i = 0; i < rowCount; i++)
					{
						// Example: rowIndex 4, insertAbove, 2 rows go to indices 5 and 6.
						int index = i + (insertAbove ? (rowIndex + 1) : rowIndex);
						rowList.Insert(index, (RowData)newRows[i]);
					}
					rows = rowList;
					if (rowIndex > rows.Count)
					{
						RenumberRows(rowIndex);
					}
					break;
				}
				case TransactionChangedTopic.Range:
				{
					// Re-applies a Left or Right shift for each row in the stored range and fills
					// the freed span from a blank row.
					StateDirection stateDirection = (StateDirection)iTaskItemDataObject.Parameters[1];
					Dictionary<int, List<PhxSpan<int>>> range = (Dictionary<int, List<PhxSpan<int>>>)iTaskItemDataObject.Parameters[2];
					GetBoundariesOfArea(range, out var outputBoundingBox, out var outputRowRanges, out var outputOriginalNeedleRows);
					int topRow = (int)outputBoundingBox.Top;
					int bottomRow = (int)outputBoundingBox.Bottom;
					if (stateDirection != StateDirection.Left && stateDirection != StateDirection.Right)
					{
						break;
					}
					ushort addedNeedleCount = (ushort)iTaskItemDataObject.Parameters[3];
					RowData rowData = new RowData(this);
					rowData.CreateEmptyNeedleActionAndColor();
					for (int j = topRow; j <= bottomRow; j++)
					{
						if (!range.TryGetValue(j, out var segments) || !outputRowRanges.TryGetValue(j, out var occupied))
						{
							continue;
						}
						int start = occupied.Start;
						// lastNeedle is the last needle index of the range, inclusive. Example: start 4,
						// count 3 gives 6.
						int lastNeedle = occupied.Start + occupied.Count - 1;
						int count = occupied.Count;
						int srcIndex;
						int tgtIndex;
						int moveCount;
						if (stateDirection == StateDirection.Left)
						{
							srcIndex = count;
							tgtIndex = 0;
							moveCount = start - srcIndex + addedNeedleCount;
						}
						else
						{
							srcIndex = lastNeedle + 1;
							tgtIndex = srcIndex + count;
							moveCount = NrOfNeedles - tgtIndex;
						}
						rows[j].MoveNeedles(srcIndex, tgtIndex, moveCount);
						if (srcIndex < tgtIndex)
						{
							int pasteIndex = srcIndex;
							int pasteCount = tgtIndex - srcIndex;
							PasteNeedles(pasteIndex, pasteIndex, pasteCount, false, rowData, rows[j]);
						}
						else
						{
							int pasteCount = srcIndex - tgtIndex;
							int pasteIndex = tgtIndex + moveCount;
							PasteNeedles(pasteIndex, pasteIndex, pasteCount, false, rowData, rows[j]);
						}
					}
					break;
				}
				}
				break;
			}
			case TransactionModification.Removed:
			{
				switch ((TransactionChangedTopic)iTaskItemDataObject.Parameters[0])
				{
				case TransactionChangedTopic.Columns:
				{
					// Columns are removed by reference, while the rows drop needles by the stored
					// indices.
					List<int> columnIndices = (List<int>)iTaskItemDataObject.Parameters[1];
					List<IColumnData> removedColumns = (List<IColumnData>)iTaskItemDataObject.Parameters[2];
					bool considerRacking = (bool)iTaskItemDataObject.Parameters[3];
					nrOfNeedles -= removedColumns.Count;
					defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);
					foreach (IColumnData column in removedColumns)
					{
						columns.Remove((ColumnData)column);
					}
					foreach (RowData row in rows)
					{
						row.RemoveNeedles(columnIndices, considerRacking);
					}
					RenumberNeedleBarRowNumbers(columnIndices[0]);
					break;
				}
				case TransactionChangedTopic.Rows:
				{
					List<int> rowIndices = (List<int>)iTaskItemDataObject.Parameters[1];
					List<IRowData> removedRows = (List<IRowData>)iTaskItemDataObject.Parameters[2];
					List<ValueTuple<int, ModuleRegionData>> removedRegions = (List<ValueTuple<int, ModuleRegionData>>)iTaskItemDataObject.Parameters[3];
					List<RowData> rowList = rows.ToList();
					// Rows are removed by reference, so their positions need not be recomputed.
					foreach (IRowData removedRow in removedRows)
					{
						rowList.Remove((RowData)removedRow);
					}
					rows = rowList;
					if (removedRegions.Any())
					{
						// Regions are removed by reference; the stored indices are used only by
						// undo.
						foreach (var (_, region) in removedRegions)
						{
							regions.Remove(region);
						}
						UpdateRegionSortIndexes();
						SetModified();
						base.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionRemoved;
					}
					if (rowIndices[0] > rowList.Count)
					{
						RenumberRows(rowIndices[0]);
					}
					break;
				}
				}
				break;
			}
			case TransactionModification.Duplicate:
			{
				switch ((TransactionChangedTopic)iTaskItemDataObject.Parameters[0])
				{
				case TransactionChangedTopic.Columns:
				{
					int srcNeedleIndex = (int)iTaskItemDataObject.Parameters[1];
					int srcNeedleCount = (int)iTaskItemDataObject.Parameters[2];
					int targetNeedleIndex = (int)iTaskItemDataObject.Parameters[3];
					int insertCount = (int)iTaskItemDataObject.Parameters[4];
					bool copyNeedleData = (bool)iTaskItemDataObject.Parameters[5];
					bool considerRacking = (bool)iTaskItemDataObject.Parameters[6];
					IColumnData[] newColumns = (IColumnData[])iTaskItemDataObject.Parameters[7];
					// The new columns go in at srcNeedleIndex, and each copy's row data is
					// inserted at targetNeedleIndex + srcNeedleCount × l. Example: target 10,
					// count 3, two copies give 10 and 13.
					for (int k = 0; k < srcNeedleCount * insertCount; k++)
					{
						int index = srcNeedleIndex + k;
						columns.Insert(index, newColumns[k] as ColumnData);
					}
					nrOfNeedles += srcNeedleCount * insertCount;
					defaultNeedleData.AllocDefaultBuffers(nrOfNeedles);
					for (int l = 0; l < insertCount; l++)
					{
						int fromIndex = targetNeedleIndex + srcNeedleCount * l;
						foreach (RowData row in rows)
						{
							row.InsertNeedleRange(srcNeedleIndex, srcNeedleCount, fromIndex, 1, copyNeedleData, considerRacking);
						}
					}
					RenumberNeedleBarRowNumbers(targetNeedleIndex);
					break;
				}
				case TransactionChangedTopic.Rows:
				{
					int srcRowCount = (int)iTaskItemDataObject.Parameters[2];
					int targetRowIndex = (int)iTaskItemDataObject.Parameters[3];
					int insertCount = (int)iTaskItemDataObject.Parameters[4];
					IRowData[] newRows = (IRowData[])iTaskItemDataObject.Parameters[5];
					// Example: 2 source rows inserted 3 times places 6 stored rows from
					// targetRowIndex onward.
					int duplicatedRowCount = srcRowCount * insertCount;
					List<RowData> rowList = rows.ToList();
					for (int m = 0; m < duplicatedRowCount; m++)
					{
						int index = targetRowIndex + m;
						rowList.Insert(index, (RowData)newRows[m]);
					}
					rows = rowList;
					if (targetRowIndex > rows.Count)
					{
						RenumberRows(targetRowIndex);
					}
					break;
				}
				}
				break;
			}
			case TransactionModification.RegionPositionChanged:
			{
				Key16 regionKey = (Key16)iTaskItemDataObject.Parameters[0];
				ModuleRegionData region = regions.FirstOrDefault((ModuleRegionData itm) => itm.Key.Key == regionKey.Key);
				TransactionChangedTopic topic = (TransactionChangedTopic)iTaskItemDataObject.Parameters[1];
				if (region != null && topic == TransactionChangedTopic.Order)
				{
					// Redo reads the new index written last by MoveRegion, then re-sorts regions
					// by first row.
					int newSortIndex = (int)iTaskItemDataObject.Parameters[3];
					MoveRegion(region, newSortIndex);
					FixRegionOrder();
				}
				base.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionChanged;
				break;
			}
			}
			StateSizeChangedArgument sizeChangedArgument = new StateSizeChangedArgument();
			OnSizeChanged(sizeChangedArgument);
			rowsById = rows.ToDictionary((RowData rowData) => rowData.RowId);
		}
		if (iTaskItemDataObject.Reference is RowData changedRow && rows.Contains(changedRow))
		{
			switch (iTaskItemDataObject.Type)
			{
			case TransactionModification.Changed:
				if (iTaskItemDataObject.Parameters[0] is NeedleDataKind)
				{
					changedRow.Set((NeedleDataKind)iTaskItemDataObject.Parameters[0], (NeedleDataBase)iTaskItemDataObject.Parameters[2]);
				}
				else
				{
					changedRow.Set((ControlDataKind)iTaskItemDataObject.Parameters[0], (IControlDataBaseRw)iTaskItemDataObject.Parameters[2]);
				}
				break;
			case TransactionModification.Removed:
				if (iTaskItemDataObject.Parameters[0] is ControlDataKind)
				{
					changedRow.Set((ControlDataKind)iTaskItemDataObject.Parameters[0], (IControlDataBaseRw)iTaskItemDataObject.Parameters[2]);
				}
				break;
			case TransactionModification.Select:
				if (iTaskItemDataObject.Parameters[0] is ControlDataKind)
				{
					changedRow.SelectCd((ControlDataKind)iTaskItemDataObject.Parameters[0]);
				}
				break;
			case TransactionModification.Deselect:
				if (iTaskItemDataObject.Parameters[0] is ControlDataKind)
				{
					changedRow.DeselectCd((ControlDataKind)iTaskItemDataObject.Parameters[0]);
				}
				break;
			}
		}
		if (iTaskItemDataObject.Reference is ColumnData columnData && columns.Contains(columnData))
		{
			switch (iTaskItemDataObject.Type)
			{
			case TransactionModification.Changed:
				columnData.Set((ControlDataKind)iTaskItemDataObject.Parameters[0], (IControlDataBaseRw)iTaskItemDataObject.Parameters[2]);
				break;
			case TransactionModification.Removed:
				if (iTaskItemDataObject.Parameters[0] is ControlDataKind)
				{
					columnData.Set((ControlDataKind)iTaskItemDataObject.Parameters[0], (IControlDataBaseRw)iTaskItemDataObject.Parameters[2]);
				}
				break;
			}
		}
		if (iTaskItemDataObject.Reference is DefaultControlDataOfState && iTaskItemDataObject.Type == TransactionModification.Changed && iTaskItemDataObject.Parameters[0] is ControlDataKind && iTaskItemDataObject.Parameters[1] != null)
		{
			DefaultControlData.Set((IControlDataBaseRw)iTaskItemDataObject.Parameters[2]);
		}
	}

	/// <summary>
	/// Rebuilds the list ordered by each region's first row index. A region with no rows has a null
	/// key, which orders before all others; ties keep their previous order because OrderBy is
	/// stable.
	/// </summary>
	private void FixRegionOrder()
	{
		List<ModuleRegionData> list = regions.ToList();
		regions.Clear();
		foreach (ModuleRegionData item in list.OrderBy((ModuleRegionData itm) => itm.FirstRow?.RowIndex))
		{
			regions.Add(item);
		}
		UpdateRegionSortIndexes();
	}

	/// <summary>
	/// Clears only the list. Rows keep their region keys and the unique key set is left unchanged.
	/// </summary>
	public void ClearRegions()
	{
		regions.Clear();
	}

	/// <summary>
	/// Returns null when the schema has no version for this dataset (-1). Version 6 writes each
	/// region as an n0 child, then the base state under b, then the version in attribute v. Any
	/// other version throws VersionNotFoundException.
	/// </summary>
	public override YElement Save(IStorageSchema schema, YElement targetNode)
	{
		int version = schema[StorageDataIdentifier.dataset054];
		if (version != -1)
		{
			if (version == 6)
			{
				foreach (ModuleRegionData region in regions)
				{
					targetNode.Add(region.Save(schema, new YElement("n0")));
				}
				targetNode.Add(base.Save(schema, new YElement("b")));
				targetNode.SetAttributeValue("v", version);
			}
			else
			{
				throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
			}
			if (!targetNode.HasAttributes)
			{
				return null;
			}
			return targetNode;
		}
		return null;
	}

	/// <summary>
	/// Accepts versions 4, 5 and 6. In each, regions are cleared and every child node is dispatched
	/// on its kind: the base state or a region. A failed child load returns false at once, and
	/// unknown kinds are reported but skipped. A missing version attribute is reported as a wrong
	/// node and returns false.
	/// </summary>
	public override bool Load(YElement node)
	{
		int version = node.VersionAttribute();
		if (version == -1)
		{
			FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
			return false;
		}
		if (version == 4)
		{
			regions.Clear();
			for (XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out var childNode); xmlKind != XmlKind.NoNode; xmlKind = node.ElementIteratorXmlKindNext(childNode))
			{
				switch (xmlKind)
				{
				case XmlKind.StateData:
				{
					if (!base.Load(childNode))
					{
						return false;
					}
					// For version 4 files, auto control data on each row is first replaced by a
					// writable copy marked transparent.
					foreach (RowData row in rows)
					{
						foreach (ControlDataKind usedControlDatum in row.UsedControlData)
						{
							if (true /* usedControlDatum != ControlDataKind.CdIotaOffsetBackBed: other version, no such member here */)
							{
								IControlDataBase orDefault = row.GetOrDefault<IControlDataBase>(usedControlDatum);
								if (orDefault.IsAuto)
								{
									IControlDataBaseRw writeable = orDefault.GetWriteable();
									writeable.IsTransparent = true;
									row.SetDirect(usedControlDatum, writeable);
								}
							}
						}
					}
					break;
				}
				case XmlKind.Region:
				{
					ModuleRegionData moduleRegionData = new ModuleRegionData(this);
					if (!moduleRegionData.Load(childNode))
					{
						return false;
					}
					regions.Add(moduleRegionData);
					break;
				}
				default:
					FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
					break;
				}
			}
			// Versions 4 and 5 then remove from every row any control data still flagged auto, so
			// those rows use the defaults instead.
			ConvertControlDataIsAutoToDefault();
		}
		else if (version == 5)
		{
			regions.Clear();
			for (XmlKind xmlKind2 = node.ElementIteratorXmlKindFirst(out YElement childNode2); xmlKind2 != XmlKind.NoNode; xmlKind2 = node.ElementIteratorXmlKindNext(childNode2))
			{
				switch (xmlKind2)
				{
				case XmlKind.StateData:
					if (!base.Load(childNode2))
					{
						return false;
					}
					break;
				case XmlKind.Region:
				{
					ModuleRegionData moduleRegionData2 = new ModuleRegionData(this);
					if (!moduleRegionData2.Load(childNode2))
					{
						return false;
					}
					regions.Add(moduleRegionData2);
					break;
				}
				default:
					FileReportWriter.AddError(node.Name.LocalName, xmlKind2, FileReport.ErrorType.InvalidValue);
					break;
				}
			}
			ConvertControlDataIsAutoToDefault();
		}
		else if (version == 6)
		{
			regions.Clear();
			for (XmlKind xmlKind3 = node.ElementIteratorXmlKindFirst(out var childNode3); xmlKind3 != XmlKind.NoNode; xmlKind3 = node.ElementIteratorXmlKindNext(childNode3))
			{
				switch (xmlKind3)
				{
				case XmlKind.StateData:
					if (!base.Load(childNode3))
					{
						return false;
					}
					break;
				case XmlKind.Region:
				{
					ModuleRegionData moduleRegionData3 = new ModuleRegionData(this);
					if (!moduleRegionData3.Load(childNode3))
					{
						return false;
					}
					regions.Add(moduleRegionData3);
					break;
				}
				default:
					FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
					break;
				}
			}
		}
		else
		{
			// An unsupported version is only reported; loading continues and the method still
			// returns true.
			FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
		}
		// A key of 0 on a row matches no region; this breaks into the debugger so such data is
		// noticed while debugging.
		if (rows.Any((RowData row) => row.RegionOrSinglePatternKey.Key == 0))
		{
			Debugger.Break();
		}
		// Checks every ControlDataKind value on every row, so its cost grows with rows × enum
		// size.
		void ConvertControlDataIsAutoToDefault()
		{
			foreach (RowData row2 in rows)
			{
				foreach (ControlDataKind value in Enum.GetValues(typeof(ControlDataKind)))
				{
					if (true /* value != ControlDataKind.CdIotaOffsetBackBed: other version, no such member here */ && row2.GetOrDefault(value)
						.IsAuto)
					{
						row2.Remove(value);
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// This state is stored inside its module and has no file of its own, so asking for a temporary
	/// file name throws.
	/// </summary>
	protected override string TemporaryFileName => throw new NotSupportedException("States of Knitting elements cannot be saved standalone");

	/// <summary>
	/// Inserts count new rows next to the row at rowIndex, into that row's region; throws
	/// InvalidOperationException when the row's key matches no region. insertAbove places the rows
	/// after rowIndex in the list. Example: rowIndex 4, count 2 gives indices 5 and 6 (RowNumber 6
	/// and 7) with insertAbove, or 4 and 5 without, pushing the anchor row down.
	/// </summary>
	public override IRowData[] InsertRows(int rowIndex, int count, bool insertAbove, bool copyNeedleData, bool copyControlData)
	{
		ITransactionTask current = TransactionManagerAccess.Instance?.Current;
		ITaskItemDataObject iTaskItemDataObject = null;
		if (IsUndoAbility && current != null && current.IsOpened)
		{
			iTaskItemDataObject = current.CreateDataObjectElement(this);
			iTaskItemDataObject.Type = TransactionModification.Inserted;
			iTaskItemDataObject.Reference = this;
			iTaskItemDataObject.Parameters.Add(TransactionChangedTopic.Rows);
			iTaskItemDataObject.Parameters.Add(rowIndex);
			iTaskItemDataObject.Parameters.Add(count);
			// The inserted rows are added as [4] at the end, which redo reads back.
			iTaskItemDataObject.Parameters.Add(insertAbove);
		}
		ModuleRegionData moduleRegionData = regions.FirstOrDefault((ModuleRegionData region) => GetRowByIndex(rowIndex).RegionOrSinglePatternKey.Key == region.Key.Key);
		Key16 regionOrSinglePatternKey;
		bool touchesRegionStart;
		bool touchesRegionEnd;
		if (moduleRegionData != null)
		{
			regionOrSinglePatternKey = moduleRegionData.Key;
			int regionFirstRow = moduleRegionData.FirstRow.RowIndex;
			int regionLastRow = moduleRegionData.LastRow.RowIndex;
			// Inserting at the region's first row without insertAbove makes a new row the region's
			// first row; inserting at its last row with insertAbove makes a new row its last row.
			// Either case flags RegionChanged.
			touchesRegionStart = regionFirstRow == rowIndex && !insertAbove;
			touchesRegionEnd = regionLastRow == rowIndex && insertAbove;
		}
		else
		{
			throw new InvalidOperationException("Row without region definition");
		}
		IRowData[] insertedRows = new IRowData[count];
		List<RowData> updatedRows = rows.ToList();
		for (int i = 0; i < count; i++)
		{
			RowData rowData = new RowData(this);
			uint nextUniqueRowId = GetNextUniqueRowId();
			int insertIndex = i + ((!insertAbove) ? rowIndex : (rowIndex + 1));
			rowData.RowNumber = insertIndex + 1;
			rowData.RowId = nextUniqueRowId;
			rowData.RegionOrSinglePatternKey = regionOrSinglePatternKey;
			// New rows take the anchor row's selection and visual row number.
			rowData.IsRowSelected = rows[rowIndex].IsRowSelected;
			if (copyControlData)
			{
				rows[rowIndex].CopyControlDataTo(rowData);
				rowData.VisualRowNumber = rows[rowIndex].VisualRowNumber;
			}
			else
			{
				rowData.VisualRowNumber = rows[rowIndex].VisualRowNumber;
			}
			// When neither needle nor control data is copied, the new row is not treated as a
			// design row.
			if (!copyControlData && !copyNeedleData)
			{
				rowData.IsDesignRow = false;
			}
			if (copyNeedleData)
			{
				rows[rowIndex].CopyNeedleDataTo(rowData);
			}
			else
			{
				// Without copied needle data the row starts with empty actions and colors but
				// keeps the anchor's selection needle data.
				rowData.CreateEmptyNeedleActionAndColor();
				rows[rowIndex].CopySelectionNeedleDataTo(rowData);
			}
			rowData.AdjustNdRackingFromCd();
			insertedRows[i] = rowData;
			updatedRows.Insert(insertIndex, rowData);
			// Each new row is registered in the id map right away, so id lookups find it before
			// the method returns.
			rowsById[nextUniqueRowId] = rowData;
		}
		rows = updatedRows;
		int renumberStart = ((!insertAbove) ? rowIndex : (rowIndex + 1));
		// Renumbering starts at the first inserted index; rows before it are unaffected.
		RenumberRows(renumberStart);
		if (touchesRegionEnd || touchesRegionStart)
		{
			ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionChanged;
		}
		if (IsUndoAbility && current != null && current.IsOpened)
		{
			iTaskItemDataObject?.Parameters.Add(insertedRows);
			current.Add(iTaskItemDataObject);
		}
		SetModified();
		StateSizeChangedArgument e = new StateSizeChangedArgument
		{
			NewRows = insertedRows
		};
		OnSizeChanged(e);
		return insertedRows;
	}

	/// <summary>
	/// Same placement and region rules as the count overload, but inserts the supplied rows. Each
	/// row gets a fresh id, the anchor's region key, selection and visual number, and is marked
	/// attached.
	/// </summary>
	public override void InsertRows(int rowIndex, IRowData[] newRows, bool insertAbove)
	{
		ITransactionTask current = TransactionManagerAccess.Instance?.Current;
		ITaskItemDataObject iTaskItemDataObject = null;
		if (IsUndoAbility && current != null && current.IsOpened)
		{
			iTaskItemDataObject = current.CreateDataObjectElement(this);
			iTaskItemDataObject.Type = TransactionModification.Inserted;
			iTaskItemDataObject.Reference = this;
			iTaskItemDataObject.Parameters.Add(TransactionChangedTopic.Rows);
			iTaskItemDataObject.Parameters.Add(rowIndex);
			iTaskItemDataObject.Parameters.Add(newRows.Length);
			iTaskItemDataObject.Parameters.Add(insertAbove);
		}
		ModuleRegionData moduleRegionData = regions.FirstOrDefault((ModuleRegionData region) => GetRowByIndex(rowIndex).RegionOrSinglePatternKey.Key == region.Key.Key);
		Key16 regionOrSinglePatternKey;
		bool touchesRegionStart;
		bool touchesRegionEnd;
		if (moduleRegionData != null)
		{
			regionOrSinglePatternKey = moduleRegionData.Key;
			int regionFirstRow = moduleRegionData.FirstRow.RowIndex;
			int regionLastRow = moduleRegionData.LastRow.RowIndex;
			touchesRegionStart = regionFirstRow == rowIndex && !insertAbove;
			touchesRegionEnd = regionLastRow == rowIndex && insertAbove;
		}
		else
		{
			throw new InvalidOperationException("Row without region definition");
		}
		List<RowData> updatedRows = rows.ToList();
		for (int i = 0; i < newRows.Length; i++)
		{
			RowData rowData = (RowData)newRows[i];
			uint nextUniqueRowId = GetNextUniqueRowId();
			int insertIndex = i + (insertAbove ? (rowIndex + 1) : rowIndex);
			rowData.RowNumber = insertIndex + 1;
			rowData.RowId = nextUniqueRowId;
			rowData.RegionOrSinglePatternKey = regionOrSinglePatternKey;
			rowData.IsRowSelected = rows[rowIndex].IsRowSelected;
			rowData.VisualRowNumber = rows[rowIndex].VisualRowNumber;
			rowData.AdjustNdRackingFromCd();
			newRows[i] = rowData;
			rowData.IsUnattachedRow = false;
			updatedRows.Insert(insertIndex, rowData);
			rowsById[nextUniqueRowId] = rowData;
		}
		rows = updatedRows;
		// Renumbers from rowIndex, which also covers the rows placed after it when insertAbove is
		// set.
		RenumberRows(rowIndex);
		if (touchesRegionEnd || touchesRegionStart)
		{
			ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionChanged;
		}
		if (IsUndoAbility && current != null && current.IsOpened)
		{
			iTaskItemDataObject?.Parameters.Add(newRows);
			current.Add(iTaskItemDataObject);
		}
		SetModified();
		StateSizeChangedArgument e = new StateSizeChangedArgument
		{
			NewRows = newRows
		};
		OnSizeChanged(e);
	}

	/// <summary>
	/// Removes the given rows. A null or empty input does nothing. Rows are sorted by index first
	/// so that undo can reinsert them in order. Regions left with no rows are dropped. The undo
	/// item holds [1] indices, [2] rows, [3] dropped regions with their former positions and [4]
	/// copies of the remaining regions.
	/// </summary>
	[SuppressMessage("ReSharper", "RedundantSuppressNullableWarningExpression")]
	public override void RemoveRows(IEnumerable<IRowData> deleteRows)
	{
		if (deleteRows == null)
		{
			return;
		}
		List<IRowData> sortedRows = deleteRows.OrderBy((IRowData data) => data.RowIndex).ToList();
		List<int> indices = sortedRows.Select((IRowData row) => row.RowIndex).ToList();
		if (indices.Count == 0)
		{
			return;
		}
		ITransactionTask current = TransactionManagerAccess.Instance?.Current;
		ITaskItemDataObject iTaskItemDataObject = null;
		if (current != null && current.IsOpened)
		{
			iTaskItemDataObject = current.CreateDataObjectElement(this);
			iTaskItemDataObject.Type = TransactionModification.Removed;
			iTaskItemDataObject.Reference = this;
			iTaskItemDataObject.Parameters.Add(TransactionChangedTopic.Rows);
			iTaskItemDataObject.Parameters.Add(indices);
			iTaskItemDataObject.Parameters.Add(sortedRows);
		}
		bool removesRegionStart = false;
		bool removesRegionEnd = false;
		// Flags whether any removed row was the first or last row of its region, which changes the
		// region's bounds.
		foreach (IRowData rowData in sortedRows)
		{
			ModuleRegionData moduleRegionData = regions.FirstOrDefault((ModuleRegionData region) => rowData.RegionOrSinglePatternKey.Key == region.Key.Key);
			if (moduleRegionData != null)
			{
				removesRegionStart |= moduleRegionData.FirstRow == rowData;
				removesRegionEnd |= moduleRegionData.LastRow == rowData;
			}
		}
		List<RowData> remainingRows = rows.ToList();
		foreach (IRowData removedRow in sortedRows.ToList())
		{
			remainingRows.Remove((RowData)removedRow);
			// Rows are removed by reference, and their ids leave the id map as well.
			rowsById.Remove(removedRow.RowId);
		}
		rows = remainingRows;
		if (rows.Count > 0)
		{
			// Renumbering starts at the first removed index, clamped to the last remaining row.
			// Example: 10 rows with 8 and 9 removed leaves 8 rows, so renumbering starts at min(8,
			// 7) = 7.
			int renumberStart = Math.Min(indices[0], rows.Count - 1);
			RenumberRows(renumberStart);
		}
		List<ValueTuple<int, ModuleRegionData>> removedRegions = new List<ValueTuple<int, ModuleRegionData>>();
		List<ModuleRegionData> regionsBefore = regions.ToList();
		// Iterates a copy because regions is changed inside the loop; each index is taken just
		// before that region is removed.
		foreach (ModuleRegionData regionDataBase in regionsBefore)
		{
			if (rows.All((RowData row) => row.RegionOrSinglePatternKey.Key != regionDataBase.Key.Key))
			{
				removedRegions.Add(new ValueTuple<int, ModuleRegionData>(regions.IndexOf(regionDataBase), regionDataBase));
				regions.Remove(regionDataBase);
			}
		}
		if (removesRegionEnd || removesRegionStart)
		{
			ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionChanged;
		}
		if (removedRegions.Any())
		{
			UpdateRegionSortIndexes();
			ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.RegionRemoved;
		}
		if (current != null && current.IsOpened && StateKind == StateKind.KnittingElement && iTaskItemDataObject != null)
		{
			// Copies of the surviving regions with their list positions, built after the removal.
			List<ValueTuple<int, ModuleRegionData>> regionCopies = regions.Select(delegate(ModuleRegionData region)
			{
				ModuleRegionData regionCopy = CreateRegion();
				region.CopyTo(regionCopy);
				return new ValueTuple<int, ModuleRegionData>(regions.IndexOf(region), regionCopy);
			}).ToList();
			iTaskItemDataObject.Parameters.Add(removedRegions);
			iTaskItemDataObject.Parameters.Add(regionCopies);
			current.Add(iTaskItemDataObject);
		}
		StateSizeChangedArgument e = new StateSizeChangedArgument
		{
			OldRows = sortedRows
		};
		// The size change carries the removed rows and is raised before the state is marked
		// modified.
		OnSizeChanged(e);
		SetModified();
	}

	/// <summary>
	/// Does nothing without a presenter. Visual numbers are renumbered from fromRowIndex onward,
	/// continuing from the row just before it.
	/// </summary>
	public override void UpdateVisualRowNumbers(int fromRowIndex)
	{
		if (Presenter == null)
		{
			return;
		}
		if (true /* Presenter.ModuleType != ModuleTypes.KE: other version, no such member here */ && true /* Presenter.ModuleType != ModuleTypes.KR: other version, no such member here */ && true /* Presenter.ModuleType != ModuleTypes.CylinderPatternKnitting: other version, no such member here */ && true /* Presenter.ModuleType != ModuleTypes.KH: other version, no such member here */ && true /* Presenter.ModuleType != ModuleTypes.CylinderIntarsiaKnitting: other version, no such member here */ && true /* Presenter.ModuleType != ModuleTypes.ZBRING: other version, no such member here */ && true /* Presenter.ModuleType != ModuleTypes.CCOTEBAS: other version, no such member here */ && true /* Presenter.ModuleType != ModuleTypes.CJRING: other version, no such member here */ && true /* Presenter.ModuleType != ModuleTypes.CBOTEBAS: other version, no such member here */ && true /* Presenter.ModuleType != ModuleTypes.CDRING: other version, no such member here */)
		{
			return;
		}
		int currentVisualRowNumber = 0;
		Key16 currentRegionKey = Key16.Empty;
		// A partial update continues from the preceding row's visual number and region key; from
		// row 0 it starts at 0 with the empty key.
		if (fromRowIndex > 0)
		{
			RowData rowByIndex = GetRowByIndex(fromRowIndex - 1);
			currentVisualRowNumber = rowByIndex.VisualRowNumber;
			currentRegionKey = rowByIndex.RegionOrSinglePatternKey;
		}
		List<RowData> rowsToUpdate = rows.Skip(fromRowIndex).ToList();
		if (false /* Presenter.ModuleType == ModuleTypes.KE: other version, no such member here */ || false /* Presenter.ModuleType == ModuleTypes.KR: other version, no such member here */)
		{
			VisualRowRenumberAlgorithmForKeWithDesignRows(rowsToUpdate, currentRegionKey, currentVisualRowNumber);
		}
		else
		{
			VisualRowRenumberAlgorithmForKeWithoutDesignRows(rowsToUpdate, currentRegionKey, currentVisualRowNumber);
		}
	}

	/// <summary>
	/// Renumbers every row from the first.
	/// </summary>
	public override void UpdateVisualRowNumbers()
	{
		UpdateVisualRowNumbers(0);
	}

	/// <summary>
	/// Advances the visual number on each design row and on each change of region key; other rows
	/// share the current number. Example: design, technical, technical, design in one region,
	/// starting at 0, gives 1, 1, 1, 2.
	/// </summary>
	private static void VisualRowRenumberAlgorithmForKeWithDesignRows(List<RowData> rowsToUpdate, Key16 currentRegionKey, int currentVisualRowNumber)
	{
		foreach (RowData item in rowsToUpdate)
		{
			if (item.IsDesignRow || item.RegionOrSinglePatternKey.Key != currentRegionKey.Key)
			{
				currentVisualRowNumber++;
				currentRegionKey = item.RegionOrSinglePatternKey;
			}
			if (item.VisualRowNumber != currentVisualRowNumber)
			{
				item.VisualRowNumber = currentVisualRowNumber;
			}
		}
	}

	/// <summary>
	/// Groups runs of consecutive rows that shared the same old visual number and region key, and
	/// numbers the groups one after another. The old values are kept in locals before being
	/// overwritten. Example: old numbers 5, 5, 7 in one region, starting at 0, become 1, 1, 2.
	/// </summary>
	private static void VisualRowRenumberAlgorithmForKeWithoutDesignRows(List<RowData> rowsToUpdate, Key16 currentRegionKey, int currentVisualRowNumber)
	{
		int visualRowNumber = currentVisualRowNumber;
		ushort key = currentRegionKey.Key;
		foreach (RowData item in rowsToUpdate)
		{
			if (item.VisualRowNumber != visualRowNumber || item.RegionOrSinglePatternKey.Key != key)
			{
				visualRowNumber = item.VisualRowNumber;
				key = item.RegionOrSinglePatternKey.Key;
				currentVisualRowNumber++;
			}
			item.VisualRowNumber = currentVisualRowNumber;
		}
	}
}
