namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer;

using System.Windows.Controls;
using BasicControls.BaseClasses;

/// <summary>
/// The class <see cref="TakeDownAuxiliarySubContainerControl" />
/// </summary>
/// <seealso cref="UserControlBase" />
/// <seealso cref="System.Windows.Markup.IComponentConnector" />
public partial class TakeDownAuxiliarySubContainerControl : UserControlBase
{
	/// <summary>
	/// Initializes a new instance of the <see cref="TakeDownAuxiliarySubContainerControl" /> class.
	/// </summary>
	public TakeDownAuxiliarySubContainerControl() => InitializeComponent();
}
