namespace Phx.Components.UI.VmControls.Shape.FabricPieceProperties
{
    /// <summary>
    /// Translation key holder (declared nowhere): the fabric piece properties' image browse filter
    /// names its text by this key.
    /// </summary>
    internal static class RM
    {
        public const string Properties_Pictures = "Properties_Pictures";
    }
}
