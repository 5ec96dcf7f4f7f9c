namespace Phx.Components.UI.BasicControls.BaseClasses
{
	using Phx.Components.UI.BasicControls.Contracts;

	/// <summary>
	/// Base of the view models shown inside a tool window. The tool window forwards the activation
	/// and deactivation of its pane to <see cref="OnActivated"/> and <see cref="OnDeactivated"/>;
	/// language changes, hot keys and cleanup come from <see cref="ViewModelBase"/>.
	/// </summary>
	public abstract class ToolWindowContentViewModelBase : ViewModelBase, IToolWindowContentViewModel
	{
		/// <summary>
		/// Called when the tool window's pane becomes active.
		/// </summary>
		public virtual void OnActivated()
		{
		}

		/// <summary>
		/// Called when the tool window's pane loses the activation.
		/// </summary>
		public virtual void OnDeactivated()
		{
		}
	}
}
