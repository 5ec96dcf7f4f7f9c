namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;

using System.Collections.Generic;
using System.Linq;
using MainContainer;

/// <summary>
/// The class <see cref="TakeDownAuxiliarySubContainerViewModel" />
/// </summary>
/// <seealso cref="MainContainer.BaseContainerViewModel&lt;UI.Dialogs.Common.StatisticsTool.StatisticsToolTab&gt;" />
public class TakeDownAuxiliarySubContainerViewModel : BaseContainerViewModel<UI.Dialogs.Common.StatisticsTool.StatisticsToolTab>
{
	/// <summary>
	/// Initializes a new instance of the <see cref="TakeDownAuxiliarySubContainerViewModel"/> class.
	/// </summary>
	/// <param name="takeDownContainerViewModel">The take down container view model.</param>
	public TakeDownAuxiliarySubContainerViewModel(TakeDownContainerViewModel takeDownContainerViewModel) : base(UI.Dialogs.Common.StatisticsTool.StatisticsToolTab.TakeDown)
	{
		TakeDownContainerViewModel = takeDownContainerViewModel;

		// The statistics storage is shared with the rest of the tool, so this property refers to
		// the same dictionary rather than holding a copy of it.
		TakeDownAuxiliaries = TakeDownContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.TakeDownAuxiliaries;
		foreach (var statisticTableBaseItem in TakeDownAuxiliaries)
		{
			// First throws if a statistics key has no matching table item, so every auxiliary
			// listed in the statistics must exist in the table.
			var tableItemViewModel = TakeDownContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel.Items.First(a => a.Key.Key == statisticTableBaseItem.Key.Key);
			var tableItemSinglePatternValue = tableItemViewModel.GetSinglePatternValueTakeDownAuxiliary(TakeDownContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel);

			var helperClass = new HelperClassTakeDownAuxiliary
			{
				StatisticBaseItem = statisticTableBaseItem.Value,
				TableItemTakeDownAuxiliaryViewModel = tableItemViewModel,
				TableItemSinglePatternValueTakeDownAuxiliary = tableItemSinglePatternValue
			};

			FormattedTakeDownAuxiliaries.Add(helperClass);
		}

		// Firmware entries come first and each group is then ordered by ascending SortIndex. For
		// example, firmware items with indices 5 and 2 come before a user item with index 1,
		// giving the order 2, 5, 1.
		FormattedTakeDownAuxiliaries.Sort((itemLeft, itemRight) =>
		{
			if (itemLeft.TableItemTakeDownAuxiliaryViewModel.IsFirmware)
			{
				if (!itemRight.TableItemTakeDownAuxiliaryViewModel.IsFirmware)
				{
					return -1;
				}

				// Subtracting the indices gives a negative, zero or positive result as the
				// comparison contract requires, as long as the difference fits in an int.
				return itemLeft.TableItemTakeDownAuxiliaryViewModel.SortIndex - itemRight.TableItemTakeDownAuxiliaryViewModel.SortIndex;
			}

			if (itemRight.TableItemTakeDownAuxiliaryViewModel.IsFirmware)
			{
				return 1;
			}

			return itemLeft.TableItemTakeDownAuxiliaryViewModel.SortIndex - itemRight.TableItemTakeDownAuxiliaryViewModel.SortIndex;
		});

		// The tab name and icon are taken from the auxiliary table itself, so they follow that
		// table's display settings.
		Name = TakeDownContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel.DisplayName;
		IconResource = TakeDownContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel.IconResource;
	}

	/// <summary>
	/// Gets or sets the formatted take down auxiliaries.
	/// </summary>
	/// <value>The formatted take down auxiliaries.</value>
	public List<HelperClassTakeDownAuxiliary> FormattedTakeDownAuxiliaries { get; set; } = [];

	/// <summary>
	/// Gets or sets the take down auxiliaries.
	/// </summary>
	/// <value>The take down auxiliaries.</value>
	public Dictionary<Data.Key16, Business.IStatisticTableBaseItem> TakeDownAuxiliaries { get; set; }

	/// <summary>
	/// Gets the take down container view model.
	/// </summary>
	/// <value>The take down container view model.</value>
	public TakeDownContainerViewModel TakeDownContainerViewModel { get; }

	/// <summary>
	/// Gets the active sub tab.
	/// </summary>
	/// <value>The active sub tab.</value>
	public override int ActiveSubTab => TakeDownContainerViewModel.ActiveSubTab;
}
