/*
 * Builds the take-down tab with a main sub-container and an auxiliary one, both created up front
 * and both taking this container as parent. Only the main one is always listed in SubContainers.
 * The auxiliary one joins when the pattern project's collection exists and its machine data has
 * auxiliary take-down enabled. ActiveViewModel and ActiveTakeDownSubTab update each other, and
 * ActiveSubTab gives the sub-tab as an int.
 */
using System.Collections.Generic;

using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

public class TakeDownContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
{
	private BaseContainerViewModel<StatisticsToolTab> activeViewModel;
	private TakeDownSubTab activeTakeDownSubTab;

	public TakeDownContainerViewModel(StatisticsToolViewModel statisticsToolViewModel)
		: base(StatisticsToolTab.TakeDown)
	{
		StatisticsToolViewModel = statisticsToolViewModel;
		TakeDownMainSubContainerViewModel = new TakeDownMainSubContainerViewModel(this);
		TakeDownAuxiliarySubContainerViewModel = new TakeDownAuxiliarySubContainerViewModel(this);
		Name = TranslationManager.Translation["StatisticsTool_MainTab_TakeDown"].ToString();
		IconResource = "MainTakeDown16";
		SubContainers = new List<BaseContainerViewModel<StatisticsToolTab>> { TakeDownMainSubContainerViewModel };
		IPatternCollectionViewModel patternCollectionViewModel = StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel;
		// A null pattern collection skips the enabled check entirely, leaving the main
		// sub-container as the sole entry.
		if (patternCollectionViewModel != null && patternCollectionViewModel.MachineDataViewModel.MachineAuxTakeDownViewModel.IsEnabled)
		{
			SubContainers.Add(TakeDownAuxiliarySubContainerViewModel);
		}
		ActiveViewModel = TakeDownMainSubContainerViewModel;
	}

	public TakeDownMainSubContainerViewModel TakeDownMainSubContainerViewModel { get; }

	public override int ActiveSubTab => (int)ActiveTakeDownSubTab;

	public TakeDownAuxiliarySubContainerViewModel TakeDownAuxiliarySubContainerViewModel { get; }

	public BaseContainerViewModel<StatisticsToolTab> ActiveViewModel
	{
		get
		{
			return activeViewModel;
		}
		set
		{
			if (ActiveViewModel != value)
			{
				// The field changes first, so the sub-tab setter's assignment of the same instance
				// back here hits the inequality check and returns instead of looping.
				activeViewModel = value;
				if (value is TakeDownMainSubContainerViewModel)
				{
					ActiveTakeDownSubTab = TakeDownSubTab.Main;
				}
				else if (value is TakeDownAuxiliarySubContainerViewModel)
				{
					ActiveTakeDownSubTab = TakeDownSubTab.Auxiliary;
				}
				OnAutoPropertyChanged("ActiveViewModel");
			}
		}
	}

	public TakeDownSubTab ActiveTakeDownSubTab
	{
		get
		{
			return activeTakeDownSubTab;
		}
		set
		{
			if (ActiveTakeDownSubTab != value)
			{
				activeTakeDownSubTab = value;
				// Main and Auxiliary each select their sub-container; other values only store the
				// field.
				switch (value)
				{
				case TakeDownSubTab.Main:
					ActiveViewModel = TakeDownMainSubContainerViewModel;
					break;
				case TakeDownSubTab.Auxiliary:
					ActiveViewModel = TakeDownAuxiliarySubContainerViewModel;
					break;
				}
			}
		}
	}

	public StatisticsToolViewModel StatisticsToolViewModel { get; }
}
