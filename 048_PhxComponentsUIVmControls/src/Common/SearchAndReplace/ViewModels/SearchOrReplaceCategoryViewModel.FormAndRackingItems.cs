/*
 * Each Init method fills the caller's list with the rows of one table view model taken from
 * PatternProjectDataViewModel, re-subscribes OnRepositoryChanged to that table's Items, and stores
 * the table in Repository. Sintral print and reclaiming read a project-level table directly. Form
 * border color and form marks pick the table in this order: the current single pattern of the
 * pattern collection; otherwise, when the search source is a pattern element, the matching element
 * in edit mode; otherwise the matching element in the main element collection. Racking rear type
 * lists newly created editable items and attaches no handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.PatternElementCollectionRepositories;
using Phx.Components.ViewModelFactory.PatternProject.Tables;
using Phx.Tools;
using Phx.UI.Properties;

#pragma warning disable CA1822
namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

public partial class SearchOrReplaceCategoryViewModel : BindingBase, ICleanup
{
	/// <summary>
	/// Reads the project-level Sintral print table, so the result does not depend on the search
	/// source.
	/// </summary>
	private void InitSintralPrint(ICollection<IRepositoryBindingBase> list)
	{
		var viewModel = PatternProjectDataViewModel!.TableSintralPrintViewModel;
		foreach (var item in viewModel.Items)
		{
			list.Add(item);
		}

		// The handler is removed before it is added, so a repeated call for the same table is
		// meant to leave one OnRepositoryChanged subscription, not two.
		viewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
		viewModel.Items.AddCollectionChanged(OnRepositoryChanged);
		// Repository is set only after list is filled and the handler is attached, and it names
		// the table the listed rows belong to.
		Repository = viewModel;
	}

	private void InitFormBorderColor(ICollection<IRepositoryBindingBase> list)
	{
		// The pattern-collection table is used only when both PatternCollectionViewModel and its
		// CurrentSinglePatternDataViewModel are non-null. If either is null, the element lookup
		// below is used instead.
		if (true /* other version: ParentViewModel!.SearchTargetStateData.StateKind != StateKind.StationCrSingleDrawingOneOrMorePatterns */ && PatternProjectDataViewModel!.PatternCollectionViewModel != null && PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel != null)
		{
			//Search in PatternCollection
			var viewModel = PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.TableFormBorderColorViewModel;
			foreach (var item in viewModel.Items)
			{
				list.Add(item);
			}

			viewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
			viewModel.Items.AddCollectionChanged(OnRepositoryChanged);
			Repository = viewModel;
		}
		else
		{
			// If the search source is not a pattern element state, the method adds nothing and
			// leaves Repository as it was.
			if (ParentViewModel.SearchSourceStateData is IPatternElementStateData patternElementStateData)
			{
				// When any element is in edit mode, only the edit-mode collection is searched,
				// even if the main collection also holds the element.
				if (PatternProjectDataViewModel!.PatternElementCollectionViewModel.InEditModeCollection.Any())
				{//Standalone-context menu
					// Elements are matched on Key.Key. FirstOrDefault yields null when nothing
					// matches, so list stays unchanged and Repository keeps its previous value.
					var source = PatternProjectDataViewModel.PatternElementCollectionViewModel.InEditModeCollection.FirstOrDefault(x => x.Key.Key == patternElementStateData.PatternElement.Key.Key);
					if (source != null)
					{
						var viewModel = source.TableFormBorderColorViewModel;
						foreach (var item in viewModel.Items)
						{
							list.Add(item);
						}

						viewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
						viewModel.Items.AddCollectionChanged(OnRepositoryChanged);
						Repository = viewModel;
					}
				}
				else if (patternElementStateData is IPatternElementStateData patternElementStateDataStandalone)
				{
					// This branch runs only when no element is in edit mode. The lookup also
					// requires the main collection to have at least one entry; when it is empty,
					// nothing is added.
					if (!PatternProjectDataViewModel!.PatternElementCollectionViewModel.InEditModeCollection.Any() && PatternProjectDataViewModel!.PatternElementCollectionViewModel.Collection.Any())
					{//Searched from the ProjctTree PatternElemen
						// Uses the same Key.Key match as the edit-mode lookup, but against the
						// main element collection.
						var source = PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(x => x.Key.Key == patternElementStateDataStandalone.PatternElement.Key.Key);
						if (source != null)
						{
							var viewModel = source.TableFormBorderColorViewModel;
							foreach (var item in viewModel.Items)
							{
								list.Add(item);
							}

							viewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
							viewModel.Items.AddCollectionChanged(OnRepositoryChanged);
							Repository = viewModel;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Uses the same table-selection order as InitFormBorderColor, but reads
	/// TableFormMarksViewModel at each step.
	/// </summary>
	private void InitFormMarks(ICollection<IRepositoryBindingBase> list)
	{
		if (true /* other version: ParentViewModel!.SearchTargetStateData.StateKind != StateKind.StationCrSingleDrawingOneOrMorePatterns */ && PatternProjectDataViewModel!.PatternCollectionViewModel != null && PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel != null)
		{
			//Search in PatternCollection
			var viewModel = PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.TableFormMarksViewModel;
			foreach (var item in viewModel.Items)
			{
				list.Add(item);
			}

			viewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
			viewModel.Items.AddCollectionChanged(OnRepositoryChanged);
			Repository = viewModel;
		}
		else
		{
			if (ParentViewModel.SearchSourceStateData is IPatternElementStateData patternElementStateData)
			{
				if (PatternProjectDataViewModel!.PatternElementCollectionViewModel.InEditModeCollection.Any())
				{//Standalone-context menu
					// For example, if element A is in edit mode and the source element is B, which
					// is not in edit mode, source is null and no rows are listed.
					var source = PatternProjectDataViewModel.PatternElementCollectionViewModel.InEditModeCollection.FirstOrDefault(x => x.Key.Key == patternElementStateData.PatternElement.Key.Key);
					if (source != null)
					{
						var viewModel = source.TableFormMarksViewModel;
						foreach (var item in viewModel.Items)
						{
							list.Add(item);
						}

						viewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
						viewModel.Items.AddCollectionChanged(OnRepositoryChanged);
						Repository = viewModel;
					}
				}
				else if (ParentViewModel.SearchSourceStateData is IPatternElementStateData patternElementStateDataStandalone)
				{
					if (!PatternProjectDataViewModel!.PatternElementCollectionViewModel.InEditModeCollection.Any() && PatternProjectDataViewModel!.PatternElementCollectionViewModel.Collection.Any())
					{//Searched from the ProjctTree PatternElemen
						var source = PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(x => x.Key.Key == patternElementStateDataStandalone.PatternElement.Key.Key);
						if (source != null)
						{
							var viewModel = source.TableFormMarksViewModel;
							foreach (var item in viewModel.Items)
							{
								list.Add(item);
							}

							viewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
							viewModel.Items.AddCollectionChanged(OnRepositoryChanged);
							Repository = viewModel;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads the project's TableReclaimingViewModel, the same table that InitReclaimingFront uses.
	/// </summary>
	private void InitReclaimingRear(ICollection<IRepositoryBindingBase> list)
	{
		var viewModel = PatternProjectDataViewModel!.TableReclaimingViewModel;
		foreach (var item in viewModel.Items)
		{
			list.Add(item);
		}

		viewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
		viewModel.Items.AddCollectionChanged(OnRepositoryChanged);
		Repository = viewModel;
	}

	/// <summary>
	/// Lists the same rows and sets the same Repository as InitReclaimingRear.
	/// </summary>
	private void InitReclaimingFront(ICollection<IRepositoryBindingBase> list)
	{
		var viewModel = PatternProjectDataViewModel!.TableReclaimingViewModel;
		foreach (var item in viewModel.Items)
		{
			list.Add(item);
		}

		viewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
		viewModel.Items.AddCollectionChanged(OnRepositoryChanged);
		Repository = viewModel;
	}

	/// <summary>
	/// Rows come from CreateNewEditableItems, not from an Items collection, and no change handler
	/// is attached. Changes to this control data therefore do not reach OnRepositoryChanged through
	/// this method.
	/// </summary>
	private void InitRackingRearType(ICollection<IRepositoryBindingBase> list)
	{
		var viewModel = PatternProjectDataViewModel!.ControlDataRackingRearTypeViewModel;
		foreach (var item in viewModel.CreateNewEditableItems())
		{
			list.Add(item);
		}

		Repository = viewModel;
	}
}
