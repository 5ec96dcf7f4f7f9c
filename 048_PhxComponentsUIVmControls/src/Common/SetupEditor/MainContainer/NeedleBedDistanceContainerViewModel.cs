using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.Tables.NeedleBedDistance;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;


/// <summary>
/// Setup editor tab that hosts the needle bed distance table.
/// </summary>
public class NeedleBedDistanceContainerViewModel : ContainerViewModelBase<SetupEditorTab>
{
	#region Constructor

	/// <summary>
	/// Creates the container for the needle bed distance table
	/// </summary>
	/// <param name="setupEditorViewModel">The <see cref="SetupEditorViewModel"/>.</param>
	public NeedleBedDistanceContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(SetupEditorTab.NeedleBedDistance)
	{
		SetupEditorViewModel = setupEditorViewModel;
		
		TableNeedleBedDistanceControlViewModel = new TableNeedleBedDistanceControlViewModel(SetupEditorViewModel.PatternProjectDataViewModel.TableNeedleBedDistanceViewModel);
		// Unlike the other table tabs, this icon is a fixed resource name and does not come from
		// the table view model.
		IconResource = "NeedleBedDistance16";
		// This is taken after the control is created and is read only once.
		DataContract = TableNeedleBedDistanceControlViewModel.TableBaseViewModel.DataTable;

		// The caption is translated directly and does not use the table's DisplayName.
		ChangeLanguage();
	}
	
	#endregion


	#region Properties
	
	public override int SortIndex => (int)ContainerValue;

	/// <summary>
	/// Gets the control view model for NeedleBedDistance display
	/// </summary>
	/// <value>The NeedleBedDistance overview control view model.</value>
	public TableNeedleBedDistanceControlViewModel TableNeedleBedDistanceControlViewModel { get; }

	#endregion

	#region Public Methods

	public SetupEditorViewModel SetupEditorViewModel { get; }

	
	public override IDataContract DataContract { get; }
	
	/// <summary>
	/// Refresh the captions of the view
	/// </summary>
	public sealed override void ChangeLanguage()
	{
		Name = Translation["SetupData_NeedleBedDistanceContainer"].ToString();
	}

	#region Hotkeys

	/// <summary>
	///    Handle an incoming key event and checks wether it needs to be processed by this viewmodel
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override bool HandleHotKey(KeyEventArgs e)
	{
		return TableNeedleBedDistanceControlViewModel.HandleHotKey(e);
	}

	/// <summary>
	/// Handle an incoming Preview Key Up event and checks wether it needs to be processed by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyUp(KeyEventArgs e)
	{
		TableNeedleBedDistanceControlViewModel.HandlePreviewKeyUp(e);
	}

	/// <summary>
	/// Handles an incoming Preview Key Down event and checks wether it needs to be processes by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyDown(KeyEventArgs e)
	{
		TableNeedleBedDistanceControlViewModel.HandlePreviewKeyDown(e);
	}

	#endregion
	#region Cleanup

	public override void Cleanup()
	{
		TableNeedleBedDistanceControlViewModel.Cleanup();
	}

	#endregion

	#endregion	

	#region Internal Functions

	/// <summary>
	/// Commits the open cell in the table grid before closing. If no grid exists, nothing happens.
	/// </summary>
	internal override void CommitTableEditBeforeClose()
	{
		TableNeedleBedDistanceControlViewModel
				?.CurrentDataGrid
				?.CommitEdit(DataGridEditingUnit.Cell, true);
	}

	#endregion
}
