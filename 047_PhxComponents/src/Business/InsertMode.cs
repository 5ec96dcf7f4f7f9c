/*
 * Three insert modes; default(InsertMode) is InsertDrawingAttributes, value 0.
 */
namespace Phx.Components.Business
{
    public enum InsertMode
    {
        InsertDrawingAttributes,
        Duplicate,
        Empty
    }
}
