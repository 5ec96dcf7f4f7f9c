/*
 * Wraps a racking correction table item for the context menu, exposing its main node and the node
 * chosen by region key. It also carries two plain settable flags for additional front/rear and
 * left/right visibility, which raise no change notification here.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived;

internal class TableItemRackingCorrectionViewModelEx : TableItemViewModelEx<ITableItemRackingCorrectionViewModel, ITableItemNodeRackingCorrectionViewModel>
{
	public TableItemRackingCorrectionViewModelEx(ITableItemRackingCorrectionViewModel tableItemViewModel, Key16 regionKey)
	  : base(tableItemViewModel, regionKey)
	{
	}

	public bool IsAdditionalFrontRearVisible { get; set; }

	public bool IsAdditionalLeftRightVisible { get; set; }

	public override ITableItemNodeRackingCorrectionViewModel MainNodeViewModel => this.TableItemViewModel.MainNodeViewModel;

	public override ITableItemNodeRackingCorrectionViewModel RegionNodeViewModel
	{
		get
		{
			// Picks the first node whose SinglePatternKey.Key equals the region's Key; an empty
			// collection or no match falls back to the main node on the next line.
			ITableItemNodeRackingCorrectionViewModel correctionViewModel = this.TableItemViewModel.NodeCollection.FirstOrDefault<ITableItemNodeRackingCorrectionViewModel>((System.Func<ITableItemNodeRackingCorrectionViewModel, bool>)(d => d.SinglePatternKey.Key == this.RegionKey.Key));
			return correctionViewModel ?? this.TableItemViewModel.MainNodeViewModel;
		}
	}
}
