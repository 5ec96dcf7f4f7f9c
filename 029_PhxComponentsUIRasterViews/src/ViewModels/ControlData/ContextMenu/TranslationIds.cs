namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    /// <summary>
    /// Translation keys the control data context menu names (written from its caller; each
    /// constant equal to its key, as StringResources).
    /// </summary>
    internal static class TranslationIds
    {
        public const string SymbolView_ContextMenu_CarriageSpeed_OpenDialogCarriageDirectionIdentification_Command = nameof(SymbolView_ContextMenu_CarriageSpeed_OpenDialogCarriageDirectionIdentification_Command);
    }
}
