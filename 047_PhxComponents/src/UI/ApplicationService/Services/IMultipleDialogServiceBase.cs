using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.ApplicationService.Services
{
	/// <summary>
	/// IMultipleDialogServiceBase interface.
	/// </summary>
	/// <typeparam name="TDialog">The type of the t dialog.</typeparam>
	/// <typeparam name="TData">The type of the t data.</typeparam>
	public interface IMultipleDialogServiceBase<TDialog, in TData>
		where TDialog : IDialogBase
	{
		/// <summary>
		/// Opens the dialog.
		/// </summary>
		/// <param name="data">The state position in view.</param>
		/// <returns>TDialog.</returns>
		TDialog OpenDialog(TData data);

		/// <summary>
		/// Closes the dialog.
		/// </summary>
		/// <param name="data">The state position in view.</param>
		void CloseDialog(TData data);

		/// <summary>
		/// Determines whether [is dialog open] [the specified data].
		/// </summary>
		/// <param name="dialog">The dialog.</param>
		/// <param name="data">The state position in view.</param>
		/// <returns><c>true</c> if [is dialog open] [the specified data]; otherwise, <c>false</c>.</returns>
		bool IsDialogOpen(out TDialog dialog, TData data);

		/// <summary>
		/// Closes all dialogs.
		/// </summary>
		void CloseAllDialogs();
	}
}
