using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

using Phx.Components.Data.PatternData;


/// <summary>
/// Comment tab for the single pattern that is currently selected in the setup editor.
/// </summary>
public class PatternCommentContainerViewModel : CommentContainerViewModel
{
	public PatternCommentContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(setupEditorViewModel)
	{
	}

	public override int SortIndex => (int)ContainerValue;

	/// <summary>
	/// This is evaluated on every access, so it follows the currently selected single pattern. It
	/// is null when no pattern is selected.
	/// </summary>
	public override IDataContract DataContract => SetupEditorViewModel.CurrentSinglePatternDataViewModel?.SinglePattern;

	#region Hotkeys

	/// <summary>
	///    Handle an incoming key event and checks wether it needs to be processed by this viewmodel
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override bool HandleHotKey(KeyEventArgs e)
	{
		// Comment tabs never handle keys, so returning false lets them pass on.
		return false;
	}

	/// <summary>
	/// Handle an incoming Preview Key Up event and checks wether it needs to be processed by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyUp(KeyEventArgs e)
	{
	}

	/// <summary>
	/// Handles an incoming Preview Key Down event and checks wether it needs to be processes by the current viewmodel.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override void HandlePreviewKeyDown(KeyEventArgs e)
	{
	}

	#endregion
	
	#region Cleanup

	public override void Cleanup()
	{
	}

	#endregion
}
