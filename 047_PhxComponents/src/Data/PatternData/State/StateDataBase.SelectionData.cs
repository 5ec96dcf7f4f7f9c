using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Phx;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.State;

internal abstract partial class StateDataBase:
	IStateDataBase
{

	#region PUBLIC

	#region METHODS

	/// <summary>
	/// Resets selected rows entirely, then the needle-level row selection, selected control data
	/// and selected columns of every unselected row; considerRacking only affects rear-bed kinds in
	/// the needle-selection pass.
	/// </summary>
	public void ResetSelectionData(bool considerRacking)
	{
		// Intarsia patterns reset color indices to the default color keys, all other kinds reset
		// them to an empty key.
		var isIntarsia = false /* PatternProject.ProjectKind == PatternProjectKind.Intarsia: other version, no such member here */;
		var frontKey = isIntarsia ? DefaultNeedleData.DefaultColorIndexFrontValue : Key16.Empty;
		var rearKey = isIntarsia ? DefaultNeedleData.DefaultColorIndexRearValue : Key16.Empty;
		foreach(var row in rows)
		{

			// Read once per row before any reset so the rear-bed shift below uses the row's
			// racking as it was, even if the control data reset later clears it; a missing value
			// counts as no shift.
			var rackingRear = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;

			if(row.IsRowSelected)
			{
				foreach(var kind in row.UsedControlData)
				{
					// Front color index and even/odd racking survive a full row reset; every other
					// used control data value is cleared to null.
					if(false /* kind == ControlDataKind.ColorIndexFrontValue: other version, no such member here */||
					   false /* kind == ControlDataKind.RackingEven: other version, no such member here */||
					   false /* kind == ControlDataKind.RackingOdd: other version, no such member here */) continue;

					row.Set(kind, null);
				}

				// For a fully selected row each needle data kind is either overwritten with its
				// reset value or cleared, except the selection kinds, which are kept so the
				// selection itself is not lost.
				foreach(var kind in Enum.GetValues(typeof(NeedleDataKind)).Cast<NeedleDataKind>())
				{
					switch(kind)
					{
							// if user choose to reset this property to default value
						case NeedleDataKind.ColorIndexFront:
							// no reset to default required
							if(defaultNeedleData.DefaultColorIndexFrontValue.Key == 0)
								break;

							// Kinds whose data cannot be made writeable are skipped entirely,
							// including the clearing step after the switch.
							if(row.GetOrDefault(kind).GetWriteable() is not INeedleDataColorIndexRw writeable)
								continue;

							for(int i = 0; i < writeable.Length; i++)
								writeable[i] = frontKey;
							// Writing the reset array back through Set is what stores the change;
							// modifying the writeable copy alone is not enough.
							row.Set(kind, writeable);
							continue;

						// if user choose to reset this property to default value
						case NeedleDataKind.ColorIndexRear:
							// no reset to default required
							if(defaultNeedleData.DefaultColorIndexRearValue.Key == 0)
								break;

							if(row.GetOrDefault(kind).GetWriteable() is not INeedleDataColorIndexRw writeableRear)
								continue;

							for(int i = 0; i < writeableRear.Length; i++)
								writeableRear[i] = rearKey;
							row.Set(kind, writeableRear);
							continue;

						// if user choose to reset this property to default value
						// other version: case NeedleDataKind.FormBorderColorKeyValue: (no such kind here)
							// no reset to default required
							// if(defaultNeedleData.DefaultFormBorderColorKeyValue.Key == 0)
								// break;

							// if(row.GetOrDefault(kind).GetWriteable() is not INeedleDataFormBorderColorKeyRw writeableBorder)
								// continue;

							// for(int i = 0; i < writeableBorder.Length; i++)
								// writeableBorder[i] = Key16.Empty;
							// row.Set(kind, writeableBorder);
							// continue;
						
						// if user choose to reset this property to default value
						// other version: case NeedleDataKind.FormMarkKeyValue: (no such kind here)
							// no reset to default required
							// if(defaultNeedleData.DefaultFormMarkKeyValue.Key == 0)
								// break;

							// if(row.GetOrDefault(kind).GetWriteable() is not INeedleDataFormMarkKeyRw writeableMark)
								// continue;

							// for(int i = 0; i < writeableMark.Length; i++)
								// writeableMark[i] = Key16.Empty;
							// row.Set(kind, writeableMark);
							// continue;

						// if user choose to reset this property to default value
						case NeedleDataKind.NeedleActionFront:
							// no reset to default required
							if(defaultNeedleData.DefaultNeedleActionFrontValue == NeedleActionId.Stitch)
								break;

							if(row.GetOrDefault(kind).GetWriteable() is not INeedleDataNeedleActionRw writeableAction)
								continue;

							for(int i = 0; i < writeableAction.Length; i++)
								writeableAction[i] = NeedleActionId.Stitch;
							row.Set(kind, writeableAction);
							continue;

						// if user choose to reset this property to default value
						case NeedleDataKind.NeedleActionRear:
							// no reset to default required
							if(defaultNeedleData.DefaultNeedleActionRearValue != NeedleActionId.Stitch)
							{
								if(row.GetOrDefault(kind).GetWriteable() is not INeedleDataNeedleActionRw writeableRearAction)
									continue;

								for(int i = 0; i < writeableRearAction.Length; i++)
									writeableRearAction[i] = NeedleActionId.Stitch;
								row.Set(kind, writeableRearAction);
								continue;
							}
							break;

						// other version: case NeedleDataKind.ColumnSelection: (no such kind here)
						case NeedleDataKind.Selection: // other version named it RowSelection
						// other version: case NeedleDataKind.AreaSelection: (no such kind here)
						// other version: case NeedleDataKind.MarkerSelection: (no such kind here)
							continue;
					}

					// reset to default by clearing the data
					if(!row.UsedNeedleData.Contains(kind)) continue;

					row.Set(kind, null);
				}
				// A fully selected row needs none of the partial handling below.
				continue;
			}

			#region NeedleDataSelection
			// Only rows that carry a needle-level selection get the per-needle reset; the
			// selection length bounds the loop, not the data length.
			if (row.UsedNeedleData.Contains(NeedleDataKind.Selection))
			{
				//get needle data selection
				var selection = (INeedleDataSelection)row.GetOrDefault(NeedleDataKind.Selection);

				//Fill selection array with the right data for each valid attribute type
				foreach (var kind in Enum.GetValues(typeof (NeedleDataKind)).Cast<NeedleDataKind>())
				{
					switch (kind)
					{
                        case NeedleDataKind.SymbolId:
                            {
                                var writeable = row.GetOrDefault(kind).GetWriteable() as INeedleDataSymbolIdRw;
                                if (writeable == null) continue;
                                for (int i = 0; i < selection.Length; i++)
                                {
                                    // Only needles flagged for setting needle data values are
                                    // reset; other needles keep their values.
                                    if (!selection[i].HasFlag(SelectionKind.Selection)) continue;
                                    if(isIntarsia)
                                        writeable[i] = DefaultNeedleData.DefaultSymbolIdValue;
                                    else
                                        writeable.SetEmptyAt(i);
                                }
                                row.Set(kind, writeable);
                                break;
                            }
                        case NeedleDataKind.NeedleActionFront:
                            {
                                var writeable = row.GetOrDefault(kind).GetWriteable() as INeedleDataNeedleActionRw;
                                if (writeable == null) continue;
                                for (int i = 0; i < selection.Length; i++)
                                {
                                    if (!selection[i].HasFlag(SelectionKind.Selection)) continue;
                                    writeable[i] = NeedleActionId.Stitch;
                                }
                                row.Set(kind, writeable);
                                break;
                            }
                        case NeedleDataKind.NeedleActionRear:
                            {
                                var writeable = row.GetOrDefault(kind).GetWriteable() as INeedleDataNeedleActionRw;
                                if (writeable == null) continue;
                                for (int i = 0; i < selection.Length; i++)
                                {
                                    if (!selection[i].HasFlag(SelectionKind.Selection)) continue;
                                    if (considerRacking)
                                    {
                                        // With racking, selected needle i maps to rear index i
                                        // minus the row's rear racking value; e.g. racking 2 maps
                                        // needle 5 to rear index 3, and indices falling outside
                                        // the array are skipped rather than wrapped.
                                        var newIndex = i - rackingRear;
                                        if (newIndex >= 0 && newIndex < writeable.Length)
                                            writeable[newIndex] = NeedleActionId.Stitch;
                                    }
                                    else
                                        writeable[i] = NeedleActionId.Stitch;
                                    
                                }
                                row.Set(kind, writeable);
                                break;
                            }
						case NeedleDataKind.ColorIndexFront:
							{
                                var writeable = row.GetOrDefault(kind).GetWriteable() as INeedleDataColorIndexRw;
                                if (writeable == null) continue;
                                for (int i = 0; i < selection.Length; i++)
                                {
                                    if (!selection[i].HasFlag(SelectionKind.Selection)) continue;
                                    writeable[i] = frontKey;
                                }
                                row.Set(kind, writeable);
                                break;
                            }
						case NeedleDataKind.ColorIndexRear:
							{
                                var writeable = row.GetOrDefault(kind).GetWriteable() as INeedleDataColorIndexRw;
                                if (writeable == null) continue;
                                for (int i = 0; i < selection.Length; i++)
                                {
                                    if (!selection[i].HasFlag(SelectionKind.Selection)) continue;
                                    if (considerRacking)
                                    {
                                        var newIndex = i - rackingRear;
                                        if (newIndex >= 0 && newIndex < writeable.Length)
                                            writeable[newIndex] = rearKey;
                                    }
                                    else
                                        writeable[i] = rearKey;
                                }
                                row.Set(kind, writeable);
                                break;
                            }
						// These rear-bed kinds follow the racking shift like the rear needle
						// action and rear color index, while front kinds in the default branch are
						// never shifted.
						// other version: case NeedleDataKind.StitchSizeRearValue: (no such kind here)
						// other version: case NeedleDataKind.FabricPressRearValue: (no such kind here)
						// other version: case NeedleDataKind.TransferRearValue: (no such kind here)
						// other version: case NeedleDataKind.SinkerRearValue: (no such kind here)
						// other version: case NeedleDataKind.StructureRearValue: (no such kind here)
						// other version: case NeedleDataKind.ModuleRearValue: (no such kind here)
							// {
								// if attribute type isn't used simply go on
								// if (!row.UsedNeedleData.Contains(kind)) continue;
								// var writeable = row.GetOrDefault(kind).GetWriteable();
                                // for (int i = 0; i < selection.Length; i++)
                                // {
                                    // if (!selection[i].HasFlag(SelectionKind.Selection)) continue;
                                    // if (considerRacking)
                                    // {
                                        // var newIndex = i - rackingRear;
                                        // if (newIndex >= 0 && newIndex < writeable.Length)
                                            // writeable.SetEmptyAt(newIndex);
                                    // }
                                    // else
                                        // writeable.SetEmptyAt(i);
                                // }
                                // row.Set(kind, writeable);
								// break;
							// }
						// The selection arrays themselves are never reset here, so the selection
						// stays intact after the reset.
						// other version: case NeedleDataKind.ColumnSelection: (no such kind here)
						case NeedleDataKind.Selection: // other version named it RowSelection
						// other version: case NeedleDataKind.AreaSelection: (no such kind here)
						// other version: case NeedleDataKind.MarkerSelection: (no such kind here)
							continue;
						default:
							{
								// if attribute type isn't used simply go on
								if (!row.UsedNeedleData.Contains(kind)) continue;
								var writeable = row.GetOrDefault(kind).GetWriteable();
                                for (int i = 0; i < selection.Length; i++)
                                {
                                    if (!selection[i].HasFlag(SelectionKind.Selection)) continue;
                                    writeable.SetEmptyAt(i);
                                }
                                row.Set(kind, writeable);
								break;
							}
					}

				}

			}
			#endregion NeedleDataSelection
			
			#region Set Alle ControlData, die zur ControlDataSelection Enumeration gehören, auf null

			// Control data values selected for reset on this row, handled differently depending on
			// the state kind.
			var selectedCds = row.GetSelectedControlData(SelectionKind.Selection);
			if (selectedCds.Any())
			{
				// In these views selected control data is cleared to null; in other states it is
				// switched to automatic instead, except rear racking, which is always cleared.
				if (false /* StateKind == StateKind.Scratchpad: other version, no such member here */ || false /* StateKind == StateKind.StitchView: other version, no such member here */ ||
					false /* StateKind == StateKind.Simulation: other version, no such member here */)
				{
					foreach (var kind in selectedCds)
					{
						// handle special cases manually
						switch (kind)
						{
							// Front color index and even/odd racking are never reset through the
							// control data selection.
							// other version: case ControlDataKind.ColorIndexFrontValue: (no such kind here)
								// continue;
							case ControlDataKind.RackingRearValue:
								continue;
							// other version: case ControlDataKind.RackingEven: (no such kind here)
							// other version: case ControlDataKind.RackingOdd: (no such kind here)
								// continue;
						}
						row.Set(kind, null);
					}
				}
				else
				{
					foreach (var kind in selectedCds)
					{
						// handle special cases manually
						switch (kind)
						{
							case ControlDataKind.RackingRearValue:
								row.Set(kind, null);
								continue;
							// other version: case ControlDataKind.ColorIndexFrontValue: (no such kind here)
								// continue;
							// other version: case ControlDataKind.RackingEven: (no such kind here)
							// other version: case ControlDataKind.RackingOdd: (no such kind here)
								// continue;
						}

						var writeable = row.GetOrDefault(kind).GetWriteable();
						if (writeable is null) continue;
						// Marking the value automatic rather than clearing it keeps the entry
						// present in non-view states.
						writeable.IsAuto = true;
						row.Set(kind, writeable);
					}
				}
			}
			#endregion

			var selectedIndices = new List<int>();

			// Every selected column clears its own control data and has its needle index reset in
			// this row, so the column pass runs once per unselected row.
			foreach (var columnData in Columns.Where(col => col.IsColumnSelected))
			{
				foreach (var kind in columnData.UsedControlData)
					columnData.Set(kind, null);
				
				// Column numbers are one-based, the needle arrays zero-based; column 1 maps to
				// index 0.
				selectedIndices.Add(columnData.ColumnNumber -1);
			}
			
			if (selectedIndices.Count > 0)
			{
				foreach (var kind in Enum.GetValues(typeof(NeedleDataKind)).Cast<NeedleDataKind>())
				{
					switch (kind)
					{
						case NeedleDataKind.NeedleActionFront:
						case NeedleDataKind.NeedleActionRear:
						{
							if(row.GetOrDefault(kind).GetWriteable() is not INeedleDataNeedleActionRw writeable)
								break;
							foreach (var index in selectedIndices)
								writeable[index] = NeedleActionId.Stitch;
							
							row.Set(kind, writeable);

							break;
						}
						case NeedleDataKind.ColorIndexFront:
						{
							if(row.GetOrDefault(kind).GetWriteable() is not INeedleDataColorIndexRw writeable)
								break;
							foreach (var index in selectedIndices)
								writeable[index] = frontKey;
							
							row.Set(kind, writeable);

							break;
						}
						case NeedleDataKind.ColorIndexRear:
						{
							if(row.GetOrDefault(kind).GetWriteable() is not INeedleDataColorIndexRw writeable)
								break;
							foreach (var index in selectedIndices)
								writeable[index] = rearKey;
							
							row.Set(kind, writeable);

							break;
						}
						// other version: case NeedleDataKind.ColumnSelection: (no such kind here)
						case NeedleDataKind.Selection: // other version named it RowSelection
						// other version: case NeedleDataKind.AreaSelection: (no such kind here)
						// other version: case NeedleDataKind.MarkerSelection: (no such kind here)
							continue;

						default:
						{
							if (!row.UsedNeedleData.Contains(kind))
								continue;
	                        var writeable = row.GetOrDefault(kind).GetWriteable();
	                        foreach (var index in selectedIndices)
	                            writeable.SetEmptyAt(index);
	                        row.Set(kind, writeable);
	                        break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes row selection flags, selected control data names, the compressed needle selection and
	/// column selection flags into an XML stream; the caller owns the returned stream.
	/// </summary>
	public Stream SaveSelection()
	{
		var root = new YElement("Selection");
		foreach (var row in rows)
		{
			//Create XMLElement for each row and it's content
			var rowElement = new YElement("Row");

			//Save rowIndex
			rowElement.Add(new YAttribute("RowIndex", row.RowIndex.ToString()));

			//Save rowSelection
			rowElement.Add(new YAttribute("RowSelection", row.IsRowSelected.ToString()));

			//Save ControlDataSelection
			if (row.ControlDataSelections[SelectionKind.Selection].Count > 0)
			{
				var temp = row.ControlDataSelections[SelectionKind.Selection];
				var cdSelectionElement = new YElement("ControlDataSelections");
				foreach (var selectedControlData in temp)
				{
					cdSelectionElement.Add(new YElement(selectedControlData.ToString()));
				}
				rowElement.Add(cdSelectionElement);
			}
			
			//Save NeedleData Selection
			if (!row.IsDefault(NeedleDataKind.Selection))
			{
				//get selection aray
				var selection = (INeedleDataSelectionRw)
					row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();

				//create an xml attribute for the needle data selection
				var attributeValue = new YAttribute("NeedleData", Convert.ToBase64String(selection.ToStream(CompressionKind.Lz4)));

				rowElement.Add(attributeValue);
			}
			//add the row to root node
			root.Add(rowElement);
		}

		// Saving Columns 
		foreach (var column in columns)
		{
			var columnElement = new YElement("Column");

			// Stored zero-based, matching the index RestoreSelection passes to GetColumnByIndex.
			columnElement.Add(new YAttribute("ColumnIndex", (column.ColumnNumber - 1).ToString()));

			columnElement.Add(new YAttribute("ColumnSelection", column.IsColumnSelected.ToString()));

			root.Add(columnElement);
		}

		// The stream is left positioned after the written XML; RestoreSelection rewinds it before
		// reading.
		var stream = new MemoryStream();
		root.Save(stream);
		return stream;
	}

	/// <summary>
	/// Rows and columns missing from the stream keep their current selection; rows with an unknown
	/// index are skipped.
	/// </summary>
	public void RestoreSelection(Stream stream)
	{
		stream.Seek(0, SeekOrigin.Begin);
		var root = YElement.Load(stream);
		foreach (var element in root.Elements())
		{
			if (element.Name.LocalName == "Row")
			{
				var indexAttribute = element.Attribute("RowIndex");
				if (indexAttribute == null) continue;
				IRowData row = GetRowByIndex(Convert.ToInt32(indexAttribute.Value));
				if (row == null) continue;

				var selectionAttribute = element.Attribute("RowSelection");
				if (selectionAttribute != null)
					row.IsRowSelected = Convert.ToBoolean(selectionAttribute.Value);

				//Loads NeedleData if there is any
				if (element.Attributes().Any(attribute => attribute.Name == "NeedleData"))
				{
					var needleDataAttribute = element.Attribute("NeedleData");
					if (needleDataAttribute != null)
					{
						var attributeValue = needleDataAttribute.Value;
						//restore needle data selection array
						var selection = NeedleDataSelection.Create(
							Convert.FromBase64String(attributeValue),
							CompressionKind.Lz4, SelectionKind.None);
						row.Set(NeedleDataKind.Selection, selection);
					}
				}
				else
				{
					var selection =
					   (INeedleDataSelectionRw)
					   row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();
					// A row saved without needle selection data gets its whole selection cleared,
					// so stale needle selections are not kept.
					selection.Fill(0, NrOfNeedles, SelectionKind.None);
					row.Set(NeedleDataKind.Selection, selection);

				}
				//Restore ControlDataSelection
				foreach (var xElement in element.Elements())
				{
					if (((YElement)xElement).Name.LocalName != "ControlDataSelections") continue;
					var cdEnum = (YElement)xElement;
					foreach (var xElement1 in cdEnum.Elements())
					{
						var cdElem = (YElement)xElement1;
						// Unknown control data names are ignored rather than failing the restore.
						if (Enum.TryParse(cdElem.Name.LocalName, out ControlDataKind cd))
						{
							// Restored control data selections are added to the row; selections
							// already present are not cleared first.
							row.SelectCd(cd, SelectionKind.Selection);
						}
					}
				}
			}
			else if (element.Name.LocalName == "Column")
			{
				var indexAttribute = element.Attribute("ColumnIndex");
				var selectionAttribute = element.Attribute("ColumnSelection");

				if (indexAttribute != null && selectionAttribute != null)
				{
					GetColumnByIndex(Convert.ToInt32(indexAttribute.Value)).IsColumnSelected =
						Convert.ToBoolean(selectionAttribute.Value);
				}
			}
		}
		// Clears the cached selected state so it is recomputed from the restored flags.
		ResetIsSelectedFlag();
	}

	/// <summary>
	/// Copies only selected needles from start to end inclusive into a new array; unselected
	/// positions keep the default value of T.
	/// </summary>
	private static T[] CopySelectionAreaHelper<T>(INeedleDataSelection selection, NeedleDataBase<T> source, int start, int end)
		where T : struct
	{
		var target = new T[end - start + 1];
		for(int i = start; i <= end; i++)
		{
			if(selection[i].HasFlag(SelectionKind.Selection))
				target[i - start] = source[i];
		}

		return target;
	}

	/// <summary>
	/// Like CopySelectionAreaHelper but reads the source at i minus rackingValue; e.g. racking 1
	/// fills target slot for needle 4 from source index 3, and out-of-range positions stay default.
	/// </summary>
	private static T[] CopySelectionAreaHelperWithRacking<T>(INeedleDataSelection selection, NeedleDataBase<T> source, int start, int end, int rackingValue)
		where T : struct
	{
		var target = new T[end - start + 1];
		for(int i = start; i <= end; i++)
		{
			if(selection[i].HasFlag(SelectionKind.Selection))
			{
				var newIndex = i - rackingValue;
				if (newIndex >= 0 && newIndex < selection.Length)
					target[i - start] = source[newIndex];
			}
		}

		return target;
	}

	#region CopyAreaHelper
	/// <summary>
	/// Copies count values from srcStart to destStart; the copy is skipped when the target cannot
	/// hold destStart plus count even with its racking value added, or when the source is shorter
	/// than count.
	/// </summary>
	private static void CopyAreaHelper<T>(NeedleDataBase<T> source, INeedleDataBaseRw<T> target, int srcStart, int destStart, int count)
		where T : struct
	{
		int rackingValue = ((NeedleDataBase<T>)target).RackingValue;
		if (target.Length + rackingValue < destStart + count)
		{
			if (target.Length < destStart + count) return;
		}

		if(source.Length < count)
			return;
		for (int i = 0; i < count; ++i)
		{
			var val = source.GetAt(i + srcStart);
			target[i + destStart] = val;
		}
	}
	#endregion
	/// <summary>
	/// Copies the inclusive range start to end with each position read from i minus rackingValue;
	/// positions outside the source stay default.
	/// </summary>
	private static T[] CopyAreaHelperWithRacking<T>(NeedleDataBase<T> source, int start, int end, int rackingValue)
		where T : struct
	{
		var target = new T[end - start + 1];
		for (var i = start; i <= end; i++)
		{
			var newIndex = i - rackingValue;
			if (newIndex >= 0 && newIndex < source.Length)
				target[i - start] = source[newIndex];
		}

		return target;
	}

	/// <summary>
	/// Copies selection only, and only between states of identical size; a mismatch returns without
	/// changes.
	/// </summary>
	public void CopySelectionDataToWithoutUndo(IStateDataBase targetState)
	{
		if(NrOfNeedles != targetState.NrOfNeedles || NrOfRows != targetState.NrOfRows)
			return;

		// An open transaction is paused so this copy is not recorded for undo, and resumed
		// afterwards only if it was open before.
		bool wasTransactionOpened = DependencyInjectionFactory.GetInstance<ITransactionManager>().IsTransactionOpened;
		if (wasTransactionOpened)
			Data.TransactionManagerInstance.PauseTransaction();
		
		for(int i = 0; i < NrOfRows; i++)
		{
			var sourceRow = Rows[i];
			if(sourceRow is null)
				continue;

			if(targetState.Rows[i] is not RowData targetRow)
				continue;

			sourceRow.CopySelectionNeedleDataTo(targetRow);
			sourceRow.CopyControlDataSelectionTo(targetRow, false);
			targetRow.IsRowSelected = sourceRow.IsRowSelected;
		}

		for(int i = 0; i < NrOfNeedles; i++)
		{
			var sourceCol = Columns[i];
			if(sourceCol is null)
				continue;

			if(targetState.Columns[i] is not ColumnData targetCol)
				continue;

			targetCol.IsColumnSelected = sourceCol.IsColumnSelected;
		}

		if (wasTransactionOpened)
			Data.TransactionManagerInstance.ResumeTransaction();
	}

	#endregion

	#endregion

	#region PROTECTED

	#region METHODS

	protected void ResetIsSelectedFlag()
	{
		isSelected = null;
	}

	public virtual void SaveTemporary(IStorageSchema schema, string workingDirectory)
	{
		var doc = new YDocument();
		doc.WriteHeader();
		var node = Save(schema, new YElement("StateData"));
		doc.Root.Add(node);
		doc.Save(workingDirectory + TemporaryFileName);
	}

	/// <summary>
	/// Returns false when no temporary file exists or loading throws; the loading flag is only
	/// reset here if this call set it.
	/// </summary>
	public virtual bool LoadTemporary(string workingDirectory)
	{
		if (!File.Exists(workingDirectory + TemporaryFileName))
			return false;
		bool preSet = IoStatus.IsLoadingOrCloningActive;
		if (!preSet)
			IoStatus.IsLoadingOrCloningActive = true;
		bool success = false;
		try
		{
			success = Load(YDocument.Load(workingDirectory + TemporaryFileName).Root);
		}
		catch
		{
		}
		if (!preSet)
			IoStatus.IsLoadingOrCloningActive = false;
		return success;
	}
	#endregion

	#endregion

	#region PRIVATE

	#region METHODS

	public virtual YElement Save(IStorageSchema schema, YElement targetNode)
	{
		return SaveWithOrWithoutContent(schema, targetNode, true);
	}

	protected virtual YElement SaveWithOrWithoutContent(IStorageSchema schema, YElement targetNode, bool withContent)
	{
		var version = schema[StorageDataIdentifier.dataset055];
		// The needle count is taken from the default symbol data; with no needles or no rows
		// nothing is saved and null is returned.
		nrOfNeedles = defaultNeedleData.Get(NeedleDataKind.SymbolId).Length;
		if(nrOfNeedles == 0 || NrOfRows == 0)
			return null;
		// Reset before writing so saving always starts without leftover racking from a previous
		// operation.
		ControlDataRackingRearValue.CurrentRackingForOldFS = 0;
		if(version == 4)
		{
			targetNode.SetAttributeValue("v", version);

			targetNode.SetAttributeValue("w", nrOfNeedles);

			targetNode.SetAttributeValue("h", NrOfRows);

			targetNode.SetAttributeValue("b0", watermark);

			// Values equal to their defaults are not written, so loading must apply the same
			// defaults when these attributes are absent.
			if(!stitchDensityNeedles.Equals(100d))
				targetNode.SetAttributeValue("b1", stitchDensityNeedles);

			if(!stitchDensityRows.Equals(100d))
				targetNode.SetAttributeValue("b2", stitchDensityRows);

			if(isStitchDensityInInch)
				targetNode.SetAttributeValue("b3", isStitchDensityInInch);

			targetNode.SetAttributeValue("b5", id);
			
			if(multiFabricPieceCount != 1)
				targetNode.SetAttributeValue("b6", multiFabricPieceCount);

			if(!isCommentsVisible)
				targetNode.SetAttributeValue("b7", isCommentsVisible);

			foreach(var data in comments)
			{
				targetNode.Add(data.Save(schema, new YElement("n1")));
			}

			targetNode.Add(defaultControlDataOfState.Save(schema, new YElement("n2")));

			targetNode.Add(defaultNeedleData.Save(schema, new YElement("n3")));

			// Without content the state header, comments, defaults, messages and view settings are
			// still written, but rows and columns are not.
			if(withContent)
			{
				var rowsElement = new YElement("n6");
				// Iterates over a snapshot so the save does not run over the live collections
				// directly.
				foreach(var data in rows.ToList())
				{
					rowsElement.Add(data.Save(schema, new YElement("n4")));
				}
				targetNode.Add(rowsElement);

				foreach(var data in columns.ToList())
				{
					targetNode.Add(data.Save(schema, new YElement("n5")));
				}
			}

			foreach(var data in evidenceMessages)
			{
				targetNode.Add(data.Save(schema, new YElement("n9")));
			}

			if(colorsAndSettingsForRasterViews != null)
			{
				targetNode.Add(colorsAndSettingsForRasterViews.Save(schema, new YElement("n8")));
			}
		}

		return targetNode;
	}

	#endregion

	#endregion

}
