/*
 * Setup dialog for the team repository. It creates its own view model with no arguments and sets
 * it as DataContext before the XAML is loaded.
 */
using KnitExplorer.MainWindow.ViewModel.Dialog;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Windows;

namespace KnitExplorer.MainWindow.View.Dialog
{
	/// <summary>
	/// Interaction logic for TeamRepositorySetupDialog.xaml
	/// </summary>
	public partial class TeamRepositorySetupDialog : DialogBase
	{
		public TeamRepositorySetupDialog()
		{
			TeamRepositorySetupDialogViewModel viewModel = new TeamRepositorySetupDialogViewModel();
			this.DataContext = viewModel;
			this.InitializeComponent();
			this.InitViewModel();
		}
	}
}
