/*
 * File formats for raster image export, with explicit values 0 to 2.
 */
namespace Phx.Components.Native;

public enum RasterImageExportFormats
{
   BMP = 0,
   PNG = 1,
   JPG = 2
}
