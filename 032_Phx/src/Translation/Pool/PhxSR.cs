using Phx.Translation;

namespace Phx;

/// <summary>
/// The translation pool's texts under their keys, for the callers that name a key by
/// nameof(PhxSR.Key); each property reads the current language's text of its own key.
/// </summary>
public static class PhxSR
{
    public static string DeleteMessageCommandOutputToolWin => Text(nameof(DeleteMessageCommandOutputToolWin));

    public static string DeleteMessageCommandOutputToolWinTooltip => Text(nameof(DeleteMessageCommandOutputToolWinTooltip));

    public static string DeleteMessageCommandOutputToolWinTooltipHeader => Text(nameof(DeleteMessageCommandOutputToolWinTooltipHeader));

    public static string SelectAllKeToolwinMenuItem => Text(nameof(SelectAllKeToolwinMenuItem));

    public static string ComponentControls_RibbonButton_RemoveSelectedPatternElementsToolwinMenuItem => Text(nameof(ComponentControls_RibbonButton_RemoveSelectedPatternElementsToolwinMenuItem));

    private static string Text(string key) => TranslationManager.Translation[key].ToString();
}
