using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.Tables.ColumnCycles;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

/// <summary>
/// Setup editor tab that hosts the column cycle table. Key handling, cleanup and edit commit all go
/// to the single overview control view model.
/// </summary>
public class ColumnCycleContainerViewModel : ContainerViewModelBase<SetupEditorTab>
{
	#region Constructor
	
	/// <summary>
	/// Creates the container for the column cycle table
	/// </summary>
	/// <param name="setupEditorViewModel">The <see cref="SetupEditorViewModel"/>.</param>
	public ColumnCycleContainerViewModel(SetupEditorViewModel setupEditorViewModel) :
			base(SetupEditorTab.ColumnCycle)
	{
		SetupEditorViewModel = setupEditorViewModel;
		
		// The data contract is read once here. Replacing the table view model later does not
		// update this tab.
		DataContract = SetupEditorViewModel.PatternProjectDataViewModel.TableColumnCycleViewModel.DataTable;
		TableColumnCycleOverviewControlViewModel = new TableColumnCycleOverviewControlViewModel(SetupEditorViewModel.PatternProjectDataViewModel.TableColumnCycleViewModel);
		// The icon and caption both come from the table's own view model, so this tab always
		// matches the table's naming.
		IconResource = TableColumnCycleOverviewControlViewModel.CycleViewModel.TableBaseViewModel.IconResource;

		// This must run after the overview control exists, because ChangeLanguage reads its
		// DisplayName.
		ChangeLanguage();
	}

	#endregion


	#region Properties
	
	/// <summary>
	/// Tabs sort by the numeric value of their SetupEditorTab entry, so reordering that enum
	/// reorders the tabs.
	/// </summary>
	public override int SortIndex => (int)ContainerValue;

	/// <summary>
	/// Gets the control view model for cycle display
	/// </summary>
	/// <value>The table cycle overview control view model.</value>
	public TableColumnCycleOverviewControlViewModel TableColumnCycleOverviewControlViewModel { get; }

	#endregion


	#region Public Methods

	public SetupEditorViewModel SetupEditorViewModel { get; }

	public override IDataContract DataContract { get; }
	
	/// <summary>
	/// Refresh the captions of the view
	/// </summary>
	public sealed override void ChangeLanguage()
	{
		Name = TableColumnCycleOverviewControlViewModel.CycleViewModel.TableBaseViewModel.DisplayName;
	}

	#region Hotkeys

	/// <summary>
	///    Handle an incoming key event and checks wether it needs to be processed by this viewmodel
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override bool HandleHotKey(KeyEventArgs e)
	{
		return TableColumnCycleOverviewControlViewModel.HandleHotKey(e);
	}

	/// <summary>
	/// Handle an incoming Preview Key Up event and checks wether it needs to be processed by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyUp(KeyEventArgs e)
	{
		TableColumnCycleOverviewControlViewModel.HandlePreviewKeyUp(e);
	}

	/// <summary>
	/// Handles an incoming Preview Key Down event and checks wether it needs to be processes by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyDown(KeyEventArgs e)
	{
		TableColumnCycleOverviewControlViewModel.HandlePreviewKeyDown(e);
	}

	#endregion
	#region Cleanup

	public override void Cleanup()
	{
		TableColumnCycleOverviewControlViewModel.Cleanup();
	}

	#endregion

	#endregion	

	#region Internal Functions

	/// <summary>
	/// Commits the grid cell being edited so that a pending value is written to the table before
	/// the tab closes. If the overview control or grid is null, nothing happens.
	/// </summary>
	internal override void CommitTableEditBeforeClose()
	{
		TableColumnCycleOverviewControlViewModel
				?.CycleViewModel.CurrentDataGrid
				?.CommitEdit(DataGridEditingUnit.Cell, true);
	}

	#endregion
}
