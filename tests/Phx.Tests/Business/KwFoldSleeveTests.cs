using System.Reflection;
using Phx.Components.Business;
using Xunit;

namespace Phx.Tests.Business
{
    // Folding a sleeve moves a needle block of the form data and clears the gap the block leaves,
    // to the right (left sleeve) and to the left (right sleeve).
    public class KwFoldSleeveTests
    {
        private static int[] Move(int[] data, int srcPos, int destPos, int count)
        {
            var blockCopy = typeof(IKwFoldSleeve).Assembly.GetType("Phx.Components.Business.KwFoldSleeve")!
                .GetMethod("ArrayBlockCopy", BindingFlags.NonPublic | BindingFlags.Static)!
                .MakeGenericMethod(typeof(int));
            return (int[])blockCopy.Invoke(null, new object[] { data, srcPos, destPos, count })!;
        }

        [Fact]
        public void BlockMovesAndItsGapIsCleared()
        {
            Assert.Equal(new[] { 0, 0, 0, 1, 2, 3, 4, 5 }, Move(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 0, 3, 5));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 9, 10, 11, 12, 0, 0, 0 }, Move(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, 8, 5, 4));
        }
    }
}
