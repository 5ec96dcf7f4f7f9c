namespace Phx.Components.UI.ApplicationService.Services
{
	/// <summary>
	/// Interface for service which handles hotkey shortcuts for mouseover elements
	/// </summary>
	public interface IHotKeyMouseOverService
	{
		/// <summary>
		/// Removes a client after use, so no further commands are send to the client.
		/// </summary>
		/// <param name="hotKeyMouseOverClient">The hot key mouse over client to reset.</param>
		public void ResetHotKeyMouseOverClient(BasicControls.Contracts.IHotKeyMouseOverClient? hotKeyMouseOverClient);

		/// <summary>
		/// Sets a client which will handle all ShortCut commands until reset. IHotKeyMouseOverClient.
		/// </summary>
		/// <param name="hotKeyMouseOverClient">The hot key mouse over client to add.</param>
		public void SetHotKeyMouseOverClient(BasicControls.Contracts.IHotKeyMouseOverClient hotKeyMouseOverClient);
	}
}
