/*
 * Clamp unit placement relative to the collection: inside or outside.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum CollectionClampUnit
{
    Inside,
    Outside
}
