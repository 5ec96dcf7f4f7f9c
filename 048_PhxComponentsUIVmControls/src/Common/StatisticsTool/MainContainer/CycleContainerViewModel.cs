/*
 * Sets up the cycle counters tab of the statistics tool around one sub-container, which receives
 * this object as its parent, is the only item in SubContainers and is selected at construction;
 * ActiveSubTab stays 0.
 */
using System.Collections.Generic;

using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

public class CycleContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
{
	private BaseContainerViewModel<StatisticsToolTab> activeViewModel;

	public CycleContainerViewModel(StatisticsToolViewModel statisticsToolViewModel)
		: base(StatisticsToolTab.Cycle)
	{
		StatisticsToolViewModel = statisticsToolViewModel;
		CycleSubContainerViewModel = new CycleSubContainerViewModel(this);
		Name = TranslationManager.Translation["StatisticsTool_MainTab_CycleCounters"].ToString();
		IconResource = "Cycle16";
		SubContainers = new List<BaseContainerViewModel<StatisticsToolTab>>
		{
			CycleSubContainerViewModel
		};
		// Runs last, after SubContainers exists; the field is still null here, so the setter
		// stores the value and notifies.
		ActiveViewModel = CycleSubContainerViewModel;
	}

	public CycleSubContainerViewModel CycleSubContainerViewModel { get; }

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
				activeViewModel = value;
				OnAutoPropertyChanged("ActiveViewModel");
			}
		}
	}

	public StatisticsToolViewModel StatisticsToolViewModel { get; }

	public override int ActiveSubTab => 0;
}
