namespace Phx.Components.Data.Vectors;

public static partial class KnitVectorCache3
{
    #region Structs

    /// <summary>
    /// How one needle action symbol is drawn in the design and the technic views: the symbol names
    /// of its foreground and background, their colours when they do not take the caller's colour,
    /// and the dots on the front and rear bed.
    /// </summary>
    private struct NeedleActionSymbolAttributes
    {
        public string foregroundSymbolDesign;
        public string foregroundSymbolTechnic;
        public System.Drawing.Color? foregroundBrush;
        public string backgroundSymbolDesign;
        public string backgroundSymbolTechnic;
        public System.Drawing.Color? backgroundBrush;
        public bool isFrontDotDesign;
        public bool isFrontDotTechnic;
        public bool isRearDotDesign;
        public bool isRearDotTechnic;
        public bool isInvalidSymbol;
    }

    #endregion
}
