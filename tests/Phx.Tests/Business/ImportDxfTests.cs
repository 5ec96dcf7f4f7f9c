using System.Linq;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Xunit;

namespace Phx.Tests.Business
{
  public class ImportDxfTests
  {
    [Fact]
    public void DouglasPeucker_KeepsTheEndsAndThePointsFartherThanEpsilonFromTheirChord()
    {
      var importer = new ImportDxf();
      var contour = new[] { new Position<double>(0, 0), new Position<double>(1, 1.02), new Position<double>(2, 2), new Position<double>(3, 1), new Position<double>(4, 0) };

      var reduced = importer.DouglasPeuckerReduction(contour, 0.1);
      Assert.Equal(new[] { (0d, 0d), (2d, 2d), (4d, 0d) }, reduced.Select(p => (p.X, p.Y)));

      // Below the 0.014 that the second point lies off its chord it stays; the fourth lies on its chord.
      Assert.Equal(new[] { (0d, 0d), (1d, 1.02), (2d, 2d), (4d, 0d) }, importer.DouglasPeuckerReduction(contour, 0.01).Select(p => (p.X, p.Y)));
    }
  }
}
