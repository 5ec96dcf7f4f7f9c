namespace Phx.Components.UI.BasicControls.BaseClasses
{
	using System;
	using System.Windows;
	using Phx.Components.Data;
	using Phx.Components.Infrastructure;
	using Phx.Components.UI.BasicControls.ActionCommands;

	/// <summary>
	/// Base of the dialog view models. OK runs <see cref="OnOk"/> and, when it returns true, asks
	/// the dialog to close with a positive result; Cancel runs <see cref="OnCancel"/>, which asks
	/// it to close with a negative one. The dialog listens to <see cref="CloseRequest"/>.
	/// </summary>
	public abstract class DialogViewModelBase : ViewModelBase, ICleanup
	{
		#region Fields

		private ActionCommand okCommand;

		private ActionCommand cancelCommand;

		private ActionCommand helpCommand;

		private string title;

		#endregion

		#region Events

		/// <summary>
		/// Raised when the view model asks its dialog to close; the argument is true for OK and
		/// false for Cancel.
		/// </summary>
		public event EventHandler<EventArgs<bool>> CloseRequest;

		#endregion

		#region Props

		/// <summary>
		/// The dialog window showing this view model; set by the dialog when it takes the view
		/// model, null before and after.
		/// </summary>
		public Window Dialog { get; set; }

		/// <summary>
		/// The data shared between the program's processes, from the DI factory (as the main window
		/// services take it).
		/// </summary>
		protected IInterProcessData InterProcessData => DependencyInjectionFactory.GetInstance<IInterProcessData>();

		/// <summary>
		/// Gets or sets the dialog title.
		/// </summary>
		public string Title
		{
			get { return this.title; }
			set
			{
				if (this.title != value)
				{
					this.title = value;
					this.OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// The OK command; it can run while <see cref="OnOkCommandCanExecute"/> allows it.
		/// </summary>
		public ActionCommand OkCommand
		{
			get { return this.okCommand ?? (this.okCommand = new ActionCommand(this.OkCommandExecute, this.OnOkCommandCanExecute)); }
		}

		/// <summary>
		/// The Cancel command; it can run unless the dialog offers no cancel action.
		/// </summary>
		public ActionCommand CancelCommand
		{
			get { return this.cancelCommand ?? (this.cancelCommand = new ActionCommand(this.OnCancel, _ => (this.Dialog as DialogBase)?.IsCancelSupported != false)); }
		}

		/// <summary>
		/// The help command; it opens the help topic of this dialog.
		/// </summary>
		public ActionCommand HelpCommand
		{
			get { return this.helpCommand ?? (this.helpCommand = new ActionCommand(this.ShowHelpCommandExecute)); }
		}

		#endregion

		#region Operations

		/// <summary>
		/// Called when the dialog is about to close, whichever way it is closed.
		/// </summary>
		public virtual void OnClosing(EventArgs eventArgs)
		{
		}

		/// <summary>
		/// Releases the dialog and the handlers of <see cref="CloseRequest"/>.
		/// </summary>
		public override void Cleanup()
		{
			this.CloseRequest = null;
			this.Dialog = null;
			base.Cleanup();
		}

		/// <summary>
		/// Applies the dialog's input on OK. Returning false keeps the dialog open.
		/// </summary>
		protected virtual bool OnOk()
		{
			return true;
		}

		/// <summary>
		/// Decides whether OK can run; by default it always can.
		/// </summary>
		protected virtual bool OnOkCommandCanExecute(object obj)
		{
			return true;
		}

		/// <summary>
		/// Called on Cancel; asks the dialog to close with a negative result.
		/// </summary>
		protected virtual void OnCancel()
		{
			this.FireDialogClose(false);
		}

		/// <summary>
		/// Asks the dialog to close; true reports OK, false Cancel.
		/// </summary>
		protected void FireDialogClose(bool isOk)
		{
			this.CloseRequest?.Invoke(this, new EventArgs<bool>(isOk));
		}

		private void OkCommandExecute()
		{
			if (this.OnOk())
			{
				this.FireDialogClose(true);
			}
		}

		#endregion
	}
}
