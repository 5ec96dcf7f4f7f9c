/*
 * Wraps a cycle table item for the context menu. It adds an indicator text for counter items and
 * resolves which node applies to the region key. When no node matches, it falls back to the main
 * node.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived;

internal class TableItemCycleViewModelEx : TableItemViewModelEx<ITableItemCycleViewModel, ITableItemNodeCycleViewModel>
{
	public TableItemCycleViewModelEx(ITableItemCycleViewModel tableItemViewModel, Key16 regionKey)
	  : base(tableItemViewModel, regionKey)
	{
	}

	public string IndicatorText
	{
		get
		{
			if (this.SpecificTableItemViewModel != null)
			{
				switch (this.SpecificTableItemViewModel.ItemType)
				{
					// case TableItemCycleType.NormalCycle: (other version)
						// return this.SpecificTableItemViewModel.IndicatorText;
					case TableItemCycleType.Counter:
						// Counter values 140 and 137 each map to a fixed symbol; any other value
						// is shown as '#' followed by the number, so a counter of 5 gives "#5".
						return this.SpecificTableItemViewModel.Counter == (byte)140 ? "=^=" : this.SpecificTableItemViewModel.Counter == (byte)137 ? "E" : '#'.ToString() + this.SpecificTableItemViewModel.Counter.ToString();
				}
			}
			// Null items and every item type other than Counter show no indicator.
			return string.Empty;
		}
	}

	public override ITableItemNodeCycleViewModel MainNodeViewModel => this.SpecificTableItemViewModel.MainNodeViewModel;

	public override ITableItemNodeCycleViewModel RegionNodeViewModel
	{
		get
		{
			if (this.TableItemViewModel == null)
				return (ITableItemNodeCycleViewModel)null;
			// Compares only the Key of each node's SinglePatternKey with the region's Key; the
			// first match wins, and with no match the main node is returned instead.
			return this.SpecificTableItemViewModel.NodeCollection.FirstOrDefault<ITableItemNodeCycleViewModel>((System.Func<ITableItemNodeCycleViewModel, bool>)(d => d.SinglePatternKey.Key == this.RegionKey.Key)) ?? this.SpecificTableItemViewModel.MainNodeViewModel;
		}
	}
}
