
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
    /// <summary>
    /// An element laid over the shape (the line shape's DXF import makes one per extra contour);
    /// its default lines run to the right (positive X) and it has no fade-out.
    /// </summary>
    Facet,
    /// <summary>
    /// An element along a border of the shape; its default lines run to the right (positive X).
    /// </summary>
    AnyBorder,
    /// <summary>
    /// An element inside the shape; its default lines form a closed triangle (X and Y sum to 0).
    /// </summary>
    Internal,
    /// <summary>
    /// A vectorized carriage move area of the grading DXF import (a sample of several colours or
    /// of one yarn or plating colour, which becomes its fill colour).
    /// </summary>
    CarriageMove,
    /// <summary>
    /// A vectorized patch area of the grading DXF import (a sample of the single colour gray 192).
    /// </summary>
    Patch,
    /// <summary>
    /// A rib element: a single shape whose element is a rib offers only the rib type, the other
    /// elements do not offer it (the shape element view model's type list).
    /// </summary>
    Rib,
    /// <summary>
    /// An area element; the fill options apply only to area elements.
    /// </summary>
    Area,
    /// <summary>
    /// A contour element; the type list leaves it out, with the rib, for another version's dummy
    /// projects.
    /// </summary>
    Contour,
    /// <summary>
    /// A pattern element: the fade-out of its lines is never editable (the fade-out view model's
    /// edit check).
    /// </summary>
    Pattern,
    /// <summary>
    /// A tooth element: a shape holding one is a gore template with teeth (the gore knitting
    /// options' template selection).
    /// </summary>
    Tooth,
}
