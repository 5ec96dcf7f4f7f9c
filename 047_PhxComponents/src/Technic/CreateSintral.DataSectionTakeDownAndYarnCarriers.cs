using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;

namespace Phx.Components.Technic;

internal partial class CreateSintral : ICreateSintral
{
	private void DataSection_TakeDownAux(XElement dataSection)
	{
		if (!patternProject.PatternCollection.MachineData.Attrib.AuxTakeDown.IsEnabled)
		{
			return;
		}
		IEnumerable<Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownAuxiliary> enumerable = patternProject.TableTakeDownAuxiliary.Where((Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownAuxiliary e) => e.IsInSetup || e.IsUsedInSintralFunction || usedTableData[Phx.Components.Data.PatternData.Tables.TableKind.TakeDownAuxiliary].Contains(e.Key));
		XElement xElement = new XElement("AuxWazList");
		ushort num = 0;
		foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownAuxiliary item in enumerable.OrderBy((Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownAuxiliary a) => a.WPFIndex))
		{
			// The map stores the one-based index that this entry is about to be given. It is
			// filled before the entry is known to have any setting, so a key can map to an index
			// whose element is never written.
			auxTakeDownKeyToIndex[item.Key.Key] = (ushort)(num + 1);
			num++;
			XElement xElement2 = new XElement("AuxWaz");
			xElement2.Add(new XAttribute("Index", num));
			xElement2.Add(new XAttribute("WMF", item.WPFIndex.GetValueOrDefault()));
			bool flag = false;
			TakeDownAuxiliaryOpenInstruction? takeDownAuxiliaryOpenInstruction = item.GetTakeDownAuxiliaryOpenInstruction(singlePattern);
			byte? rotationSpeed = item.GetRotationSpeed(singlePattern);
			byte? pressure = item.GetPressure(singlePattern);
			byte? systemNumber = item.GetSystemNumber(singlePattern);
			if (takeDownAuxiliaryOpenInstruction.HasValue)
			{
				flag = true;
				// Open is written as Open="true". Any other instruction is written as false.
				xElement2.Add((takeDownAuxiliaryOpenInstruction.Value == TakeDownAuxiliaryOpenInstruction.Open) ? new XAttribute("Open", value: true) : new XAttribute("Open", value: false));
			}
			if (pressure.HasValue)
			{
				flag = true;
				xElement2.Add(new XAttribute("Pressure", pressure.Value));
			}
			if (rotationSpeed.HasValue)
			{
				flag = true;
				xElement2.Add(new XAttribute("Speed", rotationSpeed.Value));
			}
			if (systemNumber.HasValue)
			{
				flag = true;
				xElement2.Add(new XAttribute("Control", systemNumber.Value));
			}
			xElement2.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(item.GetDescription(singlePattern))));
			// An entry is written only if it has at least one setting. Skipped entries still use
			// up an index, so the Index values in the list can have gaps.
			if (flag)
			{
				xElement.Add(xElement2);
			}
		}
		// Each of these lists is added only when it has at least one child, so an absent list
		// means no entries.
		if (!xElement.IsEmpty)
		{
			dataSection.Add(xElement);
		}
	}

	private void DataSection_TakeDownBelt(XElement dataSection)
	{
		Phx.Components.Data.PatternData.Machine.IMcAttrib attrib = patternProject.PatternCollection.MachineData.Attrib;
		// Belt take-down is written only when it is both available and enabled on the machine.
		if (!attrib.BandTakeDown.IsAvailable || !attrib.BandTakeDown.IsEnabled)
		{
			return;
		}
		// Entries with a direct value are excluded. An entry is kept when it is in the setup, used
		// by a Sintral function, or recorded as used in the table data.
		IEnumerable<Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain> enumerable = patternProject.TableTakeDownMain.Where((Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain e) => !e.IsDirectValue && (e.IsInSetup || e.IsUsedInSintralFunction || usedTableData[Phx.Components.Data.PatternData.Tables.TableKind.TakeDownMain].Contains(e.Key)));
		XElement xElement = new XElement("BandWazList");
		ushort num = 0;
		foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain item in enumerable.OrderBy((Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain a) => a.WMFIndex))
		{
			beltTakeDownKeyToIndex[item.Key.Key] = (ushort)(num + 1);
			num++;
			XElement xElement2 = new XElement("BandWaz");
			xElement2.Add(new XAttribute("Index", num));
			// Indexes are assigned after sorting by WMFIndex, so output order follows that index.
			// A missing WMFIndex sorts first and is written as 0.
			xElement2.Add(new XAttribute("WBF", item.WMFIndex.GetValueOrDefault()));
			xElement2.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(item.GetDescription(singlePattern))));
			xElement.Add(xElement2);
		}
		if (!xElement.IsEmpty)
		{
			dataSection.Add(xElement);
		}
	}

	private void DataSection_CarriageSpeed(XElement dataSection)
	{
		// The filter already removes direct values, so Direct is always written as false.
		IEnumerable<Phx.Components.Data.PatternData.Tables.ITableItemRefCarriageSpeed> enumerable = patternProject.TableCarriageSpeed.Where((Phx.Components.Data.PatternData.Tables.ITableItemRefCarriageSpeed e) => !e.IsDirectValue && (e.IsInSetup || e.IsUsedInSintralFunction || usedTableData[Phx.Components.Data.PatternData.Tables.TableKind.CarriageSpeed].Contains(e.Key)));
		XElement xElement = new XElement("MsecList");
		foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefCarriageSpeed item in enumerable.OrderBy((Phx.Components.Data.PatternData.Tables.ITableItemRefCarriageSpeed a) => a.MsecIndex))
		{
			XElement xElement2 = new XElement("Msec");
			// Unlike the take-down lists, the Index written here is the table's own MsecIndex and
			// not a running counter. A missing MsecIndex is written as 0.
			xElement2.Add(new XAttribute("Index", item.MsecIndex.GetValueOrDefault()));
			xElement2.Add(new XAttribute("Speed", item.GetSpeed(singlePattern)));
			xElement2.Add(new XAttribute("Direct", item.IsDirectValue));
			xElement2.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(item.GetDescription(singlePattern))));
			xElement.Add(xElement2);
		}
		if (!xElement.IsEmpty)
		{
			dataSection.Add(xElement);
		}
	}

	private void DataSection_S0Y(XElement dataSection)
	{
		XElement xElement = new XElement("S0Y");
		xElement.Add(new XAttribute("OnMcStart", configData.DoS0YOnMcStart));
		xElement.Add(new XAttribute("StopAfterS0Y", configData.DoS0YBeforeMcStop));
		xElement.Add(new XAttribute("Message", configData.MessageTextMcStop));
		xElement.Add(new XAttribute("Sintral", configData.FurtherCommands));
		dataSection.Add(xElement);
	}

	private void DataSection_SEN(XElement dataSection)
	{
		XElement xElement = new XElement("SEN");
		Phx.Components.Data.PatternData.Machine.IMachineData machineData = patternProject.PatternCollection.MachineData;
		byte val = CheckAndCorrectSEN();
		// The piece counts as two-part when the pattern has more than one fabric piece.
		xElement.Add(new XAttribute("TwoPart", sourceState.MultiFabricPieceCount > 1));
		xElement.Add(new XAttribute("Number", val));
		xElement.Add(new XAttribute("Distance", configData.SenDistance));
		switch (configData.Sen1StartPosition)
		{
		case Phx.Components.Data.PatternData.Config.Sen1StartPosition.AtFirstNeedle:
			xElement.Add(new XAttribute("Start", "Left"));
			break;
		case Phx.Components.Data.PatternData.Config.Sen1StartPosition.AtLastNeedle:
			xElement.Add(new XAttribute("Start", "Right"));
			break;
		case Phx.Components.Data.PatternData.Config.Sen1StartPosition.AtNeedleBedCenter:
			xElement.Add(new XAttribute("Start", "Center"));
			break;
		case Phx.Components.Data.PatternData.Config.Sen1StartPosition.AtNeedle:
			// When the pattern uses every needle on the machine, a start at a specific needle is
			// written as a Left start and the needle position is dropped.
			if (sourceState.NrOfNeedles == machineData.Attrib.Gauges.NeedleCount)
			{
				xElement.Add(new XAttribute("Start", "Left"));
				break;
			}
			xElement.Add(new XAttribute("Start", "Pos"));
			// The needle index is stored zero-based and written one-based.
			xElement.Add(new XAttribute("Pos", configData.Sen1StartAtNeedleIndex + 1u));
			break;
		}
		dataSection.Add(xElement);
	}

	private void DataSection_NPJ(XElement dataSection)
	{
		XElement xElement = new XElement("NPJ");
		xElement.Add(new XAttribute("Punkt", configData.ValueNpjP));
		// The KaW attributes take the same configured values as their plain counterparts.
		xElement.Add(new XAttribute("PunktKaW", configData.ValueNpjP));
		xElement.Add(new XAttribute("Nicht", configData.ValueNpjN));
		xElement.Add(new XAttribute("NichtKaW", configData.ValueNpjN));
		dataSection.Add(xElement);
	}

	private void DataSection_NPK(XElement dataSection)
	{
		// The NPK element is written only when a key is configured.
		if (configData.ValueNpk.HasValue)
		{
			XElement xElement = new XElement("NPK");
			xElement.Add(new XAttribute("Key", configData.ValueNpk));
			xElement.Add(new XAttribute("Comment", configData.CommentNpk));
			dataSection.Add(xElement);
		}
	}

	private void DataSection_NPR(XElement dataSection)
	{
		XElement xElement = new XElement("NPR");
		xElement.Add(new XAttribute("FrontToLeft", configData.ValueNprFrontToLeft));
		xElement.Add(new XAttribute("FrontToRight", configData.ValueNprFrontToRight));
		xElement.Add(new XAttribute("RearToLeft", configData.ValueNprRearToLeft));
		xElement.Add(new XAttribute("RearToRight", configData.ValueNprRearToRight));
		xElement.Add(new XAttribute("Comment", configData.CommentNpr));
		dataSection.Add(xElement);
	}

	private void DataSection_MSECK(XElement dataSection)
	{
		XElement xElement = new XElement("MSECK");
		xElement.Add(new XAttribute("Value", configData.ValueMsecK));
		xElement.Add(new XAttribute("Rows", configData.MsecKRows));
		xElement.Add(new XAttribute("Comment", configData.CommentMsecK));
		dataSection.Add(xElement);
	}

	private void DataSection_MSECI(XElement dataSection)
	{
		XElement xElement = new XElement("MSECI");
		xElement.Add(new XAttribute("Value", configData.ValueMsecI));
		xElement.Add(new XAttribute("Comment", configData.CommentMsecI));
		dataSection.Add(xElement);
	}

	private void DataSection_MSECC(XElement dataSection)
	{
		XElement xElement = new XElement("MSECC");
		xElement.Add(new XAttribute("Value", configData.ValueMsecC));
		xElement.Add(new XAttribute("Comment", configData.CommentMsecC));
		dataSection.Add(xElement);
	}

	private void DataSection_MSECNPJ(XElement dataSection)
	{
		// The MSECNPJ element is written only when a carriage speed for NPJ is enabled.
		if (configData.UseCarriageSpeedNpj)
		{
			XElement xElement = new XElement("MSECNPJ");
			xElement.Add(new XAttribute("Value", configData.ValueMsecNpj));
			xElement.Add(new XAttribute("Comment", configData.CommentMsecNpj));
			dataSection.Add(xElement);
		}
	}

	private void DataSection_YLR(XElement dataSection)
	{
		// A YLR mapping is written only on tandem machines. Tracks whose right track is unchanged
		// are left out.
		if (patternProject.PatternCollection.MachineData.Attrib.Tandem.IsEnabled)
		{
			XElement xElement = new XElement("YLRList");
			foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefYcTrack item in singlePattern.Order.TableYcTrack.Where((Phx.Components.Data.PatternData.Tables.ITableItemRefYcTrack e) => e.Track != e.ChangedTrackForTandemRight))
			{
				XElement xElement2 = new XElement("YLR");
				xElement2.Add(new XAttribute("Left", item.Track));
				xElement2.Add(new XAttribute("Right", item.ChangedTrackForTandemRight));
				xElement.Add(xElement2);
			}
			if (!xElement.IsEmpty)
			{
				dataSection.Add(xElement);
			}
		}
	}

	private void DataSection_YarnCarrierStartPosition(XElement dataSection)
	{
		bool excludingYcForClampingIsPossible = patternProject.PatternCollection.MachineData.Attrib.Clamp.ExcludingYcForClampingIsPossible;
		byte nextField = 1;
		Dictionary<ushort, byte> dictionary = new Dictionary<ushort, byte>();
		XElement xElement = new XElement("YcHomePositionList");
		foreach (YarnCarrier item in usedYarnCarrier.AllUsedYarnCarrier())
		{
			Phx.Components.Data.PatternData.Tables.ITableItemRefYc yc = item.Yc;
			XElement xElement2 = new XElement("YcHomePosition");
			xElement2.Add(new XAttribute("Name", item.YcId.ToString()));
			xElement2.Add(new XAttribute("Id", (byte)item.YcId));
			string value;
			switch (item.Yc.YarnCarrierType)
			{
			// Automatic carriers are written as Normal. RIFX and RNF are written as Intarsia3 and
			// Normal3, so the output name does not always match the enum name.
			case Phx.Components.Data.PatternData.Machine.YcType.Automatic:
			case Phx.Components.Data.PatternData.Machine.YcType.Normal:
				value = "Normal";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.Intarsia1:
				value = "Intarsia1";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.Intarsia2:
				value = "Intarsia2";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.RIFX:
				value = "Intarsia3";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.PlatingDoubleEylet:
				value = "PlatingDoubleEylet";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.PlatingDoubleArms:
				value = "PlatingDoubleArms";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.Normal2:
				value = "Normal2";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.RNF:
				value = "Normal3";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.UPlusMinus:
				value = "UPlusMinus";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.Autarkic:
				value = "Autarkic";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.AutarcTypT:
				value = "AutarkicT";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.InlayThread:
				value = "InlayThread";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.InlayThreadQw:
				value = "InlayThreadQw";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.InlayThreadQt1:
				value = "InlayThreadQt1";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.InlayThreadQt2:
				value = "InlayThreadQt2";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.InlayThreadQt3:
				value = "InlayThreadQt3";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.AutarcWarpHole:
				value = "AutarkicWarpHole";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.AutarcWarp1Inch:
				value = "AutarkicWarp1Inch";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.AutarcWarp2Inch:
				value = "AutarkicWarp2Inch";
				break;
			// A carrier type not listed here is still written, with the type "Unknown".
			default:
				value = "Unknown";
				break;
			}
			string val = value;
			xElement2.Add(new XAttribute("Type", val));
			// The first technic colour assigned to this carrier takes priority over the carrier's
			// own data for the yarn type, the Sintral flag, the yarn key and the comment fallback.
			Phx.Components.Data.PatternData.Tables.ITableItemRefTechnicColor tableItemRefTechnicColor = yc.TableTechnicColor.FirstOrDefault((Phx.Components.Data.PatternData.Tables.ITableItemRefTechnicColor e) => e.AssignedYarnCarrierKey.Key == yc.Key.Key);
			char? yarnType3 = (tableItemRefTechnicColor != null) ? tableItemRefTechnicColor.YarnType : yc.YcData.YarnType;
			bool valueOrDefault = (tableItemRefTechnicColor != null) ? tableItemRefTechnicColor.IsFromSintralFunction : yc.YcData.IsFromSintralFunction;
			// YarnType is written only when a value exists and it comes from a Sintral function.
			if (yarnType3.HasValue && valueOrDefault)
			{
				xElement2.Add(new XAttribute("YarnType", yarnType3.Value));
			}
			xElement2.Add(new XAttribute("SEN", (byte)item.UsedSen));
			// Only the L to LLLL base positions count as a left start. Every other base position,
			// including any added later, is written as Right.
			if (yc.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.L || yc.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LL || yc.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LLL || yc.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LLLL)
			{
				xElement2.Add(new XAttribute("Start", "Left"));
			}
			else
			{
				xElement2.Add(new XAttribute("Start", "Right"));
			}
			xElement2.Add(new XAttribute("HL", yc.GetLeftHomePosition(singlePattern)));
			xElement2.Add(new XAttribute("HR", yc.GetRightHomePosition(singlePattern)));
			xElement2.Add(new XAttribute("YGF", yc.IsFullyFashionBasePosition));
			xElement2.Add(new XAttribute("YDF", configData.YDF));
			ushort val2 = ((tableItemRefTechnicColor != null) ? tableItemRefTechnicColor.Key.Key : yc.Key.Key);
			string yarnValue;
			if (tableItemRefTechnicColor != null)
			{
				// Yarn references in the output are zero-based, so key 5 is written as "4". A
				// technic colour adds a second reference, giving for example "4,T2".
				yarnValue = $"{yc.Key.Key - 1}";
				yarnValue += $",T{tableItemRefTechnicColor.Key.Key - 1}";
			}
			else
			{
				yarnValue = $"{yc.Key.Key - 1}";
			}
			foreach (PlatingInfo item2 in platingInfo)
			{
				// A plating entry is appended when it matches either the technic colour key, or
				// the carrier key when there is no colour, or the carrier's assigned yarn colour.
				// Each match adds ",P<index>:<colour-1>".
				if (item2.yarnColor == val2 || item2.yarnColor == yc.AssignedYarnColor.Key)
				{
					yarnValue += $",P{item2.index}:{item2.yarnColor - 1}";
				}
			}
			xElement2.Add(new XAttribute("Yarn", yarnValue));
			if (!dictionary.ContainsKey(item.Key))
			{
				// Field numbers start at 1 and are handed out in order of first appearance of each
				// carrier key. A key that appears again reuses its earlier number, so several home
				// positions can share one field.
				dictionary.Add(item.Key, nextField++);
			}
			xElement2.Add(new XAttribute("Field", dictionary[item.Key]));
			xElement2.Add(new XAttribute("EngageLeft", yc.EngagingWidthLeft));
			xElement2.Add(new XAttribute("EngageRight", yc.EngagingWidthRight));
			xElement2.Add(new XAttribute("NCC", yc.NCCValue));
			xElement2.Add(new XAttribute("YNK", yc.IsFloatFFTransition));
			// NoYRALL is always false when isBMS is set.
			xElement2.Add(new XAttribute("NoYRALL", !isBMS && yc.IsYRall));
			// The exclusion flag is written only when the machine allows excluding a carrier for
			// clamping.
			xElement2.Add(new XAttribute("ExcludingYcForClamping", excludingYcForClampingIsPossible && yc.IsExcludingYcForClamping));
			// If the carrier has no description text, the comment falls back to the colour table
			// description. If neither has text, no Comment attribute is written.
			string text = TranslationManager.GetTextByGID(yc.GetDescription(singlePattern));
			if (text.Length > 0)
			{
				xElement2.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(text)));
			}
			else if (tableItemRefTechnicColor != null && patternProject.TableColor.ContainsKey(tableItemRefTechnicColor.Key))
			{
				string description = patternProject.TableColor[tableItemRefTechnicColor.Key].Description;
				if (description.Length > 0)
				{
					xElement2.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(description)));
				}
			}
			xElement.Add(xElement2);
		}
		// This list is added even when it is empty, unlike the optional lists elsewhere in this
		// file.
		dataSection.Add(xElement);
	}

	private void DataSection_YdDefinitionList(XElement dataSection)
	{
		// Only used YDI entries with a YdiIndex of 0 contribute tracks.
		IEnumerable<Phx.Components.Data.PatternData.Tables.ITableItemRefYdi> enumerable = patternProject.TableYdi.Where((Phx.Components.Data.PatternData.Tables.ITableItemRefYdi e) => usedTableData[Phx.Components.Data.PatternData.Tables.TableKind.Ydi].Contains(e.Key) && e.YdiIndex == 0);
		XElement xElement = new XElement("TrackList");
		foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefYdi item in enumerable)
		{
			foreach (Phx.Components.Data.PatternData.Tables.IYdiTrackValue trackValue in item.MainNode.TrackValues)
			{
				// Track positions are stored in tenths and written as whole units by integer
				// division, so a PositionLeft of 257 becomes 25, and a missing position becomes 0.
				int num = trackValue.PositionLeft.GetValueOrDefault() / 10;
				int num2 = trackValue.PositionRight.GetValueOrDefault() / 10;
				XElement xElement2 = new XElement("Track");
				xElement2.Add(new XAttribute("Num", trackValue.Track));
				xElement2.Add(new XAttribute("Left", num));
				xElement2.Add(new XAttribute("Right", num2));
				xElement.Add(xElement2);
			}
		}
		dataSection.Add(xElement);
	}
}
