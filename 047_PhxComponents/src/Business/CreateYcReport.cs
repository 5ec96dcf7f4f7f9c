/*
 * Builds a landscape PDF report with MigraDocCore that, for each order, holds a logo header, a
 * title, a table with one row per rail track and a legend; on each side of the rail the table has
 * four carrier-position columns, a yarn description column and a feeding column. CreateReport
 * drives the run: CreateDocument first sets up the styles and the single section, then the
 * per-order builders append to that section in turn, and finally the document is rendered and
 * saved. Carrier icons and the logo are written to temporary PNG files because images are added by
 * file path, and every recorded file is deleted after saving. Yarn and feeding text passes between
 * methods through the shared infos and yarnCarrierTableItemsList fields, so
 * GetYarnCarrierTableItem, AddYarnCarrierDescription and AddAdditionalDescription must run per
 * carrier in the order CreateReport uses. The Define and Demonstrate methods build sample pages
 * into whatever Document they are given and do not touch the report fields.
 */
using System.Collections.Generic;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Pdf;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Translation;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = MigraDocCore.DocumentObjectModel.Color;
using Colors = MigraDocCore.DocumentObjectModel.Colors;
using ImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;

namespace Phx.Components.Business;

/// <summary>
/// One instance holds the document being built plus per-order state, so a report is produced by a
/// single CreateReport call that sets these fields before the builders read them.
/// </summary>
internal class CreateYcReport : ICreateYcReport
{
    /// <summary>
    /// Describes the 14 table columns from left to right as (position, alignment, width in points);
    /// CreateYarnCarrierTable creates the columns in array order and reads only the alignment and
    /// width. The widths add up to 13 + 2×175 + 2×110 + 8×26 + 16 = 807 points, and the order must
    /// match the COLUMN_INDEX constants below.
    /// </summary>
    private readonly (int, ParagraphAlignment, int)[] tableColumnDescription = new[] // index, textAlignment, width
    {
        (0, ParagraphAlignment.Center, 13), // Column Separator between Center and Side

        (1, ParagraphAlignment.Center, WIDTH_OF_BLOCK_A), // Feed, Left
        (2, ParagraphAlignment.Center, WIDTH_OF_BLOCK_B), // YarnCount, Left

        (3, ParagraphAlignment.Center, WIDTH_OF_BLOCK_C),
        (4, ParagraphAlignment.Center, WIDTH_OF_BLOCK_C),
        (5, ParagraphAlignment.Center, WIDTH_OF_BLOCK_C),
        (6, ParagraphAlignment.Center, WIDTH_OF_BLOCK_C), // Left --> Center
        (7, ParagraphAlignment.Center, WIDTH_OF_BLOCK_D), // Rail

        (8, ParagraphAlignment.Center, WIDTH_OF_BLOCK_C), // Center --> Right
        (9, ParagraphAlignment.Center, WIDTH_OF_BLOCK_C),
        (10, ParagraphAlignment.Center, WIDTH_OF_BLOCK_C),
        (11, ParagraphAlignment.Center, WIDTH_OF_BLOCK_C),

        (12, ParagraphAlignment.Center, WIDTH_OF_BLOCK_B), //YarnCount, Right
        (13, ParagraphAlignment.Center, WIDTH_OF_BLOCK_A) // Feed, Right
    };

    /// <summary>
    /// Widths in points: A is the feeding text column, B the yarn description column, C each of the
    /// four position columns per side and D the rail number column; D's value is also reused
    /// elsewhere as a spacing and a font size.
    /// </summary>
    private const int WIDTH_OF_BLOCK_A = 175;
    private const int WIDTH_OF_BLOCK_B = 110;
    private const int WIDTH_OF_BLOCK_C = 26;
    private const int WIDTH_OF_BLOCK_D = 16;

    /// <summary>
    /// Cell indexes into each row. C1 is the position column next to the rail and C4 the outermost,
    /// so on the left side C4 has the lower index; CreateReport maps BasePosition L or R to C1 and
    /// LLLL or RRRR to C4.
    /// </summary>
    private const int COLUMN_INDEX_SEP = 0;
    private const int COLUMN_INDEX_L_A = 1;
    private const int COLUMN_INDEX_L_B = 2;
    private const int COLUMN_INDEX_L_C4 = 3;
    private const int COLUMN_INDEX_L_C3 = 4;
    private const int COLUMN_INDEX_L_C2 = 5;
    private const int COLUMN_INDEX_L_C1 = 6;
    private const int COLUMN_INDEX_RAIL = 7;
    private const int COLUMN_INDEX_R_C1 = 8;
    private const int COLUMN_INDEX_R_C2 = 9;
    private const int COLUMN_INDEX_R_C3 = 10;
    private const int COLUMN_INDEX_R_C4 = 11;
    private const int COLUMN_INDEX_R_B = 12;
    private const int COLUMN_INDEX_R_A = 13;

    /// <summary>
    /// Set by CreateDocument. Every other report builder appends to this one section, so
    /// CreateDocument must run first.
    /// </summary>
    private Document document = null!;
    private Section section = null!;
    /// <summary>
    /// Indexed by track number, 1 to 16, as filled by CreateYarnCarrierTable, and index 0 stays
    /// empty. The array is reused for every order, and each order overwrites the entries for its
    /// tracks 1 to nrOfTracks.
    /// </summary>
    private readonly Row[] tableRows = new Row[17]; // Maximum of 16 Rail Positions
    /// <summary>
    /// Every temporary PNG path written while the report is built; CreateReport deletes them after
    /// saving.
    /// </summary>
    private readonly List<string> tempFileNames = [];
    /// <summary>
    /// One PNG file per carrier type, shared by all orders of a report so that each icon is encoded
    /// once. CreateLegend lists every entry present at the moment it runs.
    /// </summary>
    private readonly Dictionary<YcType, string> imageFiles = [];

    /// <summary>
    /// Project-wide reference tables, taken from the first order in CreateReport and used to
    /// resolve color, yarn and assignment keys for all orders.
    /// </summary>
    private ITableRefColor tableColor = null!;
    private ITableRefYarn tableYarn = null!;
    private ITableRefYarnToColorAssignment tableYarnToColorAssignment = null!;

    /// <summary>
    /// Order currently being written; CreateReport sets both fields before it calls the per-order
    /// builders.
    /// </summary>
    private IOrderData currentOrder = null!;
    private ITableRefYarnFeeding currentTableYarnFeeding = null!;

    /// <summary>
    /// Filled with one carrier's feeding entries by AddYarnCarrierTableItemsToList, reached through
    /// GetYarnCarrierTableItem, and read by AddAdditionalDescription for that same carrier.
    /// </summary>
    private readonly List<ITableItemRefYarnFeeding> yarnCarrierTableItemsList = [];
    /// <summary>
    /// Sub-yarn description lines built by AddYarnCarrierDescription for the current carrier.
    /// AddAdditionalDescription writes them into the yarn column and clears the list on every exit
    /// path.
    /// </summary>
    private readonly List<string> infos = [];

    /// <summary>
    /// Track count of the current order's machine, set by CreateYarnCarrierTable and used to decide
    /// how many track rows exist.
    /// </summary>
    private int nrOfTracks;

    #region Create Report

    /// <summary>
    /// Creates the document, adjusts the built-in styles, adds the TextBox style and adds the
    /// single landscape section with zero margins. It must run before any other report builder,
    /// because they all write to the section field.
    /// </summary>
    public void CreateDocument(string patternName)
    {
        // MigraDocCore reads image files through the image source the program sets.
        ImageSource.ImageSourceImpl ??= new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
        // The title metadata takes the pattern name passed in; CreateReport passes an empty string
        // when the first order has no pattern collection.
        document = new Document
        {
            Info =
            {
                Title = $"Pattern No.: {patternName}",
                // Author = App.Footer (other version: the main application's footer text; the core reaches no App)
            }
        };

        // Get the predefined style Normal.
        Style style = document.Styles["Normal"];
        // Because all styles are derived from Normal, the next line changes the 
        // font of the whole document. Or, more exactly, it changes the font of
        // all styles and paragraphs that do not redefine the font.
        style.Font.Name = "Arial";
        // Sizes are in points.
        style.Font.Size = 8;

        // Heading1 to Heading9 are predefined styles with an outline level. Here we modify Heading1.
        Style styleHeading1 = document.Styles["Heading1"];
        // Heading1 is used only for the logo paragraph in CreateHeader, so each order's header
        // starts on a new page. Its space after reuses the 16-point value of WIDTH_OF_BLOCK_D.
        styleHeading1.ParagraphFormat.PageBreakBefore = true;
        styleHeading1.ParagraphFormat.Shading.Color = new Color(255, 1, 125, 195);
        styleHeading1.ParagraphFormat.SpaceAfter = WIDTH_OF_BLOCK_D;
        // Adds a 5-point right border to Heading1 paragraphs.
        styleHeading1.ParagraphFormat.Borders.Right = new()
        {
            Width = Unit.FromPoint(5)
        };

        // Heading2 to Heading9 are predefined styles with an outline level. Here we modify Heading2.
        Style styleHeading2 = document.Styles["Heading2"];
        // Heading2 is the per-order title style used by CreateTitle. Resetting its shading, color
        // and page break keeps it from taking over the page break and fill set on Heading1.
        styleHeading2.Font.Size = 10;
        styleHeading2.Font.Bold = false;
        styleHeading2.Font.Color = Colors.Black;
        styleHeading2.ParagraphFormat.Shading.Color = Colors.White;
        styleHeading2.ParagraphFormat.PageBreakBefore = false;
        styleHeading2.ParagraphFormat.SpaceBefore = 10;
        styleHeading2.ParagraphFormat.SpaceAfter = 2;

        // Create a new style called TextBox based on style Normal
        ParagraphFormat textBoxParagraphFormatting = document.Styles["Header"].ParagraphFormat;
        // Right tab stop 16 cm from the left in the Header style. It matters only for header
        // paragraphs that contain a tab, such as the odd-page header in DefineContentSection.
        textBoxParagraphFormatting.AddTabStop("16cm", TabAlignment.Right);

        ParagraphFormat footerParagraphFormatting = document.Styles["Footer"].ParagraphFormat;
        // Center tab stop used by footer paragraphs that start with a tab, such as the page number
        // footer in DefineContentSection.
        footerParagraphFormatting.AddTabStop("8cm", TabAlignment.Center);

        // TextBox derives from Normal and so keeps Arial 8; DemonstrateBordersAndShading applies
        // it.
        Style styleTextBox = document.Styles.AddStyle("TextBox", "Normal");
        styleTextBox.ParagraphFormat.Alignment = ParagraphAlignment.Justify;
        styleTextBox.ParagraphFormat.Borders.Width = 2.5;
        styleTextBox.ParagraphFormat.Borders.Distance = "3pt";
        styleTextBox.ParagraphFormat.Shading.Color = Colors.SkyBlue;

        // One section holds the whole report, and orders are separated only by Heading1's page
        // break.
        section = document.AddSection();
        section.PageSetup.Orientation = Orientation.Landscape;
        // All four margins are zero, so the logo and the 807-point table start at the page edge.
        section.PageSetup.BottomMargin = Unit.Zero;
        section.PageSetup.TopMargin = Unit.Zero;
        section.PageSetup.LeftMargin = Unit.Zero;
        section.PageSetup.RightMargin = Unit.Zero;
    }

    /// <summary>
    /// Adds the right-aligned logo paragraph in Heading1 style, which forces a page break before
    /// each order.
    /// </summary>
    private void CreateHeader()
    {
        Paragraph paragraph = section.AddParagraph(string.Empty, "Heading1");
        paragraph.Format.Alignment = ParagraphAlignment.Right;

        // The image is loaded as a WPF bitmap and encoded to a temporary PNG, because the MigraDoc
        // image is added by file path and read from disk at render time.
        BitmapImage myBitmapImage = ImageLibrary.LoadBitmap("Resources/Images/dalranix.png");

        string file1 = Path.GetTempFileName() + ".png";
        FileStream fileStream = new(file1, FileMode.Create);
        PngBitmapEncoder pngBitmapEncoder = new();
        pngBitmapEncoder.Frames.Add(BitmapFrame.Create(myBitmapImage));
        pngBitmapEncoder.Save(fileStream);
        // The stream is closed before the path goes to MigraDoc, so the complete file is on disk
        // when rendering reads it.
        fileStream.Close();
        // Recorded so that CreateReport deletes the file after saving.
        tempFileNames.Add(file1);

        Image image2 = paragraph.AddImage(ImageSource.FromFile(file1));

        // Scaled to half height; LockAspectRatio keeps the width in proportion.
        image2.ScaleHeight = 0.5;
        image2.LockAspectRatio = true;
    }

    /// <summary>
    /// Adds two legend paragraphs after an order's table. The first joins the translated
    /// abbreviation labels with " | ", and the second shows one icon per carrier type with the type
    /// name.
    /// </summary>
    private void CreateLegend()
    {
        Paragraph paragraph = section.AddParagraph();

        paragraph.Format.TabStops.ClearAll();
        // Stops at 80, 160, 240 and 320 points, set the same way on both legend paragraphs.
        paragraph.Format.TabStops.AddTabStop(80);
        paragraph.Format.TabStops.AddTabStop(160);
        paragraph.Format.TabStops.AddTabStop(240);
        paragraph.Format.TabStops.AddTabStop(320);

        // The labels come from the translation table by key, so their text depends on the current
        // language.
        paragraph.AddText($"{TranslationManager.Translation["CreateYCReport_Legend_YarnNumber"]}");
        paragraph.AddText(" | ");
        paragraph.AddText($"{TranslationManager.Translation["CreateYCReport_Legend_FeedWheel"]}");
        paragraph.AddText(" | ");
        paragraph.AddText($"{TranslationManager.Translation["CreateYCReport_Legend_ThreadControlUnit"]}");
        paragraph.AddText(" | ");
        paragraph.AddText($"{TranslationManager.Translation["CreateYCReport_Legend_FKEBrake"]}");
        paragraph.AddText(" | ");
        paragraph.AddText($"{TranslationManager.Translation["CreateYCReport_Legend_FKEBackStrength"]}");
        paragraph.AddText(" | ");
        paragraph.AddText($"{TranslationManager.Translation["CreateYCReport_Legend_BrakeValue"]}");
        paragraph.AddText(" | ");
        paragraph.AddText($"{TranslationManager.Translation["CreateYCReport_Legend_BrakeBackWay"]}");
        paragraph.AddText(" | ");
        paragraph.AddText($"{TranslationManager.Translation["CreateYCReport_Legend_BrakeBackStrength"]}");
        paragraph.AddText(" | ");
        paragraph.AddText($"{TranslationManager.Translation["CreateYCReport_Legend_Bypass"]}");
        paragraph.AddText(" | ");
        paragraph.AddText($"{TranslationManager.Translation["CreateYCReport_Legend_Comment"]}");

        paragraph.Format.Alignment = ParagraphAlignment.Left;
        paragraph.Format.SpaceBefore = 5;
        paragraph.Format.LeftIndent = Unit.FromPoint(10);

        paragraph.AddLineBreak();

        // Second paragraph: each entry is an icon, the type name and a tab, so consecutive entries
        // step across the tab stops.
        paragraph = section.AddParagraph();

        paragraph.Format.SpaceBefore = 10;
        paragraph.Format.LeftIndent = Unit.FromPoint(10);

        paragraph.Format.TabStops.ClearAll();
        paragraph.Format.TabStops.AddTabStop(80);
        paragraph.Format.TabStops.AddTabStop(160);
        paragraph.Format.TabStops.AddTabStop(240);
        paragraph.Format.TabStops.AddTabStop(320);

        // Enumerates imageFiles, which holds every carrier type met so far in this report, not
        // only the types of the current order.
        foreach (KeyValuePair<YcType, string> imageFile in imageFiles)
        {
            paragraph.AddImage(ImageSource.FromFile(imageFile.Value));
            paragraph.AddText($"{imageFile.Key}");
            paragraph.AddTab();
        }
    }

    /// <summary>
    /// Adds the order title in Heading2 style, followed by an empty spacer paragraph.
    /// </summary>
    private void CreateTitle()
    {
        // Example: pattern "P12" and an order name that translates to "Front" give "Pattern No.:
        // P12.Front".
        string title = $"Pattern No.: {currentOrder.PatternCollection.MetaData.Name}" + "." + $"{TranslationManager.GetTextByGID(currentOrder.Name)}";

        Paragraph paragraph = section.AddParagraph($"{title} - Yarn Quality Strickteil(e)", "Heading2");
        paragraph.Format.LeftIndent = Unit.FromPoint(8);

        // Empty paragraph as spacing above the table.
        section.AddParagraph();
    }

    /// <summary>
    /// Adds the carrier table for the current order: 14 columns, a header row, then one row per
    /// track from the highest number down. Each track row is stored in tableRows under its track
    /// number, and CreateReport fills it later.
    /// </summary>
    public void CreateYarnCarrierTable()
    {
        // The track count also bounds the tableRows indexes used below, and tableRows allows track
        // numbers up to 16.
        nrOfTracks = currentOrder.PatternCollection.MachineData.Attrib.TrackYcConfig.TrackCount;

        Table table = section.AddTable();
        table.Borders.Visible = true;
        table.Format.Shading.Color = Colors.White;
        table.Shading.Color = Colors.White;

        // Columns 0 to 13 take their alignment and width from tableColumnDescription.
        for (int i = 0; i <= 13; i++)
        {
            Column column = table.AddColumn();
            column.Format.Alignment = tableColumnDescription[i].Item2;
            column.Width = tableColumnDescription[i].Item3;

            // The separator column between the centre and the side hides its top and bottom
            // borders.
            if (i == COLUMN_INDEX_SEP)
            {
                column.Borders.Top.Visible = false;
                column.Borders.Bottom.Visible = false;
            }
        }

        // Default height of 40 points for every row; the header row switches to Auto below.
        table.Rows.Height = 40;

        Row row;

        // Header row, added first so it sits above the track rows, with its top, left and right
        // borders hidden.
        row = table.AddRow();
        row.VerticalAlignment = VerticalAlignment.Bottom;
        row.HeightRule = RowHeightRule.Auto;

        row.Borders.Right.Visible = false;
        row.Borders.Left.Visible = false;
        row.Borders.Top.Visible = false;

        // Track rows are added from the highest number down, so track nrOfTracks is the top row
        // and track 1 the bottom. Example: 3 tracks give rows for 3, 2 and 1, stored in
        // tableRows[3], [2] and [1], each showing its number in the rail column.
        for (int i = nrOfTracks; i > 0; i--)
        {
            Row trackRow = tableRows[i] = table.AddRow();
            trackRow.VerticalAlignment = VerticalAlignment.Center;

            trackRow.Cells[COLUMN_INDEX_RAIL].AddParagraph(i.ToString());
        }

        // The header cells are filled after the track rows exist; the row is held by reference, so
        // this does not change its place in the table.
        row.Cells[COLUMN_INDEX_L_A].AddParagraph($"{TranslationManager.Translation["CreateYCReport_Table_Feed"]}");
        row.Cells[COLUMN_INDEX_R_A].AddParagraph($"{TranslationManager.Translation["CreateYCReport_Table_Feed"]}");

        row.Cells[COLUMN_INDEX_L_B].AddParagraph($"{TranslationManager.Translation["CreateYCReport_Table_YarnCount"]}");
        row.Cells[COLUMN_INDEX_R_B].AddParagraph($"{TranslationManager.Translation["CreateYCReport_Table_YarnCount"]}");

        row.Cells[COLUMN_INDEX_L_C4].AddParagraph($"{TranslationManager.Translation["CreateYCReport_Table_Feeder"]}");
        // MergeRight = 3 joins three more cells, so the left Feeder label spans columns 3 to 6,
        // the four left position columns.
        row.Cells[COLUMN_INDEX_L_C4].MergeRight = 3;

        row.Cells[COLUMN_INDEX_R_C1].AddParagraph($"{TranslationManager.Translation["CreateYCReport_Table_Feeder"]}");
        // Same on the right side, spanning columns 8 to 11.
        row.Cells[COLUMN_INDEX_R_C1].MergeRight = 3;

    }

    #region public methods

    /// <summary>
    /// Builds one PDF for all orders and saves it to pdfFilename, returning false only when saving
    /// fails. At least one order is needed, because the reference tables and the document title
    /// come from newOrders[0]. Exceptions raised while building or rendering propagate to the
    /// caller.
    /// </summary>
    public bool CreateReport(IOrderData[] newOrders, string pdfFilename)
    {
        // Nutze firstOrder.PatternProject da die Referenzliste im Projekt enthalten ist
        tableColor = newOrders[0].PatternProject.TableColor;
        tableYarn = newOrders[0].PatternProject.TableYarn;
        tableYarnToColorAssignment = newOrders[0].PatternProject.TableYarnToColorAssignment;

        // The pattern collection may be null; the title then carries an empty pattern name.
        CreateDocument(newOrders[0].PatternProject.PatternCollection?.MetaData.Name ?? string.Empty);

        // For each order, the calls append the header, title, table, table content and legend to
        // the same section in this order.
        foreach (IOrderData order in newOrders)
        {
            currentOrder = order;
            currentTableYarnFeeding = order.TableYarnFeeding;

            // header
            CreateHeader();

            // Title
            CreateTitle();

            // introdution tables
            CreateYarnCarrierTable();

            // Carriers are processed by the length of their position name, so L and R come first,
            // then LL and RR, then LLL and RRR, then LLLL and RRRR. OrderBy is stable, so items of
            // equal length keep their table order. All carriers on one side of a track write into
            // the same feed and yarn cells, so this order stacks their paragraphs from the rail
            // outward.
            foreach (ITableItemRefYc tableItem in currentOrder.TableYc.OrderBy(tableItemRefYc => tableItemRefYc.BasePosition.ToString().Length))
            {
                // Carriers not in use get no icon and no text.
                if (!tableItem.IsUsed)
                {
                    continue;
                }

                // Row of the carrier's track, as stored by CreateYarnCarrierTable for the current
                // order.
                Row ycRow = tableRows[tableItem.Track];

                // The icon for a carrier type is made the first time that type appears in the
                // report and is reused afterwards, including in the legend.
                if (!imageFiles.ContainsKey(tableItem.YarnCarrierType))
                {
                    // Each type maps to a drawing brush resource rendered at 28 × 28; any type
                    // other than the three listed uses the normal carrier drawing.
                    BitmapSource bitmapSource = tableItem.YarnCarrierType switch
                    {
                        YcType.Intarsia1 => ImageLibrary.LoadDrawingBrush("YarnCarrierIntarsia28", false).CreateBitmap(28, 28, true),
                        YcType.Intarsia2 => ImageLibrary.LoadDrawingBrush("YarnCarrierIntarsia32", false).CreateBitmap(28, 28, true),
                        YcType.Autarkic => ImageLibrary.LoadDrawingBrush("YarnCarrierAutarc32", false).CreateBitmap(28, 28, true),
                        _ => ImageLibrary.LoadDrawingBrush("YarnCarrierNormal32", false).CreateBitmap(28, 28, true)
                    };

                    // save image as temp .png
                    string imageFile = Path.GetTempFileName() + ".png";
                    FileStream fileStream = new(imageFile, FileMode.Create);
                    PngBitmapEncoder pngBitmapEncoder = new();
                    pngBitmapEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                    pngBitmapEncoder.Save(fileStream);
                    fileStream.Close();
                    // Registered both for reuse by type and for deletion after saving.
                    imageFiles[tableItem.YarnCarrierType] = imageFile;
                    tempFileNames.Add(imageFile);
                }

                // Stays null for carriers without a feeding entry; AddAdditionalDescription then
                // writes nothing and only clears infos.
                ITableItemRefYarnFeeding? yarnFeedingTableItem = null;

                if (ContainsYarnCarrierKey(tableItem.Key))
                {
                    // This call also refills yarnCarrierTableItemsList for this carrier, which
                    // AddAdditionalDescription reads.
                    yarnFeedingTableItem = GetYarnCarrierTableItem(tableItem.Key);
                }

                // The position picks the icon column, and Left or Right picks which yarn and feed
                // columns the two describe methods write. AddYarnCarrierDescription must run
                // before AddAdditionalDescription, because the second consumes and clears infos. A
                // position outside these eight cases adds nothing for the item.
                switch (tableItem.BasePosition)
                {
                    case BasePosition.L:
                        ycRow.Cells[COLUMN_INDEX_L_C1].AddImage(ImageSource.FromFile(imageFiles[tableItem.YarnCarrierType]));
                        AddYarnCarrierDescription(tableItem, BasePosition.Left, ycRow);
                        AddAdditionalDescription(yarnFeedingTableItem, tableItem, BasePosition.Left, ycRow);
                        break;
                    case BasePosition.LL:
                        ycRow.Cells[COLUMN_INDEX_L_C2].AddImage(ImageSource.FromFile(imageFiles[tableItem.YarnCarrierType]));
                        AddYarnCarrierDescription(tableItem, BasePosition.Left, ycRow);
                        AddAdditionalDescription(yarnFeedingTableItem, tableItem, BasePosition.Left, ycRow);
                        break;
                    case BasePosition.LLL:
                        ycRow.Cells[COLUMN_INDEX_L_C3].AddImage(ImageSource.FromFile(imageFiles[tableItem.YarnCarrierType]));
                        AddYarnCarrierDescription(tableItem, BasePosition.Left, ycRow);
                        AddAdditionalDescription(yarnFeedingTableItem, tableItem, BasePosition.Left, ycRow);
                        break;
                    case BasePosition.LLLL:
                        ycRow.Cells[COLUMN_INDEX_L_C4].AddImage(ImageSource.FromFile(imageFiles[tableItem.YarnCarrierType]));
                        AddYarnCarrierDescription(tableItem, BasePosition.Left, ycRow);
                        AddAdditionalDescription(yarnFeedingTableItem, tableItem, BasePosition.Left, ycRow);
                        break;
                    case BasePosition.R:
                        ycRow.Cells[COLUMN_INDEX_R_C1].AddImage(ImageSource.FromFile(imageFiles[tableItem.YarnCarrierType]));
                        AddYarnCarrierDescription(tableItem, BasePosition.Right, ycRow);
                        AddAdditionalDescription(yarnFeedingTableItem, tableItem, BasePosition.Right, ycRow);
                        break;
                    case BasePosition.RR:
                        ycRow.Cells[COLUMN_INDEX_R_C2].AddImage(ImageSource.FromFile(imageFiles[tableItem.YarnCarrierType]));
                        AddYarnCarrierDescription(tableItem, BasePosition.Right, ycRow);
                        AddAdditionalDescription(yarnFeedingTableItem, tableItem, BasePosition.Right, ycRow);
                        break;
                    case BasePosition.RRR:
                        ycRow.Cells[COLUMN_INDEX_R_C3].AddImage(ImageSource.FromFile(imageFiles[tableItem.YarnCarrierType]));
                        AddYarnCarrierDescription(tableItem, BasePosition.Right, ycRow);
                        AddAdditionalDescription(yarnFeedingTableItem, tableItem, BasePosition.Right, ycRow);
                        break;
                    case BasePosition.RRRR:
                        ycRow.Cells[COLUMN_INDEX_R_C4].AddImage(ImageSource.FromFile(imageFiles[tableItem.YarnCarrierType]));
                        AddYarnCarrierDescription(tableItem, BasePosition.Right, ycRow);
                        AddAdditionalDescription(yarnFeedingTableItem, tableItem, BasePosition.Right, ycRow);
                        break;
                }
            }

            // A legend follows each order's table.
            CreateLegend();
        }

        bool successfulSaved = true;

        // use generated document to render to PDF
        PdfDocumentRenderer pdfDocumentRenderer = new() { Document = document };
        pdfDocumentRenderer.RenderDocument();

        // Only the save is guarded; any exception it throws, for example from a locked or invalid
        // path, makes the method return false.
        try
        {
            pdfDocumentRenderer.PdfDocument.Save(pdfFilename);
        }
        catch
        {
            successfulSaved = false;
        }

        // Temporary files are removed whether or not the save succeeded.
        foreach (string tempFilename in tempFileNames)
        {
            File.Delete(tempFilename);
        }

        return successfulSaved;
    }

    #endregion

    #region private methods

    /// <summary>
    /// True when any feeding entry of the current order has a carrier key whose Key value equals
    /// that of keyToCheck.
    /// </summary>
    private bool ContainsYarnCarrierKey(Key16 keyToCheck)
        => currentTableYarnFeeding.FirstOrDefault(x => x.YarnCarrierKey.Key == keyToCheck.Key) != null;

    /// <summary>
    /// Returns the first feeding entry for key and, as a side effect, refills
    /// yarnCarrierTableItemsList. Callers check ContainsYarnCarrierKey first, because First throws
    /// when no entry matches.
    /// </summary>
    private ITableItemRefYarnFeeding GetYarnCarrierTableItem(Key16 key)
    {
        ITableItemRefYarnFeeding yarnCarrierTableItem = currentTableYarnFeeding.First(x => x.YarnCarrierKey.Key == key.Key);

        AddYarnCarrierTableItemsToList(key);

        return yarnCarrierTableItem;
    }

    /// <summary>
    /// Refills yarnCarrierTableItemsList with the feeding entries for one carrier key. Matching
    /// entries are moved to the front, and the list keeps at most span + 1 matching entries, where span is
    /// the distance between the numeric keys of the first and the last match.
    /// </summary>
    private void AddYarnCarrierTableItemsToList(Key16 key)
    {
        // Cleared first so that the list holds only this carrier's entries.
        yarnCarrierTableItemsList.Clear();

        ITableItemRefYarnFeeding firstYarnCarrierTableItem = currentTableYarnFeeding.First(x => x.YarnCarrierKey.Key == key.Key);
        ITableItemRefYarnFeeding lastYarnCarrierTableItem = currentTableYarnFeeding.Last(x => x.YarnCarrierKey.Key == key.Key);

        // Sorting descending by the match flag puts matching entries (true) before the rest. The
        // sort is stable, so matches keep their table order.
        IOrderedEnumerable<ITableItemRefYarnFeeding> yarnCarrierTableItems = currentTableYarnFeeding
            .OrderByDescending(x => x.YarnCarrierKey.Key == key.Key);

        // Numeric values of the keys of the first and last matching entries. The key text must
        // parse as an integer, or Convert.ToInt32 throws.
        int fromYarnAssignment = Convert.ToInt32(firstYarnCarrierTableItem.Key.ToString());
        int toYarnAssignment = Convert.ToInt32(lastYarnCarrierTableItem.Key.ToString());

        // Swapped so that fromYarnAssignment is the larger value and the span used below is never
        // negative.
        if (fromYarnAssignment < toYarnAssignment)
        {
            (fromYarnAssignment, toYarnAssignment) = (toYarnAssignment, fromYarnAssignment);
        }

        int counter = 0;

        // The count is limited by the key span, and the loop stops at the first entry of another
        // carrier, so only matching entries are taken.
        foreach (ITableItemRefYarnFeeding item in yarnCarrierTableItems)
        {
            // Example: matches with keys 4, 5 and 9 give a span of 9 − 4 = 5, which allows up to 6
            // entries. The fourth sorted item is not a match, so the loop stops with three.
            if (counter > fromYarnAssignment - toYarnAssignment || item.YarnCarrierKey.Key != key.Key)
            {
                break;
            }

            yarnCarrierTableItemsList.Add(item);
            counter++;
        }
    }

    /// <summary>
    /// Builds the yarn text for one carrier. A single assigned yarn, plus any technic color line,
    /// is kept in a local builder and written straight into the side's yarn column. An assignment
    /// with sub-items instead puts one line per sub-item into infos and leaves the writing to
    /// AddAdditionalDescription. The parameter named left holds BasePosition.Left or
    /// BasePosition.Right.
    /// </summary>
    private void AddYarnCarrierDescription(ITableItemRefYc yc, BasePosition left, Row ycRow)
    {
        StringBuilder ycInfos = new();

        // Falls back to "track-position" when the carrier has no YarnCarrierSintralName; for
        // example, track 3 at LL gives "3-LL".
        string yarnCarrierName = string.IsNullOrEmpty(yc.YarnCarrierSintralName) ? $"{yc.Track}-{yc.BasePosition}" : yc.YarnCarrierSintralName;

        // Add Main YC
        if (yc.AssignedYarnColor.Key != 0)
        {
            // A color key of 0 skips this part, and the assignment must also be found in the
            // project table.
            if (tableYarnToColorAssignment.TryGetValue(yc.AssignedYarnColor, out ITableItemRefYarnToColorAssignment? assignmentItem))
            {
                int counter = 1;

                // Sub-items are the assignment entries that share the main entry's MainIndex and
                // have IsSubItem set.
                List<ITableItemRefYarnToColorAssignment> itemRefYarnToColorAssignments = tableYarnToColorAssignment
                    .Where(colorAssignment => colorAssignment.MainIndex == assignmentItem.MainIndex && colorAssignment.IsSubItem)
                    .ToList();

                // No sub-items: one line for the main yarn, kept in ycInfos and not added to
                // infos.
                if (itemRefYarnToColorAssignments.Count == 0)
                {
                    // Layout is "name, node | 2x unit quality f24 | description | composition |
                    // producer", with "-" for each empty text and a blank line at the end. Here
                    // ThreadCount 2 and ThreadsInYarn 24 give "2x" and "f24". A yarn key of 0 adds
                    // nothing.
                    if (assignmentItem.YarnKey.Key != 0)
                    {
                        // YC Name
                        ycInfos.Append($"{yarnCarrierName}, {yc.MainNode.Description}");

                       // Yarn
                        ITableItemRefYarn yarn = tableYarn[assignmentItem.YarnKey];

                        // Specification
                        ycInfos.Append($" | {assignmentItem.ThreadCount}x {yarn.QualityUnit} {yarn.Quality} f{yarn.ThreadsInYarn}");

                        // Description
                        ycInfos.Append(string.IsNullOrEmpty(yarn.Description)
                            ? " | -"
                            : $" | {yarn.Description}" + " ");

                        // Composition
                        ycInfos.Append(string.IsNullOrEmpty(yarn.Composition)
                            ? " | -"
                            : $" | {yarn.Composition}" + " ");

                        // Producer
                        ycInfos.Append(string.IsNullOrEmpty(yarn.Producer)
                            ? " | -\n\n"
                            : $" | {yarn.Producer}\n\n");
                    }
                }
                else
                {
                    // One infos line per sub-item that has a yarn, labelled G1, G2 and so on by
                    // its position in the sub-item list.
                    foreach (ITableItemRefYarnToColorAssignment colorAssignment in itemRefYarnToColorAssignments)
                    {
                        if (colorAssignment.YarnKey.Key != 0)
                        {
                            // YC Name
                            ycInfos.Append($"{yarnCarrierName}, {yc.MainNode.Description}");
                            ycInfos.Append($" | G{counter}");

                            // Yarn
                            ITableItemRefYarn yarn = tableYarn[colorAssignment.YarnKey];

                            // Specification
                            ycInfos.Append($" | {colorAssignment.ThreadCount}x {yarn.QualityUnit} {yarn.Quality} f{yarn.ThreadsInYarn}");

                            // Description
                            ycInfos.Append(string.IsNullOrEmpty(yarn.Description) ? " | -" : $" | {yarn.Description}" + " ");

                            // Composition
                            ycInfos.Append(string.IsNullOrEmpty(yarn.Composition) ? " | -" : $" | {yarn.Composition}" + " ");

                            // Producer
                            ycInfos.Append(string.IsNullOrEmpty(yarn.Producer) ? " | -\n\n" : $" | {yarn.Producer} \n\n");

                            // Each finished line goes into infos, and the builder is reset for the
                            // next one.
                            infos.Add(ycInfos.ToString());
                            ycInfos.Clear();
                        }

                        // The counter advances for every sub-item, including those with yarn key
                        // 0, so labels keep their list position. Example: sub-items with yarn keys
                        // 5, 0 and 8 produce G1 and G3, and infos holds two lines.
                        counter++;
                    }
                }
            }
        }

        // Add Technic Color YC
        ITableItemRefTechnicColor? itemRefTechnicColor = yc.TableTechnicColor.FirstOrDefault(item =>
            item.AssignedYarnCarrierKey.Key == yc.Key.Key);

        // When a technic color is assigned to this carrier, a "1x" entry with the translated color
        // description is appended after any single-yarn text.
        if (itemRefTechnicColor != null)
        {
            // YC Name
            ycInfos.Append($"{yarnCarrierName}, {yc.MainNode.Description}");
            ycInfos.Append(
                $" | 1x | {TranslationManager.GetTextByGID(tableColor[itemRefTechnicColor.Key].Description)}");
        }

        // The builder is written here, into column B of the side given by left, only when there
        // are no sub-item lines; otherwise AddAdditionalDescription writes the lines in infos.
        if (infos.Count == 0)
        {
            if (left == BasePosition.Left)
            {
                ycRow.Cells[COLUMN_INDEX_L_B].AddParagraph(ycInfos.ToString());
            }
            else
            {
                ycRow.Cells[COLUMN_INDEX_R_B].AddParagraph(ycInfos.ToString());
            }
        }
    }

    /// <summary>
    /// Writes the feeding text of one carrier into the side's feed column and places any sub-item
    /// lines from infos into the yarn column. It walks yarnCarrierTableItemsList from last to
    /// first, adding one feeding block per entry, and clears infos before returning on every path.
    /// </summary>
    private void AddAdditionalDescription(ITableItemRefYarnFeeding yarnFeedingItem, ITableItemRefYc yc, BasePosition left, Row ycRow)
    {
        // Maps a feeding direction to arrow text; any other value gives an empty string.
        string ConvertFeeding(YarnFeedingDirection direction) =>
        direction switch
        {
            YarnFeedingDirection.FromLeft => $"{"<"}",
            YarnFeedingDirection.FromRight => $"{">"}",
            YarnFeedingDirection.FromTopLeft => $"{"<V"}",
            YarnFeedingDirection.FromTopRight => $"{"V>"}",
            _ => string.Empty,
        };

        StringBuilder stringBuilder = new();

        // Without a feeding entry nothing is written, and the sub-item lines collected in infos
        // are cleared unused.
        if (yarnFeedingItem == null)
        {
            infos.Clear();
            return;
        }

        // The list is not empty whenever GetYarnCarrierTableItem found the entry passed in,
        // because it always keeps at least the first match.
        if (yarnCarrierTableItemsList.Count > 0)
        {
            int counter = 1;

            // The comparison keys start at the carrier's own key. Later, tmpKey and tmpKey1 hold
            // the color and yarn keys of the entry handled in the previous pass.
            Key16 backwardsFindKey = yc.Key;
            Key16 backwardsFindTmpKey = yc.Key;
            Key16 tmpKey = yc.Key;
            Key16 tmpKey1 = yc.Key;

            // Runs from the last entry to the first. Each entry is compared with the entry before
            // it in the list, and the first entry is compared with the carrier key and the
            // carrier's assigned color.
            for (int i = yarnCarrierTableItemsList.Count - 1; i >= 0; i--)
            {
                if ((i - 1) >= 0)
                {
                    backwardsFindKey = yarnCarrierTableItemsList[i - 1].YarnColorKey;
                    backwardsFindTmpKey = yarnCarrierTableItemsList[i - 1].YarnKey;
                }
                else
                {
                    backwardsFindKey = yc.Key;
                    backwardsFindTmpKey = yc.AssignedYarnColor;
                }
                // Reuses the parameter. After the loop it refers to the first list entry, whose
                // Direction decides what the feed column receives.
                yarnFeedingItem = yarnCarrierTableItemsList[i];

                // All keys are compared as integers parsed from their text, with the same parse
                // requirement as in AddYarnCarrierTableItemsToList.
                int currentFindKey = Convert.ToInt32(backwardsFindKey.ToString());
                int currentYarnColorKey = Convert.ToInt32(yarnFeedingItem.YarnColorKey.ToString());
                int currentFindTmpKey = Convert.ToInt32(backwardsFindTmpKey.ToString());
                int currentYarnKey = Convert.ToInt32(yarnFeedingItem.YarnKey.ToString());
                int tmpKeyInt = Convert.ToInt32(tmpKey.ToString());
                int tmpKey1Int = Convert.ToInt32(tmpKey1.ToString());

                // An entry matches when its color and yarn keys equal those of the previous list
                // entry, or those of the entry handled in the previous pass. Both branches write
                // the same fields; the only difference is that a matching entry omits the G label
                // when the carrier has a technic color.
                if ((currentYarnColorKey == currentFindKey && currentYarnKey == currentFindTmpKey) || (currentYarnColorKey == tmpKeyInt && currentYarnKey == tmpKey1Int))
                {
                    string yarnCarrierName = string.IsNullOrEmpty(yc.YarnCarrierSintralName) ? $"{yc.Track}-{yc.BasePosition}" : yc.YarnCarrierSintralName;

                    // YC Name
                    stringBuilder.Append($"{yarnCarrierName}, {yc.MainNode.Description}");

                    ITableItemRefTechnicColor? itemRefTechnicColor = yc.TableTechnicColor.FirstOrDefault(item =>
                        item.AssignedYarnCarrierKey.Key == yc.Key.Key);

                    // The G label appears only when sub-item lines exist for this carrier.
                    if (itemRefTechnicColor == null && infos.Count > 0)
                    {
                        // Assignment 
                        stringBuilder.Append($" | G{counter}");
                    }

                    // Bewegungsrichtung
                    stringBuilder.Append($" | {ConvertFeeding(yarnFeedingItem.Direction)}");

                    // Erste Fußöse
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.FeedWheelFirstName) ? "" :
                    $" | FOU: {yarnFeedingItem.FeedWheelFirstName}");

                    // FKE Nummer
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.FKENumber) ? "" :
                    $" | FKE: {yarnFeedingItem.FKENumber}");

                    // Solange es nur den Fußösenwert gibt, wird der Separator nicht gesetzt.
                    if (!string.IsNullOrEmpty(yarnFeedingItem.FeedWheelFirstName) && string.IsNullOrEmpty(yarnFeedingItem.FKENumber) && !string.IsNullOrEmpty(yarnFeedingItem.FKEBrake))
                    {
                        // Example: first feed wheel "A", no FKE number and brake "3" give " | FOU:
                        // A | , FBR: 3".
                        stringBuilder.Append(" | ");
                    }

                    // FKE Bremse
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.FKEBrake) ? "" :
                    $" , FBR: {yarnFeedingItem.FKEBrake}");

                    // When the FKE back strength is the only FKE value, a bar opens its own field
                    // first, giving for example " | , FBS: 2".
                    if (string.IsNullOrEmpty(yarnFeedingItem.FeedWheelFirstName) && string.IsNullOrEmpty(yarnFeedingItem.FKENumber) && string.IsNullOrEmpty(yarnFeedingItem.FKEBrake) && yarnFeedingItem.FKEBackStrength.HasValue)
                    {
                        stringBuilder.Append(" | ");
                    }

                    // FKE Rückzugswert
                    stringBuilder.Append(!yarnFeedingItem.FKEBackStrength.HasValue ? "" : $" , FBS: {yarnFeedingItem.FKEBackStrength}");

                    // Zweite Fußöse
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.FeedWheelSecondName) ? "" :
                    $" | FOU: {yarnFeedingItem.FeedWheelSecondName}");

                    // Bremsenwert
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.BrakeValue) ? "" : $" | BRV: {yarnFeedingItem.BrakeValue}");

                    // Rückzugsweg
                    stringBuilder.Append(!yarnFeedingItem.BrakeBackWay.HasValue ? "" : $" | BRW: {yarnFeedingItem.BrakeBackWay}");

                    // Same for the brake back strength when no back way is set, for example " | ,
                    // BRS: 4". Each block ends with a blank line, so blocks stack as separate
                    // lines in the cell.
                    if (!yarnFeedingItem.BrakeBackWay.HasValue && yarnFeedingItem.BrakeBackStrength.HasValue)
                    {
                        stringBuilder.Append(" | ");
                    }

                    // Rückzugswert
                    stringBuilder.Append(!yarnFeedingItem.BrakeBackStrength.HasValue ? "" : $" , BRS: {yarnFeedingItem.BrakeBackStrength}");

                    // Program
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.ByPass) ? "" : $" | BYP: {yarnFeedingItem.ByPass}");

                    // Comment
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.Comment) ? "\n\n" : $" | COM: {yarnFeedingItem.Comment}" + "\n\n");
                }
                else
                {
                    // Non-matching entry: same block layout, with the G label shown whenever infos
                    // has lines, whatever the technic color.
                    string yarnCarrierName = string.IsNullOrEmpty(yc.YarnCarrierSintralName) ? $"{yc.Track}-{yc.BasePosition}" : yc.YarnCarrierSintralName;

                    // YC Name
                    stringBuilder.Append($"{yarnCarrierName}, {yc.MainNode.Description}");

                    if (infos.Count > 0)
                    {
                        // Assignment 
                        stringBuilder.Append($" | G{counter}");
                    }

                    // Bewegungsrichtung
                    stringBuilder.Append($" | {ConvertFeeding(yarnFeedingItem.Direction)}");

                    // Erste Fußöse
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.FeedWheelFirstName) ? "" :
                    $" | FOU: {yarnFeedingItem.FeedWheelFirstName}");

                    // FKE Nummer
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.FKENumber) ? "" :
                    $" | FKE: {yarnFeedingItem.FKENumber}");

                    // Solange es nur den Fußösenwert gibt, wird der Separator nicht gesetzt.
                    if (!string.IsNullOrEmpty(yarnFeedingItem.FeedWheelFirstName) && string.IsNullOrEmpty(yarnFeedingItem.FKENumber) && !string.IsNullOrEmpty(yarnFeedingItem.FKEBrake))
                    {
                        stringBuilder.Append(" | ");
                    }

                    // FKE Bremse
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.FKEBrake) ? "" :
                    $" , FBR: {yarnFeedingItem.FKEBrake}");

                    // Same separator rule for a lone FKE back strength as in the matching branch.
                    if (string.IsNullOrEmpty(yarnFeedingItem.FeedWheelFirstName) && string.IsNullOrEmpty(yarnFeedingItem.FKENumber) && string.IsNullOrEmpty(yarnFeedingItem.FKEBrake) && yarnFeedingItem.FKEBackStrength.HasValue)
                    {
                        stringBuilder.Append(" | ");
                    }

                    // FKE Rückzugswert
                    stringBuilder.Append(!yarnFeedingItem.FKEBackStrength.HasValue ? "" : $" , FBS: {yarnFeedingItem.FKEBackStrength}");

                    // Zweite Fußöse
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.FeedWheelSecondName) ? "" :
                    $" | FOU: {yarnFeedingItem.FeedWheelSecondName}");

                    // Bremsenwert
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.BrakeValue) ? "" : $" | BRV: {yarnFeedingItem.BrakeValue}");

                    // Rückzugsweg
                    stringBuilder.Append(!yarnFeedingItem.BrakeBackWay.HasValue ? "" : $" | BRW: {yarnFeedingItem.BrakeBackWay}");

                    if (!yarnFeedingItem.BrakeBackWay.HasValue && yarnFeedingItem.BrakeBackStrength.HasValue)
                    {
                        stringBuilder.Append(" | ");
                    }

                    // Rückzugswert
                    stringBuilder.Append(!yarnFeedingItem.BrakeBackStrength.HasValue ? "" : $" , BRS: {yarnFeedingItem.BrakeBackStrength}");

                    // Program
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.ByPass) ? "" : $" | BYP: {yarnFeedingItem.ByPass}");

                    // Comment
                    stringBuilder.Append(string.IsNullOrEmpty(yarnFeedingItem.Comment) ? "\n\n" : $" | COM: {yarnFeedingItem.Comment}" + "\n\n");
                }

                // Remembers this entry's keys for the next pass, which handles the entry before it
                // in the list.
                tmpKey = yarnFeedingItem.YarnColorKey;
                tmpKey1 = yarnFeedingItem.YarnKey;

                // One infos line goes to the yarn column each time the yarn key differs from the
                // compared key, or when infos has as many lines as the list has entries.
                if (currentYarnKey != currentFindTmpKey || infos.Count == yarnCarrierTableItemsList.Count)
                {
                    if (infos.Count != 0)
                    {
                        if ((counter - 1) >= 0)
                        {
                            // Clamp: once counter passes the number of lines, the last line is
                            // written again. Example: with 2 lines and counter 3, counter becomes
                            // 2 and infos[1] is used.
                            if ((counter - 1) > infos.Count - 1)
                            {
                                counter = infos.Count;
                            }

                            // The side chosen by the caller decides whether the line goes to the
                            // left or the right yarn column.
                            if (left == BasePosition.Left)
                            {
                                ycRow.Cells[COLUMN_INDEX_L_B].AddParagraph(infos[counter - 1]);
                            }
                            else
                            {
                                ycRow.Cells[COLUMN_INDEX_R_B].AddParagraph(infos[counter - 1]);
                            }
                        }
                        else
                        {
                            if (left == BasePosition.Left)
                            {
                                ycRow.Cells[COLUMN_INDEX_L_B].AddParagraph(infos[counter]);
                            }
                            else
                            {
                                ycRow.Cells[COLUMN_INDEX_R_B].AddParagraph(infos[counter]);
                            }
                        }
                    }
                    // The counter advances only when a line was due, so it tracks which infos line
                    // comes next.
                    counter++;
                }
            }
        }

        // The feed column receives all built blocks when the first list entry's direction is not
        // the default. Otherwise it receives a placeholder: "v" for autarkic carriers, ">" on the
        // left side and "<" on the right.
        if (left == BasePosition.Left)
        {
            // default(YarnFeedingDirection) is the enum's zero value.
            if (yarnFeedingItem.Direction != default(YarnFeedingDirection))
            {
                ycRow.Cells[COLUMN_INDEX_L_A].AddParagraph(stringBuilder.ToString()); // Add Left YC Feeding
            }
            else if (yc.YarnCarrierType == YcType.Autarkic)
            {
                ycRow.Cells[COLUMN_INDEX_L_A].AddParagraph("v");
            }
            else
            {
                ycRow.Cells[COLUMN_INDEX_L_A].AddParagraph(">");
            }

        }
        else
        {
            if (yarnFeedingItem.Direction != default(YarnFeedingDirection))
            {
                ycRow.Cells[COLUMN_INDEX_R_A].AddParagraph(stringBuilder.ToString()); // Add Right YC feeding
            }
            else if (yc.YarnCarrierType == YcType.Autarkic)
            {
                ycRow.Cells[COLUMN_INDEX_R_A].AddParagraph("v");
            }
            else
            {
                ycRow.Cells[COLUMN_INDEX_R_A].AddParagraph("<");
            }
        }
        // Cleared so that the next carrier starts with no sub-item lines.
        infos.Clear();
    }

    /// <summary>
    /// Adds a cover section to the given document, with a logo image read from a path relative to
    /// the working directory, a caption and a rendering date. It works on a local section, not on
    /// the report's section field.
    /// </summary>
    public void DefineCover(Document document)
    {
        Section section = document.AddSection();
        section.AddParagraph().Format.SpaceAfter = "3cm";

        Image image = section.AddImage(ImageSource.FromFile(@"../../images/Logo landscape.png"));
        // The width is fixed at 10 cm, and the height follows from the image.
        image.Width = "10cm";

        // Create paragraph with text and vertical spacing;
        Paragraph paragraph = section.AddParagraph("A sample document that demonstrates the\ncapabilities of MigraDoc");
        // Font size 16 points, the value of WIDTH_OF_BLOCK_D.
        paragraph.Format.Font.Size = WIDTH_OF_BLOCK_D;
        paragraph.Format.Font.Color = Colors.DarkRed;
        paragraph.Format.SpaceBefore = "8cm";
        paragraph.Format.SpaceAfter = "3cm";

        // Create paragraph with rendering date;
        paragraph = section.AddParagraph("Rendering date: ");
        // The date field is filled in at render time.
        paragraph.AddDateField();
    }

    /// <summary>
    /// Appends a heading to the last section after a page break, then three TOC lines that link to
    /// the bookmarks Paragraphs, Tables and Charts. DefineParagraphs, DefineTables and DefineCharts
    /// set those bookmarks, and the page numbers resolve only if those methods ran on the same
    /// document.
    /// </summary>
    public static void DefineTableOfContents(Document document)
    {
        Section section = document.LastSection;
        section.AddPageBreak();

        Paragraph paragraph = section.AddParagraph("Table of Contents");
        paragraph.Format.Font.Size = 14;
        paragraph.Format.Font.Bold = true;
        paragraph.Format.SpaceAfter = 24;
        // Level 1 outline, so the heading appears at the top level of the document outline.
        paragraph.Format.OutlineLevel = OutlineLevel.Level1;

        paragraph = section.AddParagraph();
        paragraph.Style = "TOC";
        Hyperlink hyperlink = paragraph.AddHyperlink("Paragraphs");
        // The tab separates the entry title from its page number inside the hyperlink.
        hyperlink.AddText("Paragraphs\t");
        hyperlink.AddPageRefField("Paragraphs");

        paragraph = section.AddParagraph();
        paragraph.Style = "TOC";
        hyperlink = paragraph.AddHyperlink("Tables");
        hyperlink.AddText("Tables\t");
        hyperlink.AddPageRefField("Tables");

        paragraph = section.AddParagraph();
        paragraph.Style = "TOC";
        hyperlink = paragraph.AddHyperlink("Charts");
        hyperlink.AddText("Charts\t");
        hyperlink.AddPageRefField("Charts");
    }

    /// <summary>
    /// Adds a section with separate odd and even page headers and footers and page numbering from
    /// 1. The footer holds the page number after a tab, matching the center stop CreateDocument
    /// adds to the Footer style.
    /// </summary>
    static void DefineContentSection(Document document)
    {
        Section section = document.AddSection();
        section.PageSetup.OddAndEvenPagesHeaderFooter = true;
        section.PageSetup.StartingNumber = 1;

        // With odd and even pages set apart, the primary header and footer serve odd pages.
        section.Headers.Primary.AddParagraph("\tOdd Page Header");
        section.Headers.EvenPage.AddParagraph("Even Page Header");

        Paragraph paragraph = new();
        paragraph.AddTab();
        paragraph.AddPageField();

        // Add paragraph to footer for odd pages.
        section.Footers.Primary.Add(paragraph);

        // Add clone of paragraph to footer for odd pages. Cloning is necessary because an object must
        // not belong to more than one other object. If you forget cloning an exception is thrown.
        section.Footers.EvenPage.Add(paragraph.Clone());
    }

    /// <summary>
    /// Adds a Heading1 that carries the Paragraphs bookmark, then the alignment, indent, formatted
    /// text and border samples, in that order, to the last section.
    /// </summary>
    public static void DefineParagraphs(Document document)
    {
        document.LastSection.AddParagraph("Paragraph Layout Overview", "Heading1").AddBookmark("Paragraphs");
        DemonstrateAlignment(document);
        DemonstrateIndent(document);
        DemonstrateFormattedText(document);
        DemonstrateBordersAndShading(document);
    }

    /// <summary>
    /// Four Heading3 samples, each followed by a paragraph set to one alignment.
    /// </summary>
    private static void DemonstrateAlignment(Document document)
    {
        document.LastSection.AddParagraph("Alignment", "Heading2");

        document.LastSection.AddParagraph("Left Aligned", "Heading3");
        Paragraph paragraph = document.LastSection.AddParagraph();
        paragraph.Format.Alignment = ParagraphAlignment.Left;
        paragraph.AddText("Text");

        document.LastSection.AddParagraph("Right Aligned", "Heading3");
        Paragraph paragraph2 = document.LastSection.AddParagraph();
        paragraph2.Format.Alignment = ParagraphAlignment.Right;
        paragraph2.AddText("Text");

        document.LastSection.AddParagraph("Centered", "Heading3");
        Paragraph paragraph3 = document.LastSection.AddParagraph();
        paragraph3.Format.Alignment = ParagraphAlignment.Center;
        paragraph3.AddText("Text");

        document.LastSection.AddParagraph("Justified", "Heading3");
        Paragraph paragraph4 = document.LastSection.AddParagraph();
        paragraph4.Format.Alignment = ParagraphAlignment.Justify;
        paragraph4.AddText("MediumText");
    }

    /// <summary>
    /// Indent samples, with units given as strings in cm, inches and mm.
    /// </summary>
    private static void DemonstrateIndent(Document document)
    {
        document.LastSection.AddParagraph("Indent", "Heading2");

        document.LastSection.AddParagraph("Left Indent", "Heading3");
        Paragraph paragraph = document.LastSection.AddParagraph();
        paragraph.Format.LeftIndent = "2cm";
        paragraph.AddText("Text");

        document.LastSection.AddParagraph("Right Indent", "Heading3");
        Paragraph paragraph2 = document.LastSection.AddParagraph();
        paragraph2.Format.RightIndent = "1in";
        paragraph2.AddText("Text");

        document.LastSection.AddParagraph("First Line Indent", "Heading3");
        Paragraph paragraph3 = document.LastSection.AddParagraph();
        paragraph3.Format.FirstLineIndent = "12mm";
        paragraph3.AddText("Text");

        document.LastSection.AddParagraph("First Line Negative Indent", "Heading3");
        Paragraph paragraph4 = document.LastSection.AddParagraph();
        // A negative first-line indent equal to the left indent makes a hanging paragraph whose
        // first line starts at the margin.
        paragraph4.Format.LeftIndent = "1.5cm";
        paragraph4.Format.FirstLineIndent = "-1.5cm";
        paragraph4.AddText("Text");
    }

    /// <summary>
    /// One paragraph that mixes plain and formatted text runs, split into three lines by line
    /// breaks.
    /// </summary>
    private static void DemonstrateFormattedText(Document document)
    {
        document.LastSection.AddParagraph("Formatted Text", "Heading2");
        Paragraph paragraph = document.LastSection.AddParagraph();
        paragraph.AddText("Text can be formatted ");
        paragraph.AddFormattedText("bold", TextFormat.Bold);
        paragraph.AddText(", ");
        paragraph.AddFormattedText("italic", TextFormat.Italic);
        paragraph.AddText(", or ");
        paragraph.AddFormattedText("bold & italic", TextFormat.Bold | TextFormat.Italic);
        paragraph.AddText(".");
        paragraph.AddLineBreak();
        paragraph.AddText("You can set the ");
        // AddFormattedText returns the run, so its size, color or script setting applies only to
        // that text.
        paragraph.AddFormattedText("size ").Size = 15;
        paragraph.AddText("the ");
        paragraph.AddFormattedText("color ").Color = Colors.Firebrick;
        paragraph.AddText("the ");
        paragraph.AddFormattedText("font", new Font("Verdana"));
        paragraph.AddText(".");
        paragraph.AddLineBreak();
        paragraph.AddText("You can set the ");
        paragraph.AddFormattedText("subscript").Subscript = true;
        paragraph.AddText(" or ");
        paragraph.AddFormattedText("superscript").Superscript = true;
        paragraph.AddText(".");
    }

    /// <summary>
    /// Starts on a new page; the last sample uses the TextBox style that CreateDocument creates.
    /// </summary>
    private static void DemonstrateBordersAndShading(Document document)
    {
        document.LastSection.AddPageBreak();
        document.LastSection.AddParagraph("Borders and Shading", "Heading2");

        document.LastSection.AddParagraph("Border around Paragraph", "Heading3");
        Paragraph paragraph = document.LastSection.AddParagraph();
        paragraph.Format.Borders.Width = 2.5;
        paragraph.Format.Borders.Color = Colors.Navy;
        paragraph.Format.Borders.Distance = 3;
        paragraph.AddText("MediumText");

        document.LastSection.AddParagraph("Shading", "Heading3");
        Paragraph paragraph2 = document.LastSection.AddParagraph();
        paragraph2.Format.Shading.Color = Colors.LightCoral;
        paragraph2.AddText("Text");

        document.LastSection.AddParagraph("Borders & Shading", "Heading3");
        Paragraph paragraph3 = document.LastSection.AddParagraph();
        paragraph3.Style = "TextBox";
        paragraph3.AddText("MediumText");
    }

    /// <summary>
    /// Adds a Heading1 with the Tables bookmark, then the simple table and the cell merge samples.
    /// </summary>
    public static void DefineTables(Document document)
    {
        document.LastSection.AddParagraph("Table Overview", "Heading1").AddBookmark("Tables");
        DemonstrateSimpleTable(document);
        DemonstrateCellMerge(document);
    }

    public static void DemonstrateSimpleTable(Document document)
    {
        document.LastSection.AddParagraph("Simple Tables", "Heading2");
        // The table is built detached and added to the last section at the end.
        Table table = new();
        table.Borders.Width = 0.75;
        table.AddColumn(Unit.FromCentimeter(2)).Format.Alignment = ParagraphAlignment.Center;
        table.AddColumn(Unit.FromCentimeter(5));

        Row row = table.AddRow();
        row.Shading.Color = Colors.PaleGoldenrod;
        row.Cells[0].AddParagraph("Itemus");
        row.Cells[1].AddParagraph("Descriptum");

        Row row2 = table.AddRow();
        row2.Cells[0].AddParagraph("1");
        row2.Cells[1].AddParagraph("ShortText");

        Row row3 = table.AddRow();
        row3.Cells[0].AddParagraph("2");
        row3.Cells[1].AddParagraph("Text");

        // A 1.5-point box border around 2 columns and 3 rows starting at cell (0, 0), which is the
        // whole table.
        table.SetEdge(0, 0, 2, 3, Edge.Box, BorderStyle.Single, 1.5, Colors.Black);
        document.LastSection.Add(table);
    }

    /// <summary>
    /// A three-column table showing a horizontal merge and a vertical merge.
    /// </summary>
    public static void DemonstrateCellMerge(Document document)
    {
        document.LastSection.AddParagraph("Cell Merge", "Heading2");

        Table table = document.LastSection.AddTable();
        table.Borders.Visible = true;
        table.TopPadding = 5;
        table.BottomPadding = 5;

        table.AddColumn().Format.Alignment = ParagraphAlignment.Left;
        table.AddColumn().Format.Alignment = ParagraphAlignment.Center;
        table.AddColumn().Format.Alignment = ParagraphAlignment.Right;
        table.Rows.Height = 35;

        Row row = table.AddRow();
        row.Cells[0].AddParagraph("Merge Right");
        // Cell 0 also covers cell 1 of the first row.
        row.Cells[0].MergeRight = 1;

        Row row2 = table.AddRow();
        row2.VerticalAlignment = VerticalAlignment.Bottom;
        // Cell 0 extends into the next row, which is why a third row is added below.
        row2.Cells[0].MergeDown = 1;
        row2.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
        row2.Cells[0].AddParagraph("Merge Down");

        table.AddRow();
    }

    /// <summary>
    /// Adds a Heading1 with the Charts bookmark and a 16 × 12 cm chart to the last section. The
    /// chart combines a column series that shows data labels with a line series over the same
    /// x-axis labels.
    /// </summary>
    public static void DefineCharts(Document document)
    {
        document.LastSection.AddParagraph("Chart Overview", "Heading1").AddBookmark("Charts");

        document.LastSection.AddParagraph("Sample Chart", "Heading2");

        Chart chart = new()
        {
            Left = 0,
            Width = Unit.FromCentimeter(16),
            Height = Unit.FromCentimeter(12)
        };

        // Each series sets its own chart type, so columns and a line share one plot area.
        Series series = chart.SeriesCollection.AddSeries();
        series.ChartType = ChartType.Column2D;
        series.Add(new double[] { 1, 17, 45, 5, 3, 20, 11, 23, 8, 19 });
        series.HasDataLabel = true;

        series = chart.SeriesCollection.AddSeries();
        series.ChartType = ChartType.Line;
        series.Add(new double[] { 41, 7, 5, 45, 13, 10, 21, 13, 18, 9 });

        chart.XValues.AddXSeries().Add(new[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N" });

        // Tick marks outside on both axes, with major gridlines on the y axis only.
        chart.XAxis.MajorTickMark = TickMarkType.Outside;
        chart.XAxis.Title.Caption = "X-Axis";

        chart.YAxis.MajorTickMark = TickMarkType.Outside;
        chart.YAxis.HasMajorGridlines = true;

        chart.PlotArea.LineFormat.Color = Colors.DarkGray;
        chart.PlotArea.LineFormat.Width = 1;

        document.LastSection.Add(chart);
    }

    #endregion

    #endregion
}
