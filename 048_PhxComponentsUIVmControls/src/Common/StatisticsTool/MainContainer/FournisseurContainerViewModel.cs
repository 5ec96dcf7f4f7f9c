/*
 * Builds the Fournisseur tab of the statistics tool around one sub-container, which the
 * constructor creates with itself as parent, lists in SubContainers and activates. ActiveViewModel
 * and ActiveFournisseurSubTab mirror each other: selecting the sub-container sets the sub-tab to
 * Sfo, and setting Sfo selects the sub-container. ActiveSubTab reports the sub-tab as an int.
 */
using System.Collections.Generic;

using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

public class FournisseurContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
{
	private BaseContainerViewModel<StatisticsToolTab> activeViewModel;
	private FournisseurSubTab activeFournisseurSubTab;

	public FournisseurContainerViewModel(StatisticsToolViewModel statisticsToolViewModel)
		: base(StatisticsToolTab.Fournisseur)
	{
		StatisticsToolViewModel = statisticsToolViewModel;
		FournisseurSubContainerViewModel = new FournisseurSubContainerViewModel(this);
		Name = TranslationManager.Translation["SetupData_FournisseurContainer"].ToString();
		IconResource = "FournisseurRechts27x16";
		SubContainers = new List<BaseContainerViewModel<StatisticsToolTab>>
		{
			FournisseurSubContainerViewModel
		};
		ActiveViewModel = FournisseurSubContainerViewModel;
	}

	public FournisseurSubContainerViewModel FournisseurSubContainerViewModel { get; }

	public override int ActiveSubTab => (int)ActiveFournisseurSubTab;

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
				// The field is written before the sub-tab is synced. When ActiveFournisseurSubTab
				// turns around and assigns the same instance back here, the inequality check stops
				// the recursion.
				activeViewModel = value;
				if (value is FournisseurSubContainerViewModel)
				{
					ActiveFournisseurSubTab = FournisseurSubTab.Sfo;
				}
				OnAutoPropertyChanged("ActiveViewModel");
			}
		}
	}

	public FournisseurSubTab ActiveFournisseurSubTab
	{
		get
		{
			return activeFournisseurSubTab;
		}
		set
		{
			if (ActiveFournisseurSubTab != value)
			{
				activeFournisseurSubTab = value;
				if (value == FournisseurSubTab.Sfo)
				{
					ActiveViewModel = FournisseurSubContainerViewModel;
				}
			}
		}
	}

	public StatisticsToolViewModel StatisticsToolViewModel { get; }
}
