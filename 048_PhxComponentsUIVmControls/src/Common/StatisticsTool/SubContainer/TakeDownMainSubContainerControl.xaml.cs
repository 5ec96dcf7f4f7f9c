namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;

using System.Windows.Controls;
using BasicControls.BaseClasses;

/// <summary>
/// The class <see cref="TakeDownMainSubContainerControl" />
/// </summary>
/// <seealso cref="UserControlBase" />
/// <seealso cref="System.Windows.Markup.IComponentConnector" />
public partial class TakeDownMainSubContainerControl : UserControlBase
{
	/// <summary>
	/// Initializes a new instance of the <see cref="TakeDownMainSubContainerControl" /> class.
	/// </summary>
	public TakeDownMainSubContainerControl() => InitializeComponent();
}
