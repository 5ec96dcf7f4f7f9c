namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;

using System.Windows.Controls;
using BasicControls.BaseClasses;

/// <summary>
/// The class <see cref="YarnCarrierYcsSubContainerControl" />
/// </summary>
/// <seealso cref="UserControlBase" />
/// <seealso cref="System.Windows.Markup.IComponentConnector" />
public partial class YarnCarrierYcsSubContainerControl : UserControlBase
{
	/// <summary>
	/// Initializes a new instance of the <see cref="YarnCarrierYcsSubContainerControl" /> class.
	/// </summary>
	public YarnCarrierYcsSubContainerControl() => InitializeComponent();
}
