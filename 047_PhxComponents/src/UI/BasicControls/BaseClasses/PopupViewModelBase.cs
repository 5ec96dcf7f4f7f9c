namespace Phx.Components.UI.BasicControls.BaseClasses
{
	/// <summary>
	/// Base of the view models of the <see cref="PopupBase"/> windows.
	/// </summary>
	public abstract class PopupViewModelBase : ViewModelBase
	{
	}
}
