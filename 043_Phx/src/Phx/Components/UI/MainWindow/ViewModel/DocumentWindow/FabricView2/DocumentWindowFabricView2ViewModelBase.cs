/*
 * Puts a pattern's fabric view into a dockable document window. The first constructor takes the
 * pattern view model, the state data and the per-file view options from the open-view parameter,
 * and builds a FabricViewViewModel from them. The second builds a TestFabricViewViewModel from a
 * file name and has no main window. Window events for activation, selection, keys, mouse sync and
 * centering go either to the inner fabric view model or to the pattern view model, each behind a
 * null check. SetInactiveAndCleanContent drops the inner view model, and SetActiveAndCreateContent
 * rebuilds it from the stored state data and options.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.FabricView.ViewModels;
using Phx.Components.UI.MainReport.ViewModels;
using Phx.Components.UI.MainWindow.Commands;
using Phx.Components.UI.MainWindow.MenuRibbon.RibbonView;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.SidePane;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2
{
	public abstract class DocumentWindowFabricView2ViewModelBase : DocumentWindowViewModelBase, IDocumentWindowFabricView2ViewModelBase
	{
		protected DocumentWindowFabricView2ViewModelBase(MainWindowViewModelBase mainWindowViewModel, DocumentWindowType documentWindowType, OpenFabricView2ParameterBase openFabricViewParameter)
			: base(mainWindowViewModel, documentWindowType)
		{
			IsReadOnly = true;

			OpenViewParameter = openFabricViewParameter;
			SinglePatternDataViewModel = openFabricViewParameter.SinglePatternDataViewModel;
			if (MainWindowViewModel != null)
			{
				// The view options and the initial floating size come from the main window's file
				// options; with no main window, both stay unset.
				FabricViewOptionViewModel = MainWindowViewModel.FileOptionViewModel.GetFabricViewOptionViewModel(openFabricViewParameter);
				InitialFloatingSize = FabricViewOptionViewModel.InitialFloatingSize;
			}


			// The state data is read from the parameter here because the StateData property is
			// only assigned on the next line.
			FabricViewViewModel = new FabricViewViewModel(openFabricViewParameter.StateData, SinglePatternDataViewModel, FabricViewOptionViewModel);

			StateData = openFabricViewParameter.StateData;
		}

		protected DocumentWindowFabricView2ViewModelBase(string fileName, DocumentWindowType documentWindowType)
			: base(null, documentWindowType)
		{
			IsReadOnly = true;

			FabricViewViewModel = new TestFabricViewViewModel(fileName);
		}

		public new OpenFabricView2ParameterBase OpenViewParameter { get { return (OpenFabricView2ParameterBase)base.OpenViewParameter; } protected set { base.OpenViewParameter = value; } }

		public ISinglePatternStateDataBase StateData { get; }
		public IFabricViewOptionViewModel FabricViewOptionViewModel { get; }
		public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }
		public FabricViewViewModelBase FabricViewViewModel { get; private set; }

		IStateDataBase IDocumentWindowStateDataViewModelBase.StateData => StateData;


		public void CenterView(int columnIndex, uint rowId)
		{
			// The inner view model takes the row before the column, so the arguments are swapped
			// here; SyncMousePosition below keeps the column-first order.
			FabricViewViewModel?.CenterView(rowId, columnIndex);
		}

		public void SyncMousePosition(int columnIndex, uint rowId)
		{
			FabricViewViewModel?.SyncMousePosition(columnIndex, rowId);
		}

		/// <summary>
		/// Returns false with both outputs set to zero when there is no fabric view or the mouse is
		/// not over its view area; otherwise the inner view model gives the answer.
		/// </summary>
		public bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
		{
			if (FabricViewViewModel != null && FabricViewViewModel.IsMouseOverViewArea)
			{
				return FabricViewViewModel.GetMouseOverStatePosition(out columnIndex, out rowId);
			}
			columnIndex = 0;
			rowId = 0;
			return false;
		}

		/// <summary>
		/// The inner view model saves its options first. The window's current actual size then
		/// becomes the initial floating size, which the first constructor reads, and the base
		/// layout save runs last.
		/// </summary>
		public override void SaveLayout()
		{
			if (FabricViewViewModel != null)
				FabricViewViewModel.SaveOptions();

			FabricViewOptionViewModel.InitialFloatingSize = new(ActualWidth, ActualHeight);

			base.SaveLayout();
		}

		public override void Cleanup()
		{
			FabricViewViewModel?.Cleanup();
		}

		/// <summary>
		/// A key counts as handled only when a fabric view exists and reports that it handled the
		/// key.
		/// </summary>
		public override bool HandleHotKey(KeyEventArgs e)
		{
			return FabricViewViewModel != null && FabricViewViewModel.HandleHotKey(e);
		}
		public override void HandlePreviewKeyUp(KeyEventArgs e)
		{
			if (FabricViewViewModel != null)
				FabricViewViewModel.HandlePreviewKeyUp(e);
		}
		public override void HandlePreviewKeyDown(KeyEventArgs e)
		{
			if (FabricViewViewModel != null)
				FabricViewViewModel.HandlePreviewKeyDown(e);
		}

		/// <summary>
		/// Marks the pattern as focused and makes it the current pattern in its order's pattern
		/// collection before the base activation runs.
		/// </summary>
		public override void OnActivated()
		{
			SinglePatternDataViewModel?.SetDocumentFocus(true);
			SinglePatternDataViewModel?.OrderDataViewModel.PatternCollectionViewModel.SetCurrentSinglePattern(SinglePatternDataViewModel);
			base.OnActivated();
		}
		public override void OnDeactivated()
		{
			SinglePatternDataViewModel?.SetDocumentFocus(false);
			base.OnDeactivated();
		}
		public override void OnSelected()
		{
			SinglePatternDataViewModel?.SetDocumentSelection(true);
			base.OnSelected();
		}
		public override void OnDeselected()
		{
			SinglePatternDataViewModel?.SetDocumentSelection(false);
			base.OnDeselected();
		}

		/// <summary>
		/// The change notification lets bound views pick up the new instance, and the window can be
		/// closed only while content exists.
		/// </summary>
		internal override void SetActiveAndCreateContent()
		{
			FabricViewViewModel = new FabricViewViewModel(StateData, SinglePatternDataViewModel, FabricViewOptionViewModel);
			OnPropertyChanged(() => FabricViewViewModel);
			CanClose = true;
		}

		internal override void SetInactiveAndCleanContent()
		{
			// The layout is saved before the inner view model is cleaned and dropped, because
			// SaveLayout calls SaveOptions on that view model.
			SaveLayout();
			FabricViewViewModel?.Cleanup();
			FabricViewViewModel = null;
			OnPropertyChanged(() => FabricViewViewModel);
			CanClose = false;
		}
	}
}
