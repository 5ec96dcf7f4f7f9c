namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// The icon resource keys of the shape element and shape flag items; each constant is its own key (the items add "_White" for the white variant).
/// </summary>
public static class Icons
{
    public const string AllignLeftToolwin16 = "AllignLeftToolwin16";

    public const string AllignRightToolwin16 = "AllignRightToolwin16";

    public const string DartShapeElement16 = "DartShapeElement16";

    public const string DeleteShapeSymbol16 = "DeleteShapeSymbol16";

    public const string GoreInversShapeElement16 = "GoreInversShapeElement16";

    public const string GoreShapeElement16 = "GoreShapeElement16";

    public const string GoreToolwinIcon16 = "GoreToolwinIcon16";

    public const string HoleShapeElement16 = "HoleShapeElement16";

    public const string InsideShapeElement16 = "InsideShapeElement16";

    public const string KnitThroughNeckLeft16 = "KnitThroughNeckLeft16";

    public const string KnitThroughNeckRight16 = "KnitThroughNeckRight16";

    public const string SeparateToolwinIcon16 = "SeparateToolwinIcon16";

    public const string ShapeData16 = "ShapeData16";

    public const string SuspendBottomToolwin16 = "SuspendBottomToolwin16";

    public const string SuspendTopToolwin16 = "SuspendTopToolwin16";

    public const string VNeck16 = "VNeck16";

    public const string VNeckImitated16 = "VNeckImitated16";

    public const string ColumnCycles16 = "ColumnCycles16";
}
