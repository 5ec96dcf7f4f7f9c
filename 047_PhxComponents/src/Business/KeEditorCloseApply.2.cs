/*
 * Decides how the edited module is taken over when its editor is saved or closed. Decisions depend
 * on whether the module is used in the project, its version validity, needle changes, size changes
 * and the apply mode. The module is compared with its original host and a compare result from the
 * edit-mode collection, then a branch is chosen. Dialogs are shown where needed, and each path
 * ends in one of four local closing actions, which all forward to the shared close handlers with a
 * different CloseWindowResult. The return value is true when a closing action ran and false when
 * the editor must stay open.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.UI.Dialogs.Common.MultipleChoiceMessage;
using Phx.Components.ViewModelFactory.PatternProject;
using static Phx.Components.ViewModelFactory.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.Business
{
	/// <summary>
	/// The business class to apply a knitting element edit procedure.
	/// This class implements workflows to Save or to Close a module editor.
	/// </summary>
	internal partial class KeEditorCloseApply : IKeEditorCloseApply
	{
		/// <summary>
		/// Each exit returns true only after CloseView, CloseViewWithoutReplace, Throw or Copy has
		/// run, and false when nothing was applied. A dialog answer that matches none of the
		/// offered labels throws NotImplementedException. With isDBItemUpdate set, no dialog is
		/// shown: the module is either saved directly or false is returned.
		/// </summary>
		private bool ApplyDrawingModule(IModuleData ke, bool isDBItemUpdate, ApplyMode workingMode)
		{
			IPatternProjectData patternProjectData = ke.PatternProject;
			IModuleCollection moduleCollection = patternProjectData.ModuleCollection;

			// The original host is found by the unflagged key; without it there is nothing to
			// compare against or replace, so false is returned before any dialog.
			IModuleRegionHost originalHost = moduleCollection.GetModuleRegionHost(ke.Key.UnFlaggedKey);
			if (originalHost == null)
			{
				return false;
			}

			IModuleCollectionViewModel koCollection = Factory.GetPatternProjectDataViewModel(patternProjectData).ModuleCollectionViewModel;
			IModuleLocalViewModel koDataSet = koCollection.Collection.FirstOrDefault(ko => ko.Key.UnFlaggedKey == ke.Key.UnFlaggedKey);

			// Usage is queried with the full key, while the host lookup and the compare use the
			// unflagged key; this flag selects the two main branches below.
			bool isUsedInProject = patternProjectData.UsedInformation.IsModuleUsed(ke.Key);

			// The size check is computed up front but only read in the used-in-project branch,
			// after the validity and needle checks have passed.
			bool isKeSizeChanged = HasDesignSizeChanged(originalHost, ke);
			// The StateCompareResult flags of this compare drive the comment-only shortcut and the
			// needle-range and needle-action branches.
			IModuleCompareResult compareResult = patternProjectData.ModuleCollectionInEditMode.CompareModuleInEditMode(ke.Key.UnFlaggedKey);

			if (ke.MetaData != null)
			{
				// This shortcut runs before the usage check, so a comment-only edit of a module
				// that is neither from the DB nor firmware is saved without any dialog, even when
				// the module is used in the project.
				if (ke.MetaData.IsFromDb == false && ke.MetaData.IsFirmware == false
					&& compareResult.StateCompareResult.IsOnlyCommentChanged)
				{
					CloseView();
					return true;
				}
			}

			// If the knitting element is not used in a pattern project or in a executable it could be replaced, changed as required.
			if (isUsedInProject == false)
			{
				// An unused module may change freely, so a DB item update saves it directly.
				if (isDBItemUpdate)
				{
					CloseView();
					return true;
				}

				if (workingMode == ApplyMode.EditAndContinue)
				{
					// Only a positive ValidOfVersion saves silently; for example a value of 0 or
					// -1 falls through to the Save/Cancel query below.
					if (ke.MetaData.ValidOfVersion > 0)
					{
						CloseView();
						return true;
					}

					// In case that the knitting element is not valid, we need to ask for an action with a message box.
					IMultipleChoiceMessageDialog dialog = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

					string caption = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
					// The module name is formatted into the translated query text.
					string message = string.Format(Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_KeNotValidQuery"].ToString(), ke.MetaData.Name);
					const MessageBoxImage image = MessageBoxImage.Question;
					string[] choices = { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),
											Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString()};

					// Show returns the text of the chosen button, so every answer below is matched
					// against the same translated labels, which must differ from each other.
					string choiceKeNotValidQuery = dialog.Show(caption, message, image, choices);

					// A null or empty answer is handled the same as Cancel, leaving the editor
					// open.
					if (string.IsNullOrEmpty(choiceKeNotValidQuery) || choiceKeNotValidQuery == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
					{
						return false;
					}
					else if (choiceKeNotValidQuery == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString())
					{
						CloseView();
						return true;
					}
					else
					{
						throw new NotImplementedException();
					}
				}

				// When closing without continue, an unused module offers Save, Throw (which passes
				// CloseWindowResult.Cancel) and Copy.
				IMultipleChoiceMessageDialog choiceDialog = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

				string choiceCaption = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
				string choiceMessage = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveOnlyQuery"].ToString();
				const MessageBoxImage choiceImage = MessageBoxImage.Question;
				string[] choiceOptions = { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString(),
										Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
										Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
											Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString()};

				string choice = choiceDialog.Show(choiceCaption, choiceMessage, choiceImage, choiceOptions);

				if (string.IsNullOrEmpty(choice) || choice == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
				{
					return false;
				}

				if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Save"].ToString())
				{
					CloseView();
					return true;
				}

				if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
				{
					Throw();
					return true;
				}

				if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
				{
					Copy();
					return true;
				}

				throw new NotImplementedException();
			}
			else
			{
				// The knitting element is used in a project...
				if (ke.MetaData.ValidOfVersion < 0)
				{
					if (isDBItemUpdate)
					{
						return false;
					}

					if (workingMode == ApplyMode.EditAndContinue)
					{
						string messageNoValid = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValid"].ToString();
						string captionNoValid = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
						// The warning is informational only; returning false keeps the editor open
						// so the user can go on editing.
						PhxMessageBox.Show(messageNoValid, captionNoValid, MessageBoxButton.OK, MessageBoxImage.Warning);
						return false;
					}

					// Save is not among the choices here, so the edit can only be thrown away or
					// kept as a copy.
					IMultipleChoiceMessageDialog dialog = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

					string caption = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
					string message = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeNoValidOnClosingQuery"].ToString();
					const MessageBoxImage image = MessageBoxImage.Question;
					string[] choices = { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
											Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
											Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() };

					string choice = dialog.Show(caption, message, image, choices);

					if (string.IsNullOrEmpty(choice) || choice == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
					{
						return false;
					}

					if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
					{
						Throw();
						return true;
					}

					if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
					{
						Copy();
						return true;
					}

					throw new NotImplementedException();
				}
				else if (compareResult.StateCompareResult.IsAnyNeedleRangeChangedInTechnicRow)
				{
					if (isDBItemUpdate)
					{
						return false;
					}

					if (workingMode == ApplyMode.EditAndContinue)
					{
						string messageNeedleRanges = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeChangedNeedleRanges"].ToString();
						string captionNeedleRanges = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
						PhxMessageBox.Show(messageNeedleRanges, captionNeedleRanges, MessageBoxButton.OK, MessageBoxImage.Warning);
						return false;
					}

					IMultipleChoiceMessageDialog dialog = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

					string caption = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
					string message = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeChangedNeedleRangesQuery"].ToString();
					const MessageBoxImage image = MessageBoxImage.Question;
					string[] choices = { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
											Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
											Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() };

					string choice = dialog.Show(caption, message, image, choices);

					if (string.IsNullOrEmpty(choice) || choice == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
					{
						return false;
					}

					if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
					{
						Throw();
						return true;
					}

					if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
					{
						Copy();
						return true;
					}

					throw new NotImplementedException();
				}
				else if (compareResult.StateCompareResult.IsAnyNeedleActionInfoChanged && HasEmptyNeedlesChanged(originalHost, ke))
				{
					if (isDBItemUpdate)
					{
						return false;
					}

					if (workingMode == ApplyMode.EditAndContinue)
					{
						string messageDontCareValueInMaschine1 = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternNaDontCareChangedOnClosing2"].ToString();
						string captionDontCareValueInMaschine1 = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
						PhxMessageBox.Show(messageDontCareValueInMaschine1, captionDontCareValueInMaschine1, MessageBoxButton.OK, MessageBoxImage.Warning);
						return false;
					}

					IMultipleChoiceMessageDialog dialog = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

					string caption = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
					string message = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternNaDontCareChangedOnClosingQuery"].ToString();
					const MessageBoxImage image = MessageBoxImage.Question;
					string[] choices = { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
											Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
											Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() };

					string choice = dialog.Show(caption, message, image, choices);

					if (string.IsNullOrEmpty(choice) || choice == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
					{
						return false;
					}

					if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
					{
						Throw();
						return true;
					}

					if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
					{
						Copy();
						return true;
					}

					throw new NotImplementedException();
				}
				else if (isKeSizeChanged)
				{
					IReadOnlyList<IModuleRegionData> loadedRegions = ke.StateData.Regions;
					IReadOnlyList<IModuleRegionData> oldRegions = originalHost.Module.StateData.Regions;

					// The flag starts true, so a module with no old regions counts as a simple
					// change.
					bool isSizeAndOnlySimpleTechnicChanged = true;
					if (ke.MetaData.IsRepetition)
					{
						isSizeAndOnlySimpleTechnicChanged = false;
					}
					else
					{
						// Both region-count cases run the same per-region checks; old regions are
						// walked, and each is matched to the first loaded region of the same
						// RegionKind.
						if (loadedRegions.Count >= oldRegions.Count)
						{
							foreach (IModuleRegionData oldRegion in oldRegions)
							{
								IModuleRegionData loadedRegion = loadedRegions.FirstOrDefault(r => r.RegionKind == oldRegion.RegionKind);
								if (loadedRegion == null)
								{
									// The region was deleted
									isSizeAndOnlySimpleTechnicChanged = IsRegionUnusedInPatterns(ke, oldRegion);
									if (isSizeAndOnlySimpleTechnicChanged)
									{
										continue;
									}
									else
									{
										break;
									}
								}

								// Only design rows are counted, so adding or removing other rows
								// does not change this comparison.
								int nrOfLoadedDesignRows = loadedRegion.Rows.Count(row => row.IsDesignRow);
								int nrOfOldDesignRows = oldRegion.Rows.Count(row => row.IsDesignRow);
								int nrOfLoadedNeedles = loadedRegion.ModuleStateData.NrOfNeedles;
								int nrOfOldNeedles = oldRegion.ModuleStateData.NrOfNeedles;

								// One "horizontal" knitting element changed
								if (nrOfLoadedDesignRows != nrOfOldDesignRows
									|| nrOfLoadedNeedles != nrOfOldNeedles)
								{
									isSizeAndOnlySimpleTechnicChanged = false;
									break;
								}

								(int, int) drawingHeightLoaded, drawingHeightOld;
								// The drawing size is taken from the whole module rather than from
								// the region, so each pass compares the same pair of sizes.
								var loadedSize = ke.GetDrawingSizeOfKnittingElementDesign(out drawingHeightLoaded);
								var oldSize = originalHost.Module.GetDrawingSizeOfKnittingElementDesign(out drawingHeightOld);
								// The static object.Equals is used, so two null sizes count as
								// equal and otherwise the size type's Equals decides.
								if (Equals(loadedSize, oldSize) == false)
								{
									isSizeAndOnlySimpleTechnicChanged = false;
									break;
								}
							}

						}
						else if (loadedRegions.Count < oldRegions.Count)
						{
							foreach (IModuleRegionData oldRegion in oldRegions)
							{
								IModuleRegionData loadedRegion = loadedRegions.FirstOrDefault(region => region.RegionKind == oldRegion.RegionKind);

								if (loadedRegion == null)
								{
									// The region was deleted
									isSizeAndOnlySimpleTechnicChanged = IsRegionUnusedInPatterns(ke, oldRegion);
									if (isSizeAndOnlySimpleTechnicChanged)
									{
										continue;
									}
									else
									{
										break;
									}
								}

								int nrOfLoadedDesignRows = loadedRegion.Rows.Count(row => row.IsDesignRow);
								int nrOfOldDesignRows = oldRegion.Rows.Count(row => row.IsDesignRow);
								int nrOfLoadedNeedles = loadedRegion.ModuleStateData.NrOfNeedles;
								int nrOfOldNeedles = oldRegion.ModuleStateData.NrOfNeedles;

								// One "horizontal" knitting element changed
								if ((nrOfLoadedDesignRows != nrOfOldDesignRows)
									|| (nrOfLoadedNeedles != nrOfOldNeedles))
								{
									isSizeAndOnlySimpleTechnicChanged = false;
									break;
								}

								// One "vertical" knitting element changed
								(int, int) drawingHeightLoaded, drawingHeightOld;
								var loadedSize = ke.GetDrawingSizeOfKnittingElementDesign(out drawingHeightLoaded);
								var oldSize = originalHost.Module.GetDrawingSizeOfKnittingElementDesign(out drawingHeightOld);

								// The same whole-module size comparison as in the first case.
								if (object.Equals(loadedSize, oldSize) == false)
								{
									isSizeAndOnlySimpleTechnicChanged = false;
									break;
								}
							}
						}
					}


					// A simple size change is saved directly for DB updates and in
					// EditAndContinue. Only a final close asks, and there Replace maps to
					// CloseView, the same as Save elsewhere.
					if (isSizeAndOnlySimpleTechnicChanged)
					{
						if (isDBItemUpdate)
						{
							CloseView();
							return true;
						}

						if (workingMode == ApplyMode.EditAndContinue)
						{
							CloseView();
							return true;
						}

						IMultipleChoiceMessageDialog dialog = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

						string caption = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
						string message = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeMessageText"].ToString();
						const MessageBoxImage image = MessageBoxImage.Question;
						string[] choices = { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString(),
											Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
											Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
											Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() };

						string choice = dialog.Show(caption, message, image, choices);

						if (string.IsNullOrEmpty(choice) || choice == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
						{
							return false;
						}

						if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString())
						{
							CloseView();
							return true;
						}

						if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
						{
							Throw();
							return true;
						}

						if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
						{
							Copy();
							return true;
						}

						throw new NotImplementedException();
					}

					// A size change that is not simple is blocked like the other used-module
					// cases.
					if (isDBItemUpdate)
					{
						return false;
					}

					if (workingMode == ApplyMode.EditAndContinue)
					{
						string message = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeSizeChangedOnClosing2"].ToString();
						string caption = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
						PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
						return false;
					}

					IMultipleChoiceMessageDialog dialog2 = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

					string caption2 = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
					string message2 = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternKeSizeChangedOnClosingQuery"].ToString();
					const MessageBoxImage image2 = MessageBoxImage.Question;
					string[] choices2 = { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
											Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
											Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() };

					string choice2 = dialog2.Show(caption2, message2, image2, choices2);

					if (string.IsNullOrEmpty(choice2) || choice2 == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
					{
						return false;
					}

					if (choice2 == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
					{
						Throw();
						return true;
					}

					if (choice2 == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
					{
						Copy();
						return true;
					}

					throw new NotImplementedException();
				}
				else
				{
					// In project, valid, doesnt need replacement: KE can be changed in the project, without checking parts.
					if (isDBItemUpdate)
					{
						CloseView();
						return true;
					}

					// In EditAndContinue no dialog is shown and choice stays empty; the replace
					// path below is then entered through the workingMode test instead.
					string choice = string.Empty;
					// The operators group from left to right, so this reads as "workingMode is not
					// EditAndContinue".
					if (workingMode == ApplyMode.EditAndContinue == false)
					{
						IMultipleChoiceMessageDialog dialog = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

						string caption = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
						string message = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeMessageText"].ToString();
						const MessageBoxImage image = MessageBoxImage.Question;
						string[] choices = { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString(),
										Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString(),
										Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString(),
										Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() };

						choice = dialog.Show(caption, message, image, choices);

						if (string.IsNullOrEmpty(choice) || choice == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
						{
							return false;
						}
					}

					// Item1 holds the used module arrangements that place this module and Item2 the
					// unused ones. The per-usage query is only asked when at least one of them is
					// non-empty.
					if ((workingMode == ApplyMode.EditAndContinue) || (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Replace"].ToString()))
					{
						// Arrangement filtering happens only on the replace path, because throw
						// and copy do not touch existing arrangements.
						var unusedAndUsed = FilterUnusedMasterArrangements(originalHost, ke);

						// Both tuple items are checked for null, so a null list is treated like an
						// empty one, and a plain save follows when neither holds keys.
						if ((unusedAndUsed.Item1 != null && unusedAndUsed.Item1.Any()) || (unusedAndUsed.Item2 != null && unusedAndUsed.Item2.Any()))
						{
							IMultipleChoiceMessageDialog dialog = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();

							string caption = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
							string message = Translation.TranslationManager.Translation["KeReplaceInMa_MsxBox_QueryReplaceModul"].ToString();
							const MessageBoxImage image = MessageBoxImage.Question;
							string[] choices = { Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_All"].ToString(),
												Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_OnlyUsed"].ToString(),
												Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_No"].ToString(),
												Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString() };

							// All replaces the module everywhere by saving without an ignore set.
							string choiceUnused = dialog.Show(caption, message, image, choices);

							if (string.IsNullOrEmpty(choiceUnused) || choiceUnused == Translation.TranslationManager.Translation["CancelDiaButtonIconName"].ToString())
							{
								return false;
							}
							else if (choiceUnused == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_All"].ToString())
							{
								CloseView();
								return true;
							}
							else
							{
								// The set starts with the unused arrangements, so OnlyUsed leaves
								// exactly those out of the replace. Duplicate keys are merged by
								// the HashSet.
								var keys = new HashSet<Key16?>();
								if (unusedAndUsed.Item2 != null)
								{
									foreach (var key in unusedAndUsed.Item2)
									{
										keys.Add(key);
									}
								}

								if (choiceUnused == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_OnlyUsed"].ToString())
								{
									// The unused arrangement keys go to CloseView as ignoreMAs, so
									// those arrangements are left out of the replace.
									CloseView(keys);

									return true;
								}

								// No adds the used keys too, so the set holds every listed key.
								// Closing without replace then leaves all of them unchanged, and
								// an info box follows.
								if (unusedAndUsed.Item1 != null)
								{
									foreach (var key in unusedAndUsed.Item1)
									{
										keys.Add(key);
									}
								}
								// The close call comes before the info box, so the box reports a
								// copy that has already been handed to the handler.
								CloseViewWithoutReplace(keys);
								string messageInfoReplace = Translation.TranslationManager.Translation["KeReplaceInMa_MsxBox_InfoReplaceModul"].ToString();
								string captionInfoReplace = Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_WindowPatternTechnicSaveKeCaption"].ToString();
								PhxMessageBox.Show(messageInfoReplace, captionInfoReplace, MessageBoxButton.OK, MessageBoxImage.Information);
							}

							// Reached only after the No answer; All and OnlyUsed return earlier.
							return true;
						}
						else
						{
							CloseView();
							return true;
						}

					}
					else if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Throw"].ToString())
					{
						Throw();
						return true;
					}
					else if (choice == Translation.TranslationManager.Translation["MainWindow_PhxMessageBox_Button_Copy"].ToString())
					{
						Copy();
						return true;
					}

					// Reached when the first query returns a label other than Replace, Throw, Copy
					// or Cancel.
					throw new NotImplementedException();
				}
			}

			// Close with save, throw or copy (declared in no file; written from their calls): the
			// close dialog results of OnHaveToCloseApplyDialogResult. Save may leave the given
			// module arrangements out of the replace; without replace the edited module becomes a
			// copy that takes the module's place outside the given arrangements.
			void CloseView(HashSet<Key16?>? ignoreMAs = null) =>
				OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.SaveChanges, isDBItemUpdate, workingMode, ignoreMAs);

			// The CloseWindowResult.Copy result is sent to a different handler, the
			// auto-arrangement variant, which also receives the set of keys to leave untouched.
			void CloseViewWithoutReplace(HashSet<Key16?> ignoreMAs) =>
				OnHaveToCloseAddToAutoArrangementApplyDialogResult(originalHost, ke, CloseWindowResult.Copy, isDBItemUpdate, workingMode, ignoreMAs);

			// The local functions capture originalHost, ke, isDBItemUpdate and workingMode. Throw
			// and Copy pass no ignore set, so no arrangement is excluded from the handler's work.
			void Throw() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Cancel, isDBItemUpdate, workingMode);

			void Copy() => OnHaveToCloseApplyDialogResult(originalHost, ke, CloseWindowResult.Copy, isDBItemUpdate, workingMode);
		}
	}
}
