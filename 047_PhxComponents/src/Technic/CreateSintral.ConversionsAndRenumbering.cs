using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Schema;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
	partial class CreateSintral : ICreateSintral
	{
	

		#region First check and then correct of SEN

		/// <summary>
		/// Check and correct SEN parameter.
		/// </summary>
		/// <returns></returns>
		private byte CheckAndCorrectSEN()
		{
			// When tandem is on or a comb usage is set, the value is forced to 1. Otherwise the
			// configured value is used.
			if(patternProject.PatternCollection.MachineData.Attrib.Tandem.IsEnabled == true)
			{
				return 1;
			}

			if((int)configData.CombUsage != 0)									// No WCA or YCSA input? -> WCA or YCSA
			{ 
				return 1;
			}

			return configData.SensUsed;
		}

		#endregion

		#region Warp camming actions (WCA)

		private void SystemWarpCamActionWithoutSwivel(IRowData row, Dictionary<ushort, List<IRowData>> rowsInStroke, ushort stroke, XElement xmlSystem)
		{
			IControlDataWarpCamElementFront  frontCamming = row.GetOrDefault< IControlDataWarpCamElementFront>(ControlDataKind.WarpCamElementFront);
			IControlDataWarpCamElementRear   rearCamming  = row.GetOrDefault< IControlDataWarpCamElementRear> (ControlDataKind.WarpCamElementRear);
			bool useFrontCammingInstruction = frontCamming.Instruction != null;
			bool useRearCammingInstruction = rearCamming.Instruction != null;
			INeedleDataWarpRotation  warpRotation  = row.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation);
			INeedleDataWarpYcColorKey warpYcColorKey = row.GetOrDefault<INeedleDataWarpYcColorKey>(NeedleDataKind.WarpYcColorKey);
			// Needles with an empty colour key are left out, so they never produce a warp element.
			Key16[] occurrencesWithoutError  = warpYcColorKey.Occurrences.Where(e => e.Key != Key16.Empty.Key).ToArray();

			// FRONT & REAR Camming action instr. same in all rows in the stroke, also there is no single "Through/E/A/T" instruction, set front or rear
			// The Check of whether both instr. are same in all rows is done in "FillStrokeList"

			// Camming instruction
			if( useFrontCammingInstruction || useRearCammingInstruction)
			{
				XElement xml_Wca = new XElement("Warp");
				if(useFrontCammingInstruction)
				{
					// Any instruction other than On, including other values that are not null, is
					// written as Off.
					string direction = frontCamming.Instruction == WarpCamElementInstruction.On ? "On" : "Off";
					xml_Wca.Add(new XAttribute("InstructionFront", direction));
				}
				if(useRearCammingInstruction)
				{
					string direction = rearCamming.Instruction == WarpCamElementInstruction.On ? "On" : "Off";
					xml_Wca.Add(new XAttribute("InstructionRear", direction));
				}
				xmlSystem.Add(xml_Wca);
			}

			// Check warp rotation in next rows when warp YC-color is set
			bool checkWarpRotationInNextRows = false;
			// Start and end of a sequence skip the warp rotation output. When no knitting system
			// is set, the output is always written.
			IControlDataEnums.KnittingSystem? knittingSystem = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;
			if(knittingSystem != null)
			{
				switch(knittingSystem)
				{
				// case IControlDataEnums.KnittingSystem.SequenceStart: (other version)
				// case IControlDataEnums.KnittingSystem.SequenceEnd: (other version)
				//	break;
				// For a moving sequence, rotation and colour keys come from the last row of the
				// stroke instead of the current row.
				// case IControlDataEnums.KnittingSystem.SequenceMoving: (other version)
				// // Get last row of stroke
				// IRowData lastRow          = rowsInStroke[stroke].Last();
				// warpRotation              = lastRow.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation);
				// warpYcColorKey            = lastRow.GetOrDefault<INeedleDataWarpYcColorKey>(NeedleDataKind.WarpYcColorKey);
				// occurrencesWithoutError   = warpYcColorKey.Occurrences.Where(e => e.Key != Key16.Empty.Key).ToArray();
				// checkWarpRotationInNextRows = true;
				// break;
				default:
					checkWarpRotationInNextRows = true;
					break;
				}
			}
			else
			{
				checkWarpRotationInNextRows = true;
			}

			// Warp rot. instr. and warp YC color instr. in an appropriate area must be set
			if(checkWarpRotationInNextRows)
			{
				foreach(Key16 warpColor in occurrencesWithoutError)
				{ 
					// This test does not depend on warpColor. For each colour, either an element
					// is written or, when there is no rotation at all in the row, nothing is
					// written for any colour.
					if(!warpRotation.All(e => e == WarpRotationKind.NoRotation))
					{ 
						XElement xml_Wca = new XElement("Warp");

						// Convert key to index
						int indexStart = warpYcColorKey.IndexOf(e => e.Key == warpColor.Key);
						int indexEnd = warpYcColorKey.LastIndexOf(e => e.Key == warpColor.Key);
						int numWarps = indexEnd - indexStart + 1;
	
						// Get first warp action for this color
						WarpRotationKind[] rot = warpRotation.ToArray();
						// This searches only this colour's span, from its first to its last
						// needle. If no needle in that span rotates, the result is -1, and
						// nothing is written for this colour.
						int firstCamming = Array.FindIndex(rot, indexStart, numWarps, e => e != WarpRotationKind.NoRotation);
						if(firstCamming < 0)
						{
							continue;
						}

						xml_Wca.Add(new XAttribute("Start", firstCamming));
						xml_Wca.Add(new XAttribute("Num", numWarps));
						// Colour keys are 1-based, and the output index is 0-based. For example,
						// key 3 is written as YcColor 2.
						xml_Wca.Add(new XAttribute("YcColor", warpColor.Key - 1));
					
						
						string warpDirection;

						// The Move written out is the opposite of the rotation stored at the first
						// rotating needle. For example, FrontLeft is written as RearRight.
						switch (rot[firstCamming])
						{
							case WarpRotationKind.FrontSideLeft:
								warpDirection = "RearRight";
								break;
							case WarpRotationKind.FrontSideRight:
								warpDirection = "RearLeft";
								break;
							case WarpRotationKind.RearSideLeft:
								warpDirection = "FrontRight";
								break;
							case WarpRotationKind.RearSideRight:
								warpDirection = "FrontLeft";
								break;
							default:
								warpDirection = "NoRotation";
								break;
						}

						xml_Wca.Add(new XAttribute("Move", warpDirection));

						xmlSystem.Add(xml_Wca);
					}

				}
			}
		}
		#endregion

		#region Yarn Length Control mode (YLCM)

		private void SystemYlcMode(IRowData row, XElement xmlSystem)
		{
			if(configData.YarnLengthControlWorkingMode == YarnLengthControlWorkingMode.None)
			{
				return;
			}

			IControlDataYlc ylcInstruction = row.GetOrDefault<IControlDataYlc>(ControlDataKind.Ylc);

			// YARN NEEDS OFFSET: Here only 'Off', End of movement is taken at instruction 'Off' in next carriage key line

			if(ylcInstruction.IsOff == null)
			{
				return;
			}

			// Only Off produces an element. A value of false writes nothing, and null returns
			// earlier.
			if((bool)ylcInstruction.IsOff)
			{
				string instr = "Off";
				XElement xml_Ylc = new XElement("YLC");
				xml_Ylc.Add(new XAttribute("Mode", instr));
				xmlSystem.Add(xml_Ylc);
			}

		}
		#endregion

		#region Needle action

		/// <summary>
		/// This maps each needle action byte to a designer code, keeping the same length and order.
		/// Unknown actions become 0.
		/// </summary>
		private byte[] NeedleActionToSmdEnum(byte[] needleAction)
		{
			byte[] smdDesignerEnumNeedleAction = new byte[needleAction.Length];
			int i = 0;
			foreach (byte na in needleAction)
			{
				switch ((NeedleActionId)na)
				{
					// case NeedleActionId.NoActionEmpty: (other version) //  0  Dot in schedule, no action
					// case NeedleActionId.OutsideRa: (other version)     //  1  (, only NS by Dobby)
					case NeedleActionId.Not: //  4 (dotted x, NA in inactive needle, only NS by Dobby)
						smdDesignerEnumNeedleAction[i] = 1; // EMPTY
						break;
					// case NeedleActionId.E_O_E: (other version)		//  131 
					// case NeedleActionId.E_O_C: (other version)		//  134
					// case NeedleActionId.Held_O_C: (other version)   //  135 ?
						// smdDesignerEnumNeedleAction[i] = 2; // (LEFT_AND)
						// break;
					// case NeedleActionId.Continue: (other version)     //  128  (), = NoAction in needle NA
					// case NeedleActionId.HardMiss: (other version)   //  132 ? former Fabric in Miss or Hard miss, but is formally OFF
					// case NeedleActionId.ExtendedLioaMiss: (other version) //  139  = same as Floating in LIOA
						// smdDesignerEnumNeedleAction[i] = 3; // FNH (NO_MOVE)						
						// break;
					case NeedleActionId.Stitch:         //  129  (S)
					// case NeedleActionId.Hold: (other version)         //  133  (H) = same as KnitHold in LIOA
						smdDesignerEnumNeedleAction[i] = 4; // (JACQUARD)
						break;
					// case NeedleActionId.E_O_EB: (other version)		 //  33 (E/B)       E/A / AB-B-flag
					// case NeedleActionId.E_O_CB: (other version)		 //  34 (C/B)       E/A / AB-B-flag
						// smdDesignerEnumNeedleAction[i] = 5; // (RIGHT_AND)
						// break;
					// case NeedleActionId.EMiss: (other version)		//  32  7  E/A / AB-B-flag
						// smdDesignerEnumNeedleAction[i] = 6; // (EB)
						// break;
					// case NeedleActionId.ET: (other version)			//  130 8       VS=MS?
					// case NeedleActionId.ETEorB: (other version)		//  138         Still exists?
						// smdDesignerEnumNeedleAction[i] = 7; // (NO_MOVE2)
						// break;
					// case NeedleActionId.LoadTuckKeep: (other version) //  64  (Load, same as ExtendedLioaRaiseClearAsseDeclare) is not in LIOA!
					// case NeedleActionId.LoadTuckOpen: (other version) //  67  + (Load/Loop, same as ExtendedLioaRaiseClearAssePrePosDeclare) in LIOA
					// case NeedleActionId.TransferToNeedleCylinder: (other version) //  71 ? + (TransferToNeedleCylinder, same as ExtendedLioaRaiseClearAssePrePosDeclareTransfer) in LIOA
						// smdDesignerEnumNeedleAction[i] = 12; // (Plush)
						// break;
					// case NeedleActionId.LoadHeelTuckKeep: (other version) //  65 (LoadHeel, same as ExtendedLioaHeelLoadRaiseClearAssePrePosDeclare) + is not in LIOA!
					// case NeedleActionId.LoadHeelTuckOpen: (other version) //  68 Load/Loop/Heel (same as ExtendedLioaHeelLoadRaiseClearAssePrePosDeclareWithSlidingTuck), missing in WLE3-2, but added in Synthesizer 2013-09-24)
						// smdDesignerEnumNeedleAction[i] = 16; // (LOADHEEL)
						// break;
					case NeedleActionId.Float:		//  136  +  (OFF) Miss is missing ! ("2 x FFF" instead?)
					// case NeedleActionId.D2: (other version)			//  140 ?    Still exists ?
						smdDesignerEnumNeedleAction[i] = 9; // (MS)
						break;
					// case NeedleActionId.E_O_E_LiftTuck: (other version)    //137  (E/A: Position Error Recovery, Loadhook)
						// smdDesignerEnumNeedleAction[i] = 11; // (E/A)
						// break;
					default:                          //  (not combined with such or variants with NA in inactive needle)
						smdDesignerEnumNeedleAction[i] = 0; // (N/A)
						break;
				}
				++i;
			}
			return smdDesignerEnumNeedleAction;
		}

		/// <summary>
		/// This is true for any action except the empty, outside and no-needle kinds. eoe below
		/// uses the same test.
		/// </summary>
		internal static bool eoc(NeedleActionId na)
		{
			return true /* na != NeedleActionId.NoActionEmpty: other version */ &&
			       true /* na != NeedleActionId.OutsideRa: other version */ &&
			       true /* na != NeedleActionId.OutsideKnittingWidth: other version */ &&
			       na != NeedleActionId.Not;
		}

		internal static bool eoe(NeedleActionId na)
		{
			return true /* na != NeedleActionId.NoActionEmpty: other version */ &&
			       true /* na != NeedleActionId.OutsideRa: other version */ &&
			       true /* na != NeedleActionId.OutsideKnittingWidth: other version */ &&
			       na != NeedleActionId.Not;
		}
		#endregion

		#region Method for converting arrays to a RLE-encoded string
		/// <summary>
		/// The output is "[header]data". The header assigns letters A, B, C and so on to the values
		/// in order of first appearance, written as "value=letter" with no separator. In the data,
		/// each run is its count followed by the letter, and the count is left out when it is 1.
		/// </summary>
		private string ConvertArrayToRLE<T>(T[] valueArray)
		{
			char[] Char4Bmp = new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H',
											 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P',
											 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'};

			Dictionary<T, Char> charsForBitMaps = new Dictionary<T, char>();

			StringBuilder header = new StringBuilder();                   // Header: Mapping of bitmap to keys
			StringBuilder rleEncodedData = new StringBuilder();           // RLE encoded part 

			int i = 0;
			int bitmapCounter = 0;

			while (i < valueArray.Length)
			{
				int occurrencesInARow = 0;
				T actualValue = valueArray[i];

				// Count equal bits in a row
				while (i < valueArray.Length && valueArray[i].Equals(actualValue))
				{ 
					++i;
					++occurrencesInARow;
				}

				// Has ProblemBitmap already a associated char?
				Char currentValueBitMap;
				if (charsForBitMaps.ContainsKey(actualValue))
				{
					currentValueBitMap = charsForBitMaps[actualValue];
				}
				else
				{
					// Only 26 letters exist. A 27th distinct value would index past Char4Bmp and
					// throw.
					currentValueBitMap = Char4Bmp[bitmapCounter];
					// The value's ToString() is used as written. A value whose text contains "="
					// or a letter could make the header ambiguous.
					header.AppendFormat("{0}={1}", actualValue, currentValueBitMap);
					charsForBitMaps.Add(actualValue, currentValueBitMap);
					++bitmapCounter;
				}

				// Optimize encoding of single occurrences (value is implizit 1)
				if (occurrencesInARow == 1)
				{
					rleEncodedData.Append(currentValueBitMap);
				}
				else
				{
					// Example: [5,5,5,7,5] gives "[5=A7=B]3ABA".
					rleEncodedData.Append(occurrencesInARow).Append(currentValueBitMap);
				}
			}
			return "[" + header.ToString() + "]" + rleEncodedData.ToString();
		}

		/// <summary>
		/// This encodes runs of true as T and false as F, with no header. Example: [T,T,F] gives
		/// "2TF". An empty array gives an empty string.
		/// </summary>
		private string ConvertArrayToRLE(bool[] valueArray)
		{
			StringBuilder rleEncodedData = new StringBuilder();           // RLE encoded part 

			int i = 0;

			while (i < valueArray.Length)
			{
				int occurrencesInARow = 0;
				bool actualValue = valueArray[i];

				// Count equal bits in a row
				while (i < valueArray.Length && valueArray[i] == actualValue)
				{
					++i;
					++occurrencesInARow;
				}

				// Optimize encoding of single occurrences (value is implizit 1)
				if (occurrencesInARow == 1)
				{
					rleEncodedData.Append(actualValue ? 'T' : 'F');
				}
				else
				{
					rleEncodedData.Append(occurrencesInARow).Append(actualValue ? 'T' : 'F');
				}
			}
			return rleEncodedData.ToString();
		}
		#endregion

		/// <summary>
		/// Is one shape (form) defined and used in the pattern?
		/// </summary>
		private bool IsShapeDefined()
		{
			// A shape counts as used if any pending form has a shape key, or if any front or rear
			// needle action anywhere is NoNeedleAction.
			if(state.SinglePattern.PendingForms.Any(e => e.SingleShapeKey.Key != Key16.Empty.Key))
			{
				return true;
			}


			foreach(IRowData row in sourceState.Rows)
			{
				if(row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.Any(na => na == NeedleActionId.Not))
				{
					return true;
				}
				if(row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences.Any(na => na == NeedleActionId.Not))
				{
					return true;
				}
			}

			return false;
		}

		#region Support tables

		/// <summary>
		/// Convert YC name e.g. "01A" to YC number e.g. 1. For "02B" YC number is 6.
		/// </summary>
		/// <param name="ycName"></param>
		/// <param name="ycNum"></param>
		/// <returns></returns>
		private bool ConvertYcNameToNum(string ycName, out int ycNum)
		{
			// ycNum stays -1 whenever the method returns false.
			ycNum = -1;
			int numHighBits;
			// Only 2- or 3-character names are accepted. The leading 1 or 2 characters must parse
			// as an integer, and the last must be A to D.
			if(ycName.Length == 2)
			{
				if(!Int32.TryParse(ycName.Substring(0, 1), out numHighBits))
				{
					return false;
				}
			}
			else if(ycName.Length == 3)
			{
				if(!Int32.TryParse(ycName.Substring(0, 2), out numHighBits))
				{
					return false;
				}
			}
			else
			{
				return false;
			}

			// Each number groups four letters A to D. So "01A" gives 4*0+1 = 1, and "02B" gives
			// 4*1+2 = 6.
			ycNum = 4 * (numHighBits - 1);

			switch(ycName[ycName.Length - 1])
			{
			case 'A':
				ycNum += 1;
				break;
			case 'B':
				ycNum += 2;
				break;
			case 'C':
				ycNum += 3;
				break;
			case 'D':
				ycNum += 4;
				break;
			default:
				return false;
			}
			return true;
		}

		#endregion

		#region Re-Numbering

		/// <summary>
		/// Check if a renumbering should be done for events.
		/// </summary>
		private bool CheckForRenumberStroke(IStateDataBase state)
		{
			// The first pass checks that stroke numbers start at 1 and rise by exactly 1 at each
			// change. Any gap, step back or different first number asks for renumbering.
			ushort lastStrokeNum = 0;
			bool firstRow = true;

			foreach(IRowData row in state.Rows)
			{
				ushort strokeNum = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number.GetValueOrDefault();

				if(firstRow)
				{
					if(strokeNum != 1)
					{ 
						return true;
					}
				}
				else if(strokeNum != lastStrokeNum)			// only new stroke...
				{
					if(strokeNum - lastStrokeNum != 1)		// ...and must increment by 1
					{
						return true;
					}
				}
				lastStrokeNum = strokeNum;
				firstRow = false;
			}

			// The second pass checks the carriage direction. Rows with the same stroke number must
			// share a direction, and each new stroke must reverse it. Rows with no direction count
			// as moving to the right, and only rows moving right or left are tested.
			lastStrokeNum = 0;
			CarriageDirection lastCarriageDirection = CarriageDirection.LeftToRight;
			firstRow = true;

			foreach(IRowData row in state.Rows)
			{
				ushort strokeNum = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number.GetValueOrDefault();

				IControlDataCarriageDirection ctrlDir = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
				CarriageDirection dir = ctrlDir.CarriageDirectionInstruction!=null ? (CarriageDirection)ctrlDir.CarriageDirectionInstruction :  (CarriageDirection.LeftToRight);
				if((dir == CarriageDirection.LeftToRight) || (dir == CarriageDirection.RightToLeft))
				{
					if(firstRow)
					{
						firstRow = false;
						lastStrokeNum = strokeNum;
						lastCarriageDirection = dir;
					}
					else
					{
						if(strokeNum == lastStrokeNum)
						{
							if(dir != lastCarriageDirection)
							{
								return true;
							}
						}
						else
						{
							if(dir == lastCarriageDirection)
							{
								return true;
							}
							lastCarriageDirection = dir;
						}
						lastStrokeNum = strokeNum;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Re-numbering of stroke numbers for events which have an extended travel.
		/// </summary>
		private bool RenumberStroke(IStateDataBase state)
		{
			// The table keys of the extended cycles
			HashSet<UInt16> extendedCycleKeys = new HashSet<UInt16>();
			foreach(ITableItemRefCycle cycle in patternProject.TableCycle)
			{
				// If the table is used in the project
				if(patternProject.UsedInformation.IsTableKeyUsed(TableKind.Cycle, cycle.Key))
				{
					// ...and used in the pattern...
					if(!usedTableData[TableKind.Cycle].Contains(cycle.Key))
					{
						continue;
					}

					// Only cycles with extended travel
					if(cycle.CycleBehavior == CycleBehaviorType.RowHeightCycle ||
					   cycle.CycleBehavior == CycleBehaviorType.RowSwitchableCycle ||
					   cycle.CycleBehavior == CycleBehaviorType.RowEndlessLoop)
					{
						extendedCycleKeys.Add(cycle.Key.Key);
					}
				}
			}

			// The start/end row of the last item of the cycle used in the pattern
			Dictionary<UInt16, int> startRows = new Dictionary<UInt16, int>();
			Dictionary<UInt16, int> endRows = new Dictionary<UInt16, int>();

			foreach(IRowData row in sourceState.Rows)
			{
				IControlDataCycles usedCycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);

				if(usedCycles.Count() != 0)           // Used count or not empty
				{
					foreach(Key16 cycleKeys in usedCycles.Keys)
					{
						if(extendedCycleKeys.Contains(cycleKeys.Key))
						{
							if(!startRows.ContainsKey(cycleKeys.Key))
							{
								// This keeps the first and last row where each extended cycle
								// occurs in the source rows.
								startRows.Add(cycleKeys.Key, row.RowNumber);
							}

							if(endRows.ContainsKey(cycleKeys.Key))
							{
								endRows[cycleKeys.Key] = row.RowNumber;
							}
							else
							{
								endRows.Add(cycleKeys.Key, row.RowNumber);
							}
						}
					}
				}
			}
			
			// Renumbering
			bool renumbering = false;

			// Stroke wich should be renumbered
			ushort renumStroke = 0;

			// List of rows which belongs to the stroke which should be renumbered
			List<IRowData> rowList = new List<IRowData>();

			// The carriage direction of the last stroke
			CarriageDirection lastCarriageDirection =
				state.Rows.First().GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.GetValueOrDefault();

			// The last processing row
			IRowData lastRowFromNewStroke = null;

			bool newStroke = false;			// Should be set for each new stroke


			// Iterate over all rows...
			foreach(IRowData row in state.Rows)
			{
				// Get carriage movement from the actual row
				CarriageDirection actualCarriageDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.GetValueOrDefault();

				// Is start of a new stroke?
				bool firstRow = row.RowNumber == 1;
				bool notMoving = (actualCarriageDirection != CarriageDirection.LeftToRight && actualCarriageDirection != CarriageDirection.RightToLeft);
				// Rows that neither start nor end an extended cycle and whose carriage does not
				// move to the right or left stay in the current stroke. Row 1 also always joins it
				// without starting a new stroke.
				bool extendedStart = row.RowNumber > 1 && startRows.ContainsValue(row.RowNumber);
				// This reads lastRowFromNewStroke from the previous pass. Row 1 always sets it
				// first, and the RowNumber > 1 check keeps it from being read before that.
				bool extendedEnd = row.RowNumber > 1 && endRows.ContainsValue(lastRowFromNewStroke.RowNumber);

				if(firstRow || (notMoving && !extendedStart && !extendedEnd) )
				{
					rowList.Add(row);
					lastRowFromNewStroke = row;
				}
				else 
				{
					if(!firstRow && (extendedStart || extendedEnd))
					{
						newStroke = true;
					}

					// A new stroke begins only where the carriage reverses between right and left.
					// Two moving rows in the same direction stay in one stroke unless a cycle
					// boundary splits them.
					if(actualCarriageDirection == CarriageDirection.LeftToRight && lastCarriageDirection == CarriageDirection.RightToLeft ||
					   actualCarriageDirection == CarriageDirection.RightToLeft && lastCarriageDirection == CarriageDirection.LeftToRight)
					{
						newStroke = true;
					}

					// The collected rows of the finished stroke get the next number, counted from
					// 1. Only rows whose number changes are written back, so the return value is
					// true only if at least one row was renumbered.
					if(newStroke)
					{
						newStroke = false;

						renumStroke++;

						foreach(IRowData rowInOldStroke in rowList)
						{
							// Only snapShot diff
							IControlDataStrokeNumberRw strokeNumber = rowInOldStroke.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).GetWriteable();
							if(strokeNumber.Number != renumStroke)
							{
								renumbering = true;					// Set next test to "renumbering done"
								strokeNumber.SetNumber(renumStroke);
								rowInOldStroke.Set(ControlDataKind.StrokeNumber, strokeNumber);
							}
						}
						rowList.Clear();
					}

					// it is the last done row
					rowList.Add(row);
					lastCarriageDirection = actualCarriageDirection;
					lastRowFromNewStroke = row;
				}
			}

			// Rows still in rowList after the loop belong to the last stroke and get the next
			// number here.
			if(rowList.Count > 0)
			{
				renumStroke++;

				foreach(IRowData rowInOldStroke in rowList)
				{
					IControlDataStrokeNumberRw strokeNumber = rowInOldStroke.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).GetWriteable();
					if(strokeNumber.Number != renumStroke)
					{
						renumbering = true;
						strokeNumber.SetNumber(renumStroke);
						rowInOldStroke.Set(ControlDataKind.StrokeNumber, strokeNumber);
					}
				}
			}
			return renumbering;
		}
		#endregion

		#region Plating color

		/// <summary>
		/// Create list with all used platings
		/// the list must be ordered due the usage of the index in the rows
		/// </summary>
		private List<PlatingInfo> CreatePlatingInfo()
		{
			ITableRefPlatingColor platingColor = patternProject.TablePlatingColor;
			ITableRefYpi tableYpi = patternProject.TableYpi;
			if(platingColor.Count == 0)
			{
				return new List<PlatingInfo>();
			}

			ushort idx = 0;

			List<PlatingInfo> list = new List<PlatingInfo>();

			foreach(ITableItemRefPlatingColor p in platingColor)
			{
				// idx counts every table entry, including those skipped. This keeps the 1-based
				// index matching the entry's position in the table, which the rows refer to.
				idx++;

				// Is at least one YPI or one yarn color key or one weft yarn flags are set?
				if(p.GetColorAndYpiKeys().Any() == false)
				{
					continue;
				}

				for(int i = 0;i < p.NumberOfColors;i++)
				{
					Key16 colorKey = p.GetColorKey(i);

					// Is yarn color key empty?
					if(colorKey.Key == Key16.Empty.Key)
					{
						continue;
					}

					// get ypi 
					Key16 ypiKey = p.GetYpiKey(i);

					WeftYarnFlags flags = p.GetWeftYarnFlags(i);

					// if YPI and weft flag dont set
					if(ypiKey.Key == Key16.Empty.Key && flags == WeftYarnFlags.Empty)
					{
						continue;
					}

					colorKey.GetColorKeyMainAndSubNumber(out ushort yarnColor, out ushort yarnColorIndex);

					PlatingInfo item = new PlatingInfo();
					item.platingKey   = p.Key.Key;                           
					item.index        = idx;                                          // 1-based index (1...n)		
					item.yarnColor    = (ushort)yarnColor;						
					item.weftYarnCarrierType = flags;
	
					// If the YPI key is not in the table, YPI keeps the default of a new
					// PlatingInfo.
					if(ypiKey.Key != Key16.Empty.Key)
					{
						if(tableYpi.ContainsKey(ypiKey))
						{
							item.YPI = (ushort)tableYpi[ypiKey].YpiIndex;
						}
					}

					list.Add(item);
				}
			}
			return list;
		}

		private List<ushort> UsedPlatingColors()
		{
			ITableRefPlatingColor platingColor = patternProject.TablePlatingColor;
            if(platingColor.Count == 0)
			{
				return new List<ushort>();
			}
			// Only entries with at least one colour or YPI key are listed, given as their table
			// keys in table order.
			return platingColor.Where(e => e.GetColorAndYpiKeys().Any()).Select(e => (ushort)e.Key.Key).ToList();
		}
		#endregion

		#region Name of SINTRAL pattern
		private string GenerateSintralName()
		{
			IInterProcessData intData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
			bool areProjNamePreferred = intData.GetUseProjectNameInSintral();
			bool arePattNamePreferred = intData.GetUsePatternNameInSintral();

			// With both names selected the result is "project_pattern". With neither, it falls
			// back to the pattern name.
			if (areProjNamePreferred && arePattNamePreferred)
			{
				return patternProject.PatternCollection.MetaData.Name + "_"  + singlePattern.Name;
			}
			else if (areProjNamePreferred)
			{
				return patternProject.PatternCollection.MetaData.Name ;
			}

			return singlePattern.Name;
		}
		#endregion

		#region Member variables

		private readonly Dictionary<ushort, ushort> mainTakeDownKeyToIndex = new Dictionary<ushort, ushort>();
		private readonly Dictionary<ushort, ushort> auxTakeDownKeyToIndex = new Dictionary<ushort, ushort>();
		private readonly Dictionary<ushort, ushort> beltTakeDownKeyToIndex = new Dictionary<ushort, ushort>();

		#endregion
	}
}
