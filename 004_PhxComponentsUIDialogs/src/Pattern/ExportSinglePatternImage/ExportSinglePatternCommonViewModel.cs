/*
 * Holds the choices offered by the single-pattern export dialog and moves export settings between
 * an ExportSettings object, XML attributes and a U3M exporter. GetSaveableOptions writes the
 * settings as attributes of a new element, and SaveAdditionalSettings adds two display flags to
 * that element. LoadOptions and LoadAdditionalSettings read such an element back, and each takes
 * only the attributes it handles. SetExportSettingsToU3M copies the settings onto an IU3MExport.
 * The static path helpers judge a path by trying to resolve it.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;
using Phx.Components.Native;
using System.Xml.Linq;
using Phx.Components.Native.Types;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Business;
using System;
using System.Collections.Generic;
using System.Globalization;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System.IO;

namespace Phx.Components.UI.Dialogs.Pattern.ExportSinglePatternImage
{
    /// <summary>
    /// None of the methods read the instance's lists or suffix fields. They work only on the
    /// ExportSettings, XElement or exporter passed in, so one instance can serve any number of
    /// calls.
    /// </summary>
    public class ExportSinglePatternCommonViewModel : BindingBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Each list is filled once here. The list properties are get-only, so the lists cannot be
        /// swapped out. A List sends no change notifications, so bound views show only the items
        /// present when they bind.
        /// </summary>
        public ExportSinglePatternCommonViewModel()
        {
            // Each list holds one item per enum value the dialog offers; values not listed here
            // cannot be picked in the UI even if the enum has them.
            // BMP is another version's format (ExportFileFormatCpp has Png, Jpeg, Tiff).
            FileFormats = [
                // other version: new ExportFileFormatItemViewModel(ExportFileFormatCpp.BMP),
                new ExportFileFormatItemViewModel(ExportFileFormatCpp.Jpeg),
                new ExportFileFormatItemViewModel(ExportFileFormatCpp.Png)
            ];

            // The size from the dpi (the mode in which LoadOptions reads Dpi) and the exact size in
            // pixels (the mode in which it reads the pixel sizes).
            SizeOptions = [
                new ExportSizeOptionItemViewModel(ExportSizeOptionCpp.Dpi),
                new ExportSizeOptionItemViewModel(ExportSizeOptionCpp.Pixel)
            ];

            // The sources with and without the alignment rectangle are another version's
            // (ExportSourceCpp has CompletePattern, SelectedPart, CurrentView).
            Sources = [
                new ExportSourceItemViewModel(ExportSourceCpp.SelectedPart),
                // other version: new ExportSourceItemViewModel(ExportSourceCpp.WITHOUT_ALIGNMENT_RECTANGLE),
                // other version: new ExportSourceItemViewModel(ExportSourceCpp.WITH_ALIGNMENT_RECTANGLE)
            ];

            // The three modes are another version's (StitchDisplayMode has Expanded, Collapsed,
            // Relaxed, ShapeAdjusted, RelaxedSteps; nothing shows which of them is meant).
            StitchDisplayModes = [
                // other version: new ExportStitchDisplayModeItemViewModel(StitchDisplayMode.Basic),
                // other version: new ExportStitchDisplayModeItemViewModel(StitchDisplayMode.StitchTypes),
                // other version: new ExportStitchDisplayModeItemViewModel(StitchDisplayMode.GaugeDensity)
            ];

            // Versions are kept as plain strings. LoadOptions stores a saved U3MFormat exactly as
            // read and does not check it against this list.
            U3MFormats = ["1.1", "1.0"];
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Stays empty after construction, because the constructor adds no items to it.
        /// </summary>
        public List<ExportStitchDisplayModeItemViewModel> StitchDisplayModes { get; }

        public List<ExportSourceItemViewModel> Sources { get; }

        public List<ExportSizeOptionItemViewModel> SizeOptions { get; }

        public List<ExportFileFormatItemViewModel> FileFormats { get; }

        public List<string> U3MFormats { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Applies each recognised attribute of a saved options element onto exportSettings. Any
        /// setting whose attribute is absent or fails to parse keeps its current value, and a null
        /// element changes nothing. Attributes are read in document order, so when two keys touch
        /// the same setting the later one wins. For example, ExportAlphaMap="true" followed by
        /// ExportFrontsideAlphaMap="false" leaves the front alpha map off and the back one on.
        /// </summary>
        internal void LoadOptions(XElement options, ExportSettings exportSettings)
        {
            if (options == null)
            {
                return;
            }

            foreach (XAttribute attribute in options.Attributes())
            {
                // Attribute names are matched case-sensitively against SaveableOptionEnum, so an
                // attribute named "dpi" or an unknown name is skipped. UseDistortion and
                // ShowYarnTextures also parse here but fall through to the default branch.
                if (!Enum.TryParse(attribute.Name.ToString(), out SaveableOptionEnum optionEnum))
                {
                    continue;
                }

                switch (optionEnum)
                {
                    case SaveableOptionEnum.FileFormat:
                        // Enum.TryParse without the ignoreCase flag is case-sensitive, so "jpeg"
                        // does not match Jpeg and the current format is kept.
                        if (Enum.TryParse(attribute.Value, out ExportFileFormatCpp exportFileFormat))
                        {
                            exportSettings.FileFormat = exportFileFormat;
                        }
                        break;
                    // Example: with SizeOption="Pixel" followed by HeightInPixel="1024" and
                    // WidthInPixel="768", both pixel sizes are set and any Dpi attribute is
                    // ignored.
                    case SaveableOptionEnum.SizeOption:
                        if (Enum.TryParse(attribute.Value, out ExportSizeOptionCpp exportSizeOption))
                        {
                            exportSettings.SizeOption = exportSizeOption;
                        }
                        break;
                    case SaveableOptionEnum.Source:
                        if (Enum.TryParse(attribute.Value, out ExportSourceCpp exportSource))
                        {
                            exportSettings.Source = exportSource;
                        }
                        break;
                    case SaveableOptionEnum.PngOptionWithAlpha:
                        if (bool.TryParse(attribute.Value, out bool pngOptionWithAlpha))
                        {
                            exportSettings.PngOptionWithAlpha = pngOptionWithAlpha;
                        }
                        break;
                    case SaveableOptionEnum.PngOptionCompress:
                        if (bool.TryParse(attribute.Value, out bool pngOptionCompress))
                        {
                            exportSettings.PngOptionCompress = pngOptionCompress;
                        }
                        break;
                    case SaveableOptionEnum.JpegOptionQuality:
                        // No range check is applied, so any int that parses, such as 150 or -1, is
                        // stored as read.
                        if (int.TryParse(attribute.Value, out int jpegOptionQuality))
                        {
                            exportSettings.JpegOptionQuality = jpegOptionQuality;
                        }
                        break;
                    // ExportFrontside and ExportBackside are never written by GetSaveableOptions.
                    // When present, each one sets the base-map flag of its own side only.
                    case SaveableOptionEnum.ExportFrontside:
                        if (bool.TryParse(attribute.Value, out bool exportFrontside))
                        {
                            exportSettings.ExportFrontsideBaseMap = exportFrontside;
                        }
                        break;
                    case SaveableOptionEnum.ExportBackside:
                        if (bool.TryParse(attribute.Value, out bool exportBackside))
                        {
                            exportSettings.ExportBacksideBaseMap = exportBackside;
                        }
                        break;
                    // ExportAlphaMap, ExportNormalMap and ExportDisplacementMap each set the front
                    // and back flags to the same value. GetSaveableOptions writes only the
                    // per-side keys, never these combined ones.
                    case SaveableOptionEnum.ExportAlphaMap:
                        if (bool.TryParse(attribute.Value, out bool ExportAlphaMap))
                        {
                            exportSettings.ExportFrontsideAlphaMap
                                = exportSettings.ExportBacksideAlphaMap
                                = ExportAlphaMap;
                        }
                        break;
                    case SaveableOptionEnum.ExportNormalMap:
                        if (bool.TryParse(attribute.Value, out bool exportNormalMap))
                        {
                            exportSettings.ExportFrontsideNormalMap = exportSettings.ExportBacksideNormalMap = exportNormalMap;
                        }
                        break;
                    case SaveableOptionEnum.ExportDisplacementMap:
                        if (bool.TryParse(attribute.Value, out bool exportDisplacementMap))
                        {
                            exportSettings.ExportFrontsideDisplacementMap = exportSettings.ExportBacksideDisplacementMap = exportDisplacementMap;
                        }
                        break;
                    case SaveableOptionEnum.KeepAspectRatio:
                        if (bool.TryParse(attribute.Value, out bool keepAspectRatio))
                        {
                            exportSettings.KeepAspectRatio = keepAspectRatio;
                        }
                        break;
                    // Dpi is only taken when SizeOption is already Dpi, which
                    // relies on SizeOption appearing earlier in the element; otherwise the saved
                    // Dpi is dropped. Invariant culture matches the invariant formatting
                    // XAttribute uses, so "96.5" reads back the same on any locale.
                    case SaveableOptionEnum.Dpi:
                        if (float.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float dpi) && exportSettings.SizeOption == ExportSizeOptionCpp.Dpi)
                        {
                            exportSettings.Dpi = dpi;
                        }
                        break;
                    // Height and width are only restored in Pixel mode, again
                    // needing SizeOption to come first in the element.
                    case SaveableOptionEnum.HeightInPixel:
                        if (float.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float heightInPixel) && exportSettings.SizeOption == ExportSizeOptionCpp.Pixel)
                        {
                            exportSettings.HeightInPixel = heightInPixel;
                        }
                        break;
                    case SaveableOptionEnum.WidthInPixel:
                        if (float.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float widthInPixel) && exportSettings.SizeOption == ExportSizeOptionCpp.Pixel)
                        {
                            exportSettings.WidthInPixel = widthInPixel;
                        }
                        break;
                    case SaveableOptionEnum.ExportAsZipArchive:
                        if (bool.TryParse(attribute.Value, out bool exportAsZipArchive))
                        {
                            exportSettings.ExportAsZipArchive = exportAsZipArchive;
                        }
                        break;
                    case SaveableOptionEnum.ExportU3M:
                        if (bool.TryParse(attribute.Value, out bool exportU3M))
                        {
                            exportSettings.ExportU3M = exportU3M;
                        }
                        break;
                    case SaveableOptionEnum.ExportU3MA:
                        if (bool.TryParse(attribute.Value, out bool exportU3MA))
                        {
                            exportSettings.ExportU3MA = exportU3MA;
                        }
                        break;
                    case SaveableOptionEnum.U3MFormat:
                        // This is the only value taken without parsing: whatever string the
                        // attribute holds replaces U3MFormat.
                        exportSettings.U3MFormat = attribute.Value;
                        break;
                    // These per-side keys are the ones GetSaveableOptions writes. Each overrides
                    // any earlier combined key for its own side.
                    case SaveableOptionEnum.ExportFrontsideBaseMap:
                        if (bool.TryParse(attribute.Value, out bool exportFrontsideBaseMap))
                        {
                            exportSettings.ExportFrontsideBaseMap = exportFrontsideBaseMap;
                        }
                        break;
                    case SaveableOptionEnum.ExportFrontsideAlphaMap:
                        if (bool.TryParse(attribute.Value, out bool exportFrontsideAlphaMap))
                        {
                            exportSettings.ExportFrontsideAlphaMap = exportFrontsideAlphaMap;
                        }
                        break;
                    case SaveableOptionEnum.ExportFrontsideNormalMap:
                        if (bool.TryParse(attribute.Value, out bool exportFrontsideNormalMap))
                        {
                            exportSettings.ExportFrontsideNormalMap = exportFrontsideNormalMap;
                        }
                        break;
                    case SaveableOptionEnum.ExportFrontsideDisplacementMap:
                        if (bool.TryParse(attribute.Value, out bool exportFrontsideDisplacementMap))
                        {
                            exportSettings.ExportFrontsideDisplacementMap = exportFrontsideDisplacementMap;
                        }
                        break;
                    case SaveableOptionEnum.ExportBacksideBaseMap:
                        if (bool.TryParse(attribute.Value, out bool exportBacksideBaseMap))
                        {
                            exportSettings.ExportBacksideBaseMap = exportBacksideBaseMap;
                        }
                        break;
                    case SaveableOptionEnum.ExportBacksideAlphaMap:
                        if (bool.TryParse(attribute.Value, out bool exportBacksideAlphaMap))
                        {
                            exportSettings.ExportBacksideAlphaMap = exportBacksideAlphaMap;
                        }
                        break;
                    case SaveableOptionEnum.ExportBacksideNormalMap:
                        if (bool.TryParse(attribute.Value, out bool exportBacksideNormalMap))
                        {
                            exportSettings.ExportBacksideNormalMap = exportBacksideNormalMap;
                        }
                        break;
                    case SaveableOptionEnum.ExportBacksideDisplacementMap:
                        if (bool.TryParse(attribute.Value, out bool exportBacksideDisplacementMap))
                        {
                            exportSettings.ExportBacksideDisplacementMap = exportBacksideDisplacementMap;
                        }
                        break;
                    // Only UseDistortion and ShowYarnTextures reach this branch, because
                    // LoadAdditionalSettings handles them. Inside the foreach, continue moves to
                    // the next attribute just as break would.
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Builds a new element named xElementName and writes one attribute per persisted setting.
        /// The name must be a valid XML name, or building the element throws. SizeOption is written
        /// before Dpi, HeightInPixel and WidthInPixel, which is the order LoadOptions needs to
        /// restore them. All three sizes are written whatever the mode, but LoadOptions restores
        /// only those matching SizeOption. UseDistortion and ShowYarnTextures are left for
        /// SaveAdditionalSettings to add.
        /// </summary>
        internal XElement GetSaveableOptions(ExportSettings exportSettings, string xElementName)
        {
            XElement saveOptions = new XElement(xElementName);

            // Enums are written by name via ToString, which is the form Enum.TryParse reads back
            // in LoadOptions.
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.FileFormat), exportSettings.FileFormat.ToString());
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.SizeOption), exportSettings.SizeOption.ToString());
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.Source), exportSettings.Source.ToString());
            // Values passed as bool are stored as "true" or "false". bool.TryParse in LoadOptions
            // accepts these in any letter case.
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.PngOptionWithAlpha), exportSettings.PngOptionWithAlpha);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.PngOptionCompress), exportSettings.PngOptionCompress);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.JpegOptionQuality), exportSettings.JpegOptionQuality);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ExportFrontsideBaseMap), exportSettings.ExportFrontsideBaseMap);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ExportFrontsideAlphaMap), exportSettings.ExportFrontsideAlphaMap);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ExportFrontsideNormalMap), exportSettings.ExportFrontsideNormalMap);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ExportFrontsideDisplacementMap), exportSettings.ExportFrontsideDisplacementMap);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ExportBacksideBaseMap), exportSettings.ExportBacksideBaseMap);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ExportBacksideAlphaMap), exportSettings.ExportBacksideAlphaMap);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ExportBacksideNormalMap), exportSettings.ExportBacksideNormalMap);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ExportBacksideDisplacementMap), exportSettings.ExportBacksideDisplacementMap);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ExportAsZipArchive), exportSettings.ExportAsZipArchive);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.KeepAspectRatio), exportSettings.KeepAspectRatio);
            // Rows, needles, sizes in cm, stitch densities, file names and selection bounds are
            // not written here. They never survive a save and load, and reach the exporter only
            // through SetExportSettingsToU3M.
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.Dpi), exportSettings.Dpi);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.HeightInPixel), exportSettings.HeightInPixel);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.WidthInPixel), exportSettings.WidthInPixel);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ExportU3M), exportSettings.ExportU3M);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ExportU3MA), exportSettings.ExportU3MA);
            // If U3MFormat is null, SetAttributeValue removes the attribute instead of writing it.
            // A later load then leaves U3MFormat at whatever value it already had.
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.U3MFormat), exportSettings.U3MFormat);

            return saveOptions;
        }

        /// <summary>
        /// Adds the two display flags onto an existing element, such as one returned by
        /// GetSaveableOptions. LoadOptions ignores these two attributes, so one element can be read
        /// by both loaders. A null saveOptions throws.
        /// </summary>
        internal void SaveAdditionalSettings(XElement saveOptions, (bool useDistortion, bool showYarnTextures) additionalSettings)
        {
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.UseDistortion), additionalSettings.useDistortion);
            saveOptions.SetAttributeValue(nameof(SaveableOptionEnum.ShowYarnTextures), additionalSettings.showYarnTextures);
        }

        /// <summary>
        /// Reads back the two display flags. Each defaults to true when its attribute is missing or
        /// is not a valid bool, so an element holding only UseDistortion="false" yields (false,
        /// true). options must not be null, because its attributes are read at once.
        /// </summary>
        internal (bool useDistortion, bool showYarnTextures) LoadAdditionalSettings(XElement options)
        {
            // Both flags start at true so that elements saved without them load with both features
            // on.
            var additionalSetting = (useDistortion: true, showYarnTextures: true);
            foreach (XAttribute attribute in options.Attributes())
            {
                if (!Enum.TryParse(attribute.Name.ToString(), out SaveableOptionEnum optionEnum))
                {
                    continue;
                }

                switch (optionEnum)
                {
                    case SaveableOptionEnum.UseDistortion:
                        if (bool.TryParse(attribute.Value, out bool useDistortion))
                        {
                            additionalSetting.useDistortion = useDistortion;
                        }                       
                        break;
                    case SaveableOptionEnum.ShowYarnTextures:
                        if (bool.TryParse(attribute.Value, out bool showYarnTextures))
                        {
                            additionalSetting.showYarnTextures = showYarnTextures;
                        }                       
                        break;
                    // Every other option name, including all those LoadOptions handles, is skipped
                    // here.
                    default:
                        continue;
                }
            }

            return additionalSetting;
        }

        /// <summary>
        /// Copies the settings, plus the shape name, kind and body position given by the caller,
        /// onto the exporter one property at a time. No value is checked or read back. Each
        /// property assigned here is overwritten on every call, so the exporter reflects only the
        /// latest settings.
        /// </summary>
        internal void SetExportSettingsToU3M(ExportSettings exportSettings, string shapeName, SingleShapeKind shapeKind, SingleShapePositionAtBody positionAtBody, IU3MExport u3mExport)
        {
            u3mExport.NumberOfRows = exportSettings.NumberOfRows;
            u3mExport.NumberOfNeedles = exportSettings.NumberOfNeedles;
            u3mExport.Dpi = exportSettings.Dpi;
            u3mExport.HeightInCm = exportSettings.HeightInCm;
            u3mExport.WidthInCm = exportSettings.WidthInCm;
            u3mExport.HeightInPixel = exportSettings.HeightInPixel;
            u3mExport.WidthInPixel = exportSettings.WidthInPixel;
            u3mExport.KeepAspectRatio = exportSettings.KeepAspectRatio;
            u3mExport.StitchDensityWidth = exportSettings.StitchDensityWidth;
            u3mExport.StitchDensityHeight = exportSettings.StitchDensityHeight;
            u3mExport.StitchDensityReference = exportSettings.StitchDensityReference;
            // IsImageCreateable is the negation of IsImageToLarge.
            u3mExport.IsImageCreateable = !exportSettings.IsImageToLarge;
            u3mExport.FileName = exportSettings.FileName;
            // The shape identity comes from the arguments, not from exportSettings.
            u3mExport.CreateShapeName = shapeName;
            u3mExport.ShapeKind = shapeKind;
            u3mExport.PositionAtBody = positionAtBody;
            u3mExport.FrontsideImageFileName = exportSettings.FrontsideImageFileName;
            u3mExport.FrontsideNormalMapFileName = exportSettings.FrontsideNormalMapFileName;
            u3mExport.FrontsideAlphaMapFileName = exportSettings.FrontsideAlphaMapFileName;
            u3mExport.FrontsideDisplacementMapFileName = exportSettings.FrontsideDisplacementMapFileName;
            u3mExport.BacksideImageFileName = exportSettings.BacksideImageFileName;
            u3mExport.BacksideNormalMapFileName = exportSettings.BacksideNormalMapFileName;
            u3mExport.BacksideAlphaMapFileName = exportSettings.BacksideAlphaMapFileName;
            u3mExport.BacksideDisplacementMapFileName = exportSettings.BacksideDisplacementMapFileName;
            u3mExport.ExportFrontsideBaseMap = exportSettings.ExportFrontsideBaseMap;
            u3mExport.ExportFrontsideAlphaMap = exportSettings.ExportFrontsideAlphaMap;
            u3mExport.ExportFrontsideNormalMap = exportSettings.ExportFrontsideNormalMap;
            u3mExport.ExportFrontsideDisplacementMap = exportSettings.ExportFrontsideDisplacementMap;
            u3mExport.ExportBacksideBaseMap = exportSettings.ExportBacksideBaseMap;
            u3mExport.ExportBacksideAlphaMap = exportSettings.ExportBacksideAlphaMap;
            u3mExport.ExportBacksideNormalMap = exportSettings.ExportBacksideNormalMap;
            u3mExport.ExportBacksideDisplacementMap = exportSettings.ExportBacksideDisplacementMap;
            u3mExport.ExportU3M = exportSettings.ExportU3M;
            u3mExport.ExportU3MA = exportSettings.ExportU3MA;
            u3mExport.U3MFormat = exportSettings.U3MFormat;
            u3mExport.PngOptionWithAlpha = exportSettings.PngOptionWithAlpha;
            u3mExport.JpegOptionQuality = exportSettings.JpegOptionQuality;
            // The exporter's own enums hold the same members in the same order (png/jpeg, Dpi/Pixel,
            // CompletePattern/SelectedPart/CurrentView).
            u3mExport.FileFormat = (IU3MExport.EFileFormat)exportSettings.FileFormat;
            u3mExport.SizeOption = (IU3MExport.ESizeOption)exportSettings.SizeOption;
            u3mExport.Source = (IU3MExport.ESource)exportSettings.Source;
            // The selection bounds are copied whatever Source is selected.
            u3mExport.SelectionMinNeedle = exportSettings.SelectionMinNeedle;
            u3mExport.SelectionMaxNeedle = exportSettings.SelectionMaxNeedle;
            u3mExport.SelectionMinRow = exportSettings.SelectionMinRow;
            u3mExport.SelectionMaxRow = exportSettings.SelectionMaxRow;           
        }
      
        /// <summary>
        /// True only when TryGetFullPath resolves the path; the resolved path is discarded. For
        /// example, null or "   " gives false.
        /// </summary>
        internal static bool IsValidPath(string path)
        {
            return TryGetFullPath(path, out _);          
        }
        
        /// <summary>
        /// Resolves path to an absolute one with Path.GetFullPath. Null, empty or whitespace-only
        /// input returns false at once, and any exception from GetFullPath is caught and also gives
        /// false. Whenever false is returned, result is string.Empty. A relative name such as
        /// "out.png" resolves against the process's current directory and returns true, so success
        /// does not mean the file or folder exists.
        /// </summary>
        internal static bool TryGetFullPath(string path, out string result)
        {
            result = string.Empty;
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            bool success = false;

            try
            {               
                // If this throws, result keeps the empty string set above and success stays false.
                result = Path.GetFullPath(path);               
                success = true;
            }
            catch (Exception)
            {
                // Do nothing, we want to return an empty string and false
            }

            return success;
        }
        #endregion

        #region SaveOptions

        /// <summary>
        /// Member names double as the XML attribute names, through nameof when saving and
        /// Enum.TryParse when loading. Renaming a member renames the attribute, and saved elements
        /// using the old name are then skipped on load. Numeric values are never stored, so
        /// reordering members has no effect on saved data.
        /// </summary>
        private enum SaveableOptionEnum
        {
            FileFormat,
            SizeOption,
            Source,
            PngOptionWithAlpha,
            PngOptionCompress,
            JpegOptionQuality,
            ExportFrontside,
            ExportBackside,
            ExportAlphaMap,
            ExportNormalMap,
            ExportDisplacementMap,
            ExportAsZipArchive,
            ExportFrontsideBaseMap,
            ExportFrontsideAlphaMap,
            ExportFrontsideNormalMap,
            ExportFrontsideDisplacementMap,
            ExportBacksideBaseMap,
            ExportBacksideAlphaMap,
            ExportBacksideNormalMap,
            ExportBacksideDisplacementMap,
            KeepAspectRatio,
            Dpi,
            HeightInPixel,
            WidthInPixel,
            UseDistortion,
            ShowYarnTextures,
            ExportU3M,
            ExportU3MA,
            U3MFormat
        }
        #endregion
        #region Properties

        // Suffix for frontside images
        internal string FrontsideSuffix = "_Front";

        // Suffix for backside images
        internal string BacksideSuffix = "_Back";

        // Suffix for base images
        internal string BaseSuffix = "_Base";

        // Suffix for alpha images
        internal string AlphaSuffix = "_Alpha";

        // Suffix for normal images
        internal string NormalSuffix = "_Normal";

        // Suffix for displacement images
        internal string DisplacementSuffix = "_Disp";

        #endregion
    }
}
