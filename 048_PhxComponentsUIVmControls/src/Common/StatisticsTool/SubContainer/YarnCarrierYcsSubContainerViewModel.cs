namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;

using System.Collections.Generic;
using System.Linq;
using MainContainer;
using ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

/// <summary>
/// The class <see cref="YarnCarrierYcsSubContainerViewModel" />
/// </summary>
/// <seealso cref="MainContainer.BaseContainerViewModel&lt;UI.Dialogs.Common.StatisticsTool.StatisticsToolTab&gt;" />
public class YarnCarrierYcsSubContainerViewModel : BaseContainerViewModel<UI.Dialogs.Common.StatisticsTool.StatisticsToolTab>
{
	/// <summary>
	/// Initializes a new instance of the <see cref="YarnCarrierYcsSubContainerViewModel" /> class.
	/// </summary>
	public YarnCarrierYcsSubContainerViewModel(YarnCarrierContainerViewModel yarnCarrierContainerViewModel) : base(UI.Dialogs.Common.StatisticsTool.StatisticsToolTab.YarnCarrier)
	{
		Name = Phx.Translation.TranslationManager.Translation["StatisticsTool_SubTab_YarnCarriers"].ToString();
		IconResource = "YarnCarrierThread16";
		YarnCarrierContainerViewModel = yarnCarrierContainerViewModel;

		Ycs = YarnCarrierContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.YarnCarriers;
		var singlePatternDataViewModel = YarnCarrierContainerViewModel.StatisticsToolViewModel.SinglePatternDataViewModel;
		// When no single pattern is active, the list stays empty, but Ycs, Name and IconResource
		// are already set above.
		if (singlePatternDataViewModel == null)
		{
			return;
		}

		var tableYcViewModel = singlePatternDataViewModel.OrderDataViewModel.TableYcViewModel;
		foreach (var statisticTableBaseItem in Ycs)
		{
			// Matching uses Key16.Equals on the whole key, while the sort below compares only the
			// inner Key value.
			var tableYcItemViewModel = tableYcViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(statisticTableBaseItem.Key));

			// Statistics entries with no matching table row are skipped, so FormattedYcs can hold
			// fewer rows than Ycs.
			if (tableYcItemViewModel != null)
			{
				var helperClass = new HelperClassYcs
				{
					StatisticBaseItem = statisticTableBaseItem.Value,
					TableItemYcViewModel = tableYcItemViewModel,
					OrderDataViewModel = singlePatternDataViewModel.OrderDataViewModel
				};

				FormattedYcs.Add(helperClass);
			}
		}

		// Right minus left gives descending key order. For example, keys 3, 8 and 5 are listed as
		// 8, 5 and 3.
		FormattedYcs.Sort((itemLeft, itemRight) => (itemRight.TableItemYcViewModel).Key.Key - (itemLeft.TableItemYcViewModel).Key.Key);
	}

	/// <summary>
	/// Gets or sets the formatted ycs.
	/// </summary>
	/// <value>The formatted ycs.</value>
	public List<HelperClassYcs> FormattedYcs { get; set; } = [];

	/// <summary>
	/// Gets or sets the ycs.
	/// </summary>
	/// <value>The ycs.</value>
	public Dictionary<Data.Key16, Business.IStatisticYarnCarrierItem> Ycs { get; set; }

	/// <summary>
	/// Gets the yarn carrier container view model.
	/// </summary>
	/// <value>The yarn carrier container view model.</value>
	public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }

	/// <summary>
	/// Gets the active sub tab.
	/// </summary>
	/// <value>The active sub tab.</value>
	public override int ActiveSubTab => YarnCarrierContainerViewModel.ActiveSubTab;
}
