/*
 * Builds the racking tab with a racking value sub-container and a racking correction
 * sub-container, starting on the value one. ActiveViewModel and ActiveRackingSubTab keep each
 * other in step: the value instance pairs with Racking and the correction instance with
 * RackingCorrection. ActiveSubTab returns the sub-tab as an int.
 */
using System.Collections.Generic;

using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

public class RackingContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
{
	private BaseContainerViewModel<StatisticsToolTab> activeViewModel;
	/// <summary>
	/// Backing field of ActiveRackingSubTab, the number that ActiveSubTab reports.
	/// </summary>
	private RackingSubTab activeRackingSubTab;

	public RackingContainerViewModel(StatisticsToolViewModel statisticsToolViewModel)
		: base(StatisticsToolTab.RackingCorrection)
	{
		StatisticsToolViewModel = statisticsToolViewModel;
		RackingValueSubContainerViewModel = new RackingValueSubContainerViewModel(this);
		RackingCorrectionSubContainerViewModel = new RackingCorrectionSubContainerViewModel(this);
		Name = TranslationManager.Translation["StatisticsTool_MainTab_Racking"].ToString();
		IconResource = "RackingRearValue16";
		SubContainers = new List<BaseContainerViewModel<StatisticsToolTab>> { RackingValueSubContainerViewModel, RackingCorrectionSubContainerViewModel };
		ActiveViewModel = RackingValueSubContainerViewModel;
	}

	public RackingCorrectionSubContainerViewModel RackingCorrectionSubContainerViewModel { get; }

	public RackingValueSubContainerViewModel RackingValueSubContainerViewModel { get; }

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
				// Setting the field before the sub-tab means the sub-tab setter's assignment back
				// into this property sees no change and stops.
				activeViewModel = value;
				if (value is RackingValueSubContainerViewModel)
				{
					ActiveRackingSubTab = RackingSubTab.Racking;
				}
				else if (value is RackingCorrectionSubContainerViewModel)
				{
					ActiveRackingSubTab = RackingSubTab.RackingCorrection;
				}
				OnAutoPropertyChanged("ActiveViewModel");
			}
		}
	}

	public StatisticsToolViewModel StatisticsToolViewModel { get; }

	public RackingSubTab ActiveRackingSubTab
	{
		get
		{
			return activeRackingSubTab;
		}
		set
		{
			if (ActiveRackingSubTab != value)
			{
				activeRackingSubTab = value;
				// RackingCorrection selects the correction instance and Racking the value
				// instance; any other value only updates the field, leaving the active
				// sub-container unchanged.
				if (value != RackingSubTab.RackingCorrection)
				{
					if (value == RackingSubTab.Racking)
					{
						ActiveViewModel = RackingValueSubContainerViewModel;
					}
				}
				else
				{
					ActiveViewModel = RackingCorrectionSubContainerViewModel;
				}
			}
		}
	}

	public override int ActiveSubTab => (int)ActiveRackingSubTab;
}
