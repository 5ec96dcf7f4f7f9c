/*
 * Dialog for the repository sync and share. It builds its view model from the repository provider
 * view model that is passed in. It restores its position, size and window state from
 * IInterProcessData when it opens and stores them there again when it closes.
 */
using KnitExplorer.MainWindow.ViewModel.Dialog;
using KnitExplorer.RepositoryProviderViewModels;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using System;
using System.Windows;

namespace KnitExplorer.MainWindow.View.Dialog
{
	/// <summary>
	/// Interaction logic for SyncShareRepositoryDialog.xaml
	/// </summary>
	public partial class SyncShareRepositoryDialog : DialogBase
	{
		public SyncShareRepositoryDialog(RepositoryProviderViewModel repositoryProviderViewModel)
		{
			// The DataContext is set before InitializeComponent, so bindings created from the XAML
			// find the view model at once.
			SyncShareRepositoryDialogViewModel viewModel = new SyncShareRepositoryDialogViewModel(repositoryProviderViewModel);
			this.DataContext = viewModel;
			this.InitializeComponent();
			this.InitViewModel();
			// The saved bounds are loaded first, and then SizeToScreen and MoveIntoView adjust
			// them, so both calls work on the restored values.
			this.LoadDialogSize();
			this.SizeToScreen();
			WindowPositionHelper.MoveIntoView(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			// The size is saved before base.OnClosed, while the window still holds its final
			// bounds.
			this.SaveDialogSize();
			base.OnClosed(e);
		}


		#region Private Methods

		private void LoadDialogSize()
		{
			var interProcessData = Phx.DependencyInjectionFactory.GetInstance<IInterProcessData>();
			this.SetPositionSizeAndWindowsState(interProcessData.GetSyncShareRepositoryDialogPosition());
		}

		private void SaveDialogSize()
		{
			var interProcessData = Phx.DependencyInjectionFactory.GetInstance<IInterProcessData>();
			interProcessData.SetSyncShareRepositoryDialogPosition(this.GetPositionSizeAndWindowsState());
		}

		#endregion Private Methods
	}
}
