namespace Phx.Components.ViewModelFactory;

/// <summary>
/// The translation keys of the translation pool that the table view models name; each constant is its own key.
/// </summary>
public static class Ids_PhxResx
{
    public const string Ypi_ControlDataFindReplaceDialog = "Ypi_ControlDataFindReplaceDialog";
}
