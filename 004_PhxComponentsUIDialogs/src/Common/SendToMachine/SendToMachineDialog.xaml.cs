/*
 * Code-behind for the send-to-machine dialog: it owns one view model and exposes Result and the
 * IsEALL and IsEAY flags by reading and writing that model directly.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.SendToMachine
{
	/// <summary>
	/// Interaction logic for SendToMachineDialog.xaml
	/// </summary>
	public partial class SendToMachineDialog : ISendToMachineDialog
	{
		readonly SendToMachineDialogViewModel viewModel;

		public SendToMachineDialog()
		{
			viewModel = new SendToMachineDialogViewModel();
			// The DataContext is set before InitializeComponent so the XAML bindings find the
			// model.
			DataContext = viewModel;
			InitializeComponent();
		}

		public System.Windows.Forms.DialogResult Result { get { return viewModel.Result; } }

		public bool IsEALL
		{
			get { return viewModel.IsEALL; }
			set { viewModel.IsEALL = value; }
		}

		public bool IsEAY
		{
			get { return viewModel.IsEAY; }
			set { viewModel.IsEAY = value; }
		}
	}
}
