using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
namespace Phx.Components.Business.Importers;

[Guid("6904C8F4-6E33-468B-8F3B-F2346E013CCA")]
public interface ICreateSingleShapeFromImage
{
   /// <summary>
   /// Builds a shape from an image file and adds it to the given collection and size.
   /// </summary>
   ISingleShapeDataViewModel CreateSingleShape(string fileName,
                                               ShapeInputType shapeInputType,
                                               IShapeCollectionViewModel shapeCollection,
                                               IShapeSizeDataViewModel shapeSize);

   /// <summary>
   /// Creates the single shape.
   /// </summary>
   /// <param name="bitmap">The bitmap.</param>
   /// <param name="name">The name.</param>
   /// <param name="shapeInputType">Type of the shape input.</param>
   /// <param name="shapeCollection">The shape collection.</param>
   /// <param name="shapeSize">Size of the shape.</param>
   /// <param name="outsideShapeColors">Type of the colors to consider as outside scrap.</param>
   /// <returns>A single shape.</returns>
   ISingleShapeDataViewModel CreateSingleShape(WriteableBitmap bitmap,
                                               string name,
                                               ShapeInputType shapeInputType,
                                               IShapeCollectionViewModel shapeCollection,
                                               IShapeSizeDataViewModel shapeSize,
                                               IEnumerable<Color> outsideShapeColors);
}
