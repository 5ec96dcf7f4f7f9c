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
}
