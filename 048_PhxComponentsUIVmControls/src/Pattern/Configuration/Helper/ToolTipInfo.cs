/*
 * A named Collection of IRegionItemInfo entries with no members of its own.
 */
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using System.Collections.ObjectModel;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Helper
{
	public class ToolTipInfo : Collection<IRegionItemInfo>
	{

	}
}
