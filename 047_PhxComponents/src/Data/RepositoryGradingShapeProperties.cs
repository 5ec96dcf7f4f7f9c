/*
 * Grading shape property keys. ItemId through Name share 0 to 9 with the other repository property
 * enums, and ShareFilePath is 10, as it is for color arrangements.
 */
namespace Phx.Components.Data
{
    public enum RepositoryGradingShapeProperties
    {
        ItemId,
        ParentId,
        RecycleSourceId,
        RepositoryType,
        IsReadOnly,
        IsHiddenCps,
        IsHiddenCpsDesign,
        IsHiddenCpsLite,
        SortDescription,
        Name,
        ShareFilePath,
        Description,
        Thumbnail,
        DateLastModify,
        DateCreated,
        Author,
        Processor,
        AppVersion,
        FileSchema
    }
}
