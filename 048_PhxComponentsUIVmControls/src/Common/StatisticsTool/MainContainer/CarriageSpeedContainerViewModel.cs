/*
 * Sets up the carriage speed tab of the statistics tool around a single sub-container. The
 * constructor creates it with this object as its parent, places it as the only entry of
 * SubContainers and makes it active. There is no sub-tab choice, so ActiveSubTab is always 0.
 */
using System.Collections.Generic;

using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

public class CarriageSpeedContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
{
	private BaseContainerViewModel<StatisticsToolTab> activeViewModel;

	public CarriageSpeedContainerViewModel(StatisticsToolViewModel statisticsToolViewModel)
		: base(StatisticsToolTab.CarriageSpeed)
	{
		StatisticsToolViewModel = statisticsToolViewModel;
		CarriageSpeedSubContainerViewModel = new CarriageSpeedSubContainerViewModel(this);
		Name = TranslationManager.Translation["StatisticsTool_MainTab_Speed"].ToString();
		IconResource = "CarriageSpeed16";
		SubContainers = new List<BaseContainerViewModel<StatisticsToolTab>>
		{
			CarriageSpeedSubContainerViewModel
		};
		ActiveViewModel = CarriageSpeedSubContainerViewModel;
	}

	public CarriageSpeedSubContainerViewModel CarriageSpeedSubContainerViewModel { get; }

	public BaseContainerViewModel<StatisticsToolTab> ActiveViewModel
	{
		get
		{
			return activeViewModel;
		}
		set
		{
			// Assigns and notifies only on a different value; the constructor's call passes
			// because the field starts null.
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
