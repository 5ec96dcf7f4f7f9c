/*
 * Builds the plating offset sub-tab. Each plating offset entry with a matching Ypi table item
 * becomes a row holding the statistic item, the table item and that item's value for the current
 * single pattern. Entries without a match are left out. The rows are then sorted with firmware
 * rows first, then by sort index.
 */
namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
	using System.Collections.Generic;
	using System.Linq;
	using Phx.Components.Business;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData.Tables;
	using Phx.Components.UI.BasicControls.BaseClasses;
	using Phx.Components.UI.Dialogs.Common.StatisticsTool;
	using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;
	using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
	using Phx.Components.ViewModelFactory.Base;
	using Phx.Components.ViewModelFactory.Base.Table;
	using Phx.Components.ViewModelFactory.Base.Table.TableItem;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

	/// <summary>
	/// Interaction logic for <see cref="YarnCarrierYpiSubContainerControl.xaml"/>
	/// </summary>
	public partial class YarnCarrierYpiSubContainerControl : UserControlBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="YarnCarrierYpiSubContainerControl"/> class.
		/// </summary>
		public YarnCarrierYpiSubContainerControl()
		{
			this.InitializeComponent();
		}
	}

	public class YarnCarrierYpiSubContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="YarnCarrierYpiSubContainerViewModel"/> class.
		/// </summary>
		public YarnCarrierYpiSubContainerViewModel(YarnCarrierContainerViewModel yarnCarrierContainerViewModel)
			: base(StatisticsToolTab.YarnCarrier)
		{
			this.YarnCarrierContainerViewModel = yarnCarrierContainerViewModel;
			// Ypis holds the statistic items, keyed by Key16, from the data storage's plating
			// offset set.
			this.Ypis = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage
				.PlatingOffset;

			foreach (var statisticTableBaseItem in this.Ypis)
			{
				// FirstOrDefault yields null when no Ypi table item shares the inner key; such
				// entries get no row, so FormattedYpis can be shorter than Ypis.
				var tableItemYpiViewModel = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel
					.TableYpiViewModel.Items.FirstOrDefault(a => a.Key.Key == statisticTableBaseItem.Key.Key);

				if (tableItemYpiViewModel != null)
				{
					var tableItemSinglePatternValueYpi =
						tableItemYpiViewModel.GetSinglePatternValueYpi(this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
							.CurrentSinglePatternDataViewModel);

					var helperClassYpi = new HelperClassYpi
					{
						StatisticBaseItem = statisticTableBaseItem.Value,
						TableItemYpiViewModel = tableItemYpiViewModel,
						TableItemSinglePatternValueYpi = tableItemSinglePatternValueYpi,
					};

					this.FormattedYpis.Add(helperClassYpi);
				}
			}
			
			// Every row here has a non-null table item, which the comparer dereferences. Firmware
			// rows come first; otherwise rows rise by SortIndex. For example, a non-firmware row
			// on the left against a firmware row on the right returns 1, which moves the firmware
			// row ahead.
			this.FormattedYpis.Sort((itemLeft, itemRight) =>
				itemLeft.TableItemYpiViewModel.IsFirmware
					? itemRight.TableItemYpiViewModel.IsFirmware
						? itemLeft.TableItemYpiViewModel.SortIndex - itemRight.TableItemYpiViewModel.SortIndex
						: -LeftItemToUpper
					: itemRight.TableItemYpiViewModel.IsFirmware
						? LeftItemToUpper
						: itemLeft.TableItemYpiViewModel.SortIndex - itemRight.TableItemYpiViewModel.SortIndex);

			// The tab caption and icon come from the Ypi table view model.
			this.Name = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableYpiViewModel.DisplayName;
			this.IconResource = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableYpiViewModel.IconResource;
		}

		public Dictionary<Key16, IStatisticTableBaseItem> Ypis { get; set; }

		public List<HelperClassYpi> FormattedYpis { get; set; } = new();

		public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }

		/// <inheritdoc />
		public override int ActiveSubTab => this.YarnCarrierContainerViewModel.ActiveSubTab;
	}

	/// <summary>
	/// One plating offset row: the base statistic item, its Ypi table item and its value for the
	/// pattern current at construction.
	/// </summary>
	public class HelperClassYpi : StatisticHelperClassRowBase
	{
		public ITableItemYpiViewModel? TableItemYpiViewModel { get; set; }

		public ITableItemSinglePatternValueYpiViewModel? TableItemSinglePatternValueYpi { get; set; }
	}
}
