/*
 * Holds the dialog's state: two flags that raise change notification when set, and a Result that
 * starts as Cancel and becomes OK only when the OK command runs.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.SendToMachine
{
	[HelpTopicAttribute(HelpTopicId.DC_Common_SendToMachine)]
	public class SendToMachineDialogViewModel : DialogViewModelBase
	{
		bool isEALL;
		bool isEAY;

		public SendToMachineDialogViewModel()
		{
			// Cancel by default, so a dialog closed without OK reports Cancel.
			Result = System.Windows.Forms.DialogResult.Cancel;
		}

		public System.Windows.Forms.DialogResult Result { get; internal set; }

		public bool IsEALL
		{
			get { return isEALL; }
			set
			{
				isEALL = value;
				OnAutoPropertyChanged();
			}
		}
		public bool IsEAY
		{
			get { return isEAY; }
			set
			{
				isEAY = value;
				OnAutoPropertyChanged();
			}
		}

		protected override void OnCancel()
		{
			// Just to make sure
			Result = System.Windows.Forms.DialogResult.Cancel;
			base.OnCancel();
		}

		protected override bool OnOk()
		{
			Result = System.Windows.Forms.DialogResult.OK;
			return true;
		}

		protected override bool OnOkCommandCanExecute(object obj)
		{
			// The OK command is always enabled, whatever the two flags hold.
			return true;
		}
	}
}
