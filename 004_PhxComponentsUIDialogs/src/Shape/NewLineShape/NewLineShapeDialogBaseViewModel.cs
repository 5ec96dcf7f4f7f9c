/*
 * Holds the state behind a dialog that creates a new line shape: input type, unit, first-widening
 * stepping logic, project and shape names, and an optional source image with the colors picked as
 * lying outside the shape. Setting SelectedInputType also raises change notifications for the
 * flags derived from it, so IsSteppingLogicEnabled, IsFirstWiden, IsUnitEnabled and the image
 * flags refresh together. The load-image command asks for one file, stores its path and copies its
 * pixels into a Bgr32 WriteableBitmap. Changing the path empties both color collections, which
 * AddOrRemoveColorForOutsideShape and the remove command keep paired. Derived classes persist the
 * input type, unit and stepping logic as a semicolon-separated string through SaveDialogOptions
 * and LoadDialogOptions.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Extensions.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;

namespace Phx.Components.UI.Dialogs.Shape.NewLineShape
{
    /// <summary>
    /// Abstract base: a derived class sets ShapeData and chooses when LoadDialogOptions and
    /// SaveDialogOptions are called.
    /// </summary>
    [HelpTopic(HelpTopicId.ShapeEditorDialogNewShape)]
    public abstract class NewLineShapeDialogBaseViewModel : DialogViewModelBase
    {
        #region Fields

        /// <summary>
        /// Initial value of ProjectName until the user or a derived class sets another.
        /// </summary>
        protected const string DefaultProjectName = "Noname1";
        /// <summary>
        /// Stored stepping logic; IsFirstWiden reports it only in hand knitting mode, but it is
        /// saved and restored as is.
        /// </summary>
        private FirstWideningAfterStartSteppingLogic firstWideningAfterStartSteppingLogic;
        private ShapeInputType selectedInputType;
        private ShapeInputUnit selectedUnit;
        private bool isCreateShapeFromImage;
        private string imageFilePath;
        private string projectName = DefaultProjectName;
        private string lineShapeName;
        private bool isImageLoadFailed;
        private bool isImageLoaded;
        /// <summary>
        /// Starts true and is cleared only while the file dialog of the load command is open.
        /// </summary>
        private bool isTopMost = true;
        private bool isManualMode = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Comment starts as an empty string rather than null; the commands and both color
        /// collections exist before CreateColumns builds the grid column bound to DataColor.Brush.
        /// </summary>
        protected NewLineShapeDialogBaseViewModel()
        {
            // SelectedInputType = ShapeInputType.Manual; (other version: ShapeInputType holds no "manual" value)
            Comment = string.Empty;


            LoadImageCommand = new ActionRibbonCommand(OnLoadImageCommandExecute);
            RemoveOutsideShapeColorCommand = new ActionRibbonCommand(RemoveOutsideShapeColorCommandExecute)
            {
                LabelTranslationKey = "DeleteDiaContext",
                ImageSourceSmallKey = "Delete16",
            };

            // Both lists start empty and are kept paired: each Color here has a matching DataColor
            // in ColorsForDataGrid.
            ColorsForOutsideShape = new ObservableCollection<Color>();
            ColorsForDataGrid = new ObservableCollection<DataColor>();
            CreateColumns();
        }

        #endregion

        #region Properties
        /// <summary>
        /// true if steppingLogic is enabled and visible
        /// </summary>
        public bool IsSteppingLogicEnabled
        {
            get
            {
                // Enabled only for hand knitting, and only while no single shape exists: a null
                // ShapeData, no sizes, or sizes without single shapes all count as empty. Example:
                // hand knitting with one size holding two single shapes returns false.
                if (SelectedInputType == ShapeInputType.HandKnitting)
                {
                    if (ShapeData == null) 
                    {
                        return true;
                    }

                    if (ShapeData.ShapeSizes.Any() == false)
                    {
                        return true;
                    }

                    // Flattens the single shapes of every size; one shape anywhere is enough to
                    // disable the choice.
                    if (ShapeData.ShapeSizes.SelectMany(d => d.SingleShapes).ToList().Any() == false)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public string Comment { get; set; }
        public string DialogTitle { get; set; }
        public FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic
        {
            get { return firstWideningAfterStartSteppingLogic; }
            set
            {
                // Only a real change notifies, and it notifies IsFirstWiden, which is derived from
                // this value; no event is raised for this property itself.
                if (value != firstWideningAfterStartSteppingLogic)
                {
                    firstWideningAfterStartSteppingLogic = value;
                    OnPropertyChanged(() => IsFirstWiden);
                }
            }
        }

        public static bool IsDesign => false;

        public static bool IsLite => false;

        public string ImageFilePath
        {
            get
            {
                return this.imageFilePath;
            }

            set
            {
                // A new path empties both color lists and notifies ImageSource, which is rebuilt
                // from the path on each read.
                if (this.imageFilePath != value)
                {
                    this.imageFilePath = value;
                    this.ColorsForOutsideShape.Clear();
                    this.ColorsForDataGrid.Clear();
                    OnPropertyChanged(() => ImageSource);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                // Builds a new bitmap on every read; the OnLoad cache option reads the whole file
                // during EndInit, so the file is not kept open afterwards. Images not in Bgr32 are
                // wrapped in a FormatConvertedBitmap, so the result has the same format as Bitmap.
                // A null or empty path gives null.
                if (!string.IsNullOrEmpty(this.ImageFilePath))
                {
                    var bitmapSource = new BitmapImage();
                    bitmapSource.BeginInit();
                    bitmapSource.UriSource = new Uri(this.ImageFilePath, UriKind.RelativeOrAbsolute);
                    bitmapSource.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapSource.EndInit();

                    if (bitmapSource.Format != PixelFormats.Bgr32)
                    {
                        FormatConvertedBitmap formatBitmapSource = new FormatConvertedBitmap();
                        formatBitmapSource.BeginInit();
                        formatBitmapSource.Source = bitmapSource;
                        formatBitmapSource.DestinationFormat = PixelFormats.Bgr32;
                        formatBitmapSource.EndInit();
                        return formatBitmapSource;
                    }

                    return bitmapSource;
                }

                return null;
            }
        }

        /// <summary>
        /// Set to true by a derived class when it starts a new project.
        /// </summary>
        public bool ProjectNameVisible { get; set; }

        public string ProjectName
        {
            get
            {
                return this.projectName;
            }

            set
            {
                if (this.projectName != value)
                {
                    this.projectName = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public string LineShapeName
        {
            get
            {
                return this.lineShapeName;
            }

            set
            {
                if (this.lineShapeName != value)
                {
                    this.lineShapeName = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// A new Validator is built on each read; it rejects an empty name and any name containing
        /// one of the listed characters.
        /// </summary>
        public Validator ProjectNameValidator
        {
            get
            {
                var validator = new Validator();

                validator.AddRule(new DenyEmptyValueRule());
                var bannedStringRule = new BannedStringRule
                {
                    BannedChars = @"*/%&()[]={}!(""\§$`´@<>|;:'?µ@~^°",
                };


                validator.AddRule(bannedStringRule);

                return validator;
            }
        }

        /// <summary>
        /// Built anew on each read and rejects only empty values.
        /// </summary>
        public Validator GroupNameValidation
        {
            get
            {
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());

                return validator;
            }
        }

        /// <summary>
        /// Set by a derived class from the existing shapes; raises no change notification.
        /// </summary>
        public bool IsAnySingleShapeInHandknittingMode { get; set; }

        public bool IsCreateShapeFromImage
        {
            get
            {
                // Returns the stored flag only while shape-from-image is enabled; the setter
                // compares against this derived value, not against the field.
                return this.isCreateShapeFromImage && this.IsShapeFromImageEnabled;
            }

            set
            {
                if (this.IsCreateShapeFromImage != value)
                {
                    this.isCreateShapeFromImage = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsFirstWiden
        {
            get
            {
                // Reads true only in hand knitting mode with the vertical (eyelet) logic; outside it is
                // always false, whatever logic is stored.
                return SelectedInputType == ShapeInputType.HandKnitting && firstWideningAfterStartSteppingLogic == FirstWideningAfterStartSteppingLogic.Vertical;
            }

            set
            {
                // Setting false selects the horizontal logic, so there are only two outcomes even if the enum
                // has more members.
                FirstWideningAfterStartSteppingLogic = value ? FirstWideningAfterStartSteppingLogic.Vertical : FirstWideningAfterStartSteppingLogic.Horizontal;
            }
        }

        public bool IsImageLoadFailed
        {
            get
            {
                return this.isImageLoadFailed;
            }

            set
            {
                if (this.isImageLoadFailed != value)
                {
                    this.isImageLoadFailed = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsImageLoaded
        {
            get { return this.isImageLoaded; }
            set
            {
                if (value == this.isImageLoaded)
                {
                    return;
                }

                this.isImageLoaded = value;
                this.OnPropertyChanged(() => this.IsImageLoaded);
            }
        }

        public bool IsNoSingleShapeInHandknittingMode { get; set; }

        public bool IsShapeFromImageEnabled =>
            false /* this.SelectedInputType == ShapeInputType.Manual || this.SelectedInputType == ShapeInputType.Image: other version */;

        public bool IsTopMost
        {
            get
            {
                return this.isTopMost;
            }

            set
            {
                if (this.isTopMost != value)
                {
                    this.isTopMost = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsManualMode
        {
            get
            {
                return this.isManualMode;
            }

            set
            {
                if (this.IsManualMode != value)
                {
                    this.isManualMode = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public ObservableCollection<Color> ColorsForOutsideShape { get; set; }

        /// <summary>
        /// Wrapper for output color of outside shape. Is bound to DataGrid only. Contains same colors as ColorsForOutsideShape 
        /// </summary>
        public ObservableCollection<DataColor> ColorsForDataGrid { get; set; }

        /// <summary>
        /// Gets or sets the columns.
        /// </summary>
        /// <value>The columns.</value>
        public ObservableCollection<ColumnPropertyWrapper> Columns { get; set; }

        /// <summary>
        /// Bgr32 copy of the image produced by the load command; unlike ImageSource it is stored,
        /// not rebuilt on each read, and raises no change notification.
        /// </summary>
        public WriteableBitmap Bitmap { get; set; }

        public bool IsUnitEnabled
        {
            get { return false /* this.SelectedInputType == ShapeInputType.Graphic: other version */; }
        }

        public ActionRibbonCommand LoadImageCommand { get; set; }

        public ActionRibbonCommand RemoveOutsideShapeColorCommand { get; set; }

        public DataGridBase DataGridControl { get; set; }

        public ShapeInputType SelectedInputType
        {
            get
            {
                return this.selectedInputType;
            }

            set
            {
                // Besides its own notification, raises one for each property computed from the
                // input type; IsCreateShapeFromImage is included because its getter reads
                // IsShapeFromImageEnabled.
                if (value != this.selectedInputType)
                {
                    this.selectedInputType = value;
                    this.OnAutoPropertyChanged();
                    this.OnPropertyChanged(() => IsUnitEnabled);
                    this.OnPropertyChanged(() => IsSteppingLogicEnabled);
                    this.OnPropertyChanged(() => IsFirstWiden);
                    this.OnPropertyChanged(() => IsShapeFromImageEnabled);
                    this.OnPropertyChanged(() => IsCreateShapeFromImage);
                }
            }
        }

        public ShapeInputUnit SelectedUnit
        {
            get
            {
                return this.selectedUnit;
            }

            set
            {
                if (value != this.selectedUnit)
                {
                    this.selectedUnit = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Read by IsSteppingLogicEnabled, which treats null as holding no shapes; changing it
        /// raises no notification.
        /// </summary>
        public IShapeCollection ShapeData { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Toggles a color: calling twice with the same color adds and then removes it. The grid
        /// entry is removed by passing a new DataColor, which matches the stored one only through
        /// DataColor equality.
        /// </summary>
        public void AddOrRemoveColorForOutsideShape(Color color)
        {
            if (this.ColorsForOutsideShape.Contains(color))
            {
                this.ColorsForOutsideShape.Remove(color);
                this.ColorsForDataGrid.Remove(new DataColor(color));
            }
            else
            {
                this.ColorsForOutsideShape.Add(color);
                this.ColorsForDataGrid.Add(new DataColor(color));
            }
        }

        /// <summary>
        /// OK needs a shape name that is not blank; when creating from an image it also needs a
        /// path, at least one outside color in manual mode, and a load that did not fail. Example:
        /// name "Shape 1" without image creation gives true.
        /// </summary>
        protected override bool OnOkCommandCanExecute(object obj)
        {
            if (string.IsNullOrWhiteSpace(this.LineShapeName))
            {
                return false;
            }

            if (this.IsCreateShapeFromImage && string.IsNullOrEmpty(this.ImageFilePath))
            {
                return false;
            }

            if (this.IsCreateShapeFromImage && this.IsManualMode && !this.ColorsForOutsideShape.Any())
            {
                return false;
            }

            // Outside image creation this is true; with it, OK is allowed only if the image load
            // did not fail.
            return !this.IsCreateShapeFromImage || !this.IsImageLoadFailed;
        }

        /// <summary>
        /// Reads the format written by SaveDialogOptions: entries split on ';', key and value split
        /// on '='. Unknown keys and the empty entry after the trailing ';' match no case and are
        /// skipped. Keys apply in order, so the saved FirstWideningAfterStartSteppingLogic
        /// overrides what IsFirstWiden set; for example, IsFirstWiden=False first sets Horizontal,
        /// then a later Vertical entry restores Vertical.
        /// </summary>
        protected void LoadDialogOptions(string content)
        {
            foreach (string entry in content.Split(";".ToCharArray()))
            {
                string[] pair = entry.Split("=".ToCharArray());
                switch (pair[0])
                {
                    case "ShapeInputType":
                        // Enum.Parse throws on a name that is not a member of the enum, and
                        // bool.Parse below throws on text other than true or false.
                        this.SelectedInputType = (ShapeInputType)Enum.Parse(typeof(ShapeInputType), pair[1]);
                        break;
                    case "SelectedUnit":
                        // Any value other than "cm" gives the other unit. SaveDialogOptions writes
                        // the enum name, so a saved "cm" reads back as cm.
                        this.SelectedUnit = pair[1] == "cm" ? ShapeInputUnit.cm /* Centimeter */ : ShapeInputUnit.inch /* Millimeter: other version */;
                        break;
                    case "IsFirstWiden":
                        this.IsFirstWiden = bool.Parse(pair[1]);
                        break;
                    case "FirstWideningAfterStartSteppingLogic":

                        FirstWideningAfterStartSteppingLogic = (FirstWideningAfterStartSteppingLogic)Enum.Parse(typeof(FirstWideningAfterStartSteppingLogic), pair[1]);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes four key=value pairs, each followed by ';', using enum names and bool.ToString,
        /// e.g.
        /// ShapeInputType=HandKnitting;SelectedUnit=cm;IsFirstWiden=True;FirstWideningAfterStartSteppingLogic=Vertical;
        /// </summary>
        protected string SaveDialogOptions()
        {
            var saveStringBuilder = new System.Text.StringBuilder();

            saveStringBuilder.Append("ShapeInputType=" + this.SelectedInputType);
            saveStringBuilder.Append(";");
            saveStringBuilder.Append("SelectedUnit=" + this.SelectedUnit);
            saveStringBuilder.Append(";");
            saveStringBuilder.Append("IsFirstWiden=" + this.IsFirstWiden);
            saveStringBuilder.Append(";");
            saveStringBuilder.Append("FirstWideningAfterStartSteppingLogic=" + this.FirstWideningAfterStartSteppingLogic);
            saveStringBuilder.Append(";");

            return saveStringBuilder.ToString();
        }

        /// <summary>
        /// Lets the user pick one bmp, png or jpg file, starting in the last used directory; on
        /// success it records that directory, sets path, Bitmap and shape name.
        /// </summary>
        private void OnLoadImageCommandExecute()
        {
            var openFileDialog = new CommonOpenFileDialog
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false
            };


            openFileDialog.Filters.Add(new CommonFileDialogFilter(this.Translation["NewLineShapeDialog_OpenImageFile_AllImageTypes"].ToString(), "*.bmp, *.png, *.jpg"));
            openFileDialog.Filters.Add(new CommonFileDialogFilter("BMP", "*.BMP"));
            openFileDialog.Filters.Add(new CommonFileDialogFilter("PNG", "*.PNG"));
            openFileDialog.Filters.Add(new CommonFileDialogFilter("JPEG", "*.JPG"));
            openFileDialog.DefaultDirectory = this.InterProcessData.GetLastDirectory();

            // Top-most is switched off while the modal file dialog is open and then restored to
            // its previous value, so the file dialog can appear above this window.
            bool value = this.IsTopMost;
            this.IsTopMost = false;
            CommonFileDialogResult dialogResult = openFileDialog.ShowDialog();
            this.IsTopMost = value;
            // Only Cancel returns early; any other result goes on to use FileName.
            if (dialogResult == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // GetDirectoryName returns null for a root path, hence the empty-string fallback.
            this.InterProcessData.SetLastDirectory(System.IO.Path.GetDirectoryName(openFileDialog.FileName) ?? string.Empty);

            this.IsImageLoadFailed = false;
            try
            {
                // The path is set before loading, so the colors are cleared and ImageSource is
                // notified even if the pixel copy below fails.
                ImageFilePath = openFileDialog.FileName;

                BitmapSource originalImage = BitmapSourceExtension.LoadSizedImage(openFileDialog.FileName, 0, 0);
                int stride = originalImage.PixelWidth * (originalImage.Format.BitsPerPixel + 7) / 8;
                var pixels = new byte[stride * originalImage.PixelHeight];

                originalImage.CopyPixels(pixels, stride, 0);

                // Writable copy with the source's size, DPI, format and palette; the pixels are
                // written back with the same stride they were read with.
                var bitmapBgra32 = new WriteableBitmap(
                    originalImage.PixelWidth, originalImage.PixelHeight,
                    originalImage.DpiX, originalImage.DpiY,
                    originalImage.Format, originalImage.Palette);

                bitmapBgra32.WritePixels(
                    new Int32Rect(0, 0, originalImage.PixelWidth, originalImage.PixelHeight),
                    pixels,
                    stride,
                    0
                );

                // Converts anything not in Bgr32, so the Bitmap set below is Bgr32, the same
                // format ImageSource shows.
                if (bitmapBgra32.Format != PixelFormats.Bgr32)
                {
                    var convertedImage = new FormatConvertedBitmap(bitmapBgra32, PixelFormats.Bgr32, null, 0.0);

                    bitmapBgra32 = new WriteableBitmap(convertedImage);
                }

                this.Bitmap = bitmapBgra32;
                IsImageLoaded = true;
                // The shape name becomes the file name without extension, replacing any name typed
                // earlier.
                this.LineShapeName = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.FileName);



            }
            catch (NotSupportedException)
            {
                // Only NotSupportedException is handled: the path is reset, which clears the
                // colors again, and the failed flag blocks OK while creating from an image.
                this.ImageFilePath = string.Empty;
                this.IsImageLoadFailed = true;
                IsImageLoaded = false;
            }
        }

        /// <summary>
        /// Removes the selected grid color from both lists; nothing happens when the selection is
        /// not a DataColor. DataGridControl must be set before this runs.
        /// </summary>
        private void RemoveOutsideShapeColorCommandExecute()
        {
            if (this.DataGridControl.SelectedItem is DataColor dataColor)
            {
                this.ColorsForOutsideShape.Remove(dataColor.Color);
                this.ColorsForDataGrid.Remove(dataColor);
            }
        }

        /// <summary>
        /// Creates the data grid columns.
        /// </summary>
        private void CreateColumns()
        {
            // Null local used only to give Property.NameOf an expression naming DataColor.Brush.
            DataColor dummyItem = null;

            var columns = new ObservableCollection<ColumnPropertyWrapper>();




            // The single column shows each DataColor's Brush as an icon; it cannot be edited,
            // resized, sorted or copied, and is not listed in the header context menu.
            columns.Add(new IconColumnPropertyWrapper(DataGridCellTemplate.IconTemplate /* PathIcon: other version */)
            {
                Binding = Property.NameOf(() => dummyItem.Brush),
                CellProperties =
                {
                    CanUserEdit = false,
                },
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanUserSort = false,
                    CanCopyContent = false,
                    IsAvailableInHeaderContextMenu = false,
                    TranslationKey = "NewLineShapeDialog_Label_ColorsOutsideShape"
                }
            });



            this.Columns = columns;
        }
        #endregion
    }
}
