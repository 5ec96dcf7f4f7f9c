using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.Tables.Cycles;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

/// <summary>
/// Setup editor tab that hosts the cycle table and its counter grid.
/// </summary>
public class CycleContainerViewModel : ContainerViewModelBase<SetupEditorTab>
{
	#region Constructor
	
	/// <summary>
	/// Creates the container for the cycle table
	/// </summary>
	/// <param name="setupEditorViewModel">The <see cref="SetupEditorViewModel"/>.</param>
	public CycleContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(SetupEditorTab.Cycle)
	{
		SetupEditorViewModel = setupEditorViewModel;
		
		// Read once at construction, so the tab keeps the table that existed when it was created.
		DataContract = SetupEditorViewModel.PatternProjectDataViewModel.TableCycleViewModel.DataTable;
		TableCycleOverviewControlViewModel = new TableCycleOverviewControlViewModel(SetupEditorViewModel.PatternProjectDataViewModel.TableCycleViewModel);
		IconResource = TableCycleOverviewControlViewModel.CycleViewModel.TableBaseViewModel.IconResource;

		// Must follow the creation of the overview control, because ChangeLanguage reads its
		// DisplayName.
		ChangeLanguage();
	}

	#endregion


	#region Properties
	
	public override int SortIndex => (int)ContainerValue;

	/// <summary>
	/// Gets the control view model for cycle display
	/// </summary>
	/// <value>The table cycle overview control view model.</value>
	public TableCycleOverviewControlViewModel TableCycleOverviewControlViewModel { get; }

	#endregion

	#region Public Methods

	public SetupEditorViewModel SetupEditorViewModel { get; }

	/// <summary>
	/// Refresh the captions of the view
	/// </summary>
	public sealed override void ChangeLanguage()
	{
		Name = TableCycleOverviewControlViewModel.CycleViewModel.TableBaseViewModel.DisplayName;
		// The tooltip adds the translated main-window hotkey for opening the cycle overview.
		// Because this is rebuilt in ChangeLanguage, the hotkey text follows the current language.
		Tooltip = $"{TableCycleOverviewControlViewModel.CycleViewModel.TableBaseViewModel.DisplayName} ({ HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ShowCycleTableOverview, typeof(IHotkeyConfigurationMainWindowViewModel)).TranslatedText })";
	}

	public override IDataContract DataContract { get; }

	#region Hotkeys

	/// <summary>
	///    Handle an incoming key event and checks wether it needs to be processed by this viewmodel
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override bool HandleHotKey(KeyEventArgs e)
	{
		return TableCycleOverviewControlViewModel.HandleHotKey(e);
	}

	/// <summary>
	/// Handle an incoming Preview Key Up event and checks wether it needs to be processed by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyUp(KeyEventArgs e)
	{
		TableCycleOverviewControlViewModel.HandlePreviewKeyUp(e);
	}

	/// <summary>
	/// Handles an incoming Preview Key Down event and checks wether it needs to be processes by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyDown(KeyEventArgs e)
	{
		TableCycleOverviewControlViewModel.HandlePreviewKeyDown(e);
	}

	#endregion
	#region Cleanup

	public override void Cleanup()
	{
		TableCycleOverviewControlViewModel.Cleanup();
	}

	#endregion

	#endregion	

	#region Internal Functions

	/// <summary>
	/// Both the cycle grid and the counter grid can hold an uncommitted cell. Each one is committed
	/// on its own, and a null grid is skipped.
	/// </summary>
	internal override void CommitTableEditBeforeClose()
	{
		TableCycleOverviewControlViewModel
				?.CycleViewModel.CurrentDataGrid
				?.CommitEdit(DataGridEditingUnit.Cell, true);
		
		TableCycleOverviewControlViewModel
				?.CounterViewModel.CurrentDataGrid
				?.CommitEdit(DataGridEditingUnit.Cell, true);
	}

	#endregion
}
