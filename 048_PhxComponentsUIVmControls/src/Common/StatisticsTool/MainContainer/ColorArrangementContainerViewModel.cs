/*
 * Sets up the color arrangement tab of the statistics tool. The constructor builds its one
 * sub-container with this object as parent, makes it the sole member of SubContainers and then the
 * active view model. ActiveSubTab is a constant 0 because the tab has no sub-tabs to pick between.
 */
using System.Collections.Generic;

using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

public class ColorArrangementContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
{
	private BaseContainerViewModel<StatisticsToolTab> activeViewModel;

	public ColorArrangementContainerViewModel(StatisticsToolViewModel statisticsToolViewModel)
		: base(StatisticsToolTab.ColorArrangement)
	{
		StatisticsToolViewModel = statisticsToolViewModel;
		ColorArrangementSubContainerViewModel = new ColorArrangementSubContainerViewModel(this);
		Name = TranslationManager.Translation["StatisticsTool_MainTab_CA"].ToString();
		IconResource = "CaCdSubContextRowBar16";
		SubContainers = new List<BaseContainerViewModel<StatisticsToolTab>>
		{
			ColorArrangementSubContainerViewModel
		};
		ActiveViewModel = ColorArrangementSubContainerViewModel;
	}

	public ColorArrangementSubContainerViewModel ColorArrangementSubContainerViewModel { get; }

	public BaseContainerViewModel<StatisticsToolTab> ActiveViewModel
	{
		get
		{
			return activeViewModel;
		}
		set
		{
			// Guard against reassignment: an equal value neither changes the field nor calls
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
