/*
 * Names the three current-tab choices for shape line attributes.
 */
namespace Phx.Components.UI.VmControls.Shape.ShapeLineAttribute;

public enum ShapeLineAttributeCurrentTab
{
    Attribute,
    ShapeMark,
    Behavior
}
