/*
 * Classifies what a transform acts on: shapes, text, grids, arrows or images.
 */
namespace Phx.Components.UI
{
    internal enum TransformKind
    {
        SingleShape,
        SingleShapeInternal,
        Text,
        DataGrid,
        Arrow,
        Image
    }
}
