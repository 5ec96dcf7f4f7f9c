namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;

using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Key16 = Data.Key16;
using MainContainer;
using ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;

/// <summary>
/// The class <see cref="TakeDownMainSubContainerViewModel" />
/// </summary>
/// <seealso cref="MainContainer.BaseContainerViewModel&lt;UI.Dialogs.Common.StatisticsTool.StatisticsToolTab&gt;" />
public class TakeDownMainSubContainerViewModel : BaseContainerViewModel<UI.Dialogs.Common.StatisticsTool.StatisticsToolTab>
{
	/// <summary>
	/// Initializes a new instance of the <see cref="TakeDownMainSubContainerViewModel" /> class.
	/// </summary>
	public TakeDownMainSubContainerViewModel(TakeDownContainerViewModel takeDownContainerViewModel) : base(UI.Dialogs.Common.StatisticsTool.StatisticsToolTab.TakeDown)
	{
		TakeDownContainerViewModel = takeDownContainerViewModel;

		TakeDownMains = TakeDownContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.TakeDownMains;
		foreach (var statisticTableBaseItem in TakeDownMains)
		{
			// Unlike the auxiliary tab, a key without a table item is allowed here. It is handled
			// below instead of throwing.
			var tableItemViewModel = TakeDownContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableTakeDownMainViewModel.Items.FirstOrDefault(a => a.Key.Key == statisticTableBaseItem.Key.Key);

			if (tableItemViewModel == null)
			{
				// Wmf
				if (statisticTableBaseItem.Key.Key == ushort.MaxValue)
				{
					var helperClass = new HelperClassTakeDownMain
					{
						Name = "W0",
						StatisticBaseItem = statisticTableBaseItem.Value
					};

					FormattedTakeDownMains.Add(helperClass);
				}
			}
			else
			{
				var tableItemSinglePatternValue = tableItemViewModel.GetSinglePatternValueTakeDownMain(TakeDownContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel);

				// Both the constructor and the initializer assign ItemTakeDownMainViewModel with
				// the same value. The sort treats a null value as the W0 entry, so this value must
				// be set for table-backed rows.
				var helperClass = new HelperClassTakeDownMain(tableItemViewModel)
				{
					StatisticBaseItem = statisticTableBaseItem.Value,
					ItemTakeDownMainViewModel = tableItemViewModel,
					TableItemSinglePatternValueTakeDownMain = tableItemSinglePatternValue
				};

				FormattedTakeDownMains.Add(helperClass);
			}
		}

		// Table-backed rows come before the W0 entry. Among table-backed rows, firmware entries
		// come first and each group is ordered by ascending SortIndex.
		FormattedTakeDownMains.Sort(new System.Comparison<HelperClassTakeDownMain>((itemLeft, itemRight) =>
		{
			var itemLeftIsWmf = itemLeft.ItemTakeDownMainViewModel is null;
			var itemRightIsWmf = itemRight.ItemTakeDownMainViewModel is null;

			var itemLeftIsWbf = itemLeft.ItemTakeDownMainViewModel is not null;
			var itemRightIsWbf = itemRight.ItemTakeDownMainViewModel is not null;

			if (itemLeftIsWmf && itemRightIsWbf)
			{
				return 1;
			}

			if (itemRightIsWmf && itemLeftIsWbf)
			{
				return -1;
			}

			if (itemLeftIsWbf && itemRightIsWbf)
			{
				if (itemLeft.ItemTakeDownMainViewModel.IsFirmware)
				{
					if (!itemRight.ItemTakeDownMainViewModel.IsFirmware)
					{
						return -1;
					}

					return itemLeft.ItemTakeDownMainViewModel.SortIndex - itemRight.ItemTakeDownMainViewModel.SortIndex;
				}

				if (itemRight.ItemTakeDownMainViewModel.IsFirmware)
				{
					return 1;
				}

				return itemLeft.ItemTakeDownMainViewModel.SortIndex - itemRight.ItemTakeDownMainViewModel.SortIndex;
			}

			// This is reached only when both rows have no table item, which means both are W0
			// entries and therefore equal.
			return 0;
		}));

		// The tab name and icon come from the additional take-down control data, not from the main
		// table.
		Name = TakeDownContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.ControlDataTakeDownMainAdditionalViewModel.DisplayName;
		IconResource = TakeDownContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.ControlDataTakeDownMainAdditionalViewModel.IconResource;
	}

	/// <summary>
	/// Gets or sets the take down mains.
	/// </summary>
	/// <value>The take down mains.</value>
	public Dictionary<Key16, Business.IStatisticTableBaseItem> TakeDownMains { get; set; }

	/// <summary>
	/// Gets the take down container view model.
	/// </summary>
	/// <value>The take down container view model.</value>
	public TakeDownContainerViewModel TakeDownContainerViewModel { get; }

	/// <summary>
	/// The show wmf
	/// </summary>
	private bool showWmf = true;

	/// <summary>
	/// The show wbf
	/// </summary>
	private bool showWbf = true;

	/// <summary>
	/// Gets a value indicating whether show WMF.
	/// </summary>
	/// <value><c>true</c> if show WMF; otherwise, <c>false</c>.</value>
	public bool ShowWmf
	{
		get => showWmf;
		set
		{
			// Assigning the same value raises no change notification, so bindings only refresh on
			// a real change.
			if (value != showWmf)
			{
				showWmf = value;
				OnAutoPropertyChanged();
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether show WBF.
	/// </summary>
	/// <value><c>true</c> if show WBF; otherwise, <c>false</c>.</value>
	public bool ShowWbf
	{
		get => showWbf;
		set
		{
			// This setter follows the same rule as ShowWmf, raising a notification only when the
			// value differs.
			if (value != showWbf)
			{
				showWbf = value;
				OnAutoPropertyChanged();
			}
		}
	}

	/// <summary>
	/// Gets the active sub tab.
	/// </summary>
	/// <value>The active sub tab.</value>
	public override int ActiveSubTab => TakeDownContainerViewModel.ActiveSubTab;

	/// <summary>
	/// Gets or sets the formatted take down mains.
	/// </summary>
	/// <value>The formatted take down mains.</value>
	public List<HelperClassTakeDownMain> FormattedTakeDownMains { get; set; } = [];
}
