namespace Phx.Components.UI.ApplicationService.Services
{
	/// <summary>
	/// Interface for IJacquardDialogService.
	/// </summary>
	public interface IJacquardDialogService
	{
	    /// <summary>
	    /// Closes the dialog.
	    /// </summary>
	    void CloseDialog();

		/// <summary>
		/// Determines whether [is dialog open] [the specified Jacquard dialog].
		/// </summary>
		/// <param name="jacquardConfigDialog">The Jacquard dialog.</param>
		/// <returns><c>true</c> if [is dialog open] [the specified Jacquard dialog]; otherwise, <c>false</c>.</returns>
        bool IsDialogOpen(out Dialogs.Common.JacquardConfig.IJacquardConfigDialog jacquardConfigDialog);

	    /// <summary>
	    /// Opens the dialog.
	    /// </summary>
        Dialogs.Common.JacquardConfig.IJacquardConfigDialog OpenDialog();
	}
}
