/*
 * Post-processes data from an M1 import: it renumbers visual rows and moves teach-in markers in an
 * imported module, merges a container description into the module's, and builds five debug pattern
 * elements from the first order's YC state, recolor state and imported YC entries. The static
 * helpers walk the live YC state and the imported YC dictionary forward by visual row, passing
 * positions in and out through ref parameters so a caller can loop over them. The sync helper
 * moves those positions back onto a given design visual row. The tetris helper moves definition
 * colours between the imported rows of one visual row. The instance methods share the
 * patternCollection and listImportedYcStateData fields.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.Importers.M1Import
{
	/// <summary>
	/// class that converts data stored inside a bin-file in M1 format in a Framework format
	/// </summary>
	public partial class ImportSPF : IImportSPF
	{
		/// <summary>
		/// Postproccess a already somehow loaded KE4 YC debugData
		/// </summary>
		/// <param name="c"></param>
		private void PostProcessKe4KeCheck( ImportedContainerMetaData c)
		{
			// The module is looked up by the container's unflagged key; without a region host
			// there is nothing to adjust.
			var o_keTarget = patternCollection.PatternProject.ModuleCollection.GetModuleRegionHost( c.keyUnflaggedInPattern.UnFlaggedKey);
			if( o_keTarget == null) return;
			var o_module = o_keTarget.Module;

			// rowCheckOffet is the number of visual rows inserted so far and shifts every later
			// row. i4checkLastVisualRowNR holds the previous row's renumbered visual row. The two
			// needle markers carry over from one row to the next.
			int rowCheckOffet = 0;
			int i4checkLastVisualRowNR = -1;
			int lastTeachInRowNeedle = -1;
			int lastTextAbbrechNeedle = -1;

			// NrOfNeedles is read again on every pass, so a needle added at the end of a pass is
			// seen by the next row.
			for( int currRow = 0; currRow < o_module.StateData.NrOfRows && o_module.StateData.NrOfNeedles > 1; currRow++)
			{
				var o_row = o_module.StateData.GetRowByIndex( currRow);

				var idData = o_row.GetOrDefault<INeedleDataSymbolId>( NeedleDataKind.SymbolId);
				// Only the symbol at needle 0 picks the branch below.
				var currSymbol = idData[ 0];

				// Example: visual rows 5, 5, 6, where the second row starts with TextAbbrechStart.
				// Row 0 stays 5. Row 1 matches 5, so the offset becomes 1 and the row becomes 6.
				// Row 2 gives 6+1=7, which is not 6, so it becomes 7.
				if( o_row.VisualRowNumber + rowCheckOffet == i4checkLastVisualRowNR)
				{
					if( currSymbol == SymbolId.TextAbbrechEnde || currSymbol == SymbolId.TextAbbrechStart || currSymbol == SymbolId.TextAbbrechZusatzfaden)
						rowCheckOffet += 1;
				}

				o_row.VisualRowNumber += rowCheckOffet;
				i4checkLastVisualRowNR = o_row.VisualRowNumber;

				// A Zusatzfaden row clears both markers. They are only set again when the row
				// above starts with TextAbbrechEnde.
				if( currSymbol == SymbolId.TextAbbrechZusatzfaden && currRow >= 1)
				{
					lastTeachInRowNeedle = -1;
					lastTextAbbrechNeedle = -1;

					var tIdData = o_module.StateData.GetRowByIndex( currRow - 1).GetOrDefault< INeedleDataSymbolId>( NeedleDataKind.SymbolId);

					if( tIdData[ 0] == SymbolId.TextAbbrechEnde)
					{
						// Finds the rightmost needle in this row that carries the Zeigen symbol.
						for( int n = o_module.StateData.NrOfNeedles - 1; n >= 0; n--)
						{
							if( idData[ n] == SymbolId.Zeigen)
							{
								lastTeachInRowNeedle = n;
								break;
							}
						}

						// Finds the rightmost needle in the row above whose symbol is neither
						// NoLine nor Dontcare.
						for( int n = o_module.StateData.NrOfNeedles - 1; n >= 0; n--)
						{
							if( tIdData[ n] != SymbolId.NoLine && tIdData[ n] != SymbolId.Dontcare)
							{
								lastTextAbbrechNeedle = n;
								break;
							}
						}

						// Both markers must be above 0, so needle 0 never counts as a match.
						if( lastTeachInRowNeedle < lastTextAbbrechNeedle && lastTeachInRowNeedle > 0 && lastTextAbbrechNeedle > 0)
						{
							var sIdData = idData.GetWriteable();
							var o_naFrontData = o_row.GetOrDefault< INeedleDataNeedleActionFront>( NeedleDataKind.NeedleActionFront).GetWriteable();
							var o_naRearData = o_row.GetOrDefault< INeedleDataNeedleActionRear>( NeedleDataKind.NeedleActionRear).GetWriteable();

							// Example: Zeigen at 10 and the row above ends at 14. Needles 10 to 13
							// get Not on both beds and NoLine, and needle 14 gets Stitch on both
							// beds and Zeigen.
							for( int n = lastTeachInRowNeedle; n < lastTextAbbrechNeedle; n++)
							{
								o_naFrontData[ n] = NeedleActionId.Not;
								o_naRearData[ n] = NeedleActionId.Not;
								sIdData[ n] = SymbolId.NoLine;
							}

							o_naFrontData[ lastTextAbbrechNeedle] = NeedleActionId.Stitch;
							o_naRearData[ lastTextAbbrechNeedle] = NeedleActionId.Stitch;
							sIdData[ lastTextAbbrechNeedle] = SymbolId.Zeigen;

							// All three kinds are stored back with Set so the row holds the edited
							// values.
							o_row.Set( NeedleDataKind.SymbolId, sIdData);
							o_row.Set( NeedleDataKind.NeedleActionFront, o_naFrontData);
							o_row.Set( NeedleDataKind.NeedleActionRear, o_naRearData);
						}
					}
				}
				else if( (ushort)currSymbol != 0 && currRow >= 1 && lastTeachInRowNeedle < o_module.StateData.NrOfNeedles && lastTeachInRowNeedle > 0)
				{

					// Applies to later non-zero rows while a teach-in marker from the last
					// Zusatzfaden row is still set. lastTeachInRowNeedle stays set even when the
					// move above was not done.
					var sIdData = idData.GetWriteable();
					var o_naFrontData = o_row.GetOrDefault< INeedleDataNeedleActionFront>( NeedleDataKind.NeedleActionFront).GetWriteable();
					var o_naRearData = o_row.GetOrDefault< INeedleDataNeedleActionRear>( NeedleDataKind.NeedleActionRear).GetWriteable();

					// To the right of the marker, needles whose front and rear action bytes are
					// both 0 become NoLine with Not on both beds. Needles that have an action keep
					// it.
					for( int n = lastTeachInRowNeedle + 1; n <= o_module.StateData.NrOfNeedles; n++)
					{
						if( (byte)o_naFrontData[ n] == (byte)0 && (byte)o_naRearData[ n] == (byte)0)
						{
							sIdData[ n] = SymbolId.NoLine;
							o_naFrontData[ n] = NeedleActionId.Not;
							o_naRearData[ n] = NeedleActionId.Not;
						}
					}

					o_row.Set( NeedleDataKind.SymbolId, sIdData);
					o_row.Set( NeedleDataKind.NeedleActionFront, o_naFrontData);
					o_row.Set( NeedleDataKind.NeedleActionRear, o_naRearData);
				}
				else if( (ushort)currSymbol == 0 && o_row.IsEmptyOrNANotRow && idData.Occurrences.Count == 1)
				{
					//data with zero string content. -> add correct knitting over needles;
					var o_naFrontData = o_row.GetOrDefault< INeedleDataNeedleActionFront>( NeedleDataKind.NeedleActionFront).GetWriteable();
					var o_naRearData = o_row.GetOrDefault< INeedleDataNeedleActionRear>( NeedleDataKind.NeedleActionRear).GetWriteable();

					// Reached when needle 0 has symbol 0, the row is empty or NA-not, and
					// idData.Occurrences holds a single entry. Every needle on both beds is set to
					// Not.
					for( int n = 0; n <= o_module.StateData.NrOfNeedles; n++)
					{
						o_naFrontData[ n] = NeedleActionId.Not;
						o_naRearData[ n] = NeedleActionId.Not;
					}

					o_row.Set( NeedleDataKind.NeedleActionFront, o_naFrontData);
					o_row.Set( NeedleDataKind.NeedleActionRear, o_naRearData);
				}

				// Adds one needle when the abbrech marker reaches the last needle. Example: marker
				// 9 with 10 needles gives 10 >= 10, so 11 needles. On the next row 10 >= 11 is
				// false, so it grows only once.
				if( lastTextAbbrechNeedle + 1 >= o_module.StateData.NrOfNeedles)
				{
					o_module.StateData.AddNeedles( 1);
				}
			}
		}

		/// <summary>
		/// postprocess the ke4 visual part (no orig patterndata and matrix use)
		/// </summary>
		/// <param name="c"></param>
		private void PostProcessKeUpdatesCommonMetaDataFromContainerMetaData( ImportedContainerMetaData c, bool bAdditive = true)
		{
			// Uses the same module lookup as the check above and returns when no host exists.
			var o_keTarget = patternCollection.PatternProject.ModuleCollection.GetModuleRegionHost( c.keyUnflaggedInPattern.UnFlaggedKey);
			if( o_keTarget == null) return;
			var o_module = o_keTarget.Module;

            // An empty description is replaced outright, whatever bAdditive says.
            if(o_module.MetaData.Description.Length== 0)
            {
                o_module.MetaData.Description = c.description;
                return;
            }

            // In additive mode the container description is appended only if it is not already a
            // substring. Example: "A\tB" plus "C" gives "A B C".
            if( bAdditive)
			{
				var newDesc = o_module.MetaData.Description;
				// Tabs become spaces only in the appended result. When nothing is appended, the
				// stored text keeps its tabs.
				newDesc = newDesc.Replace( "\t", " ");
				if( !o_module.MetaData.Description.Contains( c.description))
				{
					o_module.MetaData.Description = newDesc + " " + c.description;
				}
			}
		}

		private void CreateDebugYcStatePatternElements()
		{
			var nextFreeKey = patternCollection.PatternProject.PatternElementCollection.GetNextFreeKey();
			var AllKeys = patternCollection.PatternProject.PatternElementCollection.PatternElementKeys;

			// Debug keys start searching above 8000.
			var newFreeKey = new Key16( 8000);

			// Reads the first order and its first single pattern. First() throws when the order
			// has no single patterns.
			var toBOrder = patternCollection.Orders[ 0];

			var sp = toBOrder.SinglePatterns.First();

			var ycStateForPatternDebug = sp.YcState;

			var pe1 = patternCollection.PatternProject.PatternElementCollection.CreatePatternElement();
			pe1.CreatePatternElement( ycStateForPatternDebug.NrOfNeedles, ycStateForPatternDebug.NrOfRows);

			// Each new key is one above the previous one and skips keys already in AllKeys.
			// Example: if 8001 is taken, pe1 gets 8002. The counter only rises, so the five keys
			// differ from each other.
			newFreeKey.Key += 1;
			while( AllKeys.Contains( newFreeKey)) { newFreeKey.Key += 1; }

			pe1.Key = newFreeKey;
			pe1.MetaData.Source = PatternElementSource.Template;
			pe1.MetaData.Name = "_YcState_ImportedDefColor_DebugView_";

			var pe2 = patternCollection.PatternProject.PatternElementCollection.CreatePatternElement();
			pe2.CreatePatternElement( ycStateForPatternDebug.NrOfNeedles, ycStateForPatternDebug.NrOfRows);

			newFreeKey.Key += 1;
			while( AllKeys.Contains( newFreeKey)) { newFreeKey.Key += 1; }

			pe2.Key = newFreeKey;
			pe2.MetaData.Source = PatternElementSource.Template;
			pe2.MetaData.Name = "_YcState_Color__DebugView_";

			var pe3 = patternCollection.PatternProject.PatternElementCollection.CreatePatternElement();
			// pe3 has one row per imported YC entry, not one per YC state row.
			pe3.CreatePatternElement( ycStateForPatternDebug.NrOfNeedles, listImportedYcStateData.Count);

			newFreeKey.Key += 1;
			while( AllKeys.Contains( newFreeKey)) { newFreeKey.Key += 1; }

			pe3.Key = newFreeKey;
			pe3.MetaData.Source = PatternElementSource.Template;
			pe3.MetaData.Name = "_YcState_M1_RawData__DebugView_";

			var pe4 = patternCollection.PatternProject.PatternElementCollection.CreatePatternElement();
			pe4.CreatePatternElement( ycStateForPatternDebug.NrOfNeedles, ycStateForPatternDebug.NrOfRows);

			newFreeKey.Key += 1;
			while( AllKeys.Contains( newFreeKey)) { newFreeKey.Key += 1; }

			pe4.Key = newFreeKey;
			pe4.MetaData.Source = PatternElementSource.Template;
			pe4.MetaData.Name = "_YcState__";

			// For each YC state row, pe1 receives the definition colour keys and pe2 the colour
			// indexes, both copied onto ColorIndex front and rear. pe4 receives a full copy of the
			// row.
			for( int rowIdx = 0; rowIdx < ycStateForPatternDebug.NrOfRows; rowIdx++)
			{
				var sourceRow = ycStateForPatternDebug.GetRowByIndex( rowIdx);
				var sourceColorDefColFront = sourceRow.GetOrDefault< INeedleDataYcDefinitionColorKeyFront>( NeedleDataKind.YcDefinitionColorKeyFront);
				var sourceColorDefColRear = sourceRow.GetOrDefault< INeedleDataYcDefinitionColorKeyRear>( NeedleDataKind.YcDefinitionColorKeyRear);

				var destRow1 = pe1.StateData.GetRowByIndex( rowIdx);
				var destColorRow1ColFront = destRow1.GetOrDefault< INeedleDataColorIndexFront>( NeedleDataKind.ColorIndexFront).GetWriteable();
				var destColorRow1ColRear = destRow1.GetOrDefault< INeedleDataColorIndexRear>( NeedleDataKind.ColorIndexRear).GetWriteable();
				destColorRow1ColFront.CopyFrom( 0, sourceColorDefColFront, 0, ycStateForPatternDebug.NrOfNeedles);
				destColorRow1ColRear.CopyFrom( 0, sourceColorDefColRear, 0, ycStateForPatternDebug.NrOfNeedles);
				destRow1.Set( NeedleDataKind.ColorIndexFront, destColorRow1ColFront);
				destRow1.Set( NeedleDataKind.ColorIndexRear, destColorRow1ColRear);
				destRow1.VisualRowNumber = sourceRow.VisualRowNumber;
				destRow1.RowNumber = sourceRow.RowNumber;

				var sourceColorRow2ColFront = sourceRow.GetOrDefault< INeedleDataColorIndexFront>( NeedleDataKind.ColorIndexFront);
				var sourceColorRow2ColRear = sourceRow.GetOrDefault< INeedleDataColorIndexRear>( NeedleDataKind.ColorIndexRear);

				var destRow2 = pe2.StateData.GetRowByIndex( rowIdx);
				var destColorRow2ColFront = destRow2.GetOrDefault< INeedleDataColorIndexFront>( NeedleDataKind.ColorIndexFront).GetWriteable();
				var destColorRow2ColRear = destRow2.GetOrDefault< INeedleDataColorIndexRear>( NeedleDataKind.ColorIndexRear).GetWriteable();
				destColorRow2ColFront.CopyFrom( 0, sourceColorRow2ColFront, 0, ycStateForPatternDebug.NrOfNeedles);
				destColorRow2ColRear.CopyFrom( 0, sourceColorRow2ColRear, 0, ycStateForPatternDebug.NrOfNeedles);
				destRow2.Set( NeedleDataKind.ColorIndexFront, destColorRow2ColFront);
				destRow2.Set( NeedleDataKind.ColorIndexRear, destColorRow2ColRear);
				destRow2.VisualRowNumber = sourceRow.VisualRowNumber;
				destRow2.RowNumber = sourceRow.RowNumber;

				var sourceRow3 = ycStateForPatternDebug.GetRowByIndex( rowIdx);

				var destRow3 = pe4.StateData.GetRowByIndex( rowIdx);
				sourceRow3.CopyTo( destRow3, true);
				destRow3.VisualRowNumber = sourceRow3.VisualRowNumber;
				destRow3.RowNumber = sourceRow3.RowNumber;

				// When a row carries the source visual row metadata, it is packed in as
				// value*10000 plus the visual row. Example: source 3 and visual row 7 give 30007.
				var v3MiddleContainerVisualRowNrCmd = sourceRow3.MetaData.GetCustomMetaData( SPFM1_EXPORT_METADATA_SRC_VISUAL_ROW);
				if( v3MiddleContainerVisualRowNrCmd != null)
				{
					destRow3.VisualRowNumber += (int)v3MiddleContainerVisualRowNrCmd.Value * 10000;
				}
			}

			// toCheckRowIdx pairs each imported entry, in the dictionary's enumeration order, with
			// the next pe3 row.
			int toCheckRowIdx = 0;
			foreach( var ycDataRow in listImportedYcStateData)
			{
				//create empty ke
				var outRow3 = pe3.StateData.GetRowByIndex( toCheckRowIdx);
				var ke3ColorRow3ColFront = outRow3.GetOrDefault< INeedleDataColorIndexFront>( NeedleDataKind.ColorIndexFront).GetWriteable();
				var ke3ColorRow3ColRear = outRow3.GetOrDefault< INeedleDataColorIndexRear>( NeedleDataKind.ColorIndexRear).GetWriteable();
				var ke3SymbolIdRow3 = outRow3.GetOrDefault< INeedleDataSymbolId>( NeedleDataKind.SymbolId).GetWriteable();

				// The same definition colour goes to both the front and the rear bed.
				for( int ycNr = 0; ycNr < ycDataRow.Value.aYcDefinitionColors.Length; ycNr++)
				{
					ke3ColorRow3ColFront[ ycNr] = ycDataRow.Value.aYcDefinitionColors[ ycNr];
					ke3ColorRow3ColRear[ ycNr] = ycDataRow.Value.aYcDefinitionColors[ ycNr];
				}

				outRow3.Set( NeedleDataKind.ColorIndexFront, ke3ColorRow3ColFront);
				outRow3.Set( NeedleDataKind.ColorIndexRear, ke3ColorRow3ColRear);

				// The symbol buffer is read and written back unchanged through SetEx.
				outRow3.SetEx( NeedleDataKind.SymbolId, ke3SymbolIdRow3, true);

				outRow3.VisualRowNumber = ycDataRow.Value.visualRow;
				// RowNumber counts from 1 in entry order. The visual row comes from the entry,
				// with srcVisualRow*10000 added when it is not negative.
				outRow3.RowNumber = toCheckRowIdx + 1;
				if( ycDataRow.Value.srcVisualRow >= 0)
				{
					outRow3.VisualRowNumber += ycDataRow.Value.srcVisualRow * 10000;
				}

				toCheckRowIdx++;
			}

			// pe5 copies the first order's RecolorSlimState and uses the same 10000-based visual
			// row packing.
			var sourceKeTemp = patternCollection.Orders[ 0].RecolorSlimState;
			var pe5 = patternCollection.PatternProject.PatternElementCollection.CreatePatternElement();
			pe5.CreatePatternElement( sourceKeTemp.NrOfNeedles, sourceKeTemp.NrOfRows);

			newFreeKey.Key += 1;
			while( AllKeys.Contains( newFreeKey)) { newFreeKey.Key += 1; }

			pe5.Key = newFreeKey;
			pe5.MetaData.Source = PatternElementSource.Template;
			pe5.MetaData.Name = "_YcState_tRecolorSlimState_DebugView_";

			for( int rowIdx = 0; rowIdx < sourceKeTemp.NrOfRows; rowIdx++)
			{
				var sourceRow5 = sourceKeTemp.GetRowByIndex( rowIdx);
				var destRow5 = pe5.StateData.GetRowByIndex( rowIdx);
				sourceRow5.CopyTo( destRow5, true);
				destRow5.VisualRowNumber = sourceRow5.VisualRowNumber;
				destRow5.RowNumber = sourceRow5.RowNumber;

				var v5ContainerVisualRowNrCmd = sourceRow5.MetaData.GetCustomMetaData( SPFM1_EXPORT_METADATA_SRC_VISUAL_ROW);
				if( v5ContainerVisualRowNrCmd != null)
				{
					destRow5.VisualRowNumber += (int)v5ContainerVisualRowNrCmd.Value * 10000;
				}

			}

			if( patternCollection != null)
			{
				var o_templateManager = DependencyInjectionFactory.GetInstance< ITemplateManager>();

				// Change tracking is reset on all five elements before templates are loaded and
				// the elements are added.
				pe1.StateData.ResetChanges();
				pe2.StateData.ResetChanges();
				pe3.StateData.ResetChanges();
				pe4.StateData.ResetChanges();
				pe5.StateData.ResetChanges();

				o_templateManager.LoadSpezificTemplate( pe1.PatternProject.TableColor);
				o_templateManager.LoadSpezificTemplate( pe2.PatternProject.TableColor);
				o_templateManager.LoadSpezificTemplate( pe3.PatternProject.TableColor);
				o_templateManager.LoadSpezificTemplate( pe4.PatternProject.TableColor);
				o_templateManager.LoadSpezificTemplate( pe5.PatternProject.TableColor);

				// Each element's source changes from Template to PublicSubseq just before it is
				// added to the project collection.
				pe1.MetaData.Source = PatternElementSource.PublicSubseq;
				patternCollection.PatternProject.PatternElementCollection.AddPatternElement( pe1);

				pe2.MetaData.Source = PatternElementSource.PublicSubseq;
				patternCollection.PatternProject.PatternElementCollection.AddPatternElement( pe2);

				pe3.MetaData.Source = PatternElementSource.PublicSubseq;
				patternCollection.PatternProject.PatternElementCollection.AddPatternElement( pe3);

				pe4.MetaData.Source = PatternElementSource.PublicSubseq;
				patternCollection.PatternProject.PatternElementCollection.AddPatternElement( pe4);

				pe5.MetaData.Source = PatternElementSource.PublicSubseq;
				patternCollection.PatternProject.PatternElementCollection.AddPatternElement( pe5);
			}
		}

		/// <summary>
		/// Iterate YcState, but only return rows that contain knittingRows. On the first rows, situation only one row is returned. But if older yc state structure version, where
		/// no knitting rows were exported in series  for one visual row, multiple knitting rows might returned in the list
		/// </summary>
		/// <param name="visualRowNr"></param>
		/// <param name="designStateVisualRowNumber"></param>
		/// <param name="isDesignStateVisualRowNumber_UpdatedInThisVisualRow"></param>
		/// <param name="foundKnitRows"></param>
		/// <param name="ycState"></param>
		/// <returns></returns>
		static bool ProcessYcState_GetNextFittingYcStateVisualRow( ref int visualRowNr, ref int designStateVisualRowNumber, out bool isDesignStateVisualRowNumber_UpdatedInThisVisualRow, out List< IRowData> foundKnitRows, IYcStateData ycState)
		{
			// The list and the flag are reset first, so a false return leaves them empty and
			// unset.
			foundKnitRows = new List< IRowData>();
			isDesignStateVisualRowNumber_UpdatedInThisVisualRow = false;
			bool knitRowFound = false;

			// Visual rows are tried one after another, starting after the incoming visualRowNr,
			// until one holds a knit row. Visual rows without a knit row are skipped.
			while( !knitRowFound)
			{
				visualRowNr++;
				var rowsOfVisualRow = ycState.GetRowsOfVisualRow( visualRowNr);
				// Returns false when the lookup gives null or the counter passes NrOfVisualRows.
				// visualRowNr is left at the row that failed.
				if( rowsOfVisualRow == null || visualRowNr > ycState.NrOfVisualRows)
				{
					return false;
				}

				isDesignStateVisualRowNumber_UpdatedInThisVisualRow = false;
				foreach( var row in rowsOfVisualRow)
				{
					// Only the first row of this visual row that carries source-row metadata
					// updates designStateVisualRowNumber. The flag reports whether that happened
					// for the returned visual row.
					var v3ContainerVisualRowNrCmd = row.MetaData.GetCustomMetaData( SPFM1_EXPORT_METADATA_SRC_VISUAL_ROW);
					if( v3ContainerVisualRowNrCmd != null && isDesignStateVisualRowNumber_UpdatedInThisVisualRow == false)
					{
						designStateVisualRowNumber = (int)v3ContainerVisualRowNrCmd.Value;
						isDesignStateVisualRowNumber_UpdatedInThisVisualRow = true;
					}

					// Every knit row of this single visual row is collected; rows from earlier
					// skipped visual rows never reach the list.
					if( row.IsKnitRow)
					{
						foundKnitRows.Add( row);
						knitRowFound = true;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Revizes ycState visual row pos
		/// </summary>
		/// <param name="visualRowNr"></param>
		/// <param name="designVisualRowNr"></param>
		/// <param name="processRowPos"></param>
		/// <param name="foundRowsWithColor"></param>
		/// <param name="importedYcStateData"></param>
		/// <returns></returns>
		static bool ProcessYcState_GetNextFittingImportedYcStateVisualRow( ref int visualRowNr, ref int designVisualRowNr, ref int processRowPos, out List< ImportedYcStateData> foundRowsWithColor, SortedDictionary< int, ImportedYcStateData> importedYcStateData)
		{
			// The imported dictionary is treated as contiguous integer keys, so the first missing
			// key ends a search.
			foundRowsWithColor = new List< ImportedYcStateData>();

			ImportedYcStateData foundData = null;
			//today seems designvisualrow vr nr is NOT incremnt by every row. so visualtow = designv but rownr inceremnts, and if importAllRows, every row is instered... strange! so we got SFP-V3
			if( processRowPos > 0)
			{
				// Steps back one position, because the scan below increments before each probe.
				// The entry at processRowPos is therefore read again.
				processRowPos -= 1;
			}

			bool setDesignRowVisualRow= false;
			int rowsToInc = 0;

			while( true)
			{
				setDesignRowVisualRow = false;
				// Each pass targets the next visual row.
				visualRowNr += 1;

				//find begin of real data
				do
				{
					// Scans forward to the first entry of the target visual row. The first
					// srcVisualRow >= 0 met on the way is stored as the design row.
					processRowPos += 1;
					if( !importedYcStateData.TryGetValue( processRowPos, out foundData))
					{
						return false;
					}

					if( foundData.srcVisualRow >= 0 && setDesignRowVisualRow == false)
					{
						designVisualRowNr = foundData.srcVisualRow;
						setDesignRowVisualRow = true;
					}

				} while( foundData.visualRow != visualRowNr);

				// Collects the consecutive entries of the target visual row. Only entries with at
				// least one non-zero definition colour are returned. A matching srcVisualRow here
				// overrides the one found while scanning.
				bool rowValid = false;
				rowsToInc = 0;
				setDesignRowVisualRow = false;

				//valid if data found...
				do
				{
					if( !importedYcStateData.TryGetValue( processRowPos + rowsToInc, out foundData))
					{
						// Reaching the end of the data still returns true when a coloured entry
						// was already collected.
						return rowValid;
					}

					if( foundData.visualRow == visualRowNr)
					{
						if( !foundData.aYcDefinitionColors.All( a => a.Key == 0))
						{
							rowValid = true;
							foundRowsWithColor.Add( foundData);
						}

						if( foundData.srcVisualRow >= 0 && setDesignRowVisualRow == false)
						{
							designVisualRowNr = foundData.srcVisualRow;
							setDesignRowVisualRow = true;
						}

						rowsToInc++;
					}

				} while( foundData.visualRow == visualRowNr);

				// Example: key 1 is visual row 1 with all zeros, keys 2 and 3 are visual row 2
				// with only key 2 coloured, and key 4 is visual row 3. Starting at 0 and 0, row 1
				// fails. Row 2 returns [key 2] with visualRowNr 2 and processRowPos 2.
				if( rowValid)
				{
					break;
				}

				// A visual row with no colour moves the position to its last entry, and the search
				// goes on with the next visual row.
				processRowPos += rowsToInc - 1;
			}

			return true;
		}

		/// <summary>
		/// Finds out the correct visualRowNr, so next ProcessYcState_GetNextFittingImportedYcStateVisualRow trys to search for the row after
		/// => so mayvalue (also)changes
		/// </summary>
		/// <param name="m1ImportedDataVisualRowNr"></param>
		/// <param name="designVisualRowNr"></param>
		/// <param name="processRowPos"></param>
		/// <param name="importedYcStateData"></param>
		/// <returns></returns>
		private static bool ProcessYcState_SyncYcStateProcessRowPos( ref int m1ImportedDataVisualRowNr, int designVisualRowNr, ref int processRowPos, SortedDictionary< int, ImportedYcStateData> importedYcStateData)
		{
			int tolookRow = 0;
			int tolookRow2 = 0;

			int lastVisualRowNr = -1;
			ImportedYcStateData tData = null;
			// Walks back from processRowPos-1, skipping missing keys, until it meets a positive
			// source row more than 10 below the target. It stops at key 1 at the latest.
			tolookRow = processRowPos - 1;
			for( ; tolookRow > 0; tolookRow--)
			{
				if( importedYcStateData.TryGetValue( tolookRow, out tData))
				{
					if( tData.srcVisualRow > 0 && tData.srcVisualRow < designVisualRowNr - 10)
					{
						break;
					}
				}
			}
			// Starts the forward scan 50 positions further back, but never below 0.
			tolookRow = (tolookRow > 50) ? tolookRow - 50 : 0;

			bool found = false;
			// The forward scan stops at the first missing key. If the start key is absent, the
			// method returns false without changing anything.
			for( ; importedYcStateData.TryGetValue( tolookRow, out tData); tolookRow++)
			{
				if( tData.visualRow != lastVisualRowNr)
				{
					tolookRow2 = tolookRow;
				}

				if( tData.srcVisualRow == designVisualRowNr)
				{
					// Sets the visual row one below the match, because the next
					// GetNextFittingImported call increments before searching. It then lands on
					// the matched visual row.
					m1ImportedDataVisualRowNr = tData.visualRow - 1;
					found = true;
					break;
				}

				// Stops once the source rows have passed the target, so it returns false when the
				// target design row is absent.
				if( tData.srcVisualRow > designVisualRowNr)
				{
					break;
				}
			}

			if( found == true)
			{
				// Example: a match at key 40 with visualRow 9 gives 8 for the visual row and 39
				// for the position, when tolookRow2 is 40. The next call probes key 39 and then
				// key 40.
				processRowPos = tolookRow2 - 1;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Tetris detection, if more than one object is inside one visual rows (no_needle_cmd data in rear or front).
		/// </summary>
		/// <param name="rowsInCurrentVisualRow"></param>
		/// <param name="m1ImportedDataRowsInVisualRow"></param>
		private static void ProcessYcState_DoTetris4SeperateOutsiteFormSpans( List< IRowData> rowsInCurrentVisualRow, List< ImportedYcStateData> m1ImportedDataRowsInVisualRow)
		{
			// Expects at least one row and uses the first row's front action length as the needle
			// count.
			List< PhxSpan< int>> allText = new List< PhxSpan< int>>();

			bool[] needleActionForAllRows = new bool[ rowsInCurrentVisualRow[ 0].GetOrDefault< INeedleDataNeedleActionFront>( NeedleDataKind.NeedleActionFront).GetWriteable().Length];
			// A needle counts as used when any row has a rear action other than Not; front actions
			// are not checked.
			foreach( var row in rowsInCurrentVisualRow)
			{
				var rear = row.GetOrDefault< INeedleDataNeedleActionRear>( NeedleDataKind.NeedleActionRear);
				for( int i = 0; i < rear.Length; i++)
				{
					if( rear[ i] != NeedleActionId.Not)
					{
						needleActionForAllRows[ i] = true;
					}
				}
			}

			// Splits the needles into spans, one for each run of used needles, with each span
			// boundary at the middle of the unused gap. toIncNr marks where the last used run
			// ended.
			int lastStart = 0;
			int toIncNr = -1;
			bool lastActionValid = false;
			for( int i = 0; i < needleActionForAllRows.Length; i++)
			{
				var currActionValid = needleActionForAllRows[ i];
				// The last needle always closes the final span and is not itself tested for a
				// change.
				if( i == needleActionForAllRows.Length - 1)
				{
					var tSpan = new PhxSpan< int>( lastStart, i - lastStart + 1);
					allText.Add( tSpan);
					break;
				}

				if( currActionValid != lastActionValid)
				{
					if( currActionValid)
					{
						if( toIncNr >= 0)
						{
							// Example: 10 needles with 1-2 and 6-7 used. The gap starts at 3 and
							// the next run at 6, so the first span ends at (5+3)/2 = 4 and covers
							// 0-4. The last span covers 5-9.
							var tSpan = new PhxSpan< int>( lastStart, (i - 1 + toIncNr) / 2 - lastStart + 1);
							lastStart = (i - 1 + toIncNr) / 2 + 1;

							allText.Add( tSpan);
						}
					}
					else
					{
						toIncNr = i;
					}

					lastActionValid = currActionValid;
				}
			}

			// With fewer than two spans the imported rows are left unchanged.
			if( allText.Count >= 2)
			{
				//list are ordered!
				foreach( var span in allText)
				{
					// The last imported row is never tested, because it has no row below it.
					for( int i = 0; i < m1ImportedDataRowsInVisualRow.Count - 1; i++)
					{
						var toCheckRow = m1ImportedDataRowsInVisualRow[ i];

						bool validToProcess = true;
						// A row qualifies for a span when all its definition colours inside that
						// span are zero.
						for( int j = span.Start; j < span.Start + span.Count; j++)
						{
							if( toCheckRow.aYcDefinitionColors[ j].Key != 0)
							{
								validToProcess = false;
								break;
							}
						}

						if( validToProcess)
						{
							// From the qualifying row down, each zero slot in the span takes the
							// value of the row below, which is then zeroed. Each pass moves values
							// up by one row. Example: rows [0, 0, A] become [0, A, 0]. Row 1 then
							// holds A and does not qualify.
							for( int j = i; j < m1ImportedDataRowsInVisualRow.Count - 1; j++)
							{
								for( int k = span.Start; k < span.Start + span.Count; k++)
								{
									if( m1ImportedDataRowsInVisualRow[ j].aYcDefinitionColors[ k].Key == 0)
									{
										m1ImportedDataRowsInVisualRow[ j].aYcDefinitionColors[ k] = m1ImportedDataRowsInVisualRow[ j + 1].aYcDefinitionColors[ k];
										m1ImportedDataRowsInVisualRow[ j + 1].aYcDefinitionColors[ k] = new Key16( 0);
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
