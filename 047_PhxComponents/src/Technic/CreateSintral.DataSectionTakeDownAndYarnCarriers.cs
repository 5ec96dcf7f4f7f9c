/*
 * Builds the child elements of a Sintral XML data section, one method per block: take-down tables,
 * carriage speeds, blocks copied from configuration, tandem track remapping, yarn carrier home
 * positions and yarn carrier track positions. Every method reads shared partial-class state
 * (patternProject, singlePattern, configData, usedTableData, sourceState, usedYarnCarrier,
 * platingInfo) and appends to the dataSection element passed in. The two take-down methods also
 * fill auxTakeDownKeyToIndex and beltTakeDownKeyToIndex, which map each table key to the 1-based
 * Index written into its entry. The take-down, carriage-speed and YLR lists are added only when
 * they contain entries, while YcHomePositionList and TrackList are always added, even when empty.
 */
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
	/// <summary>
	/// Writes the auxiliary take-down list, but only if the machine has it enabled. An item is
	/// included if it is in the setup, is used by a Sintral function, or is recorded as used in
	/// usedTableData. Items are sorted by WPFIndex, and a null WPFIndex sorts before any value. The
	/// index counter and the key map advance before the hasSetting check, so an item with no
	/// setting still uses up a number. For example, if the second of three items has no setting,
	/// entries with Index 1 and 3 are written, but all three keys are mapped.
	/// </summary>
	private void DataSection_TakeDownAux(XElement dataSection)
	{
		if (!patternProject.PatternCollection.MachineData.Attrib.AuxTakeDown.IsEnabled)
		{
			return;
		}
		IEnumerable<Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownAuxiliary> usedAuxTakeDowns = patternProject.TableTakeDownAuxiliary.Where((Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownAuxiliary e) => e.IsInSetup || e.IsUsedInSintralFunction || usedTableData[Phx.Components.Data.PatternData.Tables.TableKind.TakeDownAuxiliary].Contains(e.Key));
		XElement listElement = new XElement("AuxWazList");
		ushort entryIndex = 0;
		foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownAuxiliary item in usedAuxTakeDowns.OrderBy((Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownAuxiliary a) => a.WPFIndex))
		{
			// The stored value equals the Index written just below, because entryIndex is
			// incremented right after this line.
			auxTakeDownKeyToIndex[item.Key.Key] = (ushort)(entryIndex + 1);
			entryIndex++;
			XElement entryElement = new XElement("AuxWaz");
			entryElement.Add(new XAttribute("Index", entryIndex));
			// A missing WPFIndex is written as 0.
			entryElement.Add(new XAttribute("WMF", item.WPFIndex.GetValueOrDefault()));
			// Set when at least one of Open, Pressure, Speed or Control is written. An entry that
			// has none of these is dropped even though it already has a Comment.
			bool hasSetting = false;
			TakeDownAuxiliaryOpenInstruction? takeDownAuxiliaryOpenInstruction = item.GetTakeDownAuxiliaryOpenInstruction(singlePattern);
			byte? rotationSpeed = item.GetRotationSpeed(singlePattern);
			byte? pressure = item.GetPressure(singlePattern);
			byte? systemNumber = item.GetSystemNumber(singlePattern);
			if (takeDownAuxiliaryOpenInstruction.HasValue)
			{
				hasSetting = true;
				// Open is written as Open="true". Any other instruction is written as false.
				entryElement.Add((takeDownAuxiliaryOpenInstruction.Value == TakeDownAuxiliaryOpenInstruction.Open) ? new XAttribute("Open", value: true) : new XAttribute("Open", value: false));
			}
			if (pressure.HasValue)
			{
				hasSetting = true;
				entryElement.Add(new XAttribute("Pressure", pressure.Value));
			}
			if (rotationSpeed.HasValue)
			{
				hasSetting = true;
				entryElement.Add(new XAttribute("Speed", rotationSpeed.Value));
			}
			if (systemNumber.HasValue)
			{
				hasSetting = true;
				entryElement.Add(new XAttribute("Control", systemNumber.Value));
			}
			entryElement.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(item.GetDescription(singlePattern))));
			if (hasSetting)
			{
				listElement.Add(entryElement);
			}
		}
		// IsEmpty is true only when the element has no child content. The list has no attributes,
		// so this means no entries were added.
		if (!listElement.IsEmpty)
		{
			dataSection.Add(listElement);
		}
	}

	/// <summary>
	/// Writes the belt take-down list only when the machine reports the belt take-down as both
	/// available and enabled. Direct-value items are excluded. Every remaining item is written, so
	/// Index runs without gaps from 1 to the number of items, in WMFIndex order, and each key is
	/// mapped to that number in beltTakeDownKeyToIndex.
	/// </summary>
	private void DataSection_TakeDownBelt(XElement dataSection)
	{
		Phx.Components.Data.PatternData.Machine.IMcAttrib attrib = patternProject.PatternCollection.MachineData.Attrib;
		if (!attrib.BandTakeDown.IsAvailable || !attrib.BandTakeDown.IsEnabled)
		{
			return;
		}
		IEnumerable<Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain> usedBeltTakeDowns = patternProject.TableTakeDownMain.Where((Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain e) => !e.IsDirectValue && (e.IsInSetup || e.IsUsedInSintralFunction || usedTableData[Phx.Components.Data.PatternData.Tables.TableKind.TakeDownMain].Contains(e.Key)));
		XElement listElement = new XElement("BandWazList");
		ushort entryIndex = 0;
		foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain item in usedBeltTakeDowns.OrderBy((Phx.Components.Data.PatternData.Tables.ITableItemRefTakeDownMain a) => a.WMFIndex))
		{
			beltTakeDownKeyToIndex[item.Key.Key] = (ushort)(entryIndex + 1);
			entryIndex++;
			XElement entryElement = new XElement("BandWaz");
			entryElement.Add(new XAttribute("Index", entryIndex));
			// The WMFIndex value goes into the attribute named WBF, and null becomes 0.
			entryElement.Add(new XAttribute("WBF", item.WMFIndex.GetValueOrDefault()));
			entryElement.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(item.GetDescription(singlePattern))));
			listElement.Add(entryElement);
		}
		if (!listElement.IsEmpty)
		{
			dataSection.Add(listElement);
		}
	}

	/// <summary>
	/// Has no machine-enable check, unlike the take-down lists. It uses the same usage filter
	/// without direct values. Index comes from the item's own MsecIndex, with null as 0, rather
	/// than from a counter, so numbering follows the table and may have gaps.
	/// </summary>
	private void DataSection_CarriageSpeed(XElement dataSection)
	{
		IEnumerable<Phx.Components.Data.PatternData.Tables.ITableItemRefCarriageSpeed> usedCarriageSpeeds = patternProject.TableCarriageSpeed.Where((Phx.Components.Data.PatternData.Tables.ITableItemRefCarriageSpeed e) => !e.IsDirectValue && (e.IsInSetup || e.IsUsedInSintralFunction || usedTableData[Phx.Components.Data.PatternData.Tables.TableKind.CarriageSpeed].Contains(e.Key)));
		XElement listElement = new XElement("MsecList");
		foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefCarriageSpeed item in usedCarriageSpeeds.OrderBy((Phx.Components.Data.PatternData.Tables.ITableItemRefCarriageSpeed a) => a.MsecIndex))
		{
			XElement entryElement = new XElement("Msec");
			entryElement.Add(new XAttribute("Index", item.MsecIndex.GetValueOrDefault()));
			entryElement.Add(new XAttribute("Speed", item.GetSpeed(singlePattern)));
			entryElement.Add(new XAttribute("Direct", item.IsDirectValue));
			entryElement.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(item.GetDescription(singlePattern))));
			listElement.Add(entryElement);
		}
		if (!listElement.IsEmpty)
		{
			dataSection.Add(listElement);
		}
	}

	/// <summary>
	/// Copies the S0Y start and stop options, the stop message and the extra Sintral commands from
	/// configuration without changing them.
	/// </summary>
	private void DataSection_S0Y(XElement dataSection)
	{
		XElement element = new XElement("S0Y");
		element.Add(new XAttribute("OnMcStart", configData.DoS0YOnMcStart));
		element.Add(new XAttribute("StopAfterS0Y", configData.DoS0YBeforeMcStop));
		element.Add(new XAttribute("Message", configData.MessageTextMcStop));
		element.Add(new XAttribute("Sintral", configData.FurtherCommands));
		dataSection.Add(element);
	}

	/// <summary>
	/// Writes the SEN block. Number is the value returned by CheckAndCorrectSEN rather than a raw
	/// configuration value. TwoPart is true when the source has more than one fabric piece.
	/// </summary>
	private void DataSection_SEN(XElement dataSection)
	{
		XElement element = new XElement("SEN");
		Phx.Components.Data.PatternData.Machine.IMachineData machineData = patternProject.PatternCollection.MachineData;
		byte senNumber = CheckAndCorrectSEN();
		element.Add(new XAttribute("TwoPart", sourceState.MultiFabricPieceCount > 1));
		element.Add(new XAttribute("Number", senNumber));
		element.Add(new XAttribute("Distance", configData.SenDistance));
		switch (configData.Sen1StartPosition)
		{
		case Phx.Components.Data.PatternData.Config.Sen1StartPosition.AtFirstNeedle:
			element.Add(new XAttribute("Start", "Left"));
			break;
		case Phx.Components.Data.PatternData.Config.Sen1StartPosition.AtLastNeedle:
			element.Add(new XAttribute("Start", "Right"));
			break;
		case Phx.Components.Data.PatternData.Config.Sen1StartPosition.AtNeedleBedCenter:
			element.Add(new XAttribute("Start", "Center"));
			break;
		// When the pattern covers every needle of the machine, a fixed start needle is written as
		// Left. Otherwise Pos holds the configured 0-based needle index plus one; for example,
		// index 0 is written as Pos 1. The unsigned literal makes the sum unsigned.
		case Phx.Components.Data.PatternData.Config.Sen1StartPosition.AtNeedle:
			if (sourceState.NrOfNeedles == machineData.Attrib.Gauges.NeedleCount)
			{
				element.Add(new XAttribute("Start", "Left"));
				break;
			}
			element.Add(new XAttribute("Start", "Pos"));
			element.Add(new XAttribute("Pos", configData.Sen1StartAtNeedleIndex + 1u));
			break;
		}
		dataSection.Add(element);
	}

	/// <summary>
	/// The KaW attributes receive the same configuration values as their plain counterparts, Punkt
	/// and Nicht.
	/// </summary>
	private void DataSection_NPJ(XElement dataSection)
	{
		XElement element = new XElement("NPJ");
		element.Add(new XAttribute("Punkt", configData.ValueNpjP));
		element.Add(new XAttribute("PunktKaW", configData.ValueNpjP));
		element.Add(new XAttribute("Nicht", configData.ValueNpjN));
		element.Add(new XAttribute("NichtKaW", configData.ValueNpjN));
		dataSection.Add(element);
	}

	/// <summary>
	/// NPK is written only when a key value is configured. Without one, the whole element,
	/// including its comment, is left out.
	/// </summary>
	private void DataSection_NPK(XElement dataSection)
	{
		if (configData.ValueNpk.HasValue)
		{
			XElement element = new XElement("NPK");
			element.Add(new XAttribute("Key", configData.ValueNpk));
			element.Add(new XAttribute("Comment", configData.CommentNpk));
			dataSection.Add(element);
		}
	}

	/// <summary>
	/// Writes the four NPR values from configuration, one for each combination of front or rear and
	/// left or right, plus their comment.
	/// </summary>
	private void DataSection_NPR(XElement dataSection)
	{
		XElement element = new XElement("NPR");
		element.Add(new XAttribute("FrontToLeft", configData.ValueNprFrontToLeft));
		element.Add(new XAttribute("FrontToRight", configData.ValueNprFrontToRight));
		element.Add(new XAttribute("RearToLeft", configData.ValueNprRearToLeft));
		element.Add(new XAttribute("RearToRight", configData.ValueNprRearToRight));
		element.Add(new XAttribute("Comment", configData.CommentNpr));
		dataSection.Add(element);
	}

	/// <summary>
	/// Writes the MSECK value, its row count and its comment straight from configuration.
	/// </summary>
	private void DataSection_MSECK(XElement dataSection)
	{
		XElement element = new XElement("MSECK");
		element.Add(new XAttribute("Value", configData.ValueMsecK));
		element.Add(new XAttribute("Rows", configData.MsecKRows));
		element.Add(new XAttribute("Comment", configData.CommentMsecK));
		dataSection.Add(element);
	}

	private void DataSection_MSECI(XElement dataSection)
	{
		XElement element = new XElement("MSECI");
		element.Add(new XAttribute("Value", configData.ValueMsecI));
		element.Add(new XAttribute("Comment", configData.CommentMsecI));
		dataSection.Add(element);
	}

	private void DataSection_MSECC(XElement dataSection)
	{
		XElement element = new XElement("MSECC");
		element.Add(new XAttribute("Value", configData.ValueMsecC));
		element.Add(new XAttribute("Comment", configData.CommentMsecC));
		dataSection.Add(element);
	}

	/// <summary>
	/// MSECNPJ is written only when the NPJ carriage speed is switched on in configuration.
	/// </summary>
	private void DataSection_MSECNPJ(XElement dataSection)
	{
		if (configData.UseCarriageSpeedNpj)
		{
			XElement element = new XElement("MSECNPJ");
			element.Add(new XAttribute("Value", configData.ValueMsecNpj));
			element.Add(new XAttribute("Comment", configData.CommentMsecNpj));
			dataSection.Add(element);
		}
	}

	/// <summary>
	/// Only for tandem machines. Lists the yarn carrier tracks of the current pattern order whose
	/// right-side track differs from the left. Tracks that map to themselves are omitted, and if
	/// none differ, no list is added.
	/// </summary>
	private void DataSection_YLR(XElement dataSection)
	{
		if (patternProject.PatternCollection.MachineData.Attrib.Tandem.IsEnabled)
		{
			XElement listElement = new XElement("YLRList");
			foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefYcTrack item in singlePattern.Order.TableYcTrack.Where((Phx.Components.Data.PatternData.Tables.ITableItemRefYcTrack e) => e.Track != e.ChangedTrackForTandemRight))
			{
				XElement entryElement = new XElement("YLR");
				entryElement.Add(new XAttribute("Left", item.Track));
				entryElement.Add(new XAttribute("Right", item.ChangedTrackForTandemRight));
				listElement.Add(entryElement);
			}
			if (!listElement.IsEmpty)
			{
				dataSection.Add(listElement);
			}
		}
	}

	/// <summary>
	/// Writes one home-position entry for each carrier returned by
	/// usedYarnCarrier.AllUsedYarnCarrier(), in that order. Field numbers start at 1 and are handed
	/// out in order of first appearance per carrier key, so entries with a repeated key share a
	/// Field value.
	/// </summary>
	private void DataSection_YarnCarrierStartPosition(XElement dataSection)
	{
		bool excludingYcForClampingIsPossible = patternProject.PatternCollection.MachineData.Attrib.Clamp.ExcludingYcForClampingIsPossible;
		byte nextField = 1;
		Dictionary<ushort, byte> fieldByYcKey = new Dictionary<ushort, byte>();
		XElement listElement = new XElement("YcHomePositionList");
		foreach (YarnCarrier item in usedYarnCarrier.AllUsedYarnCarrier())
		{
			Phx.Components.Data.PatternData.Tables.ITableItemRefYc yc = item.Yc;
			XElement entryElement = new XElement("YcHomePosition");
			entryElement.Add(new XAttribute("Name", item.YcId.ToString()));
			entryElement.Add(new XAttribute("Id", (byte)item.YcId));
			string ycTypeName;
			// Automatic and Normal both map to Normal, RIFX maps to Intarsia3 and RNF maps to
			// Normal3. Any type not listed here is written as Unknown.
			switch (item.Yc.YarnCarrierType)
			{
			case Phx.Components.Data.PatternData.Machine.YcType.Automatic:
			case Phx.Components.Data.PatternData.Machine.YcType.Normal:
				ycTypeName = "Normal";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.Intarsia1:
				ycTypeName = "Intarsia1";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.Intarsia2:
				ycTypeName = "Intarsia2";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.RIFX:
				ycTypeName = "Intarsia3";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.PlatingDoubleEylet:
				ycTypeName = "PlatingDoubleEylet";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.PlatingDoubleArms:
				ycTypeName = "PlatingDoubleArms";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.Normal2:
				ycTypeName = "Normal2";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.RNF:
				ycTypeName = "Normal3";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.UPlusMinus:
				ycTypeName = "UPlusMinus";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.Autarkic:
				ycTypeName = "Autarkic";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.AutarcTypT:
				ycTypeName = "AutarkicT";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.InlayThread:
				ycTypeName = "InlayThread";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.InlayThreadQw:
				ycTypeName = "InlayThreadQw";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.InlayThreadQt1:
				ycTypeName = "InlayThreadQt1";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.InlayThreadQt2:
				ycTypeName = "InlayThreadQt2";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.InlayThreadQt3:
				ycTypeName = "InlayThreadQt3";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.AutarcWarpHole:
				ycTypeName = "AutarkicWarpHole";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.AutarcWarp1Inch:
				ycTypeName = "AutarkicWarp1Inch";
				break;
			case Phx.Components.Data.PatternData.Machine.YcType.AutarcWarp2Inch:
				ycTypeName = "AutarkicWarp2Inch";
				break;
			default:
				ycTypeName = "Unknown";
				break;
			}
			entryElement.Add(new XAttribute("Type", ycTypeName));
			// The technic color assigned to this carrier, if any, takes priority over the
			// carrier's own data. It supplies the yarn type, the Sintral-function flag, the color
			// key used to match platings, and the T part of the Yarn value.
			Phx.Components.Data.PatternData.Tables.ITableItemRefTechnicColor tableItemRefTechnicColor = yc.TableTechnicColor.FirstOrDefault((Phx.Components.Data.PatternData.Tables.ITableItemRefTechnicColor e) => e.AssignedYarnCarrierKey.Key == yc.Key.Key);
			char? yarnType = (tableItemRefTechnicColor != null) ? tableItemRefTechnicColor.YarnType : yc.YcData.YarnType;
			bool isFromSintralFunction = (tableItemRefTechnicColor != null) ? tableItemRefTechnicColor.IsFromSintralFunction : yc.YcData.IsFromSintralFunction;
			// YarnType is written only when a yarn type exists and it comes from a Sintral
			// function.
			if (yarnType.HasValue && isFromSintralFunction)
			{
				entryElement.Add(new XAttribute("YarnType", yarnType.Value));
			}
			entryElement.Add(new XAttribute("SEN", (byte)item.UsedSen));
			// The four left base positions (L to LLLL) give Left, and every other base position,
			// including any unset value, gives Right.
			if (yc.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.L || yc.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LL || yc.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LLL || yc.BasePosition == Phx.Components.Data.PatternData.Tables.BasePosition.LLLL)
			{
				entryElement.Add(new XAttribute("Start", "Left"));
			}
			else
			{
				entryElement.Add(new XAttribute("Start", "Right"));
			}
			entryElement.Add(new XAttribute("HL", yc.GetLeftHomePosition(singlePattern)));
			entryElement.Add(new XAttribute("HR", yc.GetRightHomePosition(singlePattern)));
			entryElement.Add(new XAttribute("YGF", yc.IsFullyFashionBasePosition));
			entryElement.Add(new XAttribute("YDF", configData.YDF));
			ushort yarnColorKey = ((tableItemRefTechnicColor != null) ? tableItemRefTechnicColor.Key.Key : yc.Key.Key);
			string yarnValue;
			// Keys are written 0-based. For example, carrier key 3 with technic color key 5 gives
			// "2,T4", and without a technic color it gives "2".
			if (tableItemRefTechnicColor != null)
			{
				yarnValue = $"{yc.Key.Key - 1}";
				yarnValue += $",T{tableItemRefTechnicColor.Key.Key - 1}";
			}
			else
			{
				yarnValue = $"{yc.Key.Key - 1}";
			}
			// Adds every plating whose yarn color matches either the chosen color key or the
			// carrier's assigned yarn color. For example, plating index 1 with color 5 appends
			// ",P1:4", and several matches are appended in platingInfo order.
			foreach (PlatingInfo plating in platingInfo)
			{
				if (plating.yarnColor == yarnColorKey || plating.yarnColor == yc.AssignedYarnColor.Key)
				{
					yarnValue += $",P{plating.index}:{plating.yarnColor - 1}";
				}
			}
			entryElement.Add(new XAttribute("Yarn", yarnValue));
			// The first time a carrier key is seen, it gets the next field number, and nextField
			// moves on.
			if (!fieldByYcKey.ContainsKey(item.Key))
			{
				fieldByYcKey.Add(item.Key, nextField++);
			}
			entryElement.Add(new XAttribute("Field", fieldByYcKey[item.Key]));
			entryElement.Add(new XAttribute("EngageLeft", yc.EngagingWidthLeft));
			entryElement.Add(new XAttribute("EngageRight", yc.EngagingWidthRight));
			entryElement.Add(new XAttribute("NCC", yc.NCCValue));
			entryElement.Add(new XAttribute("YNK", yc.IsFloatFFTransition));
			// True only when isBMS is false and the carrier is marked YRall.
			entryElement.Add(new XAttribute("NoYRALL", !isBMS && yc.IsYRall));
			// True only when the machine allows excluding carriers from clamping and this carrier
			// is marked for exclusion.
			entryElement.Add(new XAttribute("ExcludingYcForClamping", excludingYcForClampingIsPossible && yc.IsExcludingYcForClamping));
			// Comment comes from the carrier's translated description. If that is empty, it falls
			// back to the description of the technic color's entry in the color table. If neither
			// has text, no Comment is written.
			string ycDescription = TranslationManager.GetTextByGID(yc.GetDescription(singlePattern));
			if (ycDescription.Length > 0)
			{
				entryElement.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(ycDescription)));
			}
			else if (tableItemRefTechnicColor != null && patternProject.TableColor.ContainsKey(tableItemRefTechnicColor.Key))
			{
				string description = patternProject.TableColor[tableItemRefTechnicColor.Key].Description;
				if (description.Length > 0)
				{
					entryElement.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(description)));
				}
			}
			listElement.Add(entryElement);
		}
		// Added even when no carrier was written.
		dataSection.Add(listElement);
	}

	/// <summary>
	/// Writes the track positions of Ydi entries that are recorded as used and have YdiIndex 0. One
	/// Track element is written for each track value of an entry's main node, in stored order.
	/// </summary>
	private void DataSection_YdDefinitionList(XElement dataSection)
	{
		IEnumerable<Phx.Components.Data.PatternData.Tables.ITableItemRefYdi> usedYdis = patternProject.TableYdi.Where((Phx.Components.Data.PatternData.Tables.ITableItemRefYdi e) => usedTableData[Phx.Components.Data.PatternData.Tables.TableKind.Ydi].Contains(e.Key) && e.YdiIndex == 0);
		XElement listElement = new XElement("TrackList");
		foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefYdi item in usedYdis)
		{
			foreach (Phx.Components.Data.PatternData.Tables.IYdiTrackValue trackValue in item.MainNode.TrackValues)
			{
				// A missing position counts as 0. Integer division by 10 truncates toward zero, so
				// 125 becomes 12 and -15 becomes -1.
				int leftPosition = trackValue.PositionLeft.GetValueOrDefault() / 10;
				int rightPosition = trackValue.PositionRight.GetValueOrDefault() / 10;
				XElement entryElement = new XElement("Track");
				entryElement.Add(new XAttribute("Num", trackValue.Track));
				entryElement.Add(new XAttribute("Left", leftPosition));
				entryElement.Add(new XAttribute("Right", rightPosition));
				listElement.Add(entryElement);
			}
		}
		dataSection.Add(listElement);
	}
}
