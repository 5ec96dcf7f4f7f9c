/*
 * Applies edited knitting elements, module arrangements and pattern elements back into their
 * pattern project. The knitting element helper branches on project kind and module type. For
 * drawing and jacquard modules it uses IKEReplace to swap the old regionized module for the new
 * one, region by region, in design states, rastered pending forms and pattern elements, and for
 * drawing modules also in module arrangements. For start elements it uses IReplaceStart to remove
 * and re-insert the start in matching single patterns. The arrangement and pattern element methods
 * pick the new item's identity from the old item's metadata before handing it to the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.Technic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Business.Localizing;
using Phx.Components.Data.PatternData.State;
using Phx.Translation;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Start;

namespace Phx.Components.Business
{
	/// <summary>
	/// class for finalize the knitting element modifications ("Apply" and "OK" button)
	/// </summary>
	internal partial class KeEditorCloseApply : IKeEditorCloseApply
	{
		#region KnittingElement - Apply

		/// <summary>
		/// static method for replacing knittingElements
		/// </summary>
		private static void ReplaceKnittingElementInProjectHelper(IModuleData newKe, IPatternProjectData patternProjectData, IModuleStateData oldModuleState, IModuleRegionHost oldModuleRegionHost, IModuleData oldModule, HashSet<Key16?>? ignoreMAs = null)
		{
			// Only Pattern and PatternKw projects are changed. Other project kinds, and module
			// types other than the three handled below, leave the project untouched.
			if (patternProjectData.ProjectKind == PatternProjectKind.Pattern || patternProjectData.ProjectKind == PatternProjectKind.PatternKw /* other version: PatternCollection */)
			{
				// other version: ModuleTypes.SystemModule. Only the drawing module close hands in the
				// arrangements to leave out, and only this arm reads them.
				if (newKe.ModuleType == ModuleTypes.DrawingModule)
				{
					// The new host is looked up by the new element's unflagged key. If the
					// collection has no host for it, nothing is replaced.
					IModuleRegionHost? newModuleRegionHost = patternProjectData.ModuleCollection.GetModuleRegionHost(newKe.Key.UnFlaggedKey);
					if (newModuleRegionHost != null)
					{
						// One IKEReplace instance serves every region and every target state in
						// this arm.
						var ikeRepl = DependencyInjectionFactory.GetInstance<IKEReplace>();

						var newModuleState = newModuleRegionHost.Module.StateData;
						// The loop walks the old module's regions, so each old region is mapped to
						// one region of the new module.
						foreach (var region in oldModuleState.Regions)
						{
							IRegionizedModuleData? oldRegionizedModuleData = oldModuleRegionHost.GetRegionizedModule(region.RegionKind);
							// A new region of the same kind is preferred. Otherwise the new
							// module's first region is used, so this fallback needs at least one
							// region. Example: old regions A and B and a new module with only A
							// means both old A and old B are replaced by new A.
							IRegionizedModuleData? newRegionizedModuleData = newModuleRegionHost.GetRegionizedModule(region.RegionKind) ?? newModuleRegionHost.GetRegionizedModule(newModuleState.Regions.First().RegionKind);

							// Single patterns from all orders are flattened into one sequence.
							foreach (ISinglePatternData singlePattern in patternProjectData.PatternCollection.Orders.SelectMany(order => order.SinglePatterns))
							{
								// A state is rewritten only if some row has a non-default KeKey
								// entry whose occurrences include the old region's key. The
								// replacement then covers rows 0 through NrOfRows - 1, and
								// ignoreMAs is passed through to Replace.
								if (singlePattern.DesignState.Rows.Any(row => !row.IsDefault(NeedleDataKind.KeKey) && row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Contains(oldRegionizedModuleData.Key)))
								{
									ikeRepl.Replace(singlePattern.DesignState, oldRegionizedModuleData, newRegionizedModuleData, 0, singlePattern.DesignState.NrOfRows - 1, ignoreMAs);
								}

								// replace information in rasterized patterns (if pattern is outdated)
								foreach (IPendingFormData pendingForm in singlePattern.PendingForms)
								{
									// Pending forms that have no rastered form yet have nothing to
									// update and are skipped.
									if (pendingForm.RasteredForm != null)
									{
										if (pendingForm.RasteredForm.StateData.Rows.Any(row => !row.IsDefault(NeedleDataKind.KeKey) && row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Contains(oldRegionizedModuleData.Key)))
										{
											ikeRepl.Replace(pendingForm.RasteredForm.StateData, oldRegionizedModuleData, newRegionizedModuleData, 0, pendingForm.RasteredForm.StateData.NrOfRows - 1, ignoreMAs);
										}
									}
								}
							}

							// replace information in pattern elements
							foreach (IPatternElementData element in patternProjectData.PatternElementCollection.PatternElements)
							{
								if (element.StateData.Rows.Any(row => !row.IsDefault(NeedleDataKind.KeKey) && row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Contains(oldRegionizedModuleData.Key)))
								{
									ikeRepl.Replace(element.StateData, oldRegionizedModuleData, newRegionizedModuleData, 0, element.StateData.NrOfRows - 1, ignoreMAs); 
								}
							}

							// replace information in module arrangements
							foreach (IModuleArrangementData ma in patternProjectData.ModuleArrangementCollection.ModuleArrangements)
							{
								// Arrangements whose key is in ignoreMAs are skipped, and a null
								// set means every arrangement is checked. The key is wrapped as
								// Key16? to match the set's element type.
								if (ignoreMAs == null || !ignoreMAs.Contains(new Key16?(ma.Key)))
								{
									if (ma.StateData.Rows.Any(row => !row.IsDefault(NeedleDataKind.KeKey) && row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Contains(oldRegionizedModuleData.Key)))
									{
										// ignoreMAs is not passed on here because the arrangement
										// filter was already applied above.
										ikeRepl.Replace(ma.StateData, oldRegionizedModuleData, newRegionizedModuleData, 0, ma.StateData.NrOfRows - 1);
									}
								}
							}
						}
					}
				}
				else if (newKe.ModuleType == ModuleTypes.StartElement) // other version: KiwaStart (the arm replaces starts)
				{
					IModuleRegionHost? newModuleRegionHost = patternProjectData.ModuleCollection.GetModuleRegionHost(newKe.Key.UnFlaggedKey);
					if (newModuleRegionHost != null)
					{
						IReplaceStart? replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();
						if (patternProjectData.PatternCollection != null)
						{
							// Pattern projects use RemoveStart and InsertStart, while PatternKw
							// projects use the Kw variants that also carry start tube data.
							if (patternProjectData.ProjectKind == PatternProjectKind.Pattern)
							{
								foreach (ISinglePatternData singlePattern in patternProjectData.PatternCollection.Orders.SelectMany(order => order.SinglePatterns))
								{
									// A pattern qualifies only if its start is given by key and
									// that key's inner Key equals the new element's. Patterns
									// whose start is given by id are skipped.
									if (singlePattern.StartData.StartElementKeyOrId.IsKey && singlePattern.StartData.StartElementKeyOrId.Key.Key == newKe.Key.UnFlaggedKey.Key)
									{
										// Without pending forms, the design state itself is
										// edited.
										if (singlePattern.PendingForms.Count == 0)
										{
											// The work is done on a clone, so the pattern's
											// StartData stays unchanged until CopyTo writes the
											// finished clone back.
											IStartData startData = singlePattern.StartData.PhxClone();
											// The technology stored in the start key wins, and the
											// pattern's own technology is the fallback when it is
											// null.
											var knittingTechnology = startData.StartElementKeyOrId.KnittingTechnology ?? singlePattern.KnittingTechnology;
											//update start Data in DesignState
											replaceStart.RemoveStart(singlePattern.DesignState, startData.StartElementKeyOrId);
											startData.StartElementKeyOrId = new UnionKeKeyOrId(newKe.Key.UnFlaggedKey, knittingTechnology);
											replaceStart.InsertStart(singlePattern.DesignState, startData);

											//update the new start in singlePattern
											startData.CopyTo(singlePattern.StartData);
										}
										else
										{
											// When pending forms exist, the design state is left
											// alone. Rastered forms whose rasterize start key
											// matches the new element's are cleared instead.
											foreach (IPendingFormData pendingForm in singlePattern.PendingForms)
											{
												if (pendingForm.StartDataForRasterize?.StartElementKeyOrId.IsKey == true)
												{
													if (pendingForm.StartDataForRasterize.StartElementKeyOrId.Key.Key == newKe.Key.UnFlaggedKey.Key)
													{
														pendingForm.RasteredForm = null;
													}
												}
											}
										}

									}
								}
							}
							else if (patternProjectData.ProjectKind == PatternProjectKind.PatternKw) // other version: PatternCollection (its starts are Kw starts)
							{
								// The analysis service reads the Kw start tubes and start types
								// back out of a design state.
								IKwStartDataAnalysis kwStartDataAnalysis = DependencyInjectionFactory.GetInstance<IKwStartDataAnalysis>();

								foreach (ISinglePatternData singlePattern in patternProjectData.PatternCollection.Orders.SelectMany(order => order.SinglePatterns))
								{
									if (singlePattern.StartData.StartElementKeyOrId.IsKey && singlePattern.StartData.StartElementKeyOrId.Key.Key == newKe.Key.UnFlaggedKey.Key)
									{
										// In this arm, Kw patterns that have pending forms are
										// left unchanged.
										if (singlePattern.PendingForms.Count == 0)
										{
											IStartData startData = singlePattern.StartData.PhxClone();

											var knittingTechnology = startData.StartElementKeyOrId.KnittingTechnology ?? singlePattern.KnittingTechnology;

											//update start Data in DesignState
											replaceStart.RemoveFirstStartKw(singlePattern.DesignState, startData.StartElementKeyOrId);

											List<KwStartTubeData> kwStartTubes;
											List<KwStartType> kwStartTypes;
											// After the first start is removed, the current tubes
											// and types are read from the design state into fresh
											// lists.
											kwStartDataAnalysis.GetKwStartData(singlePattern.DesignState, out kwStartTubes, out kwStartTypes);

											// The pattern's stored tube and type settings are laid
											// over the analysed lists, so the inserted start keeps
											// those settings.
											GetKwStartTubeAndTypeDataFromSinglePattern(singlePattern, kwStartTubes, kwStartTypes);

											startData.StartElementKeyOrId = new UnionKeKeyOrId(newKe.Key.UnFlaggedKey, knittingTechnology);
											// The start is inserted under the new key together
											// with the merged tube list.
											replaceStart.InsertFirstStartKw(singlePattern.DesignState, startData, kwStartTubes);

											//update the new start in singlePattern
											startData.CopyTo(singlePattern.StartData);
										}
									}
								}
							}
						}
					}
				}
				else if (newKe.ModuleType == ModuleTypes.JacquardElement /* other version: || newKe.ModuleType == ModuleTypes.DoubleBedJacquard */)
				{
					IModuleRegionHost? newModuleRegionHost = patternProjectData.ModuleCollection.GetModuleRegionHost(newKe.Key.UnFlaggedKey);
					if (newModuleRegionHost != null)
					{
						var ikeRepl = DependencyInjectionFactory.GetInstance<IKEReplace>();

						var newModuleState = newModuleRegionHost.Module.StateData;
						foreach (var region in oldModuleState.Regions)
						{
							IRegionizedModuleData? oldRegionizedModuleData = oldModuleRegionHost.GetRegionizedModule(region.RegionKind);
							IRegionizedModuleData? newRegionizedModuleData = newModuleRegionHost.GetRegionizedModule(region.RegionKind) ?? newModuleRegionHost.GetRegionizedModule(newModuleState.Regions.First().RegionKind);

							// Unlike the drawing module arm, this one checks no rows for
							// occurrences and ignores ignoreMAs. Replace runs over the full row
							// range of every design state, rastered form and pattern element, and
							// module arrangements are not touched.
							if (patternProjectData.PatternCollection != null)
							{
								foreach (ISinglePatternData singlePattern in patternProjectData.PatternCollection.Orders.SelectMany(order => order.SinglePatterns))
								{
									ikeRepl.Replace(singlePattern.DesignState, oldRegionizedModuleData, newRegionizedModuleData, 0, singlePattern.DesignState.NrOfRows - 1);

									// replace information in rasterized patterns (if pattern is outdated)
									foreach (IPendingFormData pendingForm in singlePattern.PendingForms)
									{
										if (pendingForm.RasteredForm != null)
										{
											ikeRepl.Replace(pendingForm.RasteredForm.StateData, oldRegionizedModuleData, newRegionizedModuleData, 0, pendingForm.RasteredForm.StateData.NrOfRows - 1);
										}
									}
								}
							}

							// replace information in pattern elements
							foreach (IPatternElementData element in patternProjectData.PatternElementCollection.PatternElements)
							{
								ikeRepl.Replace(element.StateData, oldRegionizedModuleData, newRegionizedModuleData, 0, element.StateData.NrOfRows - 1);
							}
						}

						// other version (half gauge jacquard transitions: ModuleSubTypes.HalfGauge, KnittingTechnology.Main,
						// ModuleRegionKind.HalfGaugeRegion1/2):
						// //finishing the JacquardTransitions
						// if (oldModuleRegionHost.Module.ModuleSubType == ModuleSubTypes.HalfGauge && patternProjectData.PatternCollection != null)
						// {
						// 	IJacquardTransitionDesign jacquardTransitionDesign = DependencyInjectionFactory.GetInstance<IJacquardTransitionDesign>();
						// 	foreach (ISinglePatternData singlePattern in patternProjectData.PatternCollection.Orders.SelectMany(order => order.SinglePatterns))
						// 	{
						// 		var designState = singlePattern.DesignState;
						// 		// This covers the whole design state from its first row to its
						// 		// last, so Rows must not be empty.
						// 		var rowStart = designState.Rows.First().RowIndex;
						// 		var rowEnd = designState.Rows.Last().RowIndex;
						// 		var partIndex = 0;
						// 		// Main technology uses HalfGaugeRegion1, and every other
						// 		// technology uses HalfGaugeRegion2.
						// 		ModuleRegionKind moduleRegionKind = singlePattern.KnittingTechnology == KnittingTechnology.Main ? ModuleRegionKind.HalfGaugeRegion1  : ModuleRegionKind.HalfGaugeRegion2;
						// 		IRegionizedModuleData oldRegionizedModuleData = oldModuleRegionHost.GetRegionizedModule(moduleRegionKind);
						// 		KeKey16 oldKeKey = new KeKey16(oldModule.Key.UnFlaggedKey, singlePattern.KnittingTechnology, MirrorKind.NotMirrored);
						// 		// The old and new keys are the same, because the module key itself
						// 		// does not change here. Only the region content behind the key is
						// 		// replaced.
						// 		KeKey16 newKeKey = oldKeKey;
						// 		jacquardTransitionDesign.ReplaceTransition(designState, rowStart, rowEnd, partIndex, oldRegionizedModuleData, oldKeKey, newKeKey);
						// 	}
						// }
					}
				}
			}
		}

		/// <summary>
		/// Copies the start tube and start type settings of the single pattern into the given lists,
		/// matching the entries by their index position.
		/// </summary>
		private static void GetKwStartTubeAndTypeDataFromSinglePattern(ISinglePatternData singlePattern, List<KwStartTubeData> listTubeData, List<KwStartType> listStartType)
		{
			// The stored tubes are copied into a list so they can be paired by index.
			var kwStartTubes = singlePattern.KwStartTubes.ToList();
			// The loop stops at the shorter list. Example: 3 stored tubes and 2 analysed tubes
			// copies indexes 0 and 1, and the third stored tube is ignored. Analysed entries with
			// no stored counterpart keep their analysed values.
			for (var i = 0; i < kwStartTubes.Count && i < listTubeData.Count; i++)
			{
				var tubeData = kwStartTubes[i];
				var tubeUi = listTubeData[i];
				tubeUi.WidthReduction = tubeData.ReduceWidthOfFirstStart;
				tubeUi.SkipRowsPercentage = tubeData.SuspendedRowsInPercent;
				tubeUi.StartData.UseDoubling = tubeData.UseDoubling;
				tubeUi.StartData.DoublingDistanceToEachOtherFixedValue = tubeData.DoublingDistanceToEachOtherFixedValue;
				tubeUi.StartData.DoublingDistanceToEachOtherMode = tubeData.DoublingDistanceToEachOtherMode;
				tubeUi.StartData.DoublingDistanceToMiddleFixedValue = tubeData.DoublingDistanceToMiddleFixedValue;
				tubeUi.StartData.DoublingDistanceToMiddleMode = tubeData.DoublingDistanceToMiddleMode;
				tubeUi.StartData.DoublingElementKeyOrId = tubeData.DoublingElementKeyOrId;
				tubeUi.StartData.DoublingShapeNarrowingLook = tubeData.DoublingShapeNarrowingLook;
				tubeUi.StartData.DoublingShapeOverlapWidthNarrowing = tubeData.DoublingShapeOverlapWidthNarrowing;
				tubeUi.StartData.DoublingStepAutoMoveMode = tubeData.DoublingStepAutoMoveMode;
				tubeUi.StartData.DoublingWidthLeft = tubeData.DoublingWidthLeft;
				tubeUi.StartData.DoublingWidthRight = tubeData.DoublingWidthRight;
				tubeUi.StartData.UseInverseDoubling = tubeData.UseInverseDoubling;
				tubeUi.StartData.InverseDoublingElementKeyOrId = tubeData.InverseDoublingElementKeyOrId;
				tubeUi.StartData.InverseDoublingWidthLeft = tubeData.InverseDoublingWidthLeft;
				tubeUi.StartData.InverseDoublingWidthRight = tubeData.InverseDoublingWidthRight;
				
			}
			
			// Start types are paired by index the same way, copying the start element key and
			// taking MinimalWaistHeight from MinimalHeightInStitches.
			var kwStartTypes = singlePattern.KwStartTypes.ToList();
			for (var i = 0; i < kwStartTypes.Count && i < listStartType.Count; i++)
			{
				var tubeData = kwStartTypes[i];
				var tubeUi = listStartType[i];
				tubeUi.StartElementKeyOrId = tubeData.StartElementKeyOrId;
				tubeUi.MinimalWaistHeight = tubeData.MinimalHeightInStitches;
			}
		}
		#endregion KnittingElement

		#region Module arrangement

		/// <summary>
		/// Replaces an arrangement already in the project that has the same key, after settling
		/// which identity the new arrangement carries.
		/// </summary>
		private static void ReplaceModuleArrangementInProject(IModuleArrangementData newMa, bool isDBItemUpdate)
		{
			var patternProjectData = newMa.PatternProject;
			// The existing arrangement is cloned, so its metadata can still be read after the
			// collection replaces it.
			IModuleArrangementData? oldMa = patternProjectData.ModuleArrangementCollection.GetModuleArrangement(newMa.Key)?.PhxClone();

			// If no arrangement has this key, or it has no state data, nothing happens and newMa
			// is not added.
			if (oldMa?.StateData != null)
			{
				// For a database update the new arrangement's identity is left as it is.
				if (isDBItemUpdate) //keep name and reference
				{

				}
				else
				{
					// An old arrangement from firmware or the database makes the edited one take a
					// new identity through ChangeIdentity(true). A locally created one goes
					// through ChangeIdentityByLocalEdit.
					if (oldMa.MetaData.IsFirmware || oldMa.MetaData.IsFromDb)
					{
						newMa.ChangeIdentity(true);
					}
					else
					{
						newMa.ChangeIdentityByLocalEdit();
					}
				}
				// isDBItemUpdate is also passed to the collection, which performs the actual
				// replacement.
				patternProjectData.ModuleArrangementCollection.ReplaceModuleArrangement(newMa, isDBItemUpdate);

			}
		}
		#endregion Module arrangement
		#region Pattern element

		/// <summary>
		/// static method for replacing PatternElement
		/// </summary>
		private static void ReplacePatternElementInProject(IPatternElementData newPe,  bool isDBItemUpdate)
		{
			var patternProjectData = newPe.PatternProject;
			// This follows the same pattern as the arrangement case: look up the existing element
			// by key and clone it before the replacement.
			IPatternElementData? oldPe = patternProjectData.PatternElementCollection.GetPatternElement(newPe.Key)?.PhxClone();

			// A missing element, or one without state data, leaves the collection unchanged.
			if (oldPe?.StateData != null)
			{
				if (isDBItemUpdate) //keep name and reference
				{

				}
				else
				{
					// Firmware or database elements force a new identity, and local ones change
					// identity through the local edit path.
					if (oldPe.MetaData.IsFirmware || oldPe.MetaData.IsFromDb)
					{
						newPe.ChangeIdentity(true);
					}
					else
					{
						newPe.ChangeIdentityByLocalEdit();
					}
				}
				// The collection swaps in the new element, and isDBItemUpdate tells it whether
				// this is a database update.
				patternProjectData.PatternElementCollection.ReplacePatternElement(newPe, isDBItemUpdate);
			}
		}

		#endregion Pattern element
	}
}
