/*
 * Gives each image key used by the main window commands a named string constant whose value is
 * spelled exactly like its identifier, so callers refer to keys with compile-time checking rather
 * than bare literals. Because the members are const, each calling assembly embeds the string when
 * it is compiled, and a changed value reaches only code that is recompiled. The constants sit in
 * alphabetical order; nothing reads that order, so it only serves for finding entries and placing
 * new ones.
 */
namespace Phx.Components.UI.MainWindow;

/// <summary>
/// The keys of the image resources that the ribbon commands of the main windows show; each
/// constant is the resource key of its own name.
/// </summary>
public static class MainWindowImages
{
    /// <summary>
    /// A key with the 16 suffix and its 32 counterpart differ only in that suffix, in both
    /// identifier and value. Many keys exist only in the 16 form, e.g. Argyle16, Cycle16 and
    /// GoTo16, so a name built by swapping the suffix finds no constant for them.
    /// </summary>
    public const string Argyle16 = "Argyle16";

    public const string AssignCaAuto16 = "AssignCaAuto16";

    public const string CaCdSubContextRowBar16 = "CaCdSubContextRowBar16";

    public const string Configuration16 = "Configuration16";

    public const string Configuration32 = "Configuration32";

    public const string CreatePatternElementFromSelection16 = "CreatePatternElementFromSelection16";

    public const string Cycle16 = "Cycle16";

    public const string DartShapeElement16 = "DartShapeElement16";

    public const string DartShapeElement32 = "DartShapeElement32";

    public const string DxfImport16 = "DxfImport16";

    public const string ExchangeYarnCarrierColors16 = "ExchangeYarnCarrierColors16";

    public const string FormBorderColors16 = "FormBorderColors16";

    public const string GoTo16 = "GoTo16";

    public const string Help16 = "Help16";

    public const string Help32 = "Help32";

    public const string ImageImport16 = "ImageImport16";

    public const string ImageImport32 = "ImageImport32";

    public const string ImportSetup16 = "ImportSetup16";

    public const string Jacquard16 = "Jacquard16";

    public const string Jacquard32 = "Jacquard32";

    public const string KaCdSubContextRowBar16 = "KaCdSubContextRowBar16";

    public const string KnitExplorerApplication16 = "KnitExplorerApplication16";

    public const string KnitExplorerApplication32 = "KnitExplorerApplication32";

    public const string LayoutSettings16 = "LayoutSettings16";

    public const string LoadShapeFile16 = "LoadShapeFile16";

    public const string MarkingPointProperties16 = "MarkingPointProperties16";

    public const string MarkingPointProperties32 = "MarkingPointProperties32";

    public const string Module16 = "Module16";

    public const string NeedleActionToolwindow16 = "NeedleActionToolwindow16";

    public const string NeedleActionToolwindow32 = "NeedleActionToolwindow32";

    public const string NewWindow16 = "NewWindow16";

    public const string NewWindow32 = "NewWindow32";

    public const string Order16 = "Order16";

    public const string Order32 = "Order32";

    public const string PatternColor16 = "PatternColor16";

    public const string PatternElement16 = "PatternElement16";

    public const string PatternElement32 = "PatternElement32";

    public const string PlatingColorBase16 = "PlatingColorBase16";

    public const string SetupEditor16 = "SetupEditor16";

    public const string SetupEditor32 = "SetupEditor32";

    public const string Shape16 = "Shape16";

    public const string ShapeCollection16 = "ShapeCollection16";

    public const string ShapeCollection32 = "ShapeCollection32";

    public const string ShapeLineDetailView16 = "ShapeLineDetailView16";

    public const string ShapeLineDetailView32 = "ShapeLineDetailView32";

    public const string ShapeLineProperties16 = "ShapeLineProperties16";

    public const string ShapeLineProperties32 = "ShapeLineProperties32";

    public const string ShapeLineTable16 = "ShapeLineTable16";

    public const string ShapeLineTable32 = "ShapeLineTable32";

    public const string ShapeMarkings16 = "ShapeMarkings16";

    public const string ShowComments16 = "ShowComments16";

    public const string ShowFabricPiece16 = "ShowFabricPiece16";

    public const string ShowKnittingKindTable16 = "ShowKnittingKindTable16";

    public const string ShowKnittingKindTable32 = "ShowKnittingKindTable32";

    public const string ShowShapeMeasureKnittingKindTable16 = "ShowShapeMeasureKnittingKindTable16";

    public const string ShowShapeMeasureKnittingKindTable32 = "ShowShapeMeasureKnittingKindTable32";

    public const string ShowStitchDensityTable16 = "ShowStitchDensityTable16";

    public const string ShowStitchDensityTable32 = "ShowStitchDensityTable32";

    public const string ShowYarnTable16 = "ShowYarnTable16";

    public const string ShowYarnTable32 = "ShowYarnTable32";

    public const string ShowYarnToColorTable16 = "ShowYarnToColorTable16";

    public const string ShowYarnToColorTable32 = "ShowYarnToColorTable32";

    public const string SintralFunction16 = "SintralFunction16";

    public const string SintralFunction32 = "SintralFunction32";

    public const string SintralPrint16 = "SintralPrint16";

    public const string SintralPrint32 = "SintralPrint32";

    public const string Statistics16 = "Statistics16";

    public const string StitchLength16 = "StitchLength16";

    public const string StitchLength32 = "StitchLength32";

    public const string ToolTipConfig16 = "ToolTipConfig16";

    public const string Toolwindows16 = "Toolwindows16";

    public const string WindowsSplitHorizontal16 = "WindowsSplitHorizontal16";

    public const string WindowsSplitVertical16 = "WindowsSplitVertical16";

    public const string Yarn16 = "Yarn16";

    public const string YarnColors16 = "YarnColors16";
}
