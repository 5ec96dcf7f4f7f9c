/*
 * Holds constant format names for pattern elements, knitting elements and repository entries by
 * id; each id format has a matching collection format, and repositories add a type format.
 */
namespace Phx.Components.Infrastructure
{
    public static class DragAndDropDefinitions
    {
        public const string DDF_PatternElementId = "PatternElementId";

        public const string DDF_PatternElementIdCollection = "PatternElementIdCollection";

        public const string DDF_KnittingElementId = "KnittingElementId";

        public const string DDF_KnittingElementIdCollection = "KnittingElementIdCollection";

        public const string DDF_RepositoryId = "RepositoryId";

        public const string DDF_RepositoryType = "RepositoryType";

        public const string DDF_RepositoryIdCollection = "RepositoryIdCollection";
    }
}
