using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.RackingCorrection;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;


/// <summary>
/// Setup editor tab that hosts the racking correction table.
/// </summary>
public class RackingCorrectionContainerViewModel : ContainerViewModelBase<SetupEditorTab>
{
	#region Constructor

	/// <summary>
	/// Creates the container for the racking correction table
	/// </summary>
	/// <param name="setupEditorViewModel">The <see cref="SetupEditorViewModel"/>.</param>
	public RackingCorrectionContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(SetupEditorTab.RackingCorrection)
	{
		SetupEditorViewModel = setupEditorViewModel;
		
		TableRackingCorrectionControlViewModel = new(SetupEditorViewModel.PatternProjectDataViewModel.TableRackingCorrectionViewModel);
		// The icon and data contract both depend on the control that is created just above, so
		// this order must be kept.
		IconResource = TableRackingCorrectionControlViewModel.TableBaseViewModel.IconResource;
		DataContract = TableRackingCorrectionControlViewModel.TableBaseViewModel.DataTable;

		// Called last so that the caption is set once everything it could read is in place.
		ChangeLanguage();
	}
	
	#endregion


	#region Properties
	
	public override int SortIndex => (int)ContainerValue;

	/// <summary>
	/// Gets the control view model for RackingCorrection display
	/// </summary>
	/// <value>The RackingCorrection overview control view model.</value>
	public TableRackingCorrectionControlViewModel TableRackingCorrectionControlViewModel { get; }

	#endregion

	#region Public Methods

	public SetupEditorViewModel SetupEditorViewModel { get; }

	
	public override IDataContract DataContract { get; }
	
	/// <summary>
	/// Refresh the captions of the view
	/// </summary>
	public sealed override void ChangeLanguage()
	{
		Name = Translation["SetupData_RackingCorrectionContainer"].ToString();
	}

	#region Hotkeys

	/// <summary>
	///    Handle an incoming key event and checks wether it needs to be processed by this viewmodel
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override bool HandleHotKey(KeyEventArgs e)
	{
		return TableRackingCorrectionControlViewModel.HandleHotKey(e);
	}

	/// <summary>
	/// Handle an incoming Preview Key Up event and checks wether it needs to be processed by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyUp(KeyEventArgs e)
	{
		TableRackingCorrectionControlViewModel.HandlePreviewKeyUp(e);
	}

	/// <summary>
	/// Handles an incoming Preview Key Down event and checks wether it needs to be processes by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyDown(KeyEventArgs e)
	{
		TableRackingCorrectionControlViewModel.HandlePreviewKeyDown(e);
	}

	#endregion
	#region Cleanup

	public override void Cleanup()
	{
		TableRackingCorrectionControlViewModel.Cleanup();
	}

	#endregion

	#endregion	

	#region Internal Functions

	/// <summary>
	/// Writes any pending cell edit to the table before closing. If no grid is present, nothing
	/// happens.
	/// </summary>
	internal override void CommitTableEditBeforeClose()
	{
		TableRackingCorrectionControlViewModel
				?.CurrentDataGrid
				?.CommitEdit(DataGridEditingUnit.Cell, true);
	}

	#endregion
}
