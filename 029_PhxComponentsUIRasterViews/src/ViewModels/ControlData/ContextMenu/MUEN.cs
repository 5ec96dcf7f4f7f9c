namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    /// <summary>
    /// Translation keys the control data context menu names by nameof (written from its caller;
    /// each constant equal to its key, as StringResources).
    /// </summary>
    internal static class MUEN
    {
        public const string SymbolView_MenuItem_CdDefault = nameof(SymbolView_MenuItem_CdDefault);
    }
}
