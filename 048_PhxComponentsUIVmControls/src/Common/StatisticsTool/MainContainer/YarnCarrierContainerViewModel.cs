/*
 * Builds the yarn carrier tab of the statistics tool from four sub-container view models, each
 * created with this container as its parent. ActiveViewModel and ActiveYarnCarrierSubTab mirror
 * each other, so selecting either a view model or an enum sub-tab moves the other as well.
 * ActiveSubTab passes the selection to the base class as an int, and Cleanup runs on every
 * sub-container before the base cleanup.
 */
using Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;
using System.Collections.Generic;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer
{
	public class YarnCarrierContainerViewModel : BaseContainerViewModel<Phx.Components.UI.Dialogs.Common.StatisticsTool.StatisticsToolTab>
	{
		/// <summary>
		/// Backing field for ActiveViewModel, written only inside that property's setter.
		/// </summary>
		private BaseContainerViewModel<Phx.Components.UI.Dialogs.Common.StatisticsTool.StatisticsToolTab> activeViewModel;

		private YarnCarrierSubTab activeYarnCarrierSubTab;
		public YarnCarrierContainerViewModel(StatisticsToolViewModel statisticsToolViewModel) : base(Phx.Components.UI.Dialogs.Common.StatisticsTool.StatisticsToolTab.YarnCarrier)
		{
			StatisticsToolViewModel = statisticsToolViewModel;
			// The four children are built before SubContainers and ActiveViewModel are set,
			// because both read these properties.
			YarnCarrierYdSubContainerViewModel = new Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer.YarnCarrierYdSubContainerViewModel(this);
			YarnCarrierYcSubContainerViewModel = new Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer.YarnCarrierYcSubContainerViewModel(this);
			YarnCarrierYpiSubContainerViewModel = new Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer.YarnCarrierYpiSubContainerViewModel(this);
			YarnCarrierYcsSubContainerViewModel = new Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer.YarnCarrierYcsSubContainerViewModel(this);
		
			Name = TranslationManager.Translation["StatisticsTool_MainTab_YarnCarriers"].ToString();
			IconResource = "YarnCarrier16";
			SubContainers = new List<BaseContainerViewModel<Phx.Components.UI.Dialogs.Common.StatisticsTool.StatisticsToolTab>>() { YarnCarrierYdSubContainerViewModel, YarnCarrierYcSubContainerViewModel, YarnCarrierYpiSubContainerViewModel, YarnCarrierYcsSubContainerViewModel };
			// Starts on the YD sub-container; the setter also moves ActiveYarnCarrierSubTab to YDI
			// when it holds a different value.
			ActiveViewModel = YarnCarrierYdSubContainerViewModel;
		}

		public YarnCarrierYdSubContainerViewModel YarnCarrierYdSubContainerViewModel { get; }
		public YarnCarrierYcSubContainerViewModel YarnCarrierYcSubContainerViewModel { get; }
		public YarnCarrierYpiSubContainerViewModel YarnCarrierYpiSubContainerViewModel { get; }
		public YarnCarrierYcsSubContainerViewModel YarnCarrierYcsSubContainerViewModel { get; }

		public BaseContainerViewModel<Phx.Components.UI.Dialogs.Common.StatisticsTool.StatisticsToolTab> ActiveViewModel
		{ 
			get { return activeViewModel; }
			set
			{
				// The equality check ends the mutual calls: the sub-tab setter assigns this
				// property back, and that second call finds the value unchanged and returns.
				if (ActiveViewModel != value)
				{
					activeViewModel = value;
					if (value != null)
					{
						// Null, or a view model of any other type, leaves ActiveYarnCarrierSubTab
						// unchanged.
						if (value is YarnCarrierYdSubContainerViewModel)
							ActiveYarnCarrierSubTab = YarnCarrierSubTab.YDI;
						else if (value is YarnCarrierYcSubContainerViewModel)
							ActiveYarnCarrierSubTab = YarnCarrierSubTab.YCI;
						else if (value is YarnCarrierYpiSubContainerViewModel)
							ActiveYarnCarrierSubTab = YarnCarrierSubTab.YPI;
						else if (value is YarnCarrierYcsSubContainerViewModel)
							ActiveYarnCarrierSubTab = YarnCarrierSubTab.YCs;
					}
					// Raised only after both the field and the sub-tab have been updated.
					OnAutoPropertyChanged();
				}
			}
		}

		public StatisticsToolViewModel StatisticsToolViewModel { get; }

		public YarnCarrierSubTab ActiveYarnCarrierSubTab
		{
			get { return activeYarnCarrierSubTab; }
			set
			{
				if (ActiveYarnCarrierSubTab != value)
				{
					activeYarnCarrierSubTab = value;
					// Example: setting YCI stores it, then assigns the Yc view model; that setter
					// maps it back to YCI, finds it equal and stops. An enum value with no case
					// changes only the field.
					switch (value)
					{
						case YarnCarrierSubTab.YDI:
							ActiveViewModel = YarnCarrierYdSubContainerViewModel;
							break;
						case YarnCarrierSubTab.YCI:
							ActiveViewModel = YarnCarrierYcSubContainerViewModel;
							break;
						case YarnCarrierSubTab.YPI:
							ActiveViewModel = YarnCarrierYpiSubContainerViewModel;
							break;
						case YarnCarrierSubTab.YCs:
							ActiveViewModel = YarnCarrierYcsSubContainerViewModel;
							break;
                    }
				}
			}
		}

		/// <summary>
		/// A plain cast, so the number is the value declared for the member in YarnCarrierSubTab.
		/// </summary>
		public override int ActiveSubTab => (int)ActiveYarnCarrierSubTab;

        public override void Cleanup()
        {
			// Each child in SubContainers is cleaned up first, then the container itself.
			SubContainers.ForEach(itm => itm.Cleanup());
			base.Cleanup();
        }
    }
}
