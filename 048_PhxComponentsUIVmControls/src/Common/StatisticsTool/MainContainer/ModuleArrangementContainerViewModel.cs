/*
 * Sets up the module arrangement tab of the statistics tool. One sub-container, created with this
 * object as parent, forms the whole SubContainers list and starts active. No sub-tab state exists,
 * so ActiveSubTab returns 0.
 */
using System.Collections.Generic;

using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

public class ModuleArrangementContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
{
	/// <summary>
	/// Backing field of ActiveViewModel, null until the constructor's final assignment.
	/// </summary>
	private BaseContainerViewModel<StatisticsToolTab> activeViewModel;

	public ModuleArrangementContainerViewModel(StatisticsToolViewModel statisticsToolViewModel)
		: base(StatisticsToolTab.ModuleArrangement)
	{
		StatisticsToolViewModel = statisticsToolViewModel;
		ModuleArrangementSubContainerViewModel = new ModuleArrangementSubContainerViewModel(this);
		Name = TranslationManager.Translation["StatisticsTool_MainTab_MA"].ToString();
		IconResource = "KaCdSubContextRowBar16";
		SubContainers = new List<BaseContainerViewModel<StatisticsToolTab>>
		{
			ModuleArrangementSubContainerViewModel
		};
		ActiveViewModel = ModuleArrangementSubContainerViewModel;
	}

	public ModuleArrangementSubContainerViewModel ModuleArrangementSubContainerViewModel { get; }

	public BaseContainerViewModel<StatisticsToolTab> ActiveViewModel
	{
		get
		{
			return activeViewModel;
		}
		set
		{
			// Only a value different from the current one is stored and reported through
			// OnAutoPropertyChanged.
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
