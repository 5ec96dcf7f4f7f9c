/*
 * Wraps a stitch length table item for the context menu and builds header texts from the gauge of
 * the main node's CurrentNpMmValueViewModel. It also resolves the node for the region key, falling
 * back to the main node. Its ShowNpInMm flag is tri-state and notifies only on an actual change.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived;

internal class TableItemStitchLengthViewModelEx : 
  TableItemViewModelEx<ITableItemStitchLengthViewModel, ITableItemNodeStitchLengthViewModel>
{
	/// <summary>
	/// Null, true and false are distinct states; the field starts as null.
	/// </summary>
	private bool? showNpInMm;

	public TableItemStitchLengthViewModelEx(
	  ITableItemStitchLengthViewModel tableItemViewModel,
	  Key16 regionKey)
	  : base(tableItemViewModel, regionKey)
	{
	}

	public override ITableItemNodeStitchLengthViewModel MainNodeViewModel
	{
		get
		{
			return this.TableItemViewModel.MainNodeViewModel;
		}
	}

	public string MmValueHeader
	{
		get
		{
			// Without a current value view model the gauge part is empty, giving "E  mm" with two
			// spaces; a gauge of "7" gives "E 7 mm".
			return "E " + (this.MainNodeViewModel.CurrentNpMmValueViewModel?.GaugeElement.Gauge ?? string.Empty) + " mm";
		}
	}

	public string NpValueHeader
	{
		get
		{
			// Same text as MmValueHeader without the unit suffix.
			return "E " + (this.MainNodeViewModel.CurrentNpMmValueViewModel?.GaugeElement.Gauge ?? string.Empty);
		}
	}

	public override ITableItemNodeStitchLengthViewModel RegionNodeViewModel
	{
		get
		{
			// Only the first node with a matching region Key is used.
			ITableItemNodeStitchLengthViewModel lengthViewModel1 = this.TableItemViewModel.NodeCollection.FirstOrDefault<ITableItemNodeStitchLengthViewModel>((System.Func<ITableItemNodeStitchLengthViewModel, bool>)(d => d.SinglePatternKey.Key == this.RegionKey.Key));
			return lengthViewModel1 ?? this.TableItemViewModel.MainNodeViewModel;
		}
	}

	public bool? ShowNpInMm
	{
		get => this.showNpInMm;
		set
		{
			bool? nullable1 = this.showNpInMm;
			bool? nullable2 = value;
			// Values count as equal only when both the value and HasValue agree, so null to false
			// still notifies while false to false returns early.
			if ((nullable1.GetValueOrDefault() == nullable2.GetValueOrDefault() ? (nullable1.HasValue == nullable2.HasValue ? 1 : 0) : 0) != 0)
				return;
			this.showNpInMm = value;
			this.OnAutoPropertyChanged("ShowNpInMm");
		}
	}
}
