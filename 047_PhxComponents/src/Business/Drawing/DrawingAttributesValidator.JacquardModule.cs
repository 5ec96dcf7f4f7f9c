/*
 * For a jacquard module, lists which of the current drawing attributes are rejected, pairing each
 * attribute kind with a translated message. It first picks the rows to judge, either from the
 * filter or from the whole module state, and checks whether any of them is technical. It then runs
 * through the attributes in input order and switches on the kind, so one attribute can add no
 * entry, one entry or several. Kinds that match no case add nothing. The same kind can therefore
 * appear more than once in the result.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Translation;

namespace Phx.Components.Business.Drawing;
partial class DrawingAttributesValidator : IDrawingAttributesValidator
{
	(DrawingAttributeKind, string)[] FindDrawingAttributesInJacquardModule([NotNull] IModuleStateData state, [CanBeNull] IKnittingElementStateFilter filter, [NotNull] KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes)
	{
		var returnValue = new List<(DrawingAttributeKind, string)>();
		// A non-null filter replaces the state rows completely. The state rows are used only when
		// no filter is given.
		var rows = filter?.GetFilteredRows() ?? state.Rows;
		// True as soon as one chosen row is technical. It gates the Color, NeedleActions and
		// SystemModification messages below, which are added only while it is false. With no rows
		// at all it stays false, so those messages are always added.
		var addDesignValues = rows.Any(row => row.IsTechnicalRow);
		var addTechnicalValues = rows.Any(row => row.IsDesignRow);

		// Each attribute is judged on its own value, except SystemModification, which looks the
		// attribute up again in the full input.
		foreach (var value in currentDrawingAttributes)
		{
			var drawingAttributeKind = value.Key;
			switch (drawingAttributeKind)
			{
				case DrawingAttributeKind.KnittingElement:
					// These kinds are rejected unconditionally, whatever their value.
					returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_KnittingElement"].ToString()));
					break;
				case DrawingAttributeKind.RowRangeMark:
					returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_JacquardModule_RowRangeMarks"].ToString()));
					break;
				case DrawingAttributeKind.CA:
					returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_CA"].ToString()));
					break;
				case DrawingAttributeKind.MA:
					returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_MA"].ToString()));
					break;
				case DrawingAttributeKind.Jacquard:
				// Jacquard and JacquardTableItem share one message.
				case DrawingAttributeKind.JacquardTableItem:
					returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Jacquard"].ToString()));
					break;
				case DrawingAttributeKind.ColumnCycle:
					returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ColumnCycle"].ToString()));
					break;
				case DrawingAttributeKind.GlobalControlData:
					// Only a delete value is rejected for global control data. Any other value
					// passes without an entry.
					if (value.Value is IDrawingAttributeDelete)
					{
						returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_DeleteGlobalControlData"].ToString()));
					}
					break;
				// Because of the when guard, a PatternElement entry whose value is not
				// IDrawingAttributePatternElement matches no case and adds nothing.
				case DrawingAttributeKind.PatternElement
					when value.Value is IDrawingAttributePatternElement:
					var patternElement = value.Value as IDrawingAttributePatternElement;

					// The transformed data wins when it is non-null, and only its metadata source
					// decides. Drawing sources pass, UserGenerated sources are rejected, and any
					// other source matches no inner case and adds nothing.
					switch ((patternElement.PatternElementDataWithTransformation ?? patternElement.ActivePatternElementData).MetaData.Source)
					{
						case PatternElementSource.Drawing:
						// other version: case PatternElementSource.KnittingElement_ControlData:
							break;
						// other version: case PatternElementSource.Table:
						case PatternElementSource.UserGenerated:
							returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_PatternElement"].ToString()));
							break;
					}
					break;
				// Form-related kinds all get the same generic not-possible message.
				case DrawingAttributeKind.ShapeAttribute:
				case DrawingAttributeKind.FormBorderColor:
				case DrawingAttributeKind.FormMark:
				case DrawingAttributeKind.InsideOutsideForm:
				case DrawingAttributeKind.GlobalDeleteFinishingLayer:
				case DrawingAttributeKind.PendingFormTransparency:
					returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
					break;
				// Für alles was eine ControlData ist
				case DrawingAttributeKind.CarriageDirection:
				case DrawingAttributeKind.CarriageSpeed:
				case DrawingAttributeKind.CollectionChamberMonitoring:
				case DrawingAttributeKind.CollectionClamp:
				case DrawingAttributeKind.Comb:
				case DrawingAttributeKind.Cycle:
				case DrawingAttributeKind.HoldDownFront:
				case DrawingAttributeKind.HoldDownRear:
				case DrawingAttributeKind.IntarsiaBinding:
				case DrawingAttributeKind.KnittingInRacking:
				case DrawingAttributeKind.KnittingOut:
				case DrawingAttributeKind.KnittingSystem:
				case DrawingAttributeKind.KwLayer:
				case DrawingAttributeKind.KwNarrowingSequence:
				case DrawingAttributeKind.KwStructureTransferSequence:
				case DrawingAttributeKind.LockRearrangeRow:
				case DrawingAttributeKind.Fournisseur:
				case DrawingAttributeKind.MachineSlow:
				case DrawingAttributeKind.MachineStop:
				case DrawingAttributeKind.PresserFootW:
				case DrawingAttributeKind.PresserFootE:
				case DrawingAttributeKind.PresserFootS:
				case DrawingAttributeKind.PresserFootCorrection:
				case DrawingAttributeKind.RackingAdditionalFrontValue:
				case DrawingAttributeKind.RackingAdditionalRearValue:
				case DrawingAttributeKind.RackingCorrection:
				case DrawingAttributeKind.RackingRearType:
				case DrawingAttributeKind.ReclaimingFront:
				case DrawingAttributeKind.ReclaimingRear:
				case DrawingAttributeKind.SintralFunction:
				case DrawingAttributeKind.SintralPrint:
				case DrawingAttributeKind.StitchLengthSecondFront:
				case DrawingAttributeKind.StitchLengthSecondRear:
				case DrawingAttributeKind.Stroke:
				case DrawingAttributeKind.TakeDownAuxiliary:
				case DrawingAttributeKind.TakeDownFabricSensor:
				case DrawingAttributeKind.TakeDownMain:
				case DrawingAttributeKind.TakeDownMainOpen:
				case DrawingAttributeKind.TransferCastingOffCombine:
				case DrawingAttributeKind.TransferMultiSystem:
				case DrawingAttributeKind.TransferSeparateKw:
				case DrawingAttributeKind.TransferSurrounding:
				case DrawingAttributeKind.Yci:
				case DrawingAttributeKind.Ycs:
				case DrawingAttributeKind.Ydi:
				case DrawingAttributeKind.Ylc:
				case DrawingAttributeKind.Ypi:
				case DrawingAttributeKind.YcPreset:
				case DrawingAttributeKind.CheckAreaYcOffset:
				case DrawingAttributeKind.SystemFunction:
				case DrawingAttributeKind.LockBorderFixation:
				case DrawingAttributeKind.NeedleBedDistance:
				case DrawingAttributeKind.Ycli:
					// The two checks are independent, so a value implementing both interfaces
					// yields two entries for the same kind.
					if (value.Value is IDrawingAttributeCdTransparent)
					{
						returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataTransparent"].ToString()));
					}
					if (value.Value is IDrawingAttributeDelete)
					{
						returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataDelete"].ToString()));
					}
					break;
				case DrawingAttributeKind.RackingRearValue:
					if (value.Value is IDrawingAttributeCdTransparent)
					{
						returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataTransparent"].ToString()));
					}
					if (value.Value is IDrawingAttributeDelete)
					{
						returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataDelete"].ToString()));
					}
					// The property pattern matches only a relative racking rear value. Together
					// with the two checks above, one attribute can add up to three entries.
					if (value.Value is IControlDataRackingRearValue { RackingRelationInstruction: RackingRelation.Relative })
					{
						returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_ControlDataRelativeRacking"].ToString()));
					}
					break;
				case DrawingAttributeKind.StitchLengthFront:
				case DrawingAttributeKind.StitchLengthRear:
					// Only transparency is checked here, with the CA-specific message. A delete
					// value passes.
					if (value.Value is IDrawingAttributeCdTransparent)
					{
						returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_CA_ControlDataTransparent"].ToString()));
					}
					break;
				case DrawingAttributeKind.WarpRotation:
				case DrawingAttributeKind.WarpYcColor:
				case DrawingAttributeKind.WarpCamElementFront:
				case DrawingAttributeKind.WarpCamElementRear:
					returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Warp"].ToString()));
					break;
				case DrawingAttributeKind.Color:
					// The row check and the color-type check below are independent. For example, a
					// filter returning only design rows adds this message, and a placeholder color
					// adds a second one.
					if (!addDesignValues)
					{
						returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Color"].ToString()));
					}
					// Only placeholder and jacquard color types are rejected. Other color types,
					// and values that are not table color references, add nothing here.
					if (value.Value is Data.PatternData.Tables.ITableItemRefColor color)
					{
						switch (color.ColorType)
						{
							case Data.PatternData.Tables.TableColorTypes.PlaceHolderColor:
							case Data.PatternData.Tables.TableColorTypes.JacquardColor:
								returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_Design_InvalidColorType"].ToString()));
								break;
						}
					}
					break;
				case DrawingAttributeKind.NeedleActions:
					// Im Durchzug sind die NeedleActions möglich
					if (!addDesignValues)
					{
						// This uses the same gate as Color. NeedleActions are rejected only when
						// the chosen rows contain no technical row.
						returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_NeedleActions"].ToString()));
					}
					break;
				case DrawingAttributeKind.SystemModification:
					if (!addDesignValues)
					{
						// SystemModification reuses the NeedleActions message under the same row
						// gate.
						returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_NeedleActions"].ToString()));
					}

					// Combination F / A and E / A not possible
					var systemModification = currentDrawingAttributes.First(attr => attr.Key == DrawingAttributeKind.SystemModification);
					// The value tested is the first SystemModification entry in the whole input,
					// not necessarily the current one. With duplicate entries, every one of them
					// re-examines the first. First cannot throw here, because the current entry
					// itself matches the key.
					if (systemModification.Value is IDrawingAttributeSystemModificationNeedleData attribute)
					{
						// Front is cast to byte and rejected only when bits 1 and 2 are both set.
						// For example, 3 gives 3 & 1 = 1 and 3 & 2 = 2, so the message is added,
						// while 1 or 2 alone adds nothing.
						if (((byte)attribute.Front & 1) == 1 && ((byte)attribute.Front & 2) == 2)
						{
							returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
						}

						// Rear is tested the same way as Front but separately, so both sides
						// failing adds the message twice.
						if (((byte)attribute.Rear & 1) == 1 && ((byte)attribute.Rear & 2) == 2)
						{
							returnValue.Add((value.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
						}
					}
					break;
			}
		}
		// The list is copied into a new array, so an empty input or one with no rejections returns
		// an empty array.
		return [.. returnValue];
	}
}
