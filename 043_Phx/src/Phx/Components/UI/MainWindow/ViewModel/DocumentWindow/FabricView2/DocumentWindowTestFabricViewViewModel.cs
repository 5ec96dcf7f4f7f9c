/*
 * Shows a test fabric view in a document window: the constructor sets a fixed icon key and builds
 * a TestFabricViewViewModel from the parameter's file name.
 */
using ActiproSoftware.Windows.Controls.Docking;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.FabricView.ViewModels;
using Phx.Components.UI.MainWindow.Commands;
using Phx.Components.UI.MainWindow.MenuRibbon.RibbonView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.Pane;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter.FabricView2;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2
{
	public class DocumentWindowTestFabricViewViewModel : DocumentWindowViewModelBase
	{
		public DocumentWindowTestFabricViewViewModel(MainWindowViewModelBase mainWindowViewModel, OpenTestFabricViewParameter openTestFabricViewParameter)
			: base(mainWindowViewModel, DocumentWindowType.TestFabricView)
		{
			Icon16 = "FabricViewColExp16";
			FabricViewViewModel = new TestFabricViewViewModel(openTestFabricViewParameter.FileName);
		}

		public TestFabricViewViewModel FabricViewViewModel { get; }
		/// <summary>
		/// A read-only view of the base parameter, cast to the test type; the explicit cast throws
		/// if the base holds a parameter of another type.
		/// </summary>
		public new OpenTestFabricViewParameter OpenViewParameter { get { return (OpenTestFabricViewParameter)base.OpenViewParameter; } }

		/// <summary>
		/// Activation and deactivation leave the test view model in place: it is created once in
		/// the constructor and never rebuilt or dropped.
		/// </summary>
		internal override void SetActiveAndCreateContent()
		{
		}

		internal override void SetInactiveAndCleanContent()
		{
		}
	}
}
