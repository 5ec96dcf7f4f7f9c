using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
namespace Phx.Components.Business.Importers;

/// <summary>
/// Imports shapes from DXF files, either into an existing collection or into a newly created
/// project.
/// </summary>
[Guid("AF937CA1-FE12-4934-8DD6-B4734808D816")]
public interface IImportDxf
{
   /// <summary>
   /// Importiert eine DXF-Datei mit der AAMA-Programmierung.
   /// </summary>
   /// <param name="shapeCollectionViewModel">Shape Collection ViewModel.</param>
   /// <param name="fileName">Der Name der Datei.</param>
   /// <param name="error">Die gefundenen Fehler.</param>
   /// <returns>Gibt zurück, ob die Daten importiert werden können.</returns>
   bool ImportDxfAama(ref IShapeCollectionViewModel shapeCollectionViewModel, string fileName, out string error);

   /// <summary>
   /// Reduces a polyline with the Douglas–Peucker algorithm. A larger epsilon removes more points,
   /// and the first and last points are always kept.
   /// </summary>
   IReadOnlyList<Position<double>> DouglasPeuckerReduction(IReadOnlyList<Position<double>> pointList, double epsilon);

   /// <summary>
   /// Imports the specified file name.
   /// </summary>
   /// <param name="fileName">Name of the file.</param>
   /// <param name="stitchDensity">The stitch density to use with unique size.</param>
   /// <returns>Successfuly imported or not.</returns>
   bool Import(string fileName, ITableItemStitchDensityViewModel stitchDensity);

   /// <summary>
   /// Imports the specified file name.
   /// </summary>
   /// <param name="fileName">Name of the file.</param>
   /// <param name="stitchDensity">The stitch density to use with unique size.</param>
   /// <param name="patternProjectKind">Kind of the Dxf (regular or grading)</param>
   /// <returns>Successfuly imported or not.</returns>
   bool CreateProjectAndImport(string fileName, ITableItemRefStitchDensity stitchDensity, PatternProjectKind patternProjectKind);
}
