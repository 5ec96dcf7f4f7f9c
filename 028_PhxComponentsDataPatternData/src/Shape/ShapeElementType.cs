
namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Exported natively, so append new shape kinds at the end.
/// </summary>
[EnumNativeExport]
public enum ShapeElementType
{
    Base,
    Neck,
    ImitatedNeck,
    Gore,
    Hole,
    Dart,
    Inside,
    GoreInvers,
}
