using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.PresserFootCorrection;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;


/// <summary>
/// Setup editor tab that hosts the presser foot correction table.
/// </summary>
public class PresserFootCorrectionContainerViewModel : ContainerViewModelBase<SetupEditorTab>
{
	#region Constructor

	/// <summary>
	/// Creates the container for the presser foot correction table
	/// </summary>
	/// <param name="setupEditorViewModel">The <see cref="SetupEditorViewModel"/>.</param>
	public PresserFootCorrectionContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(SetupEditorTab.PresserFootCorrection)
	{
		SetupEditorViewModel = setupEditorViewModel;
		
		TablePresserFootCorrectionControlViewModel = new(SetupEditorViewModel.PatternProjectDataViewModel.TablePresserFootCorrectionViewModel);
		// The icon comes from the table view model, so this control must be created first.
		IconResource = TablePresserFootCorrectionControlViewModel.TableBaseViewModel.IconResource;
		// Read once, so later replacement of the table is not reflected here.
		DataContract = TablePresserFootCorrectionControlViewModel.TableBaseViewModel.DataTable;

		// The caption comes from a fixed translation key, not from the table's DisplayName.
		ChangeLanguage();
	}
	
	#endregion


	#region Properties
	
	public override int SortIndex => (int)ContainerValue;

	/// <summary>
	/// Gets the control view model for PresserFootCorrection display
	/// </summary>
	/// <value>The PresserFootCorrection overview control view model.</value>
	public TablePresserFootCorrectionControlViewModel TablePresserFootCorrectionControlViewModel { get; }

	#endregion

	#region Public Methods

	public SetupEditorViewModel SetupEditorViewModel { get; }

	
	public override IDataContract DataContract { get; }
	
	/// <summary>
	/// Refresh the captions of the view
	/// </summary>
	public sealed override void ChangeLanguage()
	{
		Name = Translation["SetupData_PresserFootCorrectionContainer"].ToString();
	}

	#region Hotkeys

	/// <summary>
	///    Handle an incoming key event and checks wether it needs to be processed by this viewmodel
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override bool HandleHotKey(KeyEventArgs e)
	{
		return TablePresserFootCorrectionControlViewModel.HandleHotKey(e);
	}

	/// <summary>
	/// Handle an incoming Preview Key Up event and checks wether it needs to be processed by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyUp(KeyEventArgs e)
	{
		TablePresserFootCorrectionControlViewModel.HandlePreviewKeyUp(e);
	}

	/// <summary>
	/// Handles an incoming Preview Key Down event and checks wether it needs to be processes by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyDown(KeyEventArgs e)
	{
		TablePresserFootCorrectionControlViewModel.HandlePreviewKeyDown(e);
	}

	#endregion
	#region Cleanup

	public override void Cleanup()
	{
		TablePresserFootCorrectionControlViewModel.Cleanup();
	}

	#endregion

	#endregion	

	#region Internal Functions

	/// <summary>
	/// Commits any open cell before the tab closes. If the grid is null, nothing is committed.
	/// </summary>
	internal override void CommitTableEditBeforeClose()
	{
		TablePresserFootCorrectionControlViewModel
				?.CurrentDataGrid
				?.CommitEdit(DataGridEditingUnit.Cell, true);
	}

	#endregion
}
