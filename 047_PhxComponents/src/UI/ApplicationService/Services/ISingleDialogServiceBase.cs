using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Used as base to implement monomodal dialogs.
/// </summary>
/// <typeparam name="TDialog"></typeparam>
public interface ISingleDialogServiceBase<TDialog>
    where TDialog : IDialogBase
{
    /// <summary>
    /// Opens an instance of <see cref="TDialog"/> if no other dialog of the same type is open.
    /// </summary>
    /// <returns>Reference to instance of <see cref="TDialog"/>.</returns>
    TDialog OpenDialog();

    /// <summary>
    /// Closes the instance of <see cref="TDialog"/> in case it is open.
    /// </summary>
    void CloseDialog();

    /// <summary>
    /// Checks whether an instance of <see cref="TDialog"/> is open.
    /// </summary>
    /// <returns></returns>
    bool IsDialogOpen(out TDialog? dialog);
}
