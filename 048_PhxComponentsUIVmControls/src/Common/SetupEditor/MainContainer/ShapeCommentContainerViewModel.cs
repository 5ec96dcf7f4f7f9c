using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

using Phx.Components.Data.PatternData;

/// <summary>
/// Comment tab for the shape collection. It is bound once at construction.
/// </summary>
public class ShapeCommentContainerViewModel : CommentContainerViewModel
{
	public ShapeCommentContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(setupEditorViewModel)
	{
		// This is assigned after the base constructor, which has already set the caption.
		DataContract = PatternProjectDataViewModel.ShapeCollectionViewModel.ShapeCollection;
	}

	/// <summary>
	/// This shares the Comment index with the other comment tabs.
	/// </summary>
	public override int SortIndex => (int)ContainerValue;

	public override IDataContract DataContract { get; }

	#region Hotkeys

	/// <summary>
	///    Handle an incoming key event and checks wether it needs to be processed by this viewmodel
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public override bool HandleHotKey(KeyEventArgs e)
	{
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
