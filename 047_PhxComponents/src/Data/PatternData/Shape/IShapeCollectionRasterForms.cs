/*
 * Raster-form shape collection whose PhxClone hides the inherited one and returns this same type.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Shape
{
    [Guid("F75A7D36-3588-48C3-8C24-04B85AE39E77")]
    public interface IShapeCollectionRasterForms : IShapeCollection
    {
        new IShapeCollectionRasterForms PhxClone();
    }
}
