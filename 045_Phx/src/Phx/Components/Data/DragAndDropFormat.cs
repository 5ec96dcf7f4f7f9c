/*
 * Three formats for knitting element data, database items and links.
 */
namespace Phx.Components.Data
{
    public enum DragAndDropFormat
    {
        KnittingElementData,

        KnittingElementDBItem,

        KnittingElementDBLink,
    }
}
