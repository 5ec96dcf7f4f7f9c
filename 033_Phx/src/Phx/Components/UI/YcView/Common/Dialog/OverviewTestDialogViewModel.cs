/*
 * Backs the overview test dialog. It keeps the YcViewViewModel that opened it for bindings, and OK
 * always confirms because OnOk returns true.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Infrastructure;
using Phx.Components.UI.YcView.ViewModels;

namespace Phx.Components.UI.YcView.Common.Dialog
{
	public class OverviewTestDialogViewModel : DialogViewModelBase
	{
		public OverviewTestDialogViewModel(YcViewViewModel ycViewViewModel)
		{
			YcViewViewModel = ycViewViewModel;
		}
		public YcViewViewModel YcViewViewModel { get; }

		protected override bool OnOk()
		{
			return true;
		}
	}
}
