namespace Phx.Components.UI.BasicControls.BaseClasses
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using Phx.Components.UI.BasicControls.Contracts;
	using Phx.Components.UI.BasicControls.Enums;

	/// <summary>
	/// Base window of the dialogs. The code-behind sets a <see cref="DialogViewModelBase"/> as
	/// DataContext and calls <see cref="InitViewModel"/>; from then on the view model's close
	/// request closes the dialog with the matching <see cref="ExitState"/>, hot keys go to the view
	/// model, and closing is reported to it.
	/// </summary>
	public class DialogBase : Window, IDialogBase
	{
		#region Init

		/// <summary>
		/// Creates a dialog; until the view model asks for OK, the dialog counts as canceled.
		/// </summary>
		public DialogBase()
		{
			this.ExitState = DialogExitState.Cancel;
			this.ShowInTaskbar = false;
		}

		#endregion

		#region Props

		/// <summary>
		/// The view model taken from the DataContext by <see cref="InitViewModel"/>.
		/// </summary>
		public DialogViewModelBase ViewModel { get; private set; }

		/// <summary>
		/// How the dialog was ended.
		/// </summary>
		public DialogExitState ExitState { get; set; }

		/// <summary>
		/// Whether the dialog offers a cancel action (true unless the dialog switches it off, as the
		/// print dialogs do); without it the view model's Cancel command cannot run.
		/// </summary>
		public bool IsCancelSupported { get; set; } = true;

		#endregion

		#region Operations

		/// <summary>
		/// Shows the window as a modal dialog, with the specified owner.
		/// </summary>
		public void DoModal(Window owner = null, bool openByMousePosition = false)
		{
			this.PrepareShow(owner, openByMousePosition);
			this.ShowDialog();
		}

		/// <summary>
		/// Shows the window as a non-modal dialog, with the specified owner.
		/// </summary>
		public void DoNonModal(Window owner, bool openByMousePosition = false)
		{
			this.PrepareShow(owner, openByMousePosition);
			this.Show();
		}

		/// <summary>
		/// Pushes the focused text box's pending text to its source.
		/// </summary>
		public void UpdateBindingSourceOfFocusedElement()
		{
			if (Keyboard.FocusedElement is TextBox textBox)
			{
				textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
			}
		}

		/// <summary>
		/// Detaches from the view model and cleans it up.
		/// </summary>
		public virtual void Cleanup()
		{
			if (this.ViewModel != null)
			{
				this.ViewModel.CloseRequest -= this.OnViewModelCloseRequest;
				this.ViewModel.Cleanup();
				this.ViewModel = null;
			}
		}

		/// <summary>
		/// Passes the key to the view model; true when it was handled.
		/// </summary>
		public virtual bool HandleHotKey(KeyEventArgs e)
		{
			return this.ViewModel != null && this.ViewModel.HandleHotKey(e);
		}

		/// <summary>
		/// Passes the key up event to the view model.
		/// </summary>
		public virtual void HandlePreviewKeyUp(KeyEventArgs e)
		{
			this.ViewModel?.HandlePreviewKeyUp(e);
		}

		/// <summary>
		/// Passes the key down event to the view model.
		/// </summary>
		public virtual void HandlePreviewKeyDown(KeyEventArgs e)
		{
			this.ViewModel?.HandlePreviewKeyDown(e);
		}

		/// <summary>
		/// Shrinks the dialog to the screen when it is larger.
		/// </summary>
		public void SizeToScreen()
		{
			if (this.Height > SystemParameters.VirtualScreenHeight)
			{
				this.Height = SystemParameters.VirtualScreenHeight;
			}
			if (this.Width > SystemParameters.VirtualScreenWidth)
			{
				this.Width = SystemParameters.VirtualScreenWidth;
			}
		}

		/// <summary>
		/// Takes the DataContext as view model and listens to its close request.
		/// </summary>
		protected void InitViewModel()
		{
			this.ViewModel = this.DataContext as DialogViewModelBase;
			if (this.ViewModel != null)
			{
				this.ViewModel.Dialog = this;
				this.ViewModel.CloseRequest += this.OnViewModelCloseRequest;
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			this.ViewModel?.OnClosing(e);
			base.OnClosing(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			this.HandlePreviewKeyDown(e);
			if (!e.Handled)
			{
				e.Handled = this.HandleHotKey(e);
			}
			base.OnPreviewKeyDown(e);
		}

		protected override void OnPreviewKeyUp(KeyEventArgs e)
		{
			this.HandlePreviewKeyUp(e);
			base.OnPreviewKeyUp(e);
		}

		#endregion

		#region Event handling

		private void PrepareShow(Window owner, bool openByMousePosition)
		{
			if (owner != null && owner != this && owner.IsLoaded)
			{
				this.Owner = owner;
			}
			if (openByMousePosition && owner != null && owner.IsLoaded)
			{
				Point mouse = owner.PointToScreen(Mouse.GetPosition(owner));
				this.WindowStartupLocation = WindowStartupLocation.Manual;
				this.Left = mouse.X;
				this.Top = mouse.Y;
			}
			else if (this.Owner != null)
			{
				this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
		}

		private void OnViewModelCloseRequest(object sender, EventArgs<bool> e)
		{
			this.ExitState = e.Argument ? DialogExitState.OK : DialogExitState.Cancel;
			this.Close();
		}

		#endregion
	}
}
