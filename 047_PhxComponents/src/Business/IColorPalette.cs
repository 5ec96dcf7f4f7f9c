/*
 * Loads palettes from files into a color table and saves a color table to files. The M1 format can
 * only be loaded, while both swatch formats named in the methods can be loaded and saved.
 */
namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;

    using Phx.Components.Data.PatternData.Tables;

    [Guid("45F5F8F9-683E-4068-8B58-5924A9334C3E")]
    public interface IColorPalette
    {
        void LoadM1Palette(string fileName, ITableRefColor tableRefColor);
        void LoadPhotoshopColorSwatchPalette(string fileName, ITableRefColor tableRefColor);
        void LoadPhotoshopSwatchExchangePalette(string fileName, ITableRefColor tableRefColor);
        void SaveAsPhotoshopColorSwatchPalette(string fileName, ITableRefColor tableRefColor);
        void SaveAsPhotoshopSwatchExchangePalette(string fileName, ITableRefColor tableRefColor);
    }
}
