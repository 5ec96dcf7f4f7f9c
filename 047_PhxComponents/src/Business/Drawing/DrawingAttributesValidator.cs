/*
 * Checks a set of drawing attributes against the current editing state and returns each rejected
 * attribute's kind paired with a translated message. The public entry point picks a check by the
 * state's kind, and for knitting element states by the module's type. Most of those checks live in
 * other parts of this partial class; the color arrangement check is here. The dictionary overload
 * turns its input into an array and forwards it to the array overload. A state kind or module type
 * that matches no branch returns a single entry of kind None with an empty message, which is not
 * the same as an empty result.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business.Drawing;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Translation;

namespace Phx.Components.Business.Drawing
{
	internal partial class DrawingAttributesValidator : IDrawingAttributesValidator
	{
		#region Private Methods

		/// <summary>
		/// Visits each attribute once, in input order, and appends zero, one or two entries for it.
		/// An empty input gives an empty array. Attributes with the same kind are each checked on
		/// their own. A kind with no case in the switch passes without an entry.
		/// </summary>
		private (DrawingAttributeKind, string)[] FindDrawingAttributesInColorArrangeElement([NotNull] IColorArrangementStateData state, KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes)
		{
			// the drawing attributes that are not allowed in the color arrangement are added to this list
			List<(DrawingAttributeKind, string)> invalidDrawingAttributes = new List<(DrawingAttributeKind, string)>();

			foreach (KeyValuePair<DrawingAttributeKind, object> pair in currentDrawingAttributes)
			{
				DrawingAttributeKind kind = pair.Key;
				switch (kind)
				{
					case DrawingAttributeKind.KnittingElement:
						bool isMcJac = false;
						// isMcJac becomes true only when the value is a knitting element
						// attribute, its module is a jacquard symbol, and the inter-process data
						// reports that McJacquard mode is on. In every other case the knitting
						// element is rejected below.
						if (pair.Value is IDrawingAttributeKnittingElement kne)
						{
							// Because && short-circuits, the injected inter-process data is read
							// only when the module type already matches.
							isMcJac = kne.ModuleRegionHost.Module.ModuleType == ModuleTypes.JacquardSymbol /* other version: McJacquardPatternDesign */
							          && DependencyInjectionFactory.GetInstance<IInterProcessData>()
							                                       .GetUseMcJacquardMode();
						}

						if (isMcJac)
						{
							// Knitting Attributes are allowed inside MC-Jacquard Design
							break;
						}

						// For example, a knitting element from a drawing module, or a jacquard
						// symbol while the mode flag is off, falls through to this rejection.
						invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_KnittingElement"].ToString()));
						break;

					case DrawingAttributeKind.CA:
						invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_CA"].ToString()));
						break;

					case DrawingAttributeKind.MA:
						invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_MA"].ToString()));
						break;

					case DrawingAttributeKind.Jacquard:
						invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Jacquard"].ToString()));
						break;

					case DrawingAttributeKind.RowNumberVisual:
						invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_CA_RowNumberVisual"].ToString()));
						break;

					case DrawingAttributeKind.ColumnCycle:
						invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_CA_ColumnCycle"].ToString()));
						break;

					case DrawingAttributeKind.GlobalControlData:
						// Setting global control data is allowed in a color arrangement. Only a
						// delete value is rejected.
						if (pair.Value is IDrawingAttributeDelete)
						{
							invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_DeleteGlobalControlData"].ToString()));
						}

						break;

					// Form-related kinds and the finishing-layer and transparency kinds below all
					// get the same generic "not possible here" message, so splitting them into two
					// groups does not change the outcome.
					case DrawingAttributeKind.ShapeAttribute:
					case DrawingAttributeKind.FormBorderColor:
					case DrawingAttributeKind.FormMark:
					case DrawingAttributeKind.InsideOutsideForm:
						invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
						break;

					case DrawingAttributeKind.GlobalDeleteFinishingLayer:
					case DrawingAttributeKind.PendingFormTransparency:
						invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
						break;

					case DrawingAttributeKind.PatternElement:
						if (pair.Value is IDrawingAttributePatternElement pe)
						{
							switch ((pe.PatternElementDataWithTransformation ?? pe.ActivePatternElementData).MetaData.Source)
							{
								// Library and file pattern elements are always rejected here.
								// Editor and left-transferred intarsia elements are rejected only
								// when they contain a design row. Any other source passes.
								// other version: case PatternElementSource.PatternLibrary:
								// other version: case PatternElementSource.File:
								// 	invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_PatternElement"].ToString()));
								// 	break;

								// other version: case PatternElementSource.Editor:
								// other version: case PatternElementSource.IntarsiaTransferedLeft:
								// 	if (pe.ActivePatternElementData.StateData.Rows.Any(row => row.IsDesignRow))
								// 	{
								// 		invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_ColorArrangements_NoDesignRows"].ToString()));
								// 	}

								// 	break;
							}
						}

						break;

					case DrawingAttributeKind.CarriageDirection:
					case DrawingAttributeKind.CarriageSpeed:
					case DrawingAttributeKind.CollectionChamberMonitoring:
					case DrawingAttributeKind.CollectionClamp:
					case DrawingAttributeKind.Comb:
					case DrawingAttributeKind.Cycle:
					case DrawingAttributeKind.HoldDownFront:
					case DrawingAttributeKind.HoldDownRear:
					case DrawingAttributeKind.IntarsiaBinding:
					case DrawingAttributeKind.JacquardNumber:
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
					case DrawingAttributeKind.RackingRearValue:
					case DrawingAttributeKind.ReclaimingFront:
					case DrawingAttributeKind.ReclaimingRear:
					case DrawingAttributeKind.SintralFunction:
					case DrawingAttributeKind.SintralPrint:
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
					case DrawingAttributeKind.RowRangeMark:
					case DrawingAttributeKind.CheckAreaYcOffset:
					case DrawingAttributeKind.SystemFunction:
					case DrawingAttributeKind.LockBorderFixation:
					case DrawingAttributeKind.NeedleBedDistance:
					case DrawingAttributeKind.Ycli:
						// Plain values of these control data kinds are accepted. The transparent
						// check and the delete check are separate ifs, so a value that implements
						// both interfaces adds two entries for the same kind.
						if (pair.Value is IDrawingAttributeCdTransparent)
						{
							invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_CA_ControlDataTransparent"].ToString()));
						}

						if (pair.Value is IDrawingAttributeDelete)
						{
							invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataDelete"].ToString()));
						}

						break;

					// Unlike the group above, stitch lengths are rejected only when transparent. A
					// delete value passes here.
					case DrawingAttributeKind.StitchLengthFront:
					case DrawingAttributeKind.StitchLengthRear:
					case DrawingAttributeKind.StitchLengthSecondFront:
					case DrawingAttributeKind.StitchLengthSecondRear:
						if (pair.Value is IDrawingAttributeCdTransparent)
						{
							invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_CA_ControlDataTransparent"].ToString()));
						}

						break;

					case DrawingAttributeKind.SystemModification:
						// First cannot throw, because the current pair already has this key. When
						// the array holds more than one SystemModification pair, each of those
						// iterations reads the value of the first one.
						KeyValuePair<DrawingAttributeKind, object> kvp = currentDrawingAttributes.First(attr => attr.Key == DrawingAttributeKind.SystemModification);
						IDrawingAttributeSystemModificationNeedleData? sysMod = kvp.Value as IDrawingAttributeSystemModificationNeedleData;
						// A value that does not carry needle data is accepted without further
						// checks.
						if (sysMod == null)
						{
							break;
						}

						if (false /* other version: (sysMod.Front & KnittingNeedle.Stem) == KnittingNeedle.Stem
						    && (sysMod.Front & KnittingNeedle.Butts) == KnittingNeedle.Butts */)
						{
							invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
						}

						if (false /* other version: (sysMod.Rear & KnittingNeedle.Stem) == KnittingNeedle.Stem
						    && (sysMod.Rear & KnittingNeedle.Butts) == KnittingNeedle.Butts */)
						{
							invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
						}

						break;

					case DrawingAttributeKind.WarpRotation:
					case DrawingAttributeKind.WarpYcColor:
					case DrawingAttributeKind.WarpCamElementFront:
					case DrawingAttributeKind.WarpCamElementRear:
						// This is the only place in this method where the state is read. Warp
						// kinds are accepted when the color arrangement supports warp and rejected
						// otherwise.
						if (!state.ColorArrangement.IsWarpSupported)
						{
							invalidDrawingAttributes.Add((pair.Key, TranslationManager.Translation["DrawingAttributeValidator_CA_WarpInformation"].ToString()));
						}

						break;
				}
			}

			// The list is copied to a fresh array, so callers get their own result.
			return invalidDrawingAttributes.ToArray();
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Finds the invalid drawing attributes. Usually it's the currently selected elements' drawing attributes
		/// </summary>
		public (DrawingAttributeKind, string)[] FindInvalidDrawingAttributes(IStateDataBase state, IStateFilter stateFilter, IDictionaryDrawingAttributes drawingAttributes, IDrawingAttributeInsertMode? insertMode = null)
		{
			// Takes a snapshot of the dictionary's key/value pairs and passes the insert mode
			// through unchanged. Both overloads therefore follow the same rules.
			return FindInvalidDrawingAttributes(state, stateFilter, drawingAttributes.ToArray(), insertMode);
		}


		/// <summary>
		/// Finds the invalid drawing attributes. Usually it's the currently selected elements' drawing attributes
		/// </summary>
		public (DrawingAttributeKind, string)[] FindInvalidDrawingAttributes(IStateDataBase state, IStateFilter stateFilter, KeyValuePair<DrawingAttributeKind, object>[] drawingAttributes, IDrawingAttributeInsertMode? insertMode = null)
		{
			// The insert mode reaches only the design, design filter and overlay checks. The other
			// checks see only the attributes, plus the state or filter where passed.
			switch (state.StateKind)
			{
				case StateKind.DesignFilter:
					// A design filter is checked through the design state it wraps, so it follows
					// the same rules as a plain design state.
					return FindDrawingAttributesInDesign(((IDesignFilterStateData)state).DesignState, drawingAttributes, insertMode);

				case StateKind.Design:
					return FindDrawingAttributesInDesign((IDesignStateData)state, drawingAttributes, insertMode);

				// Expanded and partially expanded states share one check, and that check looks at
				// the attributes alone.
				case StateKind.Expanded:
				case StateKind.PartialExpanded: // other version: DesignFilterAsExpanded (the arm checks expanded states)
					return FindDrawingAttributesInExpanded(drawingAttributes);

				case StateKind.Technic:
					return FindDrawingAttributesInTechnic(drawingAttributes);

				case StateKind.PatternElement:
					return FindDrawingAttributesInPatternElement((IPatternElementStateData)state, drawingAttributes);

				case StateKind.Overlay: // other version: Finishing (the finishing state's kind is Overlay)
					// States of kind Overlay are cast to finishing state data. A state of this
					// kind that does not implement that interface throws InvalidCastException.
					return FindDrawingAttributesInOverlay((IFinishingStateData)state, drawingAttributes, insertMode);

				case StateKind.ColorArrangement: // other version: ColorArrangementElement
					return FindDrawingAttributesInColorArrangeElement((IColorArrangementStateData)state, drawingAttributes);

				case StateKind.ModuleArrangement: // other version: KnittingArrangementElement
					// Module arrangements are judged by the filter and not by the state, which is
					// not passed on.
					return FindDrawingAttributesInKnittingArrangeElement(stateFilter, drawingAttributes);

				case StateKind.KnittingElement: // other version: Module (the module state's kind)
					// This direct cast throws InvalidCastException if a knitting element state
					// does not implement IModuleStateData.
					IModuleStateData moduleData = (IModuleStateData)state;
					switch (moduleData.Module.ModuleType)
					{
						case ModuleTypes.DrawingModule:
							// The as cast gives null when the filter is of another type, and the
							// drawing module check then receives null.
							IKnittingElementStateFilter? knittingElementStateFilter = stateFilter as IKnittingElementStateFilter;
							return FindDrawingAttributesInDrawingModule(moduleData, knittingElementStateFilter, drawingAttributes);

						case ModuleTypes.JacquardElement:
							IKnittingElementStateFilter? fillFilter = stateFilter as IKnittingElementStateFilter;
							return FindDrawingAttributesInJacquardModule(moduleData, fillFilter, drawingAttributes);

						// other version: TiledAreaData, LockFormData, LockRearrangeData, WeftInsertingData,
						// TransferFormData, RackingData, CastingOffData (the arm checks technic modules)
						case ModuleTypes.TechnicModule:
							// Technic modules and design technic modules are checked from the
							// attributes alone, without the module or the filter.
							return FindDrawingAttributesInTechnicModule(drawingAttributes);

						case ModuleTypes.StartElement: // other version: StartElementData
							IStartElementStateFilter? startFilter = stateFilter as IStartElementStateFilter;
							// Start elements need a start element filter. Any other filter type
							// arrives as null.
							return FindDrawingAttributesInStart(moduleData, startFilter, drawingAttributes);

						case ModuleTypes.DesignTechnicModule: // other version: DesignTechnicData
							return FindDrawingAttributesInDesignTechnicModule(drawingAttributes);
						
						// Jacquard symbols reuse the drawing module check. This matches the color
						// arrangement rule above, where knitting elements from jacquard symbols
						// can be accepted.
						case ModuleTypes.JacquardSymbol: // other version: McJacquardPatternDesign (the MC jacquard module, as in KECheck)
							IKnittingElementStateFilter? mcJacquardFilter = stateFilter as IKnittingElementStateFilter;
							return FindDrawingAttributesInDrawingModule(moduleData, mcJacquardFilter, drawingAttributes);
					}

					// A module type not listed above leaves the switch and reaches the fallback
					// return.
					break;
			}

			// Unmatched cases return one placeholder entry of kind None with an empty message. A
			// caller that only tests for an empty array will therefore treat this as a rejection.
			return new (DrawingAttributeKind, string)[] { (DrawingAttributeKind.None, string.Empty) };
		}
		#endregion
	}
}
