/*
 * Backs a pane that shows a shape collection's grading description: gauge choice, fabric type,
 * creation date, modification history and two article images. The constructor copies the history
 * and subscribes to the grading definition's ItemChanged event, and Cleanup must later undo that
 * subscription. Images travel both ways. The setters turn a WPF BitmapImage into a
 * System.Drawing.Bitmap fitted within 300x200 and store it on the grading definition.
 * InitializeArticleImages turns the stored bitmaps back into BitmapImages whenever an image data
 * change is reported. The browse and remove commands take the image slot as the text "1" or "2".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Common.ModificationHistory;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.UI.VmControls.Common.Help; 

namespace Phx.Components.UI.VmControls.Shape.ShapeGradingDescription
{
    /// <summary>
    /// Also handles hotkeys through HandleHotKey, acting on whichever customer field item reports
    /// the mouse over it.
    /// </summary>
    [HelpTopic(HelpTopicId.ShapeInformationPane)]
    public class ShapeGradingDescriptionViewModel : ViewModelBase, IHotkeyInformationPaneViewModel
    {
        /// <summary>
        /// Bounding box for stored and displayed article images. Larger images are letterboxed onto
        /// a canvas of exactly this size, while smaller ones keep their own size.
        /// </summary>
        private const int MAX_IMAGE_WIDTH = 300;
        private const int MAX_IMAGE_HEIGHT = 200;

        /// <summary>
        /// Backing fields. InitializeArticleImages writes them directly, so reloading from the
        /// grading definition does not pass back through the setters and store the image a second
        /// time.
        /// </summary>
        private BitmapImage articleImage1;
        private BitmapImage articleImage2;

        /// <summary>
        /// UpdateProperties runs before the commands exist and immediately reads the shape
        /// collection's metadata and grading view models, so these must already be set up; a null
        /// argument fails there.
        /// </summary>
        public ShapeGradingDescriptionViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            ShapeCollectionViewModel = shapeCollectionViewModel;
            UpdateProperties();

            ArticleImageBrowseCommand = new ActionCommand<string>(OnArticleImageBrowse);
            ArticleImageRemoveCommand = new ActionCommand<string>(OnArticleImageRemove);
        }

        public ModificationHistoryControlViewModel ModificationHistoryControlViewModel { get; } = new ModificationHistoryControlViewModel();

        public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

        public IGradingDefinitionViewModel GradingDefinitionViewModel => ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel;

        /// <summary>
        /// Falls back to a new FabricType when no shape collection is loaded, so this property
        /// never returns null.
        /// </summary>
        public FabricType FabricType => ShapeCollectionViewModel.ShapeCollection?.Grading.GradingConfiguration.FabricType ?? new FabricType();

        /// <summary>
        /// Short date, in the current culture, of the first history entry; null when the history is
        /// empty.
        /// </summary>
        public string CreationDateTime => ShapeCollectionViewModel.MetaDataViewModel.ModificationHistory.FirstOrDefault()?.Timestamp.ToShortDateString();

        /// <summary>
        /// Resolved by matching the stored GaugeId against Gauges by Id, giving null when nothing
        /// matches. The setter writes the new Id only when a gauge currently resolves and the new
        /// value is not null. A null assignment, or one made while the stored Id matches no gauge,
        /// is silently ignored.
        /// </summary>
        public GaugeElement Gauge
        {
            get => ShapeCollectionViewModel == null ? null : Gauges.FirstOrDefault(gau => gau.Id == ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.GradingDefinitionData.GaugeId);
            set
            {
                if (Gauge != null && value != null)
                {
                    ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.GradingDefinitionData.GaugeId = value.Id;
                    OnAutoPropertyChanged();
                }
            }
        }

        public BitmapImage ArticleImage1
        {
            get => this.articleImage1;
            set
            {
                // Also runs when both the old and new values are null, which writes null to the
                // grading definition again. A non-null image is stored as a converted, size-capped
                // Bitmap copy, not as the BitmapImage itself.
                if (null == ArticleImage1 || !this.ArticleImage1.Equals(value))
                {
                    this.articleImage1 = value;
                    ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Image1 = this.articleImage1 == null ? null : GetBitmapFromBitmapImage(this.articleImage1);
                    OnAutoPropertyChanged();
                }
            }
        }

        public BitmapImage ArticleImage2
        {
            get => this.articleImage2;
            set
            {
                // Same rule as ArticleImage1, applied to the second slot.
                if (null == ArticleImage2 || !this.ArticleImage2.Equals(value))
                {            
                    this.articleImage2 = value;
                    if (value != null)
                    {
                        ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Image2 = GetBitmapFromBitmapImage(this.articleImage2);
                    }
                    else
                    {
                        ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Image2 = null;
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionCommand<string> ArticleImageBrowseCommand { get; }
        public ActionCommand<string> ArticleImageRemoveCommand { get; }

        /// <summary>
        /// Builds a new list on every read, which is why Gauge matches entries by Id.
        /// </summary>
        public IList<GaugeElement> Gauges
        {
            get
            {
                var gauges = new List<GaugeElement>();
                gauges.AddRange(GaugeDefinitionForOwnModulesAndTemplates.GetGaugeElements().Select(gaugeElement => gaugeElement));
                return gauges;
            }
        }

        public override void Cleanup()
        {
            // Pairs with the single subscription made in UpdateProperties. Without it, the grading
            // definition keeps a reference to this view model through the handler.
            GradingDefinitionViewModel.ItemChanged -= GradingDefinitionViewModel_ItemChanged;

            base.Cleanup();
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            switch (HotkeyConfiguration.GetHotKeyAction(this, e))
            {
                case HotkeyActions.RenameSizerangeItem:
                    {
                        // Acts on the customer field item the mouse is over; with none, the key
                        // falls through to the base handler. The command is cast with as, so it
                        // must be an ActionCommand<ICustomerFieldItemViewModel>, or the Execute
                        // call dereferences null.
                        var mouseOverItem = GradingDefinitionViewModel.CustomerFields.FirstOrDefault(x => x.IsMouseOver);
                        if (mouseOverItem != null)
                        {
                            (GradingDefinitionViewModel.RenameItemCommand as ActionCommand<ICustomerFieldItemViewModel>).Execute(mouseOverItem);
                            return true;
                        }
                        break;
                    }

                case HotkeyActions.DeleteSizeRangeItems:
                {
                    // Same lookup as the rename case, running DeleteItemCommand instead.
                    var mouseOverItem = GradingDefinitionViewModel.CustomerFields.FirstOrDefault(x => x.IsMouseOver);
                    if (mouseOverItem != null)
                    {
                        (GradingDefinitionViewModel.DeleteItemCommand as ActionCommand<ICustomerFieldItemViewModel>).Execute(mouseOverItem);
                        return true;
                    }
                    break;
                }
            }

            return base.HandleHotKey(e);
        }

        #region private functions

        private void OnArticleImageRemove(string imagePosition)
        {
            // The parameter must be numeric text, or int.Parse throws FormatException. Values
            // other than 1 and 2 do nothing.
            switch (int.Parse(imagePosition, CultureInfo.InvariantCulture))
            {
                case 1:
                    ArticleImage1 = null;
                    break;
                case 2:
                    ArticleImage2 = null;
                    break;
            }
        }

        private void OnArticleImageBrowse(string imagePosition)
        {
            // Configure open file dialog box
            var dialog = new CommonOpenFileDialog
            {
                Filters = { new CommonFileDialogFilter(Translation["Properties_Pictures"].ToString(), "*.bmp; *.gif; *.exif; *.jpg; *.png; *.tif") }
            };

            // Cancelling the dialog leaves both images unchanged.
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                try
                {
                    // The file is loaded from an absolute URI. EndInit throws
                    // NotSupportedException for a format it cannot decode, which is handled below
                    // with a warning message box. Other exceptions, including a FormatException
                    // from parsing the slot, are not caught.
                    var bitmapImageToAssign = new BitmapImage();
                    bitmapImageToAssign.BeginInit();
                    bitmapImageToAssign.UriSource = new Uri(dialog.FileName, UriKind.Absolute);
                    bitmapImageToAssign.CreateOptions = BitmapCreateOptions.None;
                    bitmapImageToAssign.CacheOption = BitmapCacheOption.Default;
                    bitmapImageToAssign.EndInit();

                    switch (int.Parse(imagePosition, CultureInfo.InvariantCulture))
                    {
                        case 1:
                            ArticleImage1 = bitmapImageToAssign;
                            break;
                        case 2:
                            ArticleImage2 = bitmapImageToAssign;
                            break;
                    }
                }
                catch (NotSupportedException)
                {
                    EventAggregator.Publish(new MessageBoxMessage
                    {
                        Title = Translation["NotSupportedImageFormatImageImportMessage"].ToString(),
                        Text = Translation["ImageImport_MessageBoxText_NotSupportedImageFormat"].ToString(),
                        Image = MessageBoxMessageImage.Warning
                    }, false);
                }
            }
        }

        private void UpdateProperties()
        {
            // Replaces the shown history with the shape collection's entries rather than appending
            // to it.
            ModificationHistoryControlViewModel.History.Clear();
            ModificationHistoryControlViewModel.History.AddRange(ShapeCollectionViewModel.MetaDataViewModel.ModificationHistory);

            // Subscribed only here, once per instance, matching the one removal in Cleanup.
            ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.ItemChanged += GradingDefinitionViewModel_ItemChanged;

            InitializeArticleImages();
        }

        private void GradingDefinitionViewModel_ItemChanged(object sender, EventArgs<GradingDefinitionProperties> e)
        {
            // Only image data changes trigger a reload, and both slots are reloaded whichever one
            // changed.
            switch (e.Argument)
            {
                case GradingDefinitionProperties.Image1AsData:
                case GradingDefinitionProperties.Image2AsData:
                    InitializeArticleImages();
                    break;
            }
        }

        private void InitializeArticleImages()
        {
            // A null stored bitmap gives a null image. PropertyChanged is raised for each slot so
            // bindings refresh, because the setters that would normally raise it are bypassed.
            articleImage1 = GetBitmapImageFromBitmap(ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Image1);
            OnPropertyChanged(() => ArticleImage1);
            articleImage2 = GetBitmapImageFromBitmap(ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Image2);
            OnPropertyChanged(() => ArticleImage2);
        }

        private static System.Drawing.Bitmap GetBitmapFromBitmapImage(BitmapImage bitmapImage)
        {
            // A null input returns null.
            if (null != bitmapImage)
            {
                // Round-trips through BMP bytes: the WPF image is encoded into memory, then GDI+
                // decodes that stream.
                using (var outStream = new MemoryStream())
                {
                    var enc = new BmpBitmapEncoder();
                    enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                    enc.Save(outStream);
                    // A Bitmap built from a stream needs that stream for its whole lifetime, so it
                    // is copied into attachedBitmap before the using block disposes the stream.
                    var bitmap = new System.Drawing.Bitmap(outStream);

                    // Converted to 32bppARGB
                    var attachedBitmap = new System.Drawing.Bitmap(bitmap);

                    // Images within 300x200 in both directions are returned at their own size, and
                    // an image of exactly 300x200 is not rescaled.
                    if (bitmap.Width > MAX_IMAGE_WIDTH || bitmap.Height > MAX_IMAGE_HEIGHT)
                    {
                        // Comparing Height*300 with Width*200 tests the aspect ratio without
                        // division. An image of exactly 3:2, such as 600x400, takes the width
                        // branch and fills the canvas: height 400*300/600 = 200, y = 0.
                        int width;
                        int height;
                        int x;
                        int y;

                        // Images taller than the 300x200 ratio fit the height. For example, a 400x800
                        // image gives width 400*200/800 = 100, centered at x = (300-100)/2 = 100.
                        if (bitmap.Height * MAX_IMAGE_WIDTH > bitmap.Width * MAX_IMAGE_HEIGHT)
                        {
                            width = bitmap.Width * MAX_IMAGE_HEIGHT / bitmap.Height;
                            height = MAX_IMAGE_HEIGHT;
                            x = (MAX_IMAGE_WIDTH - width) / 2;
                            y = 0;
                        }
                        else
                        {
                            // Other images fit the width. For example, a 600x300
                            // image gives height 300*300/600 = 150, centered at y = (200-150)/2 =
                            // 25.
                            width = MAX_IMAGE_WIDTH;
                            height = bitmap.Height * MAX_IMAGE_WIDTH / bitmap.Width;
                            x = 0;
                            y = (MAX_IMAGE_HEIGHT - height) / 2;
                        }

                        // The new canvas replaces the unscaled copy; the area outside the drawn
                        // rectangle stays transparent.
                        attachedBitmap = new System.Drawing.Bitmap(MAX_IMAGE_WIDTH, MAX_IMAGE_HEIGHT);

                        using (var graphics = System.Drawing.Graphics.FromImage(attachedBitmap))
                        {
                            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            graphics.DrawImage(bitmap, x, y, width, height);
                        }
                    }

                    return attachedBitmap;
                }
            }

            return null;
        }

        /// <summary>
        /// Reverse conversion for images read from the grading definition. It applies the same
        /// 300x200 fit, so a stored bitmap larger than the cap still displays within it.
        /// </summary>
        private static BitmapImage GetBitmapImageFromBitmap(System.Drawing.Bitmap origBitmap)
        {
            // RETURN, if there is no valid bitmap
            if (null != origBitmap)
            {
                // Without rescaling, the caller's bitmap is saved as it is and is never modified.
                System.Drawing.Bitmap bitmapToInsert = origBitmap;

                // IF, the image has to be re-scaled
                if (origBitmap.Width > MAX_IMAGE_WIDTH || origBitmap.Height > MAX_IMAGE_HEIGHT)
                {
                    // Scaling variables
                    int x;
                    int y;
                    int height;
                    int width;

                    // Integer division truncates. For example, a 350x100 image takes the width
                    // branch, giving height 100*300/350 = 85 and y = (200-85)/2 = 57.
                    if (origBitmap.Height * MAX_IMAGE_WIDTH > origBitmap.Width * MAX_IMAGE_HEIGHT)
                    {
                        width = origBitmap.Width * MAX_IMAGE_HEIGHT / origBitmap.Height;
                        height = MAX_IMAGE_HEIGHT;
                        x = (MAX_IMAGE_WIDTH - width) / 2;
                        y = 0;
                    }
                    else
                    {
                        width = MAX_IMAGE_WIDTH;
                        height = origBitmap.Height * MAX_IMAGE_WIDTH / origBitmap.Width;
                        x = 0;
                        y = (MAX_IMAGE_HEIGHT - height) / 2;
                    }

                    // Same transparent 300x200 canvas as in GetBitmapFromBitmapImage.
                    bitmapToInsert = new System.Drawing.Bitmap(MAX_IMAGE_WIDTH, MAX_IMAGE_HEIGHT);

                    using (var graphics = System.Drawing.Graphics.FromImage(bitmapToInsert))
                    {
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(origBitmap, x, y, width, height);
                    }
                }

                // Create a memory stream holding the bitmap
                var ms = new MemoryStream();
                var attachedBmpImage = new BitmapImage();

                // Encoded as BMP into memory. Position is reset to 0 so the BitmapImage reads from
                // the start of the written data rather than from its end.
                bitmapToInsert.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                ms.Position = 0;
                attachedBmpImage.BeginInit();
                // The stream is left undisposed here and handed to the BitmapImage as its source.
                attachedBmpImage.StreamSource = ms;
                attachedBmpImage.CreateOptions = BitmapCreateOptions.None;
                attachedBmpImage.CacheOption = BitmapCacheOption.Default;
                attachedBmpImage.EndInit();

                return attachedBmpImage;
            }

            return null;
        }

        #endregion private functions
    }
}
