using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
namespace Phx.Components.Business.Importers;

/// <summary>
/// Imports shapes from SHP files and reads their stitch density values.
/// </summary>
[Guid("043054D3-A9B6-4206-8291-102F8ACC2E8E")]
public interface IImportSHP
{
   /// <summary>
   /// Imports a single shape out of a Dalranix M1 SHP File to a Collection.
   /// </summary>
   /// <param name="shapeData">The imported shape collection.</param>
   /// <param name="fileName">Name of the file.</param>
   /// <param name="stitchDensity">the stitch density to recalculate</param>
   /// <returns>Successfuly imported or not.</returns>
   bool ImportM1ShpShape(out IShapeCollection shapeData, string fileName, ITableItemRefStitchDensity? stitchDensity = null);

   /// <summary>
   /// Reads the stitch density stored in the file and converts it to needle and row values for the
   /// target density.
   /// </summary>
   void GetStitchDensityValues(string fileName, double targetStitchDensityTo, out double needles, out double rows);
}
