namespace Phx.Components.Data;

/// <summary>
/// The interprocess values of the knit explorer's dialogs that <see cref="InterprocessData"/>
/// holds (its Lanvemex piece) and the dialogs call through the interface.
/// </summary>
public partial interface IInterProcessData
{
    string GetSyncShareRepositoryDialogPosition();

    void SetSyncShareRepositoryDialogPosition(string value);
}
