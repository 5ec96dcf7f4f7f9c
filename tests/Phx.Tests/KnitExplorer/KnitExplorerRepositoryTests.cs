using System.IO;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.Repository;
using Xunit;

namespace Phx.Tests.KnitExplorer
{
    /// <summary>
    /// The knit explorer's repository jobs that rest on the core: resetting a folder's sorting and
    /// the pattern project group its drags carry.
    /// </summary>
    public class KnitExplorerRepositoryTests
    {
        [Fact]
        public void ResetSorting_KeepsTheSortIndex_ClearsColumnAndDirection()
        {
            // RepositoryDirectoryViewModel.ResetSortingToDefault: SortIndex().SortDescription(0, 0).
            uint sorted = SortDescriptionExtension.SortDescription(-3, SortPropertyType.Author, SortDirectionType.Descending);

            uint reset = sorted.SortIndex().SortDescription(0, 0);

            Assert.Equal(-3, reset.SortIndex());
            Assert.Equal(SortPropertyType.Default, reset.SortProperty());
            Assert.Equal(SortDirectionType.Default, reset.SortDirection());
        }

        [Fact]
        public void DraggedProjectGroup_ReadBackFromItsBytes_KeepsSourceAndDescriptors()
        {
            // ElementViewDragBehavior describes a dragged line shape; the drop side loads the group
            // from the bytes the data object carries.
            var dragged = new PatternProjectGroupDescriptor { Source = ProjectSource.Repository, Version = "2.11.3700.0" };
            IPatternProjectDescriptor descriptor = dragged.Create(true);
            descriptor.ProjectKind = PatternProjectKind.LineShapes;
            descriptor.RepositoryItemType = RepositoryItemType.LineShape;
            descriptor.NameOrIdentifier = "Rib";

            var dropped = new PatternProjectGroupDescriptor();
            Assert.True(dropped.Load(new MemoryStream(dragged.ToByteArray())));

            Assert.Equal(ProjectSource.Repository, dropped.Source);
            IPatternProjectDescriptor read = Assert.Single(dropped.Descriptors);
            Assert.Equal((PatternProjectKind.LineShapes, RepositoryItemType.LineShape, "Rib"), (read.ProjectKind, read.RepositoryItemType, read.NameOrIdentifier));
            Assert.False(new PatternProjectGroupDescriptor().Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<Other />"))));
        }
    }
}
