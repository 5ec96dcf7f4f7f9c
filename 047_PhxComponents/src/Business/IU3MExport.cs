/*
 * Describes a texture export whose settings sit in settable properties, which ConstructData, Save
 * and Load then act on. The settings cover size as rows and needles, centimetres, pixels or dpi,
 * as well as stitch densities, per-side map switches and file names. They also hold format and
 * source options, a needle and row selection range, and shape data. Nested enums list the choices
 * for file format, size option and source.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    [Guid("09DD491B-ABED-4C99-AF46-290ED79054D5")]
    public interface IU3MExport
    {
        string TexturePath { get;}

        float NumberOfRows { get; set; }
        float NumberOfNeedles { get; set; }
        float Dpi { get; set; }
        float HeightInCm { get; set; }
        float WidthInCm { get; set; }
        float HeightInPixel { get; set; }
        float WidthInPixel { get; set; }
        bool KeepAspectRatio { get; set; }
        float StitchDensityWidth { get; set; }
        float StitchDensityHeight { get; set; }
        float StitchDensityReference { get; set; }
        bool IsImageCreateable { get; set; }

        string DirectoryToTexturePath { get; set; }
        string TargetDirectory { get; set; }
        string FileName { get; set; }
        bool ExportFrontsideBaseMap { get; set; }
        bool ExportFrontsideAlphaMap { get; set; }
        bool ExportFrontsideNormalMap { get; set; }
        bool ExportFrontsideDisplacementMap { get; set; }
        bool ExportBacksideBaseMap { get; set; }
        bool ExportBacksideAlphaMap { get; set; }
        bool ExportBacksideNormalMap { get; set; }
        bool ExportBacksideDisplacementMap { get; set; }
        string FrontsideImageFileName { get; set; }
        string FrontsideNormalMapFileName { get; set; }
        string FrontsideAlphaMapFileName { get; set; }
        string FrontsideDisplacementMapFileName { get; set; }
        string BacksideImageFileName { get; set; }
        string BacksideNormalMapFileName { get; set; }
        string BacksideAlphaMapFileName { get; set; }
        string BacksideDisplacementMapFileName { get; set; }

        bool ExportU3M { get; set; }
        bool ExportU3MA { get; set; }
        string U3MFormat { get; set; }

        bool PngOptionWithAlpha { get; set; }
        int JpegOptionQuality { get; set; }
        EFileFormat FileFormat { get; set; }
        ESizeOption SizeOption { get; set; }
        ESource Source { get; set; }

        /// <summary>
        /// Needle and row selections are separate min and max values, and nothing in the interface
        /// ties min to be at most max.
        /// </summary>
        int SelectionMinNeedle { get; set; }
        int SelectionMaxNeedle { get; set; }
        int SelectionMinRow { get; set; }
        int SelectionMaxRow { get; set; }

        string CreateShapeName { get; set; }
        SingleShapeKind ShapeKind { get; set; }
        SingleShapePositionAtBody PositionAtBody { get; set; }

        void ConstructData();
        /// <summary>
        /// isU3MA defaults to false. C# bakes optional-parameter defaults into each call site, so a
        /// changed default reaches a caller only once that caller is recompiled.
        /// </summary>
        void Save(bool isU3MA = false);
        void Load();

        /// <summary>
        /// default(EFileFormat) is png (0); jpeg is 1.
        /// </summary>
        public enum EFileFormat
        {
            png,
            jpeg
        }

        public enum ESizeOption
        {
            Dpi,
            Pixel
        }

        /// <summary>
        /// default(ESource) is CompletePattern (0); SelectedPart is 1 and CurrentView is 2.
        /// </summary>
        public enum ESource
        {
            CompletePattern,
            SelectedPart,
            CurrentView
        }
    }
}
