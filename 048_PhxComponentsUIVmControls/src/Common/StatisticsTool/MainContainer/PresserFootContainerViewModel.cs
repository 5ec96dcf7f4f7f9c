/*
 * Builds the presser foot tab with three sub-containers: corrections, W data and E data. They are
 * listed in that order in SubContainers, with corrections active at start. ActiveViewModel and
 * ActivePresserFootSubTab map one-to-one onto each other, so setting either one updates the other,
 * and ActiveSubTab returns the sub-tab as an int.
 */
using System.Collections.Generic;

using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

public class PresserFootContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
{
	private BaseContainerViewModel<StatisticsToolTab> activeViewModel;
	private PresserFootSubTabs activePresserFootSubTab;

	public PresserFootContainerViewModel(StatisticsToolViewModel statisticsToolViewModel)
		: base(StatisticsToolTab.PresserFootCorrection)
	{
		StatisticsToolViewModel = statisticsToolViewModel;
		PresserFootCorrectionSubContainerViewModel = new PresserFootCorrectionSubContainerViewModel(this);
		PresserFootWDataSubContainerViewModel = new PresserFootWDataSubContainerViewModel(this);
		PresserFootEDataSubContainerViewModel = new PresserFootEDataSubContainerViewModel(this);
		Name = TranslationManager.Translation["StatisticsTool_MainTab_PresserFoot"].ToString();
		IconResource = "PresserFootCorrection16";
		SubContainers = new List<BaseContainerViewModel<StatisticsToolTab>> { PresserFootCorrectionSubContainerViewModel, PresserFootWDataSubContainerViewModel, PresserFootEDataSubContainerViewModel };
		// Runs after SubContainers is built. Because the field is still null, this assignment
		// passes the change check and, through the setter, also sets the sub-tab to
		// PresserFootCorrections.
		ActiveViewModel = PresserFootCorrectionSubContainerViewModel;
	}

	public PresserFootCorrectionSubContainerViewModel PresserFootCorrectionSubContainerViewModel { get; }

	public PresserFootWDataSubContainerViewModel PresserFootWDataSubContainerViewModel { get; }

	public PresserFootEDataSubContainerViewModel PresserFootEDataSubContainerViewModel { get; }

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
				// The field is updated before the sub-tab, so when the sub-tab setter assigns the
				// same instance back, the inequality check ends the round trip. Example: assigning
				// the W data instance sets the sub-tab to PresserFootWData, whose setter reassigns
				// the W data instance and returns at once.
				activeViewModel = value;
				if (value is PresserFootCorrectionSubContainerViewModel)
				{
					ActivePresserFootSubTab = PresserFootSubTabs.PresserFootCorrections;
				}
				else if (value is PresserFootWDataSubContainerViewModel)
				{
					ActivePresserFootSubTab = PresserFootSubTabs.PresserFootWData;
				}
				else if (value is PresserFootEDataSubContainerViewModel)
				{
					ActivePresserFootSubTab = PresserFootSubTabs.PresserFootEData;
				}
				OnAutoPropertyChanged("ActiveViewModel");
			}
		}
	}

	public StatisticsToolViewModel StatisticsToolViewModel { get; }

	public PresserFootSubTabs ActivePresserFootSubTab
	{
		get
		{
			return activePresserFootSubTab;
		}
		set
		{
			// Any value other than the three handled cases only updates the field and leaves
			// ActiveViewModel as it is.
			if (ActivePresserFootSubTab != value)
			{
				activePresserFootSubTab = value;
				switch (value)
				{
				case PresserFootSubTabs.PresserFootCorrections:
					ActiveViewModel = PresserFootCorrectionSubContainerViewModel;
					break;
				case PresserFootSubTabs.PresserFootWData:
					ActiveViewModel = PresserFootWDataSubContainerViewModel;
					break;
				case PresserFootSubTabs.PresserFootEData:
					ActiveViewModel = PresserFootEDataSubContainerViewModel;
					break;
				}
			}
		}
	}

	public override int ActiveSubTab => (int)ActivePresserFootSubTab;
}
