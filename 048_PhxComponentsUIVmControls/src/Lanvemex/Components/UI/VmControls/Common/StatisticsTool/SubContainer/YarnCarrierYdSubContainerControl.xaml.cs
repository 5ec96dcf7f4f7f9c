/*
 * Builds the yarn carrier staggering sub-tab. Each staggering entry becomes a row pairing its
 * statistic item with the matching Ydi table item and that item's value for the current single
 * pattern. The rows are then sorted with firmware rows first, then by sort index.
 */
namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
	using System.Collections.Generic;
	using System.Linq;
	using Business;
	using Data;
	using Phx.Components.Data.PatternData.Tables;
	using BasicControls.BaseClasses;
	using Dialogs.Common.StatisticsTool;
	using Helper;
	using MainContainer;
	using ViewModelFactory.Base;
	using ViewModelFactory.Base.Table;
	using ViewModelFactory.Base.Table.TableItem;
	using ViewModelFactory.PatternProject.TableRepositories.YdiRef;

	/// <summary>
	/// Interaction logic for <see cref="YarnCarrierYdSubContainerControl.xaml"/>
	/// </summary>
	public partial class YarnCarrierYdSubContainerControl : UserControlBase
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="YarnCarrierYdSubContainerControl"/> class.
		/// </summary>
		public YarnCarrierYdSubContainerControl()
		{
			this.InitializeComponent();
		}
	}

	public class YarnCarrierYdSubContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="YarnCarrierYdSubContainerViewModel"/> class.
		/// </summary>
		public YarnCarrierYdSubContainerViewModel(YarnCarrierContainerViewModel yarnCarrierContainerViewModel)
			: base(StatisticsToolTab.YarnCarrier)
		{
			this.YarnCarrierContainerViewModel = yarnCarrierContainerViewModel;
			// Yds holds the statistic items, keyed by Key16, from the data storage's yarn carrier
			// staggering set.
			this.Yds = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage
				.YarnCarrierStaggering;

			foreach (var statisticTableBaseItem in this.Yds)
			{
				// First throws InvalidOperationException when no Ydi table item shares the inner
				// key, so every staggering key must exist in that table.
				var tableItemYdiViewModel = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel
					.TableYdiViewModel.Items.First(a => a.Key.Key == statisticTableBaseItem.Key.Key);
				var tableItemSinglePatternValueYdi =
					tableItemYdiViewModel.GetSinglePatternValueYdi(this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
						.CurrentSinglePatternDataViewModel);

				var helperClassYd = new HelperClassYd
				{
					StatisticBaseItem = statisticTableBaseItem.Value,
					TableItemYdiViewModel = tableItemYdiViewModel,
					TableItemSinglePatternValueYdi = tableItemSinglePatternValueYdi,
				};

				this.FormattedYds.Add(helperClassYd);
			}

			// Firmware rows go first, then rows rise by SortIndex within each group; for example,
			// two firmware rows with SortIndex 3 and 7 compare as -4, keeping 3 ahead.
			this.FormattedYds.Sort((itemLeft, itemRight)
				=> itemLeft.TableItemYdiViewModel.IsFirmware
					? itemRight.TableItemYdiViewModel.IsFirmware ? itemLeft.TableItemYdiViewModel.SortIndex - itemRight.TableItemYdiViewModel.SortIndex : -LeftItemToUpper
					: itemRight.TableItemYdiViewModel.IsFirmware ? LeftItemToUpper : itemLeft.TableItemYdiViewModel.SortIndex - itemRight.TableItemYdiViewModel.SortIndex);

			// The tab caption and icon come from the Ydi table view model.
			this.Name = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableYdiViewModel.DisplayName;
			this.IconResource = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableYdiViewModel.IconResource;
		}

		public Dictionary<Key16, IStatisticTableBaseItem> Yds { get; set; }

		public List<HelperClassYd> FormattedYds { get; set; } = new();

		public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }

		/// <inheritdoc />
		public override int ActiveSubTab => this.YarnCarrierContainerViewModel.ActiveSubTab;
	}

	/// <summary>
	/// One staggering row: the base statistic item, its Ydi table item and its value for the
	/// pattern current at construction.
	/// </summary>
	public class HelperClassYd : StatisticHelperClassRowBase
	{
		public ITableItemYdiViewModel? TableItemYdiViewModel { get; set; }

		public ITableItemSinglePatternValueYdiViewModel? TableItemSinglePatternValueYdi { get; set; }
	}
}
