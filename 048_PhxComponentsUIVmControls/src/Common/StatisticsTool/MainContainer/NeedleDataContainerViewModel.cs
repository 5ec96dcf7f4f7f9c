/*
 * Builds the needle data tab with sub-containers for needle actions, knitting elements and colors,
 * and keeps the selected sub-container and the NeedleDataSubTab value in step. Both needle-related
 * sub-containers are instances of NeedleActionsSubContainerViewModel, so they share the Stitches
 * sub-tab. The CombineNeedleActionAndKnittingElements flag, read from the statistics tool's data
 * storage, decides whether the knitting element instance gets its own place in SubContainers.
 * ActiveSubTab exposes the sub-tab as an int.
 */
using System.Collections.Generic;

using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

public class NeedleDataContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
{
	private BaseContainerViewModel<StatisticsToolTab> activeViewModel;
	private NeedleDataSubTab activeNeedleDataSubTab;

	public NeedleDataContainerViewModel(StatisticsToolViewModel statisticsToolViewModel)
		: base(StatisticsToolTab.NeedleData)
	{
		StatisticsToolViewModel = statisticsToolViewModel;
		bool combineNeedleActionAndKnittingElements = StatisticsToolViewModel.StatisticsToolDataStorage.CombineNeedleActionAndKnittingElements;
		// The flag goes in as the third argument, the one the next call names
		// showKnittingElements, so when the flag is set this single instance shows both.
		NeedleActionSubContainerViewModel = new NeedleActionsSubContainerViewModel(this, showNeedleActions: true, combineNeedleActionAndKnittingElements);
		KnittingElementSubContainerViewModel = new NeedleActionsSubContainerViewModel(this, showNeedleActions: false, showKnittingElements: true);
		ColorSubContainerViewModel = new ColorSubContainerViewModel(this);
		Name = TranslationManager.Translation["StatisticsTool_MainTab_NeedleData"].ToString();
		IconResource = "NeedleActionStitch";
		// SubContainers runs needle actions, then knitting elements only when not combined, then
		// colors. For example, with the flag true the list has two entries; with it false it has
		// three.
		SubContainers = new List<BaseContainerViewModel<StatisticsToolTab>> { NeedleActionSubContainerViewModel };
		if (!combineNeedleActionAndKnittingElements)
		{
			SubContainers.Add(KnittingElementSubContainerViewModel);
		}
		SubContainers.Add(ColorSubContainerViewModel);
		ActiveViewModel = NeedleActionSubContainerViewModel;
	}

	public NeedleActionsSubContainerViewModel KnittingElementSubContainerViewModel { get; }

	public NeedleActionsSubContainerViewModel NeedleActionSubContainerViewModel { get; }

	public ColorSubContainerViewModel ColorSubContainerViewModel { get; }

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
				// Written before the sub-tab sync, so the sub-tab setter's own assignment back
				// into this property finds the value unchanged and returns.
				activeViewModel = value;
				if (value is NeedleActionsSubContainerViewModel)
				{
					ActiveNeedleDataSubTab = NeedleDataSubTab.Stitches;
				}
				else if (value is ColorSubContainerViewModel)
				{
					ActiveNeedleDataSubTab = NeedleDataSubTab.Colors;
				}
				OnAutoPropertyChanged("ActiveViewModel");
			}
		}
	}

	public StatisticsToolViewModel StatisticsToolViewModel { get; }

	public NeedleDataSubTab ActiveNeedleDataSubTab
	{
		get
		{
			return activeNeedleDataSubTab;
		}
		set
		{
			if (ActiveNeedleDataSubTab != value)
			{
				activeNeedleDataSubTab = value;
				switch (value)
				{
				// Stitches selects the needle action instance unless one of the two needle action
				// instances is already active.
				case NeedleDataSubTab.Stitches:
					if (!(ActiveViewModel is NeedleActionsSubContainerViewModel))
					{
						ActiveViewModel = NeedleActionSubContainerViewModel;
					}
					break;
				case NeedleDataSubTab.Colors:
					ActiveViewModel = ColorSubContainerViewModel;
					break;
				}
			}
		}
	}

	public override int ActiveSubTab => (int)ActiveNeedleDataSubTab;
}
