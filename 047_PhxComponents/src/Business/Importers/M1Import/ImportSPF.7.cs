/*
 * Rewrites the leading symbol of each knitting-table row in the current module's state data, for
 * knit-in and knit-out knitting elements. Each method first collects per-visual-row data through
 * AnalyseKeVisualRows4ProcessSymbolIds. It then walks all rows with a state machine that expects
 * an attribute row, a repeat row, a search row and an entry row before a block of knitting-table
 * rows. When a row breaks that sequence, the loop index is stepped back so the same row is checked
 * again in an earlier state. Some rows are set to a temporary stop, overwrite or other marker,
 * technic rows may be inserted, and knit-out may delete transparent rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Numerics;

using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

using ActiproSoftware.ProductSuite.Foundation;

using Newtonsoft.Json;

using Dalranix.Cps.DataBasics;
using Dalranix.Cps.DataBasics.Action.Basics;
using Dalranix.Cps.Framework;
using Dalranix.Cps.Version;

namespace Phx.Components.Business.Importers.M1Import
{
	/// <summary>
	/// Inport SPF File
	/// </summary>
	public partial class ImportSPF : IImportSPF
	{
		/// <summary>
		/// Process AutoInsertSymbolIds for KnitIn KnittingElements
		/// </summary>
		/// <param name="element">Element</param>
		/// <param name="c">ImportedContainerMetaData</param>
		private void ProcessKeKnitInSymbolIds(IModuleData element, ImportedContainerMetaData c)
		{
			// Keyed by visual row number, so every row of one visual row shares one entry and its
			// inserted flag.
			Dictionary<int, AnalysedVisualRowData> analysedVisualRows = new Dictionary<int, AnalysedVisualRowData>();

			// Filled before the loop, which reads entries for each table row's VisualRowNumber.
			AnalyseKeVisualRows4ProcessSymbolIds(analysedVisualRows);

			// Set from the repeat row and used for the rest of the block as the inserted row width
			// and the end of the transparency check.
			int nettoKnittingWidth = 0;

			// The previous row and its symbols, so the first-visual-row state can tell where a new
			// visual row begins.
			IRowData cachedParentRow = null;
			IRowData currentRow = null;
			INeedleDataSymbolId cachedRowSymbolData = null;
			INeedleDataSymbolId currentRowSymbolData = null;

			// Starts by looking for an attribute row; rows before the first one are skipped.
			InsertSymIdProcessState state = InsertSymIdProcessState.ProcessAttribRow;
			// Reset at each entry row, so at most one temporary stop row is marked or inserted per
			// entry block on this path.
			bool tempRefOrOverwriteRowHasInserted = false;

			// Read from the attribute row's "AttributeRowId" metadata; values 1 and 6 choose the
			// qualitative branch for the rest of the block.
			int currentAttribRowQualitativeData = 0;

			// The count is read again on every pass, because InsertTechnicRow can add rows while
			// the loop runs.
			for (int rowCounter = 0; rowCounter < this.currentModuleData.StateData.Rows.Count(); rowCounter++)
			{
				// Shifted before the skip test below, so skipped short rows still become the
				// cached previous row.
				cachedParentRow = currentRow;
				currentRow = this.currentModuleData.StateData.GetRowByIndex(rowCounter);
				cachedRowSymbolData = currentRowSymbolData;
				currentRowSymbolData = currentRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

				// Rows with fewer than three symbols are ignored and do not change the state.
				if (currentRowSymbolData.Count() < 3)
				{
					continue;
				}
				switch (state)
				{
					case InsertSymIdProcessState.ProcessAttribRow:
						// Non-attribute rows are passed over until a block header starts.
						if (currentRowSymbolData[0] != SymbolId.CharIbBeginnFlecksAttrib)
						{
							continue;
						}
						else
						{
							state = InsertSymIdProcessState.ProcessRepeatRow;
							// The cast needs the metadata value to hold an int.
							currentAttribRowQualitativeData = (int)currentRow.MetaData.GetCustomMetaData("AttributeRowId").Value;
						}
						break;
					case InsertSymIdProcessState.ProcessRepeatRow:
						if (currentRowSymbolData[0] != SymbolId.CharIbBeginnFlecksRepeat)
						{
							// Stepping back makes the loop's increment land on the same index
							// again; a row at index 10 that is not a repeat row is re-tested as an
							// attribute row at index 10.
							rowCounter--;
							state = InsertSymIdProcessState.ProcessAttribRow;
						}
						else
						{
							// The position of CharBegNytPatt in the repeat row gives the width; if
							// it sits at index 40, the width is 40.
							nettoKnittingWidth = currentRowSymbolData.IndexOf(SymbolId.CharBegNytPatt);
							state = InsertSymIdProcessState.ProcessSearchRow;
						}
						break;
					case InsertSymIdProcessState.ProcessSearchRow:
						if (currentRowSymbolData[0] != SymbolId.CharIbBeginnFlecksSuch)
						{
							rowCounter--;
							state = InsertSymIdProcessState.ProcessAttribRow;
						}
						else
						{
							state = InsertSymIdProcessState.ProcessNeedleAllocationSearchRow;
						}
						break;
					case InsertSymIdProcessState.ProcessNeedleAllocationSearchRow:
						if (currentRowSymbolData[0] != SymbolId.CharIbBeginnFlecksEntry)
						{
							rowCounter--;
							state = InsertSymIdProcessState.ProcessAttribRow;
						}
						else
						{
							// The entry row opens a new block of table rows, so the once-per-block
							// flag starts again.
							tempRefOrOverwriteRowHasInserted = false;
							state = InsertSymIdProcessState.ProcessFirstVisualRow;
						}
						break;

					case InsertSymIdProcessState.ProcessFirstVisualRow:
						INeedleDataSymbolIdRw writeableRowData = null;

						// Throws if the analysis did not add an entry for this visual row number.
						AnalysedVisualRowData analysedVisualRowData2Process = analysedVisualRows[currentRow.VisualRowNumber];

						if (currentRowSymbolData[0] != SymbolId.CharTableKnit)
						{
							rowCounter--;
							state = InsertSymIdProcessState.ProcessNeedleAllocationSearchRow;
						}
						else
						{
							// A change of visual row number, except right after the entry row,
							// hands the same row over to the additional-visual-rows state.
							if ((currentRow.VisualRowNumber != cachedParentRow.VisualRowNumber) && (cachedRowSymbolData[0] != SymbolId.CharIbBeginnFlecksEntry))
							{
								rowCounter--;
								state = InsertSymIdProcessState.ProcessAdditionalVisualRows;
							}
							else
							{
								// In qualitative blocks the first visual row is marked in place,
								// and no row is inserted.
								if ((currentAttribRowQualitativeData == 1) || 
									(currentAttribRowQualitativeData == 6))
								{
									writeableRowData = currentRowSymbolData.GetWriteable();

									// The first row that is the last knitting row or the last row
									// of its visual row gets the temporary stop; every other row
									// gets CharTableVorsteher.
									if((analysedVisualRowData2Process.lastKnittingRowId == currentRow.RowId) && tempRefOrOverwriteRowHasInserted == false ||
										(analysedVisualRowData2Process.lastRowId == currentRow.RowId && tempRefOrOverwriteRowHasInserted == false))
									{
										writeableRowData[0] = SymbolId.CharTableTempStopOrReturnOfInput;
										tempRefOrOverwriteRowHasInserted = true;
										analysedVisualRowData2Process.tempRefOrOverwriteRowInserted = true;
									}
									else
									{
										writeableRowData[0] = SymbolId.CharTableVorsteher;
									}

									currentRow.SetEx(NeedleDataKind.SymbolId, writeableRowData, true);
								}
								else
								{
									writeableRowData = currentRowSymbolData.GetWriteable();

									writeableRowData[0] = SymbolId.CharTableVorsteher;

									currentRow.SetEx(NeedleDataKind.SymbolId, writeableRowData, true);

									// In other blocks, the last technical row of the first visual
									// row causes one extra row, tagged as a temporary stop, to be
									// inserted.
									if ((analysedVisualRowData2Process.lastTechnicalRowId == currentRow.RowId) && tempRefOrOverwriteRowHasInserted == false)
									{
										// The inserted row gets the block's width and the current
										// visual row number.
										InsertTechnicRow(	element, 
															rowCounter, 
															nettoKnittingWidth, 
															new SymbolId[] { SymbolId.CharTableTempStopOrReturnOfInput }, 
															(SymbolId)(ushort)61, 
															null, 
															currentRow.VisualRowNumber,
															true);
										tempRefOrOverwriteRowHasInserted = true;										
										analysedVisualRowData2Process.tempRefOrOverwriteRowInserted = true;

										// The extra step makes up for the row added at rowCounter,
										// so the loop does not revisit an index shifted by the
										// insert.
										rowCounter++;
									}
								}
							}
						}
						break;
					case InsertSymIdProcessState.ProcessAdditionalVisualRows:
						INeedleDataSymbolIdRw writeableRowData2 = currentRowSymbolData.GetWriteable();

						AnalysedVisualRowData analysedVisualRowData2Process2 = analysedVisualRows[currentRow.VisualRowNumber];

						if (currentRowSymbolData[0] != SymbolId.CharTableKnit)
						{
							rowCounter--;
							state = InsertSymIdProcessState.ProcessNeedleAllocationSearchRow;
						}
						else
						{
                            writeableRowData2 = currentRowSymbolData.GetWriteable();

							// Once a visual row holds a temporary stop or overwrite row, its
							// remaining rows get CharTableVorsteher.
							if (analysedVisualRowData2Process2.tempRefOrOverwriteRowInserted == true)
							{
								writeableRowData2[0] = SymbolId.CharTableVorsteher;
							}
							else
							{
								// The first technical row becomes the overwrite row only if it is
								// transparent in the range after index 0, which holds the marker
								// symbol.
								if (analysedVisualRowData2Process2.firstTechnicalRowId == currentRow.RowId)
								{
									if (IsTransparentRow(currentRow, 1, nettoKnittingWidth - 1))
									{
										writeableRowData2[0] = SymbolId.CharTableOverwrite;
										analysedVisualRowData2Process2.tempRefOrOverwriteRowInserted = true;
									}
									else
									{
										writeableRowData2[0] = SymbolId.CharTableVorsteher;
									}
								}
								else
								{
									// Without an earlier mark, the last row or any knit row
									// becomes an overwrite row; later rows of the same visual row
									// then fall into the branch above.
									if (analysedVisualRowData2Process2.lastRowId == currentRow.RowId)
									{
										writeableRowData2[0] = SymbolId.CharTableOverwrite;
										analysedVisualRowData2Process2.tempRefOrOverwriteRowInserted = true;
									}
									else if (currentRow.IsKnitRow)
									{
										writeableRowData2[0] = SymbolId.CharTableOverwrite;
										analysedVisualRowData2Process2.tempRefOrOverwriteRowInserted = true;
									}
									else
									{
										writeableRowData2[0] = SymbolId.CharTableVorsteher;
									}
								}
							}

							currentRow.SetEx(NeedleDataKind.SymbolId, writeableRowData2, true);
						}
						break;
					default:
						state = InsertSymIdProcessState.ProcessAttribRow;
						break;
				}
			}
		}

		/// <summary>
		/// Process AutoInsertSymbolIds for KnitOut KnittingElements
		/// </summary>
		/// <param name="element">Element</param>
		/// <param name="c">ImportedContainerMetaData</param>
		private void ProcessKeKnitOutSymbolIds(IModuleData element, ImportedContainerMetaData c)
		{
			// Built the same way as for knit-in, but here the entry data decides which row of the
			// block is marked or inserted.
			Dictionary<int, AnalysedVisualRowData> analysedVisualRows = new Dictionary<int, AnalysedVisualRowData>();
			
			AnalyseKeVisualRows4ProcessSymbolIds(analysedVisualRows);

			int bruttoKnittingWidth = 0;

			IRowData currentRow = null;
			INeedleDataSymbolId currentRowSymbolData = null;

			InsertSymIdProcessState state = InsertSymIdProcessState.ProcessAttribRow;
			// Both flags are reset at each entry row; after a transparent row has been deleted,
			// the rows that follow get CharBaseChargeBootleg instead of CharTableVorsteher.
			bool temporaryStopOrReturnOfInputRowHasInserted = false;
			bool transparentRowHasBeenDeleted = false;

			int currentAttribRowQualitativeData = 0;

			for (int rowCounter = 0; rowCounter < this.currentModuleData.StateData.Rows.Count(); rowCounter++)
			{
				currentRow = this.currentModuleData.StateData.GetRowByIndex(rowCounter);
				currentRowSymbolData = currentRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

				// Short rows are skipped here too, so they can appear between header rows without
				// breaking the sequence.
				if (currentRowSymbolData.Count() < 3)
				{
					continue;
				}
				switch (state)
				{
					case InsertSymIdProcessState.ProcessAttribRow:
						if (currentRowSymbolData[0] != SymbolId.CharIbBeginnFlecksAttrib)
						{
							continue;
						}
						else
						{
							state = InsertSymIdProcessState.ProcessRepeatRow;
							currentAttribRowQualitativeData = (int)currentRow.MetaData.GetCustomMetaData("AttributeRowId").Value;
						}
						break;
					case InsertSymIdProcessState.ProcessRepeatRow:
						if (currentRowSymbolData[0] != SymbolId.CharIbBeginnFlecksRepeat)
						{
							rowCounter--;
							state = InsertSymIdProcessState.ProcessAttribRow;
						}
						else
						{
							// Found the same way as the knit-in width, and used for the inserted
							// row and the transparency range.
							bruttoKnittingWidth = currentRowSymbolData.IndexOf(SymbolId.CharBegNytPatt);
							state = InsertSymIdProcessState.ProcessSearchRow;
						}
						break;
					case InsertSymIdProcessState.ProcessSearchRow:
						if (currentRowSymbolData[0] != SymbolId.CharIbBeginnFlecksSuch)
						{
							rowCounter--;
							state = InsertSymIdProcessState.ProcessAttribRow;
						}
						else
						{
							state = InsertSymIdProcessState.ProcessNeedleAllocationSearchRow;
						}
						break;
					case InsertSymIdProcessState.ProcessNeedleAllocationSearchRow:
						if (currentRowSymbolData[0] != SymbolId.CharIbBeginnFlecksEntry)
						{
							rowCounter--;
							state = InsertSymIdProcessState.ProcessAttribRow;
						}
						else
						{
							temporaryStopOrReturnOfInputRowHasInserted		= false;
							transparentRowHasBeenDeleted					= false;
							// Knit-out has no first-visual-row state, so table rows go straight to
							// per-row handling.
							state											= InsertSymIdProcessState.ProcessAdditionalVisualRows;
						}
						break;

					case InsertSymIdProcessState.ProcessAdditionalVisualRows:
						INeedleDataSymbolIdRw writeableRowData = null;

						// Throws if this row's visual row number has no entry from the analysis.
						AnalysedVisualRowData analysedVisualRowData2Process = analysedVisualRows[currentRow.VisualRowNumber];

						// A non-table row ends the block, and the same row is tested again as a
						// possible new entry row.
						if (currentRowSymbolData[0] != SymbolId.CharTableKnit)
						{
							rowCounter--;
							state = InsertSymIdProcessState.ProcessNeedleAllocationSearchRow;
							break;
						}

						// Values 1 and 6 from the attribute row pick the qualitative branches
						// below.
						bool isQualitativeAttribRow = (currentAttribRowQualitativeData == 1) || 
													  (currentAttribRowQualitativeData == 6);

						// In a qualitative block, a visual row with no knitting rows puts the
						// temporary stop on the first table row reached.
						if (isQualitativeAttribRow && analysedVisualRowData2Process.countKnittingRows == 0 && temporaryStopOrReturnOfInputRowHasInserted == false)
						{
							writeableRowData = currentRowSymbolData.GetWriteable();
							writeableRowData[0] = SymbolId.CharTableTempStopOrReturnOfInput;
							temporaryStopOrReturnOfInputRowHasInserted = true;
							analysedVisualRowData2Process.tempRefOrOverwriteRowInserted = true;

							currentRow.SetEx(NeedleDataKind.SymbolId, writeableRowData, true);
						}
						else if (isQualitativeAttribRow && analysedVisualRowData2Process.firstKnittingRowId == currentRow.RowId && temporaryStopOrReturnOfInputRowHasInserted == false)
						{
							// Otherwise, in a qualitative block, the first knitting row is marked,
							// but only if no temporary stop is set yet in this entry block.
							writeableRowData = currentRowSymbolData.GetWriteable();
							writeableRowData[0] = SymbolId.CharTableTempStopOrReturnOfInput;
							temporaryStopOrReturnOfInputRowHasInserted = true;
							analysedVisualRowData2Process.tempRefOrOverwriteRowInserted = true;

							currentRow.SetEx(NeedleDataKind.SymbolId, writeableRowData, true);
						}
						else if (!isQualitativeAttribRow && analysedVisualRowData2Process.firstTechnicalRowId == currentRow.RowId && temporaryStopOrReturnOfInputRowHasInserted == false)
						{
							// In other blocks, the temporary stop row is inserted at rowCounter -
							// 1, and rowCounter is not changed afterwards.
							InsertTechnicRow(	element,
												rowCounter - 1,
												bruttoKnittingWidth, 
												new SymbolId[] { SymbolId.CharTableTempStopOrReturnOfInput }, 
												(SymbolId)(ushort)61, 
												null, 
												currentRow.VisualRowNumber,
												true);

							temporaryStopOrReturnOfInputRowHasInserted = true;
							analysedVisualRowData2Process.tempRefOrOverwriteRowInserted = true;
						}
						else
						{
							//TechnicRow
							if (IsTransparentRow(currentRow, 1, bruttoKnittingWidth - 1))
							{
								// The remaining rows are checked for transparency; transparent
								// rows are removed from the module's state data.
								element.StateData.RemoveRow(currentRow);
								// Removing the row moves the next row down to this index, and the
								// step back makes the loop handle it next.
								rowCounter--;
								transparentRowHasBeenDeleted = true;
							}
							else
							{
								writeableRowData = currentRowSymbolData.GetWriteable();
								
								// The flag stays set for the rest of the entry block, so every
								// later non-transparent row in it gets CharBaseChargeBootleg.
								if (transparentRowHasBeenDeleted)
								{
									writeableRowData[0] = SymbolId.CharBaseChargeBootleg;
								}
								else
								{
									writeableRowData[0] = SymbolId.CharTableVorsteher;
								}									

								currentRow.SetEx(NeedleDataKind.SymbolId, writeableRowData, true);
							}
						}
						break;
					default:
						state = InsertSymIdProcessState.ProcessAttribRow;
						break;
				}
			}
		}
	}
}
