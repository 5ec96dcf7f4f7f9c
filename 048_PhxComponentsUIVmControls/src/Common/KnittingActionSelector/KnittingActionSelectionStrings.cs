namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector
{
    /// <summary>
    /// The translation keys the knitting action selector's items name; each constant is its own key.
    /// </summary>
    public static class KnittingActionSelectionStrings
    {
        /// <summary>The text of the automatic entry of a knitting element's technology and mirror kind lists.</summary>
        public const string KnittingElementVariant_Automatic = nameof(KnittingElementVariant_Automatic);
    }
}
