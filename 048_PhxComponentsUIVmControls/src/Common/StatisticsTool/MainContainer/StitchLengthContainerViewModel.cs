/*
 * Builds the stitch length tab with two sub-containers, plain stitch length and stitch length with
 * needle action, listed in that order and starting on the first. The selected sub-container and
 * StitchLengthSubTab are kept in step in both directions, and ActiveSubTab reports the sub-tab as
 * an int.
 */
using System.Collections.Generic;

using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

public class StitchLengthContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
{
	private BaseContainerViewModel<StatisticsToolTab> activeViewModel;
	private StitchLengthSubTab activeStitchLengthSubTab;

	public StitchLengthContainerViewModel(StatisticsToolViewModel statisticsToolViewModel)
		: base(StatisticsToolTab.StitchLength)
	{
		StatisticsToolViewModel = statisticsToolViewModel;
		StitchLengthSubContainerViewModel = new StitchLengthSubContainerViewModel(this);
		StitchLengthWithNeedleActionSubContainerViewModel = new StitchLengthWithNeedleActionSubContainerViewModel(this);
		Name = TranslationManager.Translation["StatisticsTool_MainTab_StitchLength"].ToString();
		IconResource = "StitchLength16";
		SubContainers = new List<BaseContainerViewModel<StatisticsToolTab>>
		{
			StitchLengthSubContainerViewModel,
			StitchLengthWithNeedleActionSubContainerViewModel
		};
		// With the field still null this passes the change check, and the setter also moves the
		// sub-tab to StitchLength.
		ActiveViewModel = StitchLengthSubContainerViewModel;
	}

	public StitchLengthSubContainerViewModel StitchLengthSubContainerViewModel { get; }

	public StitchLengthWithNeedleActionSubContainerViewModel StitchLengthWithNeedleActionSubContainerViewModel { get; }

	public StatisticsToolViewModel StatisticsToolViewModel { get; }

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
				// Assigned before the sub-tab, so the sub-tab setter's call back into this
				// property meets an equal value and returns, ending the mutual update. For
				// example, choosing the needle action instance sets StitchLengthWithNeedleAction,
				// which reassigns that same instance and stops.
				activeViewModel = value;
				if (value is StitchLengthSubContainerViewModel)
				{
					ActiveStitchLengthSubTab = StitchLengthSubTab.StitchLength;
				}
				else if (value is StitchLengthWithNeedleActionSubContainerViewModel)
				{
					ActiveStitchLengthSubTab = StitchLengthSubTab.StitchLengthWithNeedleAction;
				}
				OnAutoPropertyChanged("ActiveViewModel");
			}
		}
	}

	public override int ActiveSubTab => (int)ActiveStitchLengthSubTab;

	public StitchLengthSubTab ActiveStitchLengthSubTab
	{
		get
		{
			return activeStitchLengthSubTab;
		}
		set
		{
			if (ActiveStitchLengthSubTab != value)
			{
				activeStitchLengthSubTab = value;
				// A value matching neither case is stored without changing ActiveViewModel.
				switch (value)
				{
				case StitchLengthSubTab.StitchLength:
					ActiveViewModel = StitchLengthSubContainerViewModel;
					break;
				case StitchLengthSubTab.StitchLengthWithNeedleAction:
					ActiveViewModel = StitchLengthWithNeedleActionSubContainerViewModel;
					break;
				}
			}
		}
	}
}
