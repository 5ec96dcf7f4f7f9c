namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Invalid is 0, so a default-initialised source reads as Invalid.
/// </summary>
[EnumNativeExport]
public enum PatternElementSource
{
    Invalid,
    CopyOperation,
    Form,
    RasterForm,
    OverlayForm,
    Mirroring,
    ImageImport,
    SearchAndReplace,
    Drawing,
    CursorEcho,
    EmulatedBurnInShape,
    RasterFormPreview,
    Diamond,
    /// <summary>
    /// The source of pattern elements whose file names none of the sources above (FileMetaBlock).
    /// </summary>
    UserGenerated,
}
