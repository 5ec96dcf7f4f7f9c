using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native;

internal partial class RasterImageMask : IRasterImageMask
{
	private unsafe global::CRasterService* rasterService;

	private IStateDataBase state;

	private IStateFilter filter;

	private MaskKind kind;

	/// <summary>
	/// The kind is stored even with no state; Update runs only once a state is set, which then uses
	/// the stored kind.
	/// </summary>
	public virtual void DisableMasking()
	{
		kind = MaskKind.Disabled;
		if (state != null)
		{
			Update();
		}
	}

	/// <summary>
	/// Same rule as disabling: without a state only the kind is recorded for later.
	/// </summary>
	public virtual void EnableMaskingForMultiRegionKnittingElements()
	{
		kind = MaskKind.MultiRegionKnittingElement;
		if (state != null)
		{
			Update();
		}
	}

	public RasterImageMask()
	{
	}

	/// <summary>
	/// The raster image hands its engine, state and filter over whenever they change; a masking
	/// chosen before is then applied.
	/// </summary>
	internal unsafe void SetState(global::CRasterService* rasterService, IStateDataBase state, IStateFilter filter)
	{
		this.rasterService = rasterService;
		this.state = state;
		this.filter = filter;
		if (state != null)
		{
			Update();
		}
	}

	private unsafe void Update()
	{
		Module1.CRasterService.SetMask(rasterService, (int)kind);
	}
}
