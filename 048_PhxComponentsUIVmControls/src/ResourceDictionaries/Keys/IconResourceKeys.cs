/*
 * Each constant's value is spelled exactly as its name, so code can name an icon key through the
 * compiler instead of through a bare string literal; the class holds no state and no logic.
 */
namespace Phx.Components.UI.ResourceDictionaries.Keys;

/// <summary>
/// The icon resource keys the global status table names for its rows; each constant is its own key.
/// </summary>
public static class IconResourceKeys
{
    /// <summary>
    /// Renaming a constant does not change its value, so the name and the string must be kept alike
    /// by hand; the string is what has to match the key of the icon resource.
    /// </summary>
    public const string CaCdSubContextRowBar16 = "CaCdSubContextRowBar16";

    public const string CdDrawingAttributeDefaultsAll16 = "CdDrawingAttributeDefaultsAll16";

    public const string Delete16 = "Delete16";

    public const string DeleteColumnValues16 = "DeleteColumnValues16";

    public const string DeleteNeedleData16 = "DeleteNeedleData16";

    public const string DeletePatternColor16 = "DeletePatternColor16";

    public const string Eraser16 = "Eraser16";

    public const string InsideForm16 = "InsideForm16";

    public const string KaCdSubContextRowBar16 = "KaCdSubContextRowBar16";

    public const string KeepLastRackingValueCd16 = "KeepLastRackingValueCd16";

    public const string MagazineColorBase32 = "MagazineColorBase32";

    public const string MultiSystemColorBase16 = "MultiSystemColorBase16";

    /// <summary>
    /// Unlike the other keys, this one has no numeric ending, and it is used exactly as written.
    /// </summary>
    public const string NeedleActionStitch = "NeedleActionStitch";

    public const string OutsideForm16 = "OutsideForm16";

    public const string PendingFormTransparency16 = "PendingFormTransparency16";

    public const string PlatingColorBase16 = "PlatingColorBase16";

    public const string ShowBigShapeSymbols16 = "ShowBigShapeSymbols16";

    public const string ShowDesignRows16 = "ShowDesignRows16";

    public const string ShowTechnicalRows16 = "ShowTechnicalRows16";

    public const string TechColorSeparateBase32 = "TechColorSeparateBase32";

    public const string TopLayer16 = "TopLayer16";

    public const string YarnCarrierColorBase16 = "YarnCarrierColorBase16";

    public const string YarnCarrierPlating16 = "YarnCarrierPlating16";

    public const string YarnColors16 = "YarnColors16";
}
