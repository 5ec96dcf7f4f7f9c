/*
 * Adds one row's system-level settings as child elements of a given XML element: presser foot,
 * reclaiming, plating colours, system function and warp cam actions. Each method reads the row's
 * control or needle data through row.GetOrDefault, looks up project tables on patternProject where
 * a key must be resolved to an index, and appends zero or more elements to xmlSystem. No method
 * changes shared state; the plating method only reads the platingInfo and usedPlatingKeys fields.
 * Every element is appended, so the order in which callers invoke these methods sets the order of
 * the children in xmlSystem.
 */
using System;
using System.Linq;

namespace Phx.Components.Technic
{
	using System.Xml.Linq;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData.Machine;
	using Phx.Components.Data.PatternData.State;
	using Phx.Components.Data.PatternData.Tables;

    internal partial class CreateSintral : ICreateSintral
	{
		/// <summary>
		/// Chooses the presser foot branch from the machine's PresserFootType, so only one branch
		/// runs per call. A machine type that matches none of the three branches adds nothing.
		/// Within each branch, presser foot data marked IsAuto means no explicit instruction, and
		/// the method returns without adding an element.
		/// </summary>
		private void SystemPresserFoot(IRowData row, XElement xmlSystem)
		{
			var machine = patternProject.PatternCollection.MachineData;
			if (machine.Attrib.System.PresserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeS)
			{
				var presserFoot = row.GetOrDefault<IControlDataPresserFootS>((ControlDataKind)ControlDataKind.PresserFootS);
				if (presserFoot.IsAuto)
				{
					return;
				}

				var pressFootElement = new XElement("PresserFoot");
				// An instruction outside the three listed cases still adds a PresserFoot element,
				// but with no Action attribute.
				switch (presserFoot.PresserFootInstruction)
				{
					case (PresserFootS)PresserFootS.TypeSOn:
						pressFootElement.Add(new XAttribute("Action", "On"));
						break;
					case (PresserFootS)PresserFootS.TypeSOnInKnittingRow:
						pressFootElement.Add(new XAttribute("Action", "OnWhenKnitting"));
						break;
					case (PresserFootS)PresserFootS.TypeSOnInTransferRow:
						pressFootElement.Add(new XAttribute("Action", "OnWhenTransfer"));
						break;
				}
				xmlSystem.Add(pressFootElement);
			}
			else if (machine.Attrib.System.PresserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW)
			{
				var presserFoot = row.GetOrDefault<IControlDataPresserFootW>((ControlDataKind)ControlDataKind.PresserFootW);
				if (presserFoot.IsAuto)
				{
					return;
				}

				var pressFootElement = new XElement("PresserFoot");
				pressFootElement.Add(new XAttribute("Action", "OnWhenWeave"));
				// SideWeave is written only when a side is set and is Front or Rear; any other
				// side value leaves the attribute out.
				if (presserFoot.SystemSide.HasValue)
				{
					switch (presserFoot.SystemSide.Value)
					{
						case PresserFootSystemSide.Front:
							pressFootElement.Add(new XAttribute("SideWeave", "Front"));
							break;
						case PresserFootSystemSide.Rear:
							pressFootElement.Add(new XAttribute("SideWeave", "Rear"));
							break;
						default:
							break;
					}
				}

				// 補正
				var correction = row.GetOrDefault<IControlDataPresserFootCorrection>((ControlDataKind)ControlDataKind.PresserFootCorrection);
				if (correction.Key != null)
				{
					// Only table entries with the same key and a non-null EsciIndex qualify, and
					// the first such entry supplies CorrIndex. When none match, the element is
					// still added without a correction.
					var tableCorrection = patternProject.TablePresserFootCorrection.Where(e => e.Key.Key == correction.Key.Value.Key && e.EsciIndex != null).ToArray();
					if (tableCorrection.Length > 0)
					{
						pressFootElement.Add(new XAttribute("CorrIndex", $"{tableCorrection[0].EsciIndex.Value}"));
					}
				}

				xmlSystem.Add(pressFootElement);
			}
			else if (machine.Attrib.System.PresserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK)
			{
				var presserFootW = row.GetOrDefault<IControlDataPresserFootW>((ControlDataKind)ControlDataKind.PresserFootW);
				var presserFootE = row.GetOrDefault<IControlDataPresserFootE>((ControlDataKind)ControlDataKind.PresserFootE);
				// The W and E settings are independent, so the element is skipped only when both
				// are automatic.
				if (presserFootW.IsAuto && presserFootE.IsAuto)
				{
					return;
				}

				var pressFootElement = new XElement("PresserFoot");
				// The Action reflects which sides are explicit: both give OnWhenWeaveAndKnitIn,
				// only W gives OnWhenWeave, and only E gives OnWhenKnitIn.
				if (!presserFootW.IsAuto && !presserFootE.IsAuto)
				{
					pressFootElement.Add(new XAttribute("Action", "OnWhenWeaveAndKnitIn"));
				}
				else if (!presserFootW.IsAuto)
				{
					pressFootElement.Add(new XAttribute("Action", "OnWhenWeave"));
				}
				else
				{
					pressFootElement.Add(new XAttribute("Action", "OnWhenKnitIn"));
				}

				// Side attributes are written only for the settings that are not automatic, so an
				// automatic W setting never yields SideWeave.
				if (!presserFootW.IsAuto)
				{
					if (presserFootW.SystemSide.HasValue)
					{
						switch (presserFootW.SystemSide.Value)
						{
							case PresserFootSystemSide.Front:
								pressFootElement.Add(new XAttribute("SideWeave", "Front"));
								break;
							case PresserFootSystemSide.Rear:
								pressFootElement.Add(new XAttribute("SideWeave", "Rear"));
								break;
							default:
								break;
						}
					}
				}

				if (!presserFootE.IsAuto)
				{
					if (presserFootE.SystemSide.HasValue)
					{
						switch (presserFootE.SystemSide.Value)
						{
							case PresserFootSystemSide.Front:
								pressFootElement.Add(new XAttribute("SideKnitIn", "Front"));
								break;
							case PresserFootSystemSide.Rear:
								pressFootElement.Add(new XAttribute("SideKnitIn", "Rear"));
								break;
							default:
								break;
						}
					}
				}

				// 補正
				var correction = row.GetOrDefault<IControlDataPresserFootCorrection>((ControlDataKind)ControlDataKind.PresserFootCorrection);
				if (correction.Key != null)
				{
					var tableCorrection = patternProject.TablePresserFootCorrection.Where(e => e.Key.Key == correction.Key.Value.Key && e.EsciIndex != null).ToArray();
					if (tableCorrection.Length > 0)
					{
						pressFootElement.Add(new XAttribute("CorrIndex", $"{tableCorrection[0].EsciIndex.Value}"));
					}
				}

				xmlSystem.Add(pressFootElement);
			}
		}

		/// <summary>
		/// Writes front and rear reclaiming elements, but only on machines whose system supports
		/// reclaiming.
		/// </summary>
		private void SystemReclaiming(IRowData row, XElement xmlSystem)
		{
			var machine = patternProject.PatternCollection.MachineData;
			if (!machine.Attrib.System.IsReclaiming)
			{
				return;
			}

			var reclaimingCntF = row.GetOrDefault<IControlDataReclaimingFront>((ControlDataKind)ControlDataKind.ReclaimingFront);
			var reclaimingCntR = row.GetOrDefault<IControlDataReclaimingRear>((ControlDataKind)ControlDataKind.ReclaimingRear);

			//reclaiming front
			if (reclaimingCntF.Key != null)
			{
				// The first table entry whose key matches supplies PnpIndex. If no entry matches,
				// no front Reclaiming element is written, which differs from the explicit Off
				// written when no key is set.
				foreach (var reclaimingItemF in patternProject.TableReclaiming)
				{
					if (reclaimingItemF.Key.Key == reclaimingCntF.Key.Value.Key)
					{
						xmlSystem.Add(new XElement("Reclaiming",
							new XAttribute("Bed", "Front"),
							new XAttribute("Type", "Index"),
							new XAttribute("Value", reclaimingItemF.PnpIndex)));
						break;
					}
				}
			}
			else
			{
				xmlSystem.Add(new XElement("Reclaiming",
							new XAttribute("Bed", "Front"),
							new XAttribute("Type", "Off")));
			}

			//reclaiming rear
			if (reclaimingCntR.Key != null)
			{
				foreach (var reclaimingItemR in patternProject.TableReclaiming)
				{
					if (reclaimingItemR.Key.Key == reclaimingCntR.Key.Value.Key)
					{
						xmlSystem.Add(new XElement("Reclaiming",
							new XAttribute("Bed", "Rear"),
							new XAttribute("Type", "Index"),
							new XAttribute("Value", reclaimingItemR.PnpIndex)));
						break;
					}
				}
			}
			else
			{
				xmlSystem.Add(new XElement("Reclaiming",
							new XAttribute("Bed", "Rear"),
							new XAttribute("Type", "Off")));
			}
		}

		/// <summary>
		/// Describes the span of needles in this row that carry plating colours, as a run-length
		/// encoded list of plating indices.
		/// </summary>
		private void SystemPlatingColors(IRowData row, XElement xmlSystem)
		{
			if (platingInfo == null || platingInfo.Count == 0)
			{
				return;
			}

			var colorF = row.GetOrDefault<INeedleDataColorIndexFront>((NeedleDataKind)NeedleDataKind.ColorIndexFront);
			var colorR = row.GetOrDefault<INeedleDataColorIndexRear>((NeedleDataKind)NeedleDataKind.ColorIndexRear);

			// 行内にプレーティング色があるかをチェック
			bool existPlatingF = colorF.Distinct().Select(e => e.Key).Intersect(usedPlatingKeys).Any();
			bool existPlatingR = colorR.Distinct().Select(e => e.Key).Intersect(usedPlatingKeys).Any();
			if (!existPlatingF && !existPlatingR)
			{
				return;
			}


			// プレーティング範囲特定
			int startIndex = int.MaxValue;
			int endIndex = int.MinValue;
			foreach (var key in usedPlatingKeys)
			{
				int indexF = colorF.IndexOf(e => e.Key == key);
				int indexR = colorR.IndexOf(e => e.Key == key);
				startIndex = ((indexF >= 0 && indexF < startIndex) ? indexF : startIndex);
				startIndex = ((indexR >= 0 && indexR < startIndex) ? indexR : startIndex);
				int lindexF = colorF.LastIndexOf(e => e.Key == key);
				int lindexR = colorR.LastIndexOf(e => e.Key == key);
				endIndex = ((lindexF >= 0 && lindexF > endIndex) ? lindexF : endIndex);
				endIndex = ((lindexR >= 0 && lindexR > endIndex) ? lindexR : endIndex);
			}

			if (startIndex == UInt16.MaxValue)
			{
				return;
			}

			// プレーティング色特定
			var platingColors = new UInt16[endIndex - startIndex + 1];
			UInt16 lastColor = UInt16.MaxValue;
			UInt16 lastColorPlatingIndex = UInt16.MaxValue;
			for (int i = startIndex; i <= endIndex; i++)
			{
				var colorValueF = colorF[i].Key;
				var colorValueR = colorR[i].Key;
				// The front colour takes priority, and the rear colour is used only where the
				// front one is 0. For example, front 0 and rear 5 gives 5, while front 3 and rear
				// 5 gives 3.
				var color = colorValueF > 0 ? colorValueF : (colorValueR > 0 ? colorValueR : (UInt16)0);
				if (color == 0)
				{
					platingColors[i - startIndex] = 0;
				}
				else if (color == lastColor)
				{
					platingColors[i - startIndex] = lastColorPlatingIndex;
				}
				else if (platingInfo.Any(e => e.platingKey == color))
				{
					lastColor = color;
					lastColorPlatingIndex = platingInfo.First(e => e.platingKey == color).index;
					platingColors[i - startIndex] = lastColorPlatingIndex;
				}
				else
				{
					// Colours that are not plating keys map to 0, the same value used for needles
					// without a colour.
					platingColors[i - startIndex] = 0;
				}
			}

			var platingColorElement = new XElement("PlatingColor");
			// Start and Num place the encoded list on the needle row. With a range of 2 to 9,
			// Start is 2 and Num is 8.
			platingColorElement.Add(new XAttribute("Start", startIndex));
			platingColorElement.Add(new XAttribute("Num", endIndex - startIndex + 1));
			platingColorElement.Add(new XAttribute("Colors", ConvertArrayToRLE<UInt16>(platingColors)));

			xmlSystem.Add(platingColorElement);
		}

		/// <summary>
		/// Maps the row's system function to a Function element's Type string. Any kind not listed
		/// in the switch leaves xmlSysFunction null, so no element is written.
		/// </summary>
		private void SystemSysFunction(IRowData row, XElement xmlSystem)
		{
			var controlSysFunction = row.GetOrDefault<IControlDataSystemFunction>((ControlDataKind)ControlDataKind.SystemFunction);
			var sysF = controlSysFunction.SystemFunction;
			if (!sysF.HasValue)
			{
				return;
			}
			string xmlSysFunction = null;
			switch (sysF.Value)
			{
				case SystemFunctionKind.SplitStitchFront:
					xmlSysFunction = "splitFront";
					break;
				case SystemFunctionKind.SplitStitchRear:
					xmlSysFunction = "splitRear";
					break;
				case SystemFunctionKind.SplitStitchFrontAndRear:
					xmlSysFunction = "splitFrontRear";
					break;
				case SystemFunctionKind.HoldFrontDeep:
					xmlSysFunction = "holdDeepWithTuckFront";
					break;
				case SystemFunctionKind.HoldRearDeep:
					xmlSysFunction = "holdDeepWithTuckRear";
					break;
				case SystemFunctionKind.HoldFrontAndRearDeep:
					xmlSysFunction = "holdDeepWithTuckFrontRear";
					break;
				// case SystemFunctionKind.FullTuckl1F: (other version)
				//	xmlSysFunction = "nonLoopSunkenTuckFront";
				//	break;
				// case SystemFunctionKind.FullTuck1R: (other version)
				//	xmlSysFunction = "nonLoopSunkenTuckRear";
				//	break;
				// case SystemFunctionKind.FullTuck1W: (other version)
				//	xmlSysFunction = "nonLoopSunkenTuckFrontRear";
				//	break;
				case SystemFunctionKind.DevoreeOneSystemFront:
					xmlSysFunction = "devore1SysFront";
					break;
				case SystemFunctionKind.DevoreeOneSystemRear:
					xmlSysFunction = "devore1SysRear";
					break;
				case SystemFunctionKind.DevoreeOneSystemFrontAndRear:
					xmlSysFunction = "devore1SysFrontRear";
					break;
				case SystemFunctionKind.FlexPlyFrontAndRear:
					var flypryF = row.GetOrDefault<INeedleDataSystemModificationFront>((NeedleDataKind)NeedleDataKind.SystemModificationFront).Any(e => false /* e == SystemModificationKind.FlyPry: other version */) ? true : false;
					var flypryR = row.GetOrDefault<INeedleDataSystemModificationRear>((NeedleDataKind)NeedleDataKind.SystemModificationRear).Any(e => false /* e == SystemModificationKind.FlyPry: other version */) ? true : false;
					// When both side flags are set, the combined value takes priority over the
					// single-side values. When neither is set, no Function element is produced.
					if (flypryF && flypryR)
					{
						xmlSysFunction = "flexPlyFrontRear";
					}
					else if (flypryF)
					{
						xmlSysFunction = "flexPlyFront";
					}
					else if (flypryR)
					{
						xmlSysFunction = "flexPlyRear";
					}
					break;
				default:
					break;
			}
			if (xmlSysFunction != null)
			{
				var functionTypeElement = new XElement("Function");
				functionTypeElement.Add(new XAttribute("Type", xmlSysFunction));
				xmlSystem.Add(functionTypeElement);
			}
		}

	/// <summary>
	/// ワープカム動作
	/// </summary>
	private void SystemWarpCamAction(IRowData row, XElement xmlSystem)
		{
			// First writes one Warp element for any explicit front or rear warp cam instruction.
			// It then writes one Warp element for each warp colour whose needle span contains a
			// rotating needle.
			var warpF = row.GetOrDefault<IControlDataWarpCamElementFront>((ControlDataKind)ControlDataKind.WarpCamElementFront);
			var warpR = row.GetOrDefault<IControlDataWarpCamElementRear>((ControlDataKind)ControlDataKind.WarpCamElementRear);
			// A null Instruction means that side has no explicit setting, and its attribute is
			// left out.
			var isWarpF = warpF.Instruction != null ? true : false;
			var isWarpR = warpR.Instruction != null ? true : false;
			var warpRot = row.GetOrDefault<INeedleDataWarpRotation>((NeedleDataKind)NeedleDataKind.WarpRotation);
			var warpCol = row.GetOrDefault<INeedleDataWarpYcColorKey>((NeedleDataKind)NeedleDataKind.WarpYcColorKey);

			// Entries with the empty key are removed so that only needles carrying a warp colour
			// produce elements.
			var colors = warpCol.Occurrences.Where(e => e.Key != Key16.Empty.Key).ToArray();
			if (isWarpF || isWarpR)
			{
				var element = new XElement("Warp");
				if (isWarpF)
				{
					var Instruction = warpF.Instruction.Value == WarpCamElementInstruction.On ? "On" : "Off";
					element.Add(new XAttribute("InstructionFront", Instruction));
				}
				if (isWarpR)
				{
					var Instruction = warpR.Instruction.Value == WarpCamElementInstruction.On ? "On" : "Off";
					element.Add(new XAttribute("InstructionRear", Instruction));
				}
				xmlSystem.Add(element);
			}

			foreach (var warpColor in colors)
			{
				// When no needle in the row rotates, every colour is skipped, so this loop adds no
				// elements.
				if(warpRot.All(e => e == WarpRotationKind.NoRotation))
				{
					continue;
				}
				var element = new XElement("Warp");
				// The span runs from the first to the last needle with this colour. For example, a
				// first needle of 10 and a last of 14 gives num 5.
				var colorStart = warpCol.IndexOf(e => e.Key == warpColor.Key);
				var num = warpCol.LastIndexOf(e => e.Key == warpColor.Key) - colorStart + 1;

				var warp = warpRot.ToArray();
				// The search is limited to that span. The first rotating needle inside it becomes
				// Start, while Num keeps the full span length counted from the colour's first
				// needle.
				var warpRotStart = Array.FindIndex(warp, colorStart, num,e => (UInt16)e != (UInt16)WarpRotationKind.NoRotation);
				if (warpRotStart < 0)
				{
					continue;
				}

				element.Add(new XAttribute("Start", warpRotStart));
				element.Add(new XAttribute("Num", num));
				// The key is written reduced by one. For example, key 3 is written as YcColor 2.
				element.Add(new XAttribute("YcColor", warpColor.Key - 1));
				string Move;
				// The direction of the first rotating needle alone sets Move for the whole colour
				// span.
				switch (warp[warpRotStart])
				{
					case WarpRotationKind.FrontSideLeft:
						Move = "FrontLeft";
						break;
					case WarpRotationKind.FrontSideRight:
						Move = "FrontRight";
						break;
					case WarpRotationKind.RearSideLeft:
						Move = "RearLeft";
						break;
					case WarpRotationKind.RearSideRight:
						Move = "RearRight";
						break;
					default:
						Move = "NoRotation";
						break;
				}
				element.Add(new XAttribute("Move", Move));
				xmlSystem.Add(element);
			}
		}
	}
}
