using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject;


/// <summary>
/// Base for the comment tabs. All of them share the SetupEditorTab.Comment value and caption, and
/// none of them handles keys or has grid edits.
/// </summary>
public abstract class CommentContainerViewModel : ContainerViewModelBase<SetupEditorTab>
{
	protected CommentContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(SetupEditorTab.Comment)
	{
		SetupEditorViewModel = setupEditorViewModel;
		// This is called from the base constructor, so it may only use Translation and nothing
		// that a derived class sets later.
		ChangeLanguage();
	}

	#region Properties

	public IPatternProjectDataViewModel PatternProjectDataViewModel => SetupEditorViewModel.PatternProjectDataViewModel;
	
	public override int SortIndex => (int)ContainerValue;

	#endregion
	
	
	public SetupEditorViewModel SetupEditorViewModel { get; }

	/// <summary>
	/// This stays null unless a derived class overrides it. Every concrete comment tab shown here
	/// overrides it.
	/// </summary>
	public override IDataContract DataContract { get; }

	/// <summary>
	/// Refresh the captions of the view
	/// </summary>
	public sealed override void ChangeLanguage()
	{
		Name = Translation["SetupData_CommentContainer"].ToString();
	}

	#region Hotkeys

	/// <summary>
	///    Handle an incoming key event and checks wether it needs to be processed by this viewmodel
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override bool HandleHotKey(KeyEventArgs e)
	{
		// Returning false leaves the key unhandled, so other handlers still receive it.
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

	#region Internal Functions

	internal override void CommitTableEditBeforeClose()
	{
	}

	#endregion
}
