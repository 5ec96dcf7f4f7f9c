namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    /// <summary>
    /// Icon keys the control data context menu names (written from its caller; each constant equal
    /// to its key, as the icon key holders of the view-model factory).
    /// </summary>
    internal static class Res
    {
        public const string CdDrawingAttributeDefaultsAll16 = nameof(CdDrawingAttributeDefaultsAll16);
    }
}
