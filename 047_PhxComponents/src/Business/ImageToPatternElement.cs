/*
 * Turns a bitmap image into a pattern element whose front and rear colors are keys from a color
 * table. Init must supply that table before LoadImage runs. LoadImage decodes the file into
 * Pbgra32 and scans the pixels bottom row first. It maps each new pixel color to the nearest table
 * color not yet taken and removes that entry, so no two image colors share a key. ColorMapping
 * exposes this map and can replace it with one of equal size. ConvertImage builds an element of
 * the image's size and fills the element's project table. It then writes each pixel's mapped key
 * into both color planes, so the bottom image row becomes element row 0.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;

namespace Phx.Components.Business
{
    using Data.PatternData.KnittingElements;
    using Data.PatternData.State;
    using TypeDefinition;

    /// <summary>
    /// From image
    /// </summary>
    class ImageToPatternElement : IImageToPatternElement
    {
        #region private members

        /// <summary>
        /// Stays null until a LoadImage call gets past decoding; ConvertImage returns null while it
        /// is null.
        /// </summary>
        private WriteableBitmap writeableBitmap;
        /// <summary>
        /// Holds one entry per distinct pixel color and is rebuilt by each LoadImage call.
        /// </summary>
        private Dictionary<Color, Key16> assignedColorMap;
        private string imageFileName;
        ITableRefColor tableColor;
        #endregion

        public void Init(ITableRefColor tableRefColor)
        {
            this.tableColor = tableRefColor;
        }

        public ImageToPatternElement()
        {
            // When MaxColor is above 64, LoadImage also offers magazine and yarn-carrier colors
            // besides yarn colors.
            this.MaxColor = 163;
        }

        public ImageToPatternElementResult LoadImage(System.Uri filename)
        {
            // Any exception while reading or converting the file is reported as FileError.
            try
            {
                var bmpImage = new BitmapImage(filename);
                this.imageFileName = Path.GetFileNameWithoutExtension(filename.LocalPath);
                this.writeableBitmap = BitmapFactory.ConvertToPbgra32Format(bmpImage);
            }
            catch
            {
                return ImageToPatternElementResult.FileError;
            }

            var tableColor = this.tableColor;

            if (tableColor == null)
                return ImageToPatternElementResult.TemplateLoadError;

            // Sub-items are never offered as targets; only top-level entries of the chosen color
            // types are.
            var itemEntries = tableColor.Where(entry => !entry.IsSubItem);
            var item = MaxColor > 64
                ? itemEntries.Where((tableItemRefColor) => tableItemRefColor.Key.GetTableColorType() == TableColorTypes.YarnColor ||
                    tableItemRefColor.Key.GetTableColorType() == TableColorTypes.MagazinColor || tableItemRefColor.Key.GetTableColorType() == TableColorTypes.YarnCarrierColor).ToList()
                : itemEntries.Where((tableItemRefColor) => tableItemRefColor.Key.GetTableColorType() == TableColorTypes.YarnColor).ToList();

            //colors in the template:
            var templateColors = item.Select((tableItemRefColor) => tableItemRefColor.ItemColor.Color).ToList();
            
            //colors which are asiigned from the image to the colors in the template
            this.assignedColorMap = new Dictionary<Color, Key16>();

            // The scan order decides which pixel color claims a table entry first: a color met in
            // the bottom row takes its nearest entry, and a similar color met later gets the next
            // nearest one left.
            for (int y = this.writeableBitmap.PixelHeight - 1; y >= 0; y--)
            {
                for (int x = 0; x < this.writeableBitmap.PixelWidth; x++)
                {
                    var color = this.writeableBitmap.GetPixel(x, y);

                    if (!this.assignedColorMap.TryGetValue(color, out var templateKey))
                    {
                        //new color, not contained in the assignedColorMap

                        if (item.Count == 0)
                            return ImageToPatternElementResult.ToManyColors;

                        int indexInTemplate = TypeDefinition.Helper.GetNearestColorIndex(color, templateColors);

                        templateKey = item[indexInTemplate].Key;
                        this.assignedColorMap[color] = templateKey;

                        // The count is checked after adding, so the map can hold MaxColor + 1
                        // entries when ToManyColors is returned.
                        if (this.assignedColorMap.Count > this.MaxColor)
                            return ImageToPatternElementResult.ToManyColors;

                        // The taken entry is removed and templateColors rebuilt, so that indexes
                        // into templateColors keep matching indexes into item.
                        item.RemoveAt(indexInTemplate);
                        templateColors = item.Select((tableItemRefColor) => tableItemRefColor.ItemColor.Color).ToList();
                    }
                }
            }

            return ImageToPatternElementResult.Success;
        }

        public int MaxColor { get; set; }

        public IEnumerable<KeyValuePair<Color, Key16>> ColorMapping
        {
            get
            {
                return this.assignedColorMap.AsEnumerable();
            }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException(nameof(value));

                // The replacement must hold as many pairs as the current map; if a color repeats,
                // its last key wins.
                if (assignedColorMap.Count != value.Count())
                    throw new System.ArgumentOutOfRangeException();

                this.assignedColorMap = new Dictionary<Color, Key16>();
                value.ForEach(valuePair =>
                {
                    assignedColorMap[valuePair.Key] = valuePair.Value;
                }
                );
            }
        }

        public IPatternElementData ConvertImage()
        {
            if (this.writeableBitmap == null)
                return null;

            IPatternElementData peData = DependencyInjectionFactory.GetInstance<IPatternElementData>();
            IPatternElementStateData peStateData = peData.StateData;
            // peStateData.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.A; (other version: NeedleActionId holds no A; the default needle data keeps its own values)
            // peStateData.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.A; (other version)
            peData.CreatePatternElement(this.writeableBitmap.PixelWidth, this.writeableBitmap.PixelHeight);
            peData.MetaData.Source = PatternElementSource.ImageImport;
            peData.MetaData.Name = Path.GetFileNameWithoutExtension(this.imageFileName) ?? string.Empty;
            var tabelle = peData.PatternProject.TableColor;
            // An empty table from Init makes the template manager load a template into the
            // element's table; otherwise Init's table is copied into it.
            if (this.tableColor.Count == 0)
            {
                var iTemplateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                iTemplateManager.LoadSpezificTemplate(tabelle);
            }
            else
            {
                this.tableColor.CopyTo(tabelle);
            }
            for (int y = this.writeableBitmap.PixelHeight - 1; y >= 0; y--)
            {
                // Image rows are flipped: with a height of 3, y = 2 fills row 0 and y = 0 fills
                // row 2.
                int currentLine = this.writeableBitmap.PixelHeight - 1 - y;
                IRowData rowData = peStateData.GetRowByIndex(currentLine);
                // rowData.RowKind = RowKind.SingleRow; (other version: RowKind holds no SingleRow; the row keeps its kind)

                INeedleDataColorIndexFrontRw needleDataColorIndexFrontRw = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                INeedleDataColorIndexRearRw needleDataColorIndexRearRw = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

                // The raw arrays are edited in place, and CloseDirectData(true) must follow before
                // the planes are set on the row.
                Key16[] kfrontData = needleDataColorIndexFrontRw.OpenDirectData();
                Key16[] krearData = needleDataColorIndexRearRw.OpenDirectData();
                for (int x = 0; x < this.writeableBitmap.PixelWidth; x++)
                {
                    var color = this.writeableBitmap.GetPixel(x, y);

                    // Front and rear get the same key; after a successful LoadImage on this
                    // bitmap, the map holds every pixel color.
                    kfrontData[x] = krearData[x] = this.assignedColorMap[color];
                }

                needleDataColorIndexFrontRw.CloseDirectData(true);
                needleDataColorIndexRearRw.CloseDirectData(true);
                rowData.Set(NeedleDataKind.ColorIndexFront, needleDataColorIndexFrontRw);
                rowData.Set(NeedleDataKind.ColorIndexRear, needleDataColorIndexRearRw);
            }
            return peData;
        }
    }
}
