/*
 * Rebuilds a line-based, key=value shape file as one shape inside a temporary pattern project and
 * hands back that project's shape collection. ImportM1ShpShape drives the import: CreateShape
 * makes one pass that cleans every line, reads the header, creates the empty shape and records
 * line-index ranges of element headers, [Kante] edges and free mark blocks in instance fields.
 * CreateShapeElements then replays those ranges through ReadLineData, ReadAttributeData and
 * ReadLineDependendShapeMarkData, and CreateFreeShapeMarks adds the free marks, so CreateShape
 * must run first. GetUnionKeyOrId translates module ids found in the file, and
 * GetStitchDensityValues reads only the header's density values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Phx.Components.Business;
using Phx.Components.Business.Importers;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business.Importers;

/// <summary>
/// Imports an .SHP file of type Muster1 into a shape
/// </summary>
internal class ImportSHP : IImportSHP
{
    /// <summary>
    /// Set by CreateShape from the temporary pattern project it creates. Every later step reaches
    /// the fabric piece table, the stitch density table, the grading defaults and the module
    /// collection through it.
    /// </summary>
    protected IShapeCollectionViewModel          shapeCollectionViewModel;
    /// <summary>
    /// The first single shape of the first fabric piece, picked by CreateShape. Elements, lines and
    /// marks are all added to it, and its ShapeInputType decides which coordinates ReadLineData
    /// writes for each edge.
    /// </summary>
    protected ISingleShapeDataViewModel          singleShapeViewModel;
    /// <summary>
    /// The first fabric piece of the new collection. It receives the name, description, body
    /// position and stitch density keys, and, through the base element's header, either the
    /// uneven-width flag or DistanceLeftRight.
    /// </summary>
    protected ITableItemFabricPieceViewModel     fabricPieceViewModel;

    /// <summary>
    /// The file's lines, rewritten in place as they are cleaned: CreateShape stores each line after
    /// the ASCII round trip, or an empty string if the line held a non-ASCII character. All later
    /// readers index into this array with the ranges CreateShape recorded, so they see only cleaned
    /// lines. GetStitchDensityValues replaces the whole array with a fresh read of its own file.
    /// </summary>
    private string[]          lines;

    /// <summary>
    /// Resolved once per instance. Its FabricPieceBusiness, ShapeLineBusiness, ShapeMarkBusiness,
    /// ShapeSizeBusiness and SingleShapeBusiness carry out every change this importer makes to the
    /// shape.
    /// </summary>
    private readonly IShapingLineShape        shapingBusiness         = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
    /// <summary>
    /// One entry per element found by CreateShape, read in file order by CreateShapeElements.
    /// Nothing in this class clears it; the same holds for leftShapeMarks and rightShapeMarks.
    /// </summary>
    private readonly List<ElementArrayRanges> elementArrayRangeList   = [];

    /// <summary>
    /// With exception fallbacks, GetBytes throws EncoderFallbackException for any character outside
    /// ASCII, and the reading loops catch it to blank the whole line. For example, a header line
    /// holding an accented letter becomes empty and its key is never read.
    /// </summary>
    private readonly Encoding      enc     = Encoding.GetEncoding(name : "us-ascii",      new EncoderExceptionFallback(), new DecoderExceptionFallback());
    /// <summary>
    /// A fixed culture keeps number parsing the same on every machine: '.' is the decimal point and
    /// ',' a group separator, so with the style below "12.5" reads as 12.5 while "1,5" reads as 15.
    /// </summary>
    private readonly CultureInfo   culture = CultureInfo.CreateSpecificCulture(name : "en-GB");
    /// <summary>
    /// Set to true while CreateShape reads SchnittArt 0, 1, 2 or 4 and never reset. It picks the
    /// IShapeCollectionKw collection in CreateShape and the kwStructureGuidDictionary table in
    /// GetUnionKeyOrId.
    /// </summary>
    private bool               isShapeKw;

    /// <summary>
    /// Inclusive line ranges of [Punkt] blocks in a [PunkteLinks] section, each starting on the
    /// line after its [Punkt] tag and ending on the line before the next tag. CreateFreeShapeMarks
    /// turns each into one free mark.
    /// </summary>
    private readonly List<Range<long>>                         leftShapeMarks       = [];
    /// <summary>
    /// The same ranges for [PunkteRechts]; CreateFreeShapeMarks reads them only when the base
    /// element is not mirrored.
    /// </summary>
    private readonly List<Range<long>>                         rightShapeMarks      = [];
    /// <summary>
    /// Accepts surrounding spaces, a leading or trailing sign, a decimal point, group separators
    /// and a currency symbol, so " -3.5" and "3.5-" both read as -3.5. Used for every value this
    /// class parses as Double; the integer keys use Int32.TryParse without it.
    /// </summary>
    private const    NumberStyles                              style                = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol;

    /// <summary>
    /// Maps a file module id to a replacement id. GetGuidDictionary fills it from the embedded
    /// resource, and GetUnionKeyOrId consults it only when the static tables for the shape's kind
    /// have no entry. The Boolean of each entry is set to false when read.
    /// </summary>
    private        Dictionary<Guid, (Guid, Boolean)> guidDictionary;

    /// <summary>
    /// Returns true with the imported collection, or false when no edge reached the base element;
    /// in that case the fabric piece is removed and the collection is still handed out through
    /// shapeData. Errors from File.ReadAllLines, such as a missing file, reach the caller
    /// unchanged.
    /// </summary>
    public Boolean ImportM1ShpShape(out IShapeCollection shapeData, String fileName, ITableItemRefStitchDensity stitchDensity = null)
    {
        // The ranges recorded by CreateShape and read by every later step are indexes into this
        // array.
        this.lines = File.ReadAllLines(fileName);

        // Must run before CreateShapeElements, whose attribute and mark readers translate module
        // ids through the dictionary it fills. Without the resource the dictionary stays empty and
        // only the static tables translate ids.
        this.GetGuidDictionary();

        // Creates the shape collection, fabric piece and single shape that the instance fields
        // point to, and records every range the next steps read; nothing below works without it.
        this.CreateShape(stitchDensity);

        // Get default settings
        IDefaultShapeLineValueData defaultShapeLineValueData = this.fabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValues;
        // Runs before CreateShapeElements because ReadAttributeData compares each imported filling
        // reference with these defaults and writes a value on the line only where the two differ.
        this.LocalizeDefaultShapeLineValueModules(defaultShapeLineValueData);

        // Adds the lines of every recorded element, each [Kante] range becoming one main line with
        // its attributes and at most one line-bound mark; CreateFreeShapeMarks then adds the marks
        // recorded in the [PunkteLinks] and [PunkteRechts] sections.
        this.CreateShapeElements();
        this.CreateFreeShapeMarks();

        // The filter is materialized with ToList so removing elements inside the loop does not
        // alter the sequence being enumerated. A non-base element whose every line has zero width
        // and height in stitches is dropped; one with no lines at all also satisfies All and is
        // dropped as well.
        foreach (IShapeElementDataViewModel el in this.singleShapeViewModel.ShapeElementCollection.Where(el => el.ShapeElementType != ShapeElementType.Base).ToList())
        {
            if (el.TableItemShapeLineCollection.All(sl => (sl.LineSizeYInStitches == 0) && (sl.LineSizeXInStitches == 0)))
            {
                this.shapingBusiness.FabricPieceBusiness.RemoveShapeElement(el);
            }
        }

        // A base element without lines means the file gave no usable edge; the fabric piece is
        // removed and false is returned before the naming and the view model removal below.
        if (this.singleShapeViewModel.BaseShapeElementDataViewModel.ShapeLineKeys.Length == 0)
        {
            this.shapingBusiness.FabricPieceBusiness.RemoveFabricPiece(this.singleShapeViewModel.FabricPieceViewModel);
            shapeData = this.shapeCollectionViewModel.ShapeCollection;
            return false;
        }

        // The file name without folder and extension replaces the Name that CreateShape took from
        // the header; a file named front.shp gives front for both the fabric piece and the shape's
        // metadata.
        this.fabricPieceViewModel.Name = Path.GetFileNameWithoutExtension(fileName);
        this.singleShapeViewModel.ShapeData.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);

        foreach (ISingleShapeDataViewModel s in this.shapeCollectionViewModel.GetAllSingleShapeViewModels())
        {
            String dummy;

            dummy = s.MetaDataViewModel.ThumbnailStream64X64.ToString();
            dummy = s.MetaDataViewModel.ThumbnailStream128X168.ToString();
            dummy = s.MetaDataViewModel.ThumbnailStream32X32.ToString();
        }

        // The collection is taken before its temporary pattern-project view model is removed from
        // the factory, so the caller keeps the data while the view model goes.
        shapeData = this.shapeCollectionViewModel.ShapeCollection;
        ViewModelFactory.ViewModel.Factory.RemoveViewModel(this.shapeCollectionViewModel.PatternProjectDataViewModel);

        return true;
    }

    /// <summary>
    /// Reads only the file's header and scales its needle and row counts to targetStitchDensityTo.
    /// Missing or unreadable values fall back to 30 needles, 30 rows and a reference value of 10.
    /// No shape is built and the instance's recorded ranges are untouched; only this.lines is
    /// replaced.
    /// </summary>
    public void GetStitchDensityValues(String fileName, Double targetStitchDensityTo, out Double needles, out Double rows)
    {
        this.lines = File.ReadAllLines(fileName);
        ShapeInputUnit inputUnit     = ShapeInputUnit.cm;
        Double        inputDensityTo = 10;
        Double        inputNeedles   = 30;
        Double        inputRows      = 30;

        // Lines are cleaned and written back exactly as CreateShape does, but only up to the first
        // section tag, because the loop stops there.
        for (Int64 index = 0; index < this.lines.Length; index++)
        {
            try
            {
                // GetBytes throws for a non-ASCII character and the catch blanks the line;
                // decoding cannot fail afterwards because every byte is ASCII. NUL characters are
                // removed after the round trip, so a line holding only NULs counts as empty.
                Byte[] bytes = this.enc.GetBytes(this.lines[index]);
                String line  = this.enc.GetString(bytes).Replace(oldValue : "\0", newValue : "");
                this.lines[index] = line;

                if (line.Length == 0)
                {
                    continue;
                }

                // Splits on every '=', and only the first two parts are used, so text after a
                // second '=' is dropped. For "MaschenDichteX = 28" the parts are "MaschenDichteX "
                // and " 28", which the one-character trims below turn into the key and "28". A
                // line written as "Key=Value" without spaces loses the last letter of its key and
                // the first of its value.
                String[] valuePair = line.Split(separator: "=".ToCharArray());

                // Remove the trailing character of the key
                String attributeKey = (valuePair.Length > 1) && (valuePair[0].Length > 0) ? valuePair[0].Substring(0, valuePair[0].Length - 1) : valuePair[0];

                // A line that is exactly a section tag such as [Element] ends the header; such a
                // line holds no '=', so attributeKey is the whole line. Unlike CreateShape, this
                // method never reads the first element's header keys.
                if (MainTagTypeDictionary.ContainsKey(attributeKey))
                {
                    break;
                }

                if (valuePair.Length < 2)
                {
                    continue;
                }

                // Remove the leading character of the value
                String attributeValue = valuePair[1].Length > 0 ? valuePair[1].Substring(1, valuePair[1].Length - 1) : valuePair[1];

                switch (attributeKey)
                {
                    case "EingabeDisplayFormat":

                        // A continue inside the switch goes on with the next file line, which here
                        // has the same effect as break. "mm" selects ShapeInputUnit.cm; any value
                        // other than "mm" or "inch" leaves the unit as it was.
                        if (attributeValue == "mm")
                        {
                            inputUnit = ShapeInputUnit.cm;
                            continue;
                        }

                        if (attributeValue == "inch")
                        {
                            inputUnit = ShapeInputUnit.inch;
                        }

                        break;

                    case "MaschenDichteAuf":
                        // A parsed value is divided by ten, while a parse failure gives 10
                        // directly, the same result as reading 100.
                        inputDensityTo = Double.TryParse(attributeValue, style, this.culture, out Double dichteAuf) ? dichteAuf / 10.0 : 10;
                        break;

                    case "MaschenDichteX":
                        inputNeedles = Double.TryParse(attributeValue, style, this.culture, out Double nadeln) ? nadeln : 30;
                        break;

                    case "MaschenDichteY":
                        inputRows = Double.TryParse(attributeValue, style, this.culture, out Double reihen) ? reihen : 30;
                        break;
                }
            }
            catch (EncoderFallbackException)
            {
                // The blanked line stays in this.lines, so the line, even a section tag with a
                // non-ASCII character, is treated as empty from here on.
                this.lines[index] = String.Empty;
            }
        }

        // Converts the reference length to centimetres. For example, inch with
        // MaschenDichteAuf=100 gives 10 * 2.54 = 25.4. The file's "mm" display format is read as
        // ShapeInputUnit.cm above, so that unit divides by ten here.
        Double conversionValue = inputUnit == ShapeInputUnit.cm ? inputDensityTo / 10.0 : inputDensityTo * 2.54;

        // A needle or row count of zero read from the file is replaced by the default 30, so the
        // results below never come out as zero from this source.
        if (inputNeedles.Equals(0))
        {
            inputNeedles = 30;
        }

        if (inputRows.Equals(0))
        {
            inputRows = 30;
        }

        // Reference values below 1 are raised to 1: MaschenDichteAuf=50 with the mm display gives
        // 5 / 10 = 0.5, which is then treated as 1.
        if (conversionValue < 1)
        {
            conversionValue = 1;
        }

        // For MaschenDichteX=28, MaschenDichteAuf=100, mm display and a target of 10 the result is
        // 28 / 1.0 * 10 = 280; with the inch display the same file gives 28 / 25.4 * 10 = 11.0236,
        // rounded to 11.02.
        needles = Math.Round(inputNeedles / conversionValue * targetStitchDensityTo, 2);
        rows    = Math.Round(inputRows / conversionValue * targetStitchDensityTo, 2);
    }

    /// <summary>
    /// One pass over the file does three jobs: it cleans each line, reads the header keys, and
    /// records line ranges for the later readers; afterwards it creates the collection, shape,
    /// fabric piece and stitch density rows. Zero stands for "not open" in elementHeaderFrom,
    /// rangeFrom and rangeTo, so a tag on the file's very first line does not open anything.
    /// </summary>
    private void CreateShape(ITableItemRefStitchDensity stitchDensity)
    {
        String softRandKante = String.Empty;
        this.isShapeKw = false;
        // No header key changes shapeKind, so it keeps its default; positionAtBody changes only
        // for SchnittArt 0 and 1.
        SingleShapeKind         shapeKind      = default; // other version: = SingleShapeKind.Side
        SingleShapePositionAtBody positionAtBody = default; // other version: = SingleShapePositionAtBody.NotMounted

        String shapeDescription = String.Empty;

        ShapeInputType shapeInputType = ShapeInputType.Steps;
        ShapeInputUnit shapeInputUnit = ShapeInputUnit.cm;
        Double        densityTo       = 10;
        Double        inputNeedles    = 30;
        Double        inputRows       = 30;

        // Line index of the open [Element] tag and of the last line of its header, which is the
        // line before the next section tag; 0 means no header is open or closed yet.
        Int64 elementHeaderFrom = 0;
        Int64 elementHeaderTo   = 0;

        // rangeFrom is the first line of the open [Kante] edge, the line after the tag. rangeTo
        // holds the first line of the open [Punkt] block, not an end line.
        Int64 rangeFrom = 0;
        Int64 rangeTo   = 0;

        // Edge ranges of the current element; they are handed to ElementArrayRanges and replaced
        // by new lists when the element closes, so every stored entry keeps lists of its own.
        List<Range<Int64>> lineRangeLeft  = [];
        List<Range<Int64>> lineRangeRight = [];

        // Stays true until the first section tag other than the opening [Element]; while it is
        // true, key lines go through the header switch below, which therefore covers the file
        // header and the first element's header lines alike.
        Boolean          firstElement = true;
        MainTagType mainTagType  = MainTagType.None;

        for (Int64 index = 0; index < this.lines.Length; index++)
        {
            try
            {
                Byte[] bytes = this.enc.GetBytes(this.lines[index]);
                String line  = this.enc.GetString(bytes).Replace(oldValue : "\0", newValue : "");
                this.lines[index] = line;

                if (line.Length == 0)
                {
                    continue;
                }

                String[] valuePair = line.Split(separator: "=".ToCharArray());

                // Remove the trailing character of the key
                String attributeKey = (valuePair.Length > 1) && (valuePair[0].Length > 0) ? valuePair[0].Substring(0, valuePair[0].Length - 1) : valuePair[0];

                // Section tags must fill the whole line with no '='. Any line found in
                // MainTagTypeDictionary drives the range bookkeeping below and is never read as a
                // key.
                if (MainTagTypeDictionary.ContainsKey(attributeKey))
                {
                    MainTagType currentMainTagType = MainTagTypeDictionary[attributeKey];

                    // The first [Element] only opens a header and skips the rest of this block, so
                    // it does not clear firstElement and the first element's own keys still reach
                    // the header switch.
                    if ((currentMainTagType == MainTagType.Element) && (elementHeaderFrom == 0))
                    {
                        elementHeaderFrom = index;
                        continue;
                    }

                    if ((elementHeaderFrom != 0) && (elementHeaderTo == 0))
                    {
                        elementHeaderTo = index - 1;
                    }

                    firstElement = false;

                    // An element ends at the next [Element] or at a marks section. Its open edge
                    // is closed first, into the left or right list according to the current
                    // section, then the element is stored with its lists; a new [Element] opens
                    // the next header at once, while a marks section leaves none open.
                    if (elementHeaderFrom != 0)
                    {
                        if ((currentMainTagType == MainTagType.Element) || (currentMainTagType == MainTagType.LeftMarks) || (currentMainTagType == MainTagType.RightMarks))
                        {
                            if (rangeFrom != 0)
                            {
                                if (mainTagType == MainTagType.LeftLines)
                                {
                                    lineRangeLeft.Add(new Range<Int64>(from: rangeFrom, to: index - 1));
                                }
                                else if (mainTagType == MainTagType.RightLines)
                                {
                                    lineRangeRight.Add(new Range<Int64>(from: rangeFrom, to: index - 1));
                                }
                            }

                            this.elementArrayRangeList.Add(new ElementArrayRanges
                                                           {
                                                               ElementHeader = new Range<Int64>(from: elementHeaderFrom, to: elementHeaderTo),
                                                               LeftLines = lineRangeLeft,
                                                               RightLines = lineRangeRight
                                                           });

                            elementHeaderFrom = currentMainTagType == MainTagType.Element ? index : 0;
                            elementHeaderTo   = 0;
                            lineRangeLeft     = [];
                            lineRangeRight    = [];
                            rangeFrom         = 0;
                        }
                    }

                    // Entering a left-lines section drops any open edge start without storing it.
                    if (currentMainTagType == MainTagType.LeftLines)
                    {
                        rangeFrom = 0;
                    }

                    // Entering right lines stores an open edge into the left list, whatever
                    // section was current, and then starts with no edge open.
                    if (currentMainTagType == MainTagType.RightLines)
                    {
                        if (rangeFrom != 0)
                        {
                            lineRangeLeft.Add(new Range<Int64>(from: rangeFrom, to: index - 1));
                        }

                        rangeFrom = 0;
                    }

                    if ((currentMainTagType == MainTagType.LeftMarks) || (currentMainTagType == MainTagType.RightMarks))
                    {
                        // Moving from [PunkteLinks] to [PunkteRechts] stores the open left block
                        // up to the line before the tag and clears rangeTo, so the next [Punkt]
                        // cannot close it into the right list.
                        if ((currentMainTagType == MainTagType.RightMarks) && (mainTagType == MainTagType.LeftMarks) && (rangeTo != 0))
                        {
                            this.leftShapeMarks.Add(new Range<Int64>(rangeTo, index - 1));
                            rangeTo = 0;
                        }
                    }

                    // The current section decides where the next closed edge or mark block is
                    // stored and, through mainTagType, how the end of the file is handled.
                    mainTagType = currentMainTagType;
                    continue;
                }

                if (line.StartsWith("[Kante]"))
                {
                    if (rangeFrom != 0)
                    {
                        if (mainTagType == MainTagType.LeftLines)
                        {
                            lineRangeLeft.Add(new Range<Int64>(from: rangeFrom, to: index - 1));
                        }
                        else
                        {
                            lineRangeRight.Add(new Range<Int64>(from: rangeFrom, to: index - 1));
                        }
                    }

                    rangeFrom = index + 1;
                }

                // Each [Punkt] closes the previous block into a mark list only inside a marks
                // section, and opens a new block on the next line in every section, including
                // [Punkt] lines that lie inside edge ranges.
                if (line.StartsWith("[Punkt]"))
                {
                    if (rangeTo != 0)
                    {
                        if (mainTagType == MainTagType.LeftMarks)
                        {
                            this.leftShapeMarks.Add(new Range<Int64>(rangeTo, index - 1));
                        }
                        else if (mainTagType == MainTagType.RightMarks)
                        {
                            this.rightShapeMarks.Add(new Range<Int64>(rangeTo, index - 1));
                        }
                    }

                    rangeTo = index + 1;
                }

                // Once past the header, key lines only feed the range bookkeeping above and are
                // read later by the range readers.
                if (!firstElement)
                {
                    continue;
                }

                if (valuePair.Length < 2)
                {
                    continue;
                }

                // Remove the leading character of the value
                String attributeValue = valuePair[1].Length > 0 ? valuePair[1].Substring(1, valuePair[1].Length - 1) : valuePair[1];

                // Later occurrences of a key win. For the input type, the file order of
                // EingabeFormat and HandstrickMethode decides, because each simply overwrites
                // shapeInputType.
                switch (attributeKey)
                {
                    case "Name":
                        softRandKante = attributeValue;
                        break;

                    case "Kommentar":
                        shapeDescription = attributeValue;
                        break;

                    case "EingabeFormat":
                        // Values other than "Stufung" and "Raster" leave shapeInputType as it was,
                        // Steps by default.
                        if (attributeValue == "Stufung")
                        {
                            shapeInputType = ShapeInputType.Steps;
                            break;
                        }

                        if (attributeValue == "Raster")
                        {
                            shapeInputType = ShapeInputType.Stitches;
                        }

                        break;

                    case "EingabeDisplayFormat":
                        if (attributeValue == "mm")
                        {
                            shapeInputUnit = ShapeInputUnit.cm;
                            break;
                        }

                        if (attributeValue == "inch")
                        {
                            shapeInputUnit = ShapeInputUnit.inch;
                        }

                        break;

                    // Only the exact value "1" selects hand knitting, which later also sets
                    // IsHandKnittingMethod and the horizontal first-widening logic.
                    case "HandstrickMethode":
                        if (attributeValue == "1")
                        {
                            shapeInputType = ShapeInputType.HandKnitting;
                        }

                        break;

                    // Same rule as in GetStitchDensityValues: a parsed value is divided by ten, a
                    // failure gives 10. The result becomes the grading properties'
                    // StitchDensityTo.
                    case "MaschenDichteAuf":
                        densityTo = Double.TryParse(attributeValue, style, this.culture, out Double dichteAuf) ? dichteAuf / 10.0 : 10;
                        break;

                    case "MaschenDichteX":
                        inputNeedles = Double.TryParse(attributeValue, style, this.culture, out Double nadeln) ? nadeln : 30;
                        break;

                    case "MaschenDichteY":
                        inputRows = Double.TryParse(attributeValue, style, this.culture, out Double reihen) ? reihen : 30;
                        break;

                    // An unparsable value becomes -1 and, like 3 or any other unlisted number,
                    // sets neither the position nor isShapeKw. Values 0 and 1 set the body
                    // position, and 0, 1, 2 and 4 all switch the import to the Kw collection.
                    case "SchnittArt":
                        Int32 tmp = Int32.TryParse(attributeValue, out Int32 t) ? t : -1;

                        switch(tmp)
                        {
                            case 0:
                                positionAtBody = SingleShapePositionAtBody.Front;
                                this.isShapeKw = true;
                                break;
                            case 1:
                                positionAtBody = SingleShapePositionAtBody.Rear;
                                this.isShapeKw = true;
                                break;
                            case 2:
                                // other version: shapeKind = SingleShapeKind.Traveller;
                                this.isShapeKw = true;
                                break;
                            case 4:
                                // other version: shapeKind = SingleShapeKind.Detail;
                                this.isShapeKw = true;
                                break;
                        }
                        break;
                }
            }
            catch (EncoderFallbackException)
            {
                // The blanked line is stored back, so every later reader treats it as an empty
                // line and skips it.
                this.lines[index] = String.Empty;
            }
        }

        // The last element is stored only when an edge is still open at the end of the file, that
        // edge running to the last line; with elementHeaderFrom set but no open edge the element
        // is not stored.
        if ((elementHeaderFrom != 0) && (rangeFrom != 0))
        {
            if (mainTagType == MainTagType.LeftLines)
            {
                lineRangeLeft.Add(new Range<Int64>(from: rangeFrom, to: this.lines.Length - 1));
            }
            else
            {
                lineRangeRight.Add(new Range<Int64>(from: rangeFrom, to: this.lines.Length - 1));
            }

            this.elementArrayRangeList.Add(new ElementArrayRanges
                                           {
                                               ElementHeader = new Range<Int64>(from: elementHeaderFrom, to: elementHeaderTo),
                                               LeftLines = lineRangeLeft,
                                               RightLines = lineRangeRight
                                           });
        }

        // A mark block still open at the end of the file runs to the last line and goes to the
        // list of the marks section that was current; in any other section it is dropped.
        if (rangeTo != 0)
        {
            if (mainTagType == MainTagType.LeftMarks)
            {
                this.leftShapeMarks.Add(new Range<Int64>(from: rangeTo, to: this.lines.Length - 1));
            }
            else if (mainTagType == MainTagType.RightMarks)
            {
                this.rightShapeMarks.Add(new Range<Int64>(rangeTo, this.lines.Length - 1));
            }
        }

        // isShapeKw, set by SchnittArt above, picks both the collection type and the create call
        // made on it.
        IShapeCollection shapeCollection = !this.isShapeKw ? DependencyInjectionFactory.GetInstance<IShapeCollection>() : DependencyInjectionFactory.GetInstance<IShapeCollectionKw>();

        if(this.isShapeKw)
        {
            shapeCollection.CreateShapeKw();
        }
        else
        {
            shapeCollection.CreateShape();
        }
        // Wraps the new collection in a temporary project view model; ImportM1ShpShape removes it
        // from the factory after a successful import.
        this.shapeCollectionViewModel = ViewModelFactory.ViewModel.Factory.GetTemporaryPatternProjectViewModel(patternProjectData: shapeCollection.PatternProject).ShapeCollectionViewModel;

        // The single shape is created for this first shape size, which is why the size is created
        // before it.
        IShapeSizeDataViewModel shapeSizeData = this.shapingBusiness.ShapeSizeBusiness.CreateFirstShapeSizeForLineShape(shapeCollectionViewModel: this.shapeCollectionViewModel);
        this.shapingBusiness.FabricPieceBusiness.CreateNewSingleShapeForLineShape(shapeInputType: shapeInputType, shapeInputUnit: shapeInputUnit, shapeSizeDataViewModel: shapeSizeData /* other version: , isFirstElementOfNewShape: false */);

        // Hand knitting also fixes the first widening after start to the horizontal stepping
        // logic; other input types keep the collection's setting.
        shapeCollection.Grading.GradingProperties.IsHandKnittingMethod = shapeInputType.Equals(ShapeInputType.HandKnitting);
        if (shapeCollection.Grading.GradingProperties.IsHandKnittingMethod)
        {
            shapeCollection.Grading.GradingProperties.FirstWideningAfterStartSteppingLogic = FirstWideningAfterStartSteppingLogic.Horizontal;
        }

        // First throws InvalidOperationException if the new collection has no fabric piece or the
        // piece has no single shape.
        this.fabricPieceViewModel = this.shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.First();
        this.singleShapeViewModel = this.fabricPieceViewModel.GetSingleShapeViewModels().First();

        // Name and description come from the header's Name and Kommentar keys; ImportM1ShpShape
        // later replaces Name by the file name on success.
        this.fabricPieceViewModel.Name        = softRandKante;
        this.fabricPieceViewModel.Description = shapeDescription;
        this.fabricPieceViewModel.ShapeKind = shapeKind;
        this.fabricPieceViewModel.PositionAtBody = positionAtBody;
        // StitchDensityTo receives the header's MaschenDichteAuf divided by ten, 10 when the key
        // is missing or unreadable.
        this.shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod = shapeInputType == ShapeInputType.HandKnitting;
        this.shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo = densityTo;

        // Without a given density, two rows are added with the file's needle and row counts, one
        // set as the fabric piece's pattern density and one as its start density, each with the
        // fixed description shown.
        if (stitchDensity == null)
        {
            ITableItemRefStitchDensity dansityPattern = this.shapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.CreateItem();
            dansityPattern.Description = "gid:{34D59FFA-64B9-4431-847B-E936BB2F2867}";
            dansityPattern.Rows        = inputRows;
            dansityPattern.Needles     = inputNeedles;
            this.shapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.DataTable.Add(dansityPattern);
            this.fabricPieceViewModel.StitchDensityPatternKey = dansityPattern.Key;

            ITableItemRefStitchDensity densityStart = this.shapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.CreateItem();
            densityStart.Description = "gid:{CCB0B0B0-66EC-4BBB-B5A0-184542A3B58A}";
            densityStart.Rows        = inputRows;
            densityStart.Needles     = inputNeedles;
            this.shapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.DataTable.Add(densityStart);
            this.fabricPieceViewModel.StitchDensityStartKey = densityStart.Key;
        }
        else
        {
            // A given density is copied into the project's row of the same key, or into a new row
            // when the project has none; either way both fabric-piece keys are set from
            // stitchDensity.Key.
            if (this.shapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.DataTable.TryGetValue(key: stitchDensity.Key, out ITableItemRefStitchDensity densityPattern))
            {
                stitchDensity.CopyTo(densityPattern, false);
            }
            else
            {
                densityPattern = this.shapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.DataTable.CreateItem();
                stitchDensity.CopyTo(densityPattern, true);

                this.shapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.DataTable.Add(densityPattern);
            }

            this.fabricPieceViewModel.StitchDensityPatternKey = stitchDensity.Key;
            this.fabricPieceViewModel.StitchDensityStartKey = stitchDensity.Key;
        }
    }

    /// <summary>
    /// Replays each recorded element: reads its header keys, picks or creates the element that
    /// receives its edges, reads the left and then the right edges through ReadLineData, and
    /// anchors non-Base elements to the base shape. Elements run in file order, so an element
    /// anchored to completion lines sees every base line already added.
    /// </summary>
    private void CreateShapeElements()
    {
        foreach (ElementArrayRanges elementArrayRange in this.elementArrayRangeList)
        {
            // Defaults for keys the header omits: Base type, mirrored halves, zero distances and a
            // Y reference of 1.
            ShapeElementType shapeElementType     = ShapeElementType.Base;
            MirrorKind       mirroredShapeElement = MirrorKind.Mirrored;

            Boolean hiddenElement               = false;
            Int32   attributeDistanceLeftRight  = 0;
            Int32   attributeDistanceHalves     = 0;
            Int32   attributeDistanceTopBottom  = 0;
            Int32   attributeYAxisReference     = 1;
            Int32   attributeYFromBase          = 0;

            // True only while reading the first edge range of this element; see the left loop
            // below for how it changes.
            Boolean initialElement = true;

            // The header range is inclusive and starts at the [Element] tag line, which has no '='
            // and is skipped by the check below.
            for (Int64 index = elementArrayRange.ElementHeader.From; index <= elementArrayRange.ElementHeader.To; index++)
            {
                String line      = this.lines[index];
                String[] valuePair = line.Split(separator: "=".ToCharArray());
                // Key and value need at least two characters each, so with the one-character trims
                // below "X = 1" passes while "X=1" is skipped because "X" is a single character.
                if ((valuePair.Length < 2) || (valuePair[0].Length < 2) || (valuePair[1].Length < 2))
                {
                    continue;
                }

                // Remove the trailing character of the key
                String attributeKey = valuePair[0].Substring(0, valuePair[0].Length - 1);

                // Remove the leading character of the value
                String attributeValue = valuePair[1].Substring(1, valuePair[1].Length - 1);

                switch (attributeKey)
                {
                    case "AbstandYMarkMaschen":    // Unknow Purpose
                        break;

                    case "AbstandXMarkMaschen":    // Unknow Purpose
                        break;

                    case "Z-Order":                // Unknow Purpose
                        break;

                    // These three keys share one branch: a value parsing to 1 hides the element,
                    // any other value unhides it, and the last of them in the header wins.
                    case "[Element]":
                    case "Versteckt":
                    case "Name":
                        hiddenElement = (Int32.TryParse(attributeValue, out Int32 hiddenStatus) ? hiddenStatus : 0) == 1;
                        break;

                    case "ArtTagId":
                        // A parse failure falls back to 1 (Base). Ids missing from the table keep
                        // the type as it was (the other version made them CutoffHalf).
                        Int32 tmpShapeElementType = Int32.TryParse(attributeValue, out Int32 shapeTagId) ? shapeTagId : 1;

                        if (ShapeElementTypeDictionary.TryGetValue(tmpShapeElementType, out ShapeElementType _shapeElementType))
                        {
                            shapeElementType = _shapeElementType;
                        }
                        else
                        {
                            // other version: shapeElementType = ShapeElementType.CutoffHalf;
                        }
                        break;

                    // Only "1" means mirrored; any other value, including an unreadable one, gives
                    // NotMirrored. Without the key the element stays Mirrored.
                    case "Gespiegelt":
                        if (attributeValue == "1")
                        {
                            mirroredShapeElement = MirrorKind.Mirrored;
                        }
                        else
                        {
                            mirroredShapeElement = MirrorKind.NotMirrored;
                        }
                        break;

                    // Convert.ToInt32 rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4;
                    // an unreadable value gives 0. The same holds for the two distances below.
                    case "AbstandXMaschen":
                        attributeDistanceLeftRight = Convert.ToInt32(Double.TryParse(attributeValue, style, this.culture, out Double dleftRight) ? dleftRight : 0d);
                        break;

                    case "AbstandXMaschenBasis":
                        attributeDistanceHalves = Convert.ToInt32(Double.TryParse(attributeValue, style, this.culture, out Double dhalves) ? dhalves : 0d);
                        break;

                    case "AbstandYMaschen":
                        attributeDistanceTopBottom = Convert.ToInt32(Double.TryParse(attributeValue, style, this.culture, out Double dtopBottom) ? dtopBottom : 0d);
                        break;

                    // Without the key the reference stays 1; an unreadable value gives 0, and then
                    // neither anchoring branch below runs, leaving the vertical anchor unset.
                    case "AbstandYBezugslinie":
                        attributeYAxisReference = Int32.TryParse(attributeValue, out Int32 yAxisReference) ? yAxisReference : 0;
                        break;

                    // AbstandHaelften is applied only to a Base element, as width data of the
                    // fabric piece.
                    case "AbstandHaelften":
                        attributeYFromBase = Int32.TryParse(attributeValue, out Int32 yFromBase) ? yFromBase : 0;
                        break;
                }
            }

            // A hidden element adds nothing at all: no element, no lines and no anchors.
            if (!hiddenElement)
            {
                IShapeElementDataViewModel newShapeElementLeftHalf;

                // The base element already exists in the single shape, so it is reused rather than
                // created; it gets ZIndex 0 and is set unmirrored before its lines are read.
                if (shapeElementType == ShapeElementType.Base)
                {
                    newShapeElementLeftHalf                           = this.singleShapeViewModel.BaseShapeElementDataViewModel;
                    newShapeElementLeftHalf.ZIndex                    = 0;
                    newShapeElementLeftHalf.GeometryMirrorType        = MirrorKind.NotMirrored;
                    newShapeElementLeftHalf.AttributesMirrorType      = MirrorKind.NotMirrored;

                    // An AbstandHaelften of 1 marks an uneven width; any other value is stored as
                    // DistanceLeftRight, so 4 gives 4 and 0 gives 0.
                    if (attributeYFromBase == 1)
                    {
                        this.fabricPieceViewModel.IsUnevenNumberedWidth = true;
                    }
                    else
                    {
                        this.fabricPieceViewModel.DistanceLeftRight = (UInt16)attributeYFromBase;
                    }
                }
                else
                {
                    // A non-Base element is created empty and unmirrored, ready to receive the
                    // edges read below.
                    newShapeElementLeftHalf                      = this.shapingBusiness.FabricPieceBusiness.CreateShapeElementWithoutLines(fabricPieceViewModel : this.fabricPieceViewModel, shapeElementType : shapeElementType);
                    newShapeElementLeftHalf.GeometryMirrorType   = MirrorKind.NotMirrored;
                    newShapeElementLeftHalf.AttributesMirrorType = MirrorKind.NotMirrored;
                }

                // Each left edge range becomes one main line of the element. firstLine is true
                // only for the first range, and it makes ReadLineDependendShapeMarkData reduce
                // that edge's mark X offset by one.
                foreach (Range<Int64> lineRangeLeft in elementArrayRange.LeftLines)
                {
                    this.ReadLineData(shapeElementViewModel: newShapeElementLeftHalf, lineRange: lineRangeLeft, lineLocation: LineLocation.LeftHalf, firstLine: initialElement);
                    initialElement = false;
                }

                IShapeElementDataViewModel newShapeElementRightHalf = null;

                // A separate right-half element is made only for a non-Base element with a nonzero
                // AbstandXMaschen and at least one right edge; otherwise the right edges are
                // either ignored in favour of mirroring or read into the same element.
                if ((shapeElementType != ShapeElementType.Base) && (attributeDistanceLeftRight != 0) && elementArrayRange.RightLines.Any())
                {
                    newShapeElementRightHalf                      = this.shapingBusiness.FabricPieceBusiness.CreateShapeElementWithoutLines(fabricPieceViewModel : this.fabricPieceViewModel, shapeElementType : shapeElementType);
                    newShapeElementRightHalf.GeometryMirrorType   = MirrorKind.NotMirrored;
                    newShapeElementRightHalf.AttributesMirrorType = MirrorKind.NotMirrored;

                    foreach (Range<Int64> lineRangeRight in elementArrayRange.RightLines)
                    {
                        // initialElement is not changed in this loop, so if the element had no
                        // left edges every right edge is read with firstLine true.
                        this.ReadLineData(shapeElementViewModel: newShapeElementRightHalf, lineRange: lineRangeRight, lineLocation: LineLocation.RightHalf, firstLine: initialElement);
                    }
                }
                else
                {
                    // A mirrored element calls ToggleMirrorShapeLines on its left lines and
                    // ignores the file's right edges; only an unmirrored one reads them as
                    // RightHalf lines of the same element.
                    if (mirroredShapeElement == MirrorKind.Mirrored)
                    {
                        this.shapingBusiness.ShapeLineBusiness.ToggleMirrorShapeLines(newShapeElementLeftHalf, true);

                        if (false /* other version: newShapeElementLeftHalf.ShapeElementType == ShapeElementType.FirstHalf */)
                        {
                            ITableItemShapeLineViewModel lastLineForStartMarks =
                            newShapeElementLeftHalf.TableItemShapeLineCollection
                                                   .Where(sl => sl.LineLocationForMainLine == LineLocation.RightHalf && sl.IsMainLine)
                                                   .OrderBy(sl => sl.SortIndex)
                                                   .FirstOrDefault();

                            if (lastLineForStartMarks != null)
                            {
                                IEnumerable<ITableItemShapeMarkViewModel> markItemsToDelete = lastLineForStartMarks.TableItemShapeMarkCollection.Where(sm => sm.PositionAtShapeLine == ShapeMarkLinePos.AtStartPosition);
                                this.shapingBusiness.ShapeMarkBusiness.DeleteLineDependentShapeMarks(markItemsToDelete);
                            }
                        }
                    }
                    else
                    {
                        foreach (Range<Int64> lineRangeRight in elementArrayRange.RightLines)
                        {
                            this.ReadLineData(shapeElementViewModel: newShapeElementLeftHalf, lineRange: lineRangeRight, lineLocation: LineLocation.RightHalf, firstLine: initialElement);
                        }
                    }
                }

                // The base element's origin grading point is what reference 1 anchors elements to.
                ITableItemGradingPointViewModel origin = this.singleShapeViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;

                if (shapeElementType != ShapeElementType.Base)
                {
                    // The left half is offset horizontally by AbstandXMaschenBasis minus
                    // AbstandXMaschen and a separate right half by their sum: with 10 and 4 the
                    // left half gets 6 and the right half 14.
                    this.shapingBusiness.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(newShapeElementLeftHalf, true, attributeDistanceHalves - attributeDistanceLeftRight);

                    // Reference 1 anchors the element's lowest point to the base origin and then
                    // applies AbstandYMaschen as the vertical offset. Min throws
                    // InvalidOperationException if the element has no lines.
                    if (attributeYAxisReference == 1)
                    {
                        Int32 lowestAbsPosThisElement = newShapeElementLeftHalf.TableItemShapeLineCollection.Min(sl => sl.AbsolutePositionInStitches.Y);

                        ITableItemGradingPointViewModel reference = newShapeElementLeftHalf.TableItemShapeLineCollection.First(sl => sl.AbsolutePositionInStitches.Y == lowestAbsPosThisElement).TableItemGradingPointViewModel;

                        // The element's own origin replaces the lowest line point when it lies at
                        // or below it; with lines starting at Y 3 and the origin at Y 0, the
                        // origin is the reference.
                        if (newShapeElementLeftHalf.OriginShapeMarkPointViewModel.AbsolutePositionYInStitches <= lowestAbsPosThisElement)
                        {
                            reference = newShapeElementLeftHalf.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;
                        }

                        // The vertical anchor is set (the other version set it first for an
                        // independent base-size step, too); the vertical offset follows.
                        // other version (an independent base size step): this.shapingBusiness.FabricPieceBusiness.SetAnchorPointsOfShapeElement(shapeElement: newShapeElementLeftHalf, fromItem: origin, toItem: reference, independentBaseSizeCalculationBeforeStep: true);
                        this.shapingBusiness.FabricPieceBusiness.SetAnchorPointsOfShapeElement(newShapeElementLeftHalf, origin, reference, false);
                        this.shapingBusiness.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(newShapeElementLeftHalf, false, attributeDistanceTopBottom);
                    }
                    else if (attributeYAxisReference == 2)
                    {
                        // Reference 2 anchors the element's highest completion line to the base's
                        // highest completion line. Max and First throw InvalidOperationException
                        // when either element has no completion line.
                        Int32 highestAbsPosCompletionLineBase = this.singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(viewModel => viewModel.IsCompletionLine).Max(sl => sl.AbsolutePositionInStitches.Y);
                        Int32 lowestAbsPosThisElement = newShapeElementLeftHalf.TableItemShapeLineCollection.Min(sl => sl.AbsolutePositionInStitches.Y);
                        // The lowest point of the left half also counts its origin mark, so an
                        // origin below every line lowers it.
                        lowestAbsPosThisElement = Math.Min(lowestAbsPosThisElement, newShapeElementLeftHalf.OriginShapeMarkPointViewModel.AbsolutePositionYInStitches);
                        Int32 highestAbsPosCompletionLineThisElement = newShapeElementLeftHalf.TableItemShapeLineCollection.Where(viewModel => viewModel.IsCompletionLine).Max(sl => sl.AbsolutePositionInStitches.Y);

                        ITableItemShapeLineViewModel highestLineBase = this.singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.First(sl => sl.IsCompletionLine && (sl.AbsolutePositionInStitches.Y == highestAbsPosCompletionLineBase));
                        ITableItemShapeLineViewModel reference       = newShapeElementLeftHalf.TableItemShapeLineCollection.First(sl => sl.IsCompletionLine && (sl.AbsolutePositionInStitches.Y == highestAbsPosCompletionLineThisElement));
                        // Summed over base lines on the same side as that highest base line that
                        // suppress their first Y, each course counted twice: two such lines of 1.5
                        // courses give 6.
                        Double handKnittingBaseMotifHeightInCourses = this.singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(a => (a.LineLocationForMainLine == highestLineBase.LineLocationForMainLine) && a.IsHandKnittingSuppressFirstYForSubLine).Sum(a => a.LineHandKnittingYInCourses * 2);

                        if ((reference != null) && (highestLineBase != null))
                        {
                            // other version (an independent base size step): this.shapingBusiness.FabricPieceBusiness.SetAnchorPointsOfShapeElement(shapeElement: newShapeElementLeftHalf, fromItem: highestLineBase.TableItemGradingPointViewModel, toItem: reference.TableItemGradingPointViewModel, independentBaseSizeCalculationBeforeStep: true);
                            this.shapingBusiness.FabricPieceBusiness.SetAnchorPointsOfShapeElement(newShapeElementLeftHalf, highestLineBase.TableItemGradingPointViewModel, reference.TableItemGradingPointViewModel, false);
                            // The offset takes out both anchors' geometry: for AbstandYMaschen 5,
                            // element completion at 40, element low point 0, base completion at
                            // 100 and 6 from the sum above, it is 5 + 40 - 0 - 100 - 6 = -61. The
                            // cast truncates the sum toward zero.
                            this.shapingBusiness.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(newShapeElementLeftHalf, false, attributeDistanceTopBottom + highestAbsPosCompletionLineThisElement - lowestAbsPosThisElement - highestAbsPosCompletionLineBase - (Int32)handKnittingBaseMotifHeightInCourses);
                        }
                    }
                }

                // A separate right half repeats the anchoring with its own lines and the summed
                // horizontal distance.
                if (newShapeElementRightHalf != null)
                {
                    this.shapingBusiness.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(newShapeElementRightHalf, true, attributeDistanceHalves + attributeDistanceLeftRight);

                    if (attributeYAxisReference == 1)
                    {
                        Int32 lowestAbsPosThisElement = newShapeElementRightHalf.TableItemShapeLineCollection.Min(sl => sl.AbsolutePositionInStitches.Y);

                        ITableItemGradingPointViewModel reference = newShapeElementRightHalf.TableItemShapeLineCollection.First(sl => sl.AbsolutePositionInStitches.Y == lowestAbsPosThisElement).TableItemGradingPointViewModel;

                        if (newShapeElementRightHalf.OriginShapeMarkPointViewModel.AbsolutePositionYInStitches <= lowestAbsPosThisElement)
                        {
                            reference = newShapeElementRightHalf.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;
                        }

                        // other version (an independent base size step): this.shapingBusiness.FabricPieceBusiness.SetAnchorPointsOfShapeElement(shapeElement: newShapeElementRightHalf, fromItem: origin, toItem: reference, independentBaseSizeCalculationBeforeStep: true);
                        this.shapingBusiness.FabricPieceBusiness.SetAnchorPointsOfShapeElement(newShapeElementRightHalf, origin, reference, false);
                        this.shapingBusiness.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(newShapeElementRightHalf, false, attributeDistanceTopBottom);
                    }
                    else if (attributeYAxisReference == 2)
                    {
                        Int32 highestAbsPosCompletionLineBase = this.singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(viewModel => viewModel.IsCompletionLine).Max(sl => sl.AbsolutePositionInStitches.Y);
                        // Unlike the left half, the lowest point here is taken from the lines
                        // alone, without comparing the origin mark.
                        Int32 lowestAbsPosThisElement = newShapeElementRightHalf.TableItemShapeLineCollection.Min(sl => sl.AbsolutePositionInStitches.Y);
                        Int32 highestAbsPosCompletionLineThisElement = newShapeElementRightHalf.TableItemShapeLineCollection.Where(viewModel => viewModel.IsCompletionLine).Max(sl => sl.AbsolutePositionInStitches.Y);

                        ITableItemShapeLineViewModel highestLineBase = this.singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.First(sl => sl.IsCompletionLine && (sl.AbsolutePositionInStitches.Y == highestAbsPosCompletionLineBase));
                        ITableItemShapeLineViewModel reference = newShapeElementRightHalf.TableItemShapeLineCollection.First(sl => sl.IsCompletionLine && (sl.AbsolutePositionInStitches.Y == highestAbsPosCompletionLineThisElement));
                        Double handKnittingBaseMotifHeightInCourses = this.singleShapeViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Where(a => (a.LineLocationForMainLine == highestLineBase.LineLocationForMainLine) && a.IsHandKnittingSuppressFirstYForSubLine).Sum(a => a.LineHandKnittingYInCourses * 2);

                        if ((reference != null) && (highestLineBase != null))
                        {
                            // other version (an independent base size step): this.shapingBusiness.FabricPieceBusiness.SetAnchorPointsOfShapeElement(shapeElement: newShapeElementRightHalf, fromItem: highestLineBase.TableItemGradingPointViewModel, toItem: reference.TableItemGradingPointViewModel, independentBaseSizeCalculationBeforeStep: true);
                            this.shapingBusiness.FabricPieceBusiness.SetAnchorPointsOfShapeElement(newShapeElementRightHalf, highestLineBase.TableItemGradingPointViewModel, reference.TableItemGradingPointViewModel, false);
                            this.shapingBusiness.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(newShapeElementRightHalf, false, attributeDistanceTopBottom + highestAbsPosCompletionLineThisElement - lowestAbsPosThisElement - highestAbsPosCompletionLineBase - (Int32)handKnittingBaseMotifHeightInCourses);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each default filling reference still given as a repository Id, finds the module or
    /// pattern element in the repository, localizes it into this project and, when the localized
    /// item has a nonzero key, replaces the default by that key. Module references keep their
    /// knitting technology and mirror kind. References already given as keys, not found, or of
    /// another repository type stay as they are.
    /// </summary>
    private void LocalizeDefaultShapeLineValueModules(IDefaultShapeLineValueData defaultShapeLineValueData)
    {
        IModuleCollection moduleCollection = this.shapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ModuleCollection;
        IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

        if (defaultShapeLineValueData.BindOffKnittingElement.IsId)
        {
            if(repositoryProvider.GetItem(defaultShapeLineValueData.BindOffKnittingElement.Id) is IRepositoryModule module)
            {
                ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
                if(module.ModuleData is {} data)
                {
                    // data is replaced by the localized copy returned through the out parameter,
                    // and its Key is what the default will point to.
                    localizer.LocalizeKnittingElement(data, moduleCollection, out data);

                    if (data.Key is { Key: not 0 } key)
                        defaultShapeLineValueData.BindOffKnittingElement = new UnionKeKeyOrId(key.UnFlaggedKey, defaultShapeLineValueData.BindOffKnittingElement.KnittingTechnology, defaultShapeLineValueData.BindOffKnittingElement.MirrorKind);
                }
            }
        }

        if (defaultShapeLineValueData.FadeOutFillingKnittingElementKeyOrId.IsId)
        {
            if(repositoryProvider.GetItem(defaultShapeLineValueData.FadeOutFillingKnittingElementKeyOrId.Id) is IRepositoryModule module)
            {
                ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
                if (module.ModuleData is { } data)
                {
                    localizer.LocalizeKnittingElement(data, moduleCollection, out data);

                    if (data.Key is { Key: not 0 } key)
                        defaultShapeLineValueData.FadeOutFillingKnittingElementKeyOrId = new UnionKeKeyOrId(key.UnFlaggedKey, defaultShapeLineValueData.FadeOutFillingKnittingElementKeyOrId.KnittingTechnology, defaultShapeLineValueData.FadeOutFillingKnittingElementKeyOrId.MirrorKind);
                }
            }
        }

        if (defaultShapeLineValueData.FadeOutFillingPatternElementKeyOrId.IsId)
        {
            if(repositoryProvider.GetItem(defaultShapeLineValueData.FadeOutFillingPatternElementKeyOrId.Id) is IRepositoryPatternElement pattern)
            {
                ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
                IPatternElementData data = pattern.PatternElementData;
                // Pattern elements are localized into the project's pattern element collection,
                // and the default takes the key itself, without technology or mirror kind.
                localizer.LocalizePatternElement(data, moduleCollection.PatternProject.PatternElementCollection, out data);

                if(data.Key is { Key: not 0 } key)
                    defaultShapeLineValueData.FadeOutFillingPatternElementKeyOrId = key;
            }
        }

        if (defaultShapeLineValueData.MultiStepNarrowingFillingUnionKeyOrId.IsId)
        {
            if(repositoryProvider.GetItem(defaultShapeLineValueData.MultiStepNarrowingFillingUnionKeyOrId.Id) is IRepositoryModule module)
            {
                ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

                if (module.ModuleData is { } data)
                {
                    localizer.LocalizeKnittingElement(data, moduleCollection, out data);

                    if (data.Key is { Key: not 0 } key)
                        defaultShapeLineValueData.MultiStepNarrowingFillingUnionKeyOrId = new UnionKeKeyOrId(key.UnFlaggedKey, defaultShapeLineValueData.MultiStepNarrowingFillingUnionKeyOrId.KnittingTechnology, defaultShapeLineValueData.MultiStepNarrowingFillingUnionKeyOrId.MirrorKind);
                }
            }
        }

        if (defaultShapeLineValueData.MultiStepWideningFillingUnionKeyOrId.IsId)
        {
            if(repositoryProvider.GetItem(defaultShapeLineValueData.MultiStepWideningFillingUnionKeyOrId.Id) is IRepositoryModule module)
            {
                ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
                if (module.ModuleData is { } data)
                {
                    localizer.LocalizeKnittingElement(data, moduleCollection, out data);

                    if (data.Key is { Key: not 0 } key)
                        defaultShapeLineValueData.MultiStepWideningFillingUnionKeyOrId = new UnionKeKeyOrId(key.UnFlaggedKey, defaultShapeLineValueData.MultiStepWideningFillingUnionKeyOrId.KnittingTechnology, defaultShapeLineValueData.MultiStepWideningFillingUnionKeyOrId.MirrorKind);
                }
            }
        }

        if (defaultShapeLineValueData.NarrowingFillingUnionKeyOrId.IsId)
        {
            if(repositoryProvider.GetItem(defaultShapeLineValueData.NarrowingFillingUnionKeyOrId.Id) is IRepositoryModule module)
            {
                ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
                if (module.ModuleData is { } data)
                {
                    localizer.LocalizeKnittingElement(data, moduleCollection, out data);

                    if (data.Key is { Key: not 0 } key)
                        defaultShapeLineValueData.NarrowingFillingUnionKeyOrId = new UnionKeKeyOrId(key.UnFlaggedKey, defaultShapeLineValueData.NarrowingFillingUnionKeyOrId.KnittingTechnology, defaultShapeLineValueData.NarrowingFillingUnionKeyOrId.MirrorKind);
                }
            }
        }

        if (defaultShapeLineValueData.WideningFillingUnionKeyOrId.IsId)
        {
            if(repositoryProvider.GetItem(defaultShapeLineValueData.WideningFillingUnionKeyOrId.Id) is IRepositoryModule module)
            {
                ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
                if (module.ModuleData is { } data)
                {
                    localizer.LocalizeKnittingElement(data, moduleCollection, out data);

                    if (data.Key is { Key: not 0 } key)
                        defaultShapeLineValueData.WideningFillingUnionKeyOrId = new UnionKeKeyOrId(key.UnFlaggedKey, defaultShapeLineValueData.WideningFillingUnionKeyOrId.KnittingTechnology, defaultShapeLineValueData.WideningFillingUnionKeyOrId.MirrorKind);
                }
            }
        }
    }

    /// <summary>
    /// Turns one [Kante] range into a main line of the element. The first pass reads the line's own
    /// keys and any [KurvenLinie] blocks up to the first attribute section tag; ReadAttributeData
    /// reads from that tag on, and the geometry, curve sub-lines and line function are applied
    /// last.
    /// </summary>
    private void ReadLineData(IShapeElementDataViewModel shapeElementViewModel, Range<Int64> lineRange, LineLocation lineLocation, Boolean firstLine)
    {
        Int32                  attributeWidth                 = 0;
        Int32                  attributeHeight                = 0;
        ShapeLineFunctionType  attributeFunction              = ShapeLineFunctionType.WithoutFunction;
        Int32                  attributeStepXInStitches       = 0;
        Int32                  attributeStepYInStitches       = 0;
        UInt16                 attributeIncreaseFactor        = 0;
        Int32                  attributeDefaultIncreasing     = 0;
        Int32                  attributeLastLine              = 0;
        Int32                  attributeChangeAttrib          = 0;
        Int32                  attributeStepHeight            = 0;
        Int32                  attributeNpRear                = 0;
        UInt16?                attributeNpFrontIndex          = null;
        UInt16?                attributeNpRearIndex           = null;
        Int32                  attributeBorderWidth           = 0;
        Int32                  attributeDefaultUsed           = 0;

        // Values of the [KurvenLinie] block being read. They are not reset between blocks, so a
        // key missing from a later block keeps the previous block's value.
        List<CurveLine>        curveLines                     = [];
        UInt16                 curveGroupFactor               = 0;
        UInt16                 curveGroupFactorId             = 0;
        Int32                  curveStepInStitchesX           = 0;
        Int32                  curveStepInStitchesY           = 0;
        UInt16                 curveFactor                    = 0;
        Boolean                curveIsHandKnittingSuppressFirstY  = false;
        UInt16                 curveNarrowingWidth           = 0;
        UInt16                 curveWideningWidth            = 0;
        UInt16                 curveFadeOutWidth             = 0;
        Boolean                isCurveLine                   = false;

        // The project default threshold; an AbkettelGrenze that ReadAttributeData returns
        // different from it is what gives inward curve sub-lines a fixed bind-off or narrowing.
        UInt16 bindingOffFromStepWidth = this.singleShapeViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValues.BindingOffFromStepWidth;

        // Start of the attribute part of the range. If no attribute section tag occurs, it stays
        // at the range start, ReadAttributeData reads the whole range, and an open curve block is
        // never stored.
        Int64 attributeIndex = lineRange.From;

        IDefaultShapeLineValueData defaultShapeLineValueData = this.shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValues;

        for (Int64 index = lineRange.From; index <= lineRange.To; index++)
        {
            String line = this.lines[index];

            if (line.Length == 0)
            {
                continue;
            }

            // Only an exact whole-line match of [Ausblenden], [Mindern], [Zunehmen] or [Abketteln]
            // ends the line's own keys; the curve block still open is stored first.
            if (AttributeTypeDictionary.ContainsKey(line))
            {
                if (isCurveLine)
                {
                    curveLines.Add(new CurveLine
                                   {
                                       Factor = curveFactor,
                                       GroupFactor = curveGroupFactor,
                                       GroupFactorId = curveGroupFactorId,
                                       IsHandKnittingSuppressFirstY = curveIsHandKnittingSuppressFirstY,
                                       NarrowingWidth = curveNarrowingWidth,
                                       SteppingHeight = curveStepInStitchesY,
                                       SteppingWidth = curveStepInStitchesX,
                                       WideningWidth = curveWideningWidth,
                                       FadeOutWidth = curveFadeOutWidth
                                   });
                }

                attributeIndex = index;
                break;
            }

            String[] valuePair = line.Split(separator: "=".ToCharArray());
            if ((valuePair.Length < 2) || (valuePair[0].Length < 2) || (valuePair[1].Length < 2))
            {
                continue;
            }

            // Remove the trailing character of the key
            String attributeKey = valuePair[0].Substring(0, valuePair[0].Length - 1);

            // Remove the leading character of the value
            String attributeValue = valuePair[1].Substring(1, valuePair[1].Length - 1);

            switch (attributeKey)
            {
                // Each [KurvenLinie] after the first stores the block before it, while the first
                // only switches curve mode on. The tag line needs an '=' and a value of at least
                // two characters to get here.
                case "[KurvenLinie]":
                    if (isCurveLine)
                    {
                        curveLines.Add(new CurveLine
                                       {
                                           Factor = curveFactor,
                                           GroupFactor = curveGroupFactor,
                                           GroupFactorId = curveGroupFactorId,
                                           IsHandKnittingSuppressFirstY = curveIsHandKnittingSuppressFirstY,
                                           NarrowingWidth = curveNarrowingWidth,
                                           SteppingHeight = curveStepInStitchesY,
                                           SteppingWidth = curveStepInStitchesX,
                                           WideningWidth = curveWideningWidth,
                                           FadeOutWidth = curveFadeOutWidth
                                       });
                    }
                    else
                    {
                        isCurveLine = true;
                    }

                    break;

                // Width and height are used as the line size only for a shape whose input type is
                // Stitches and only when there are no curves.
                case "NadelZahl":
                    attributeWidth = Int32.TryParse(attributeValue, out Int32 width) ? width : 0;
                    break;

                case "Reihen":
                    attributeHeight = Int32.TryParse(attributeValue, out Int32 height) ? height : 0;
                    break;

                // In curve mode the function key is ignored. Numbers outside the table also map to
                // WithoutFunction, just like the listed numbers without a function.
                case "Funktion":
                    if (isCurveLine)
                    {
                        break;
                    }

                    Int32 tmpFunction = Int32.TryParse(attributeValue, out Int32 function) ? function : 0;

                    if (ShapeLineFunctionDictionary.ContainsKey(tmpFunction))
                    {
                        attributeFunction = ShapeLineFunctionDictionary[tmpFunction];
                    }
                    else
                    {
                        attributeFunction = ShapeLineFunctionType.WithoutFunction;
                    }

                    break;

                // StufungX, StufungY and StufungFaktor give the step geometry used for Steps and
                // HandKnitting shapes without curves.
                case "StufungX":

                    attributeStepXInStitches = Int32.TryParse(attributeValue, out Int32 stepXInStitches) ? stepXInStitches : 0;
                    break;

                case "StufungY":
                    attributeStepYInStitches = Int32.TryParse(attributeValue, out Int32 stepYInStitches) ? stepYInStitches : 0;
                    break;

                case "StufungFaktor":
                    attributeIncreaseFactor = (UInt16)(Int32.TryParse(attributeValue, out Int32 increaseFactor) ? increaseFactor : 0);
                    break;

                // DefaultZunehmen 1 makes this edge reuse the element's existing completion line
                // instead of inserting a new one.
                case "DefaultZunehmen":
                    attributeDefaultIncreasing = Int32.TryParse(attributeValue, out Int32 defaultIncreasing) ? defaultIncreasing : 0;
                    break;

                // LastLine, ChangeAttrib and DefaultUsed end up as the line's stepping preset
                // widths and heights, taken as absolute values.
                case "LastLine":
                    attributeLastLine = Int32.TryParse(attributeValue, out Int32 lastLine) ? lastLine : 0;
                    break;

                case "ChangeAttrib":
                    attributeChangeAttrib = Int32.TryParse(attributeValue, out Int32 changeAttrib) ? changeAttrib : 0;
                    break;

                case "DefaultUsed":
                    attributeDefaultUsed = Int32.TryParse(attributeValue, out Int32 defaultUsed) ? defaultUsed : 0;
                    break;

                // ML-NP_Vorne is kept in attributeStepHeight and later used as the front value for
                // GetNpIndex; ML-NP_Hinten is the rear value.
                case "ML-NP_Vorne":
                    attributeStepHeight = Int32.TryParse(attributeValue, out Int32 stepHeight) ? stepHeight : 0;
                    break;

                case "ML-NP_Hinten":
                    attributeNpRear = Int32.TryParse(attributeValue, out Int32 npRear) ? npRear : 0;
                    break;

                // An index of 0 or an unreadable value becomes null, which GetNpIndex matches only
                // against rows with no index.
                case "ML-NP_Vorne_Index":
                    Int32 tmpAttributeNpFrontIndex = Int32.TryParse(attributeValue, out Int32 npFrontIndex) ? npFrontIndex : 0;
                    attributeNpFrontIndex = tmpAttributeNpFrontIndex != 0 ? (UInt16)tmpAttributeNpFrontIndex : null;
                    break;

                case "ML-NP_Hinten_Index":
                    Int32 tmpAttributeNpRearIndex = Int32.TryParse(attributeValue, out Int32 npRearIndex) ? npRearIndex : 0;
                    attributeNpRearIndex = tmpAttributeNpRearIndex != 0 ? (UInt16)tmpAttributeNpRearIndex : null;
                    break;

                // ML-Breite is the one width applied below to both the front and the rear stitch
                // length border.
                case "ML-Breite":
                    attributeBorderWidth = Int32.TryParse(attributeValue, out Int32 fadeOutBorderWidth) ? fadeOutBorderWidth : 0;
                    break;

                // The curve keys fill the block being read; outside curve mode they are parsed but
                // never used.
                case "GruppenFaktor":
                    curveGroupFactor = (UInt16)(Int32.TryParse(attributeValue, out Int32 groupFactor) ? groupFactor : 0);
                    break;

                case "GruppenTagId":
                    curveGroupFactorId = (UInt16)(Int32.TryParse(attributeValue, out Int32 groupTagId) ? groupTagId : 0);
                    break;

                case "StufungBreite":
                    curveStepInStitchesX = Int32.TryParse(attributeValue, out Int32 stepInStitchesX) ? stepInStitchesX : 0;
                    break;

                case "StufungHoehe":
                    curveStepInStitchesY = Int32.TryParse(attributeValue, out Int32 stepInStitchesY) ? stepInStitchesY : 0;
                    break;

                case "Faktor":
                    curveFactor = (UInt16)(Int32.TryParse(attributeValue, out Int32 factor) ? factor : 0);

                    break;
                // Only "1" sets the flag, and it stays set for every later block of this edge,
                // since curve values are not reset.
                case "IsHandKnittingSuppressFirstY":
                    if (attributeValue == "1")
                    {
                        curveIsHandKnittingSuppressFirstY = true;
                    }

                    break;
                case "MindernBreite":
                    curveNarrowingWidth = (UInt16)(Int32.TryParse(attributeValue, out Int32 narrowingWidth) ? narrowingWidth : 0);

                    break;
                case "ZunehmenBreite":
                    curveWideningWidth = (UInt16)(Int32.TryParse(attributeValue, out Int32 wideningWidth) ? wideningWidth : 0);

                    break;
                case "AusblendenBreite":
                    curveFadeOutWidth = (UInt16)(Int32.TryParse(attributeValue, out Int32 fadeOutWidth) ? fadeOutWidth : 0);
                    break;
            }
        }

        ITableItemShapeLineViewModel shapeLine;

        // DefaultZunehmen 1 reuses the element's existing completion line on this side, and First
        // throws if there is none; otherwise a new completion main line is inserted for this side.
        if (attributeDefaultIncreasing == 1)
        {
            shapeLine = shapeElementViewModel.TableItemShapeLineCollection.First(ln => (ln.LineLocationForMainLine == lineLocation) && ln.IsCompletionLine);
        }
        else
        {
            shapeLine = this.shapingBusiness.ShapeLineBusiness.InsertMainLine(shapeElement: shapeElementViewModel, subjacentShapeLine: null, isCompletionLine: true, lineLocation: lineLocation);
        }

        // If no line is obtained, nothing from this range is applied.
        if (shapeLine == null)
        {
            return;
        }

        // Attribute sections may make the line a fixed MultiStepNarrowing and return the
        // binding-off threshold used below for curve sub-lines.
        UInt16 attributeNewBindingOffFromStepWidth = this.ReadAttributeData(lineRange: new Range<Int64>(from: attributeIndex, to: lineRange.To), shapeLine: shapeLine, firstLine: firstLine);

        // Negative file values are stored as their absolute value, so LastLine -3 gives a
        // narrowing step width of 3; DefaultUsed sets both step heights.
        shapeLine.SteppingPresetViewModel.StepWidthNarrowing  = Math.Abs(attributeLastLine);
        shapeLine.SteppingPresetViewModel.StepWidthWidening   = Math.Abs(attributeChangeAttrib);
        shapeLine.SteppingPresetViewModel.StepHeightNarrowing = Math.Abs(attributeDefaultUsed);
        shapeLine.SteppingPresetViewModel.StepHeightWidening  = Math.Abs(attributeDefaultUsed);

        // Each border width is written only when it differs from the project default, so a line
        // whose width equals the default leaves that value unset.
        if (defaultShapeLineValueData.StitchLengthBorderWidthFront != (UInt16)attributeBorderWidth)
        {
            shapeLine.StitchLengthBorderViewModel.WidthFront = (UInt16)attributeBorderWidth;
        }

        if (defaultShapeLineValueData.StitchLengthBorderWidthRear != (UInt16)attributeBorderWidth)
        {
            shapeLine.StitchLengthBorderViewModel.WidthRear = (UInt16)attributeBorderWidth;
        }

        // A front or rear value of 0 leaves the border key untouched; otherwise the matching
        // stitch-length row is found or created and set only when its key differs from the
        // default.
        if (attributeStepHeight != 0)
        {
            Key16 npFrontPatternKey = this.GetNpIndex(value: attributeStepHeight, index: attributeNpFrontIndex);

            if (defaultShapeLineValueData.StitchLengthBorderKeyFront.Key != npFrontPatternKey.Key)
            {
                shapeLine.StitchLengthBorderViewModel.KeyFront = npFrontPatternKey;
            }
        }

        if (attributeNpRear != 0)
        {
            Key16 npRearPatternKey = this.GetNpIndex(value: attributeNpRear, index: attributeNpRearIndex);

            if (defaultShapeLineValueData.StitchLengthBorderKeyRear.Key != npRearPatternKey.Key)
            {
                shapeLine.StitchLengthBorderViewModel.KeyRear = npRearPatternKey;
            }
        }

        // == binds tighter than ^, so this reads as (left half) XOR (not increasing): on an
        // increasing element a left half gives -1 and a right half 1, and on a decreasing element
        // the signs swap. The file's X values take this sign below.
        Int32 directionValue = lineLocation == LineLocation.LeftHalf ^ !shapeElementViewModel.IsIncreasing ? -1 : 1;

        // With curve blocks the main line becomes user-defined and each block adds one sub-line;
        // without them the line's own step or size values are applied.
        if (curveLines.Any())
        {
            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
            ITableItemShapeLineViewModel curvedLine = shapeLine;
            Int32                    groupFactorId = 0;
            List<ITableItemShapeLineViewModel>              lines = [];
            Int32                           groupFactor = 0;

            foreach (CurveLine line in curveLines)
            {
                // Each sub-line is inserted following the one before it, starting from the main
                // line, so the blocks keep their file order.
                curvedLine = this.shapingBusiness.ShapeLineBusiness.InsertSubLine(lineToFollow: curvedLine, followSubjacentLine: true);

                // Consecutive blocks with the same nonzero GroupFactorId are collected in lines
                // and grouped when the id changes: for ids 5, 5, 0, 7 the first two sub-lines form
                // one group, the third stays alone, and the fourth is grouped after the loop.
                if (groupFactorId != line.GroupFactorId)
                {
                    if (groupFactorId == 0)
                    {
                        groupFactorId = line.GroupFactorId;
                        groupFactor   = line.GroupFactor;
                    }
                    else
                    {
                        this.shapingBusiness.ShapeLineBusiness.Group(lines);
                        // The group's factor goes to its first line, and UpdateGroupFactorLis is
                        // told which coordinates the shape's input type uses.
                        lines.First().GroupFactor = (UInt16)groupFactor;

                        if (this.singleShapeViewModel.ShapeInputType == ShapeInputType.HandKnitting)
                        {
                            this.shapingBusiness.ShapeLineBusiness.UpdateGroupFactorLis(lines.First(), CoordinateType.HandKnitting);
                        }
                        else if (this.singleShapeViewModel.ShapeInputType == ShapeInputType.Steps)
                        {
                            this.shapingBusiness.ShapeLineBusiness.UpdateGroupFactorLis(lines.First(), CoordinateType.Step);
                        }
                        else
                        {
                            this.shapingBusiness.ShapeLineBusiness.UpdateGroupFactorLis(lines.First(), CoordinateType.Stitch);
                        }

                        groupFactorId = 0;
                        groupFactor   = 0;
                        lines         = [];
                    }

                    if (line.GroupFactorId != 0)
                    {
                        groupFactorId = line.GroupFactorId;
                        groupFactor   = line.GroupFactor;
                        lines.Add(curvedLine);
                    }
                }
                else if (line.GroupFactorId != 0)
                {
                    lines.Add(curvedLine);
                }

                // Each sub-line keeps its block's id, but its own GroupFactor is set only when
                // both id and factor are nonzero.
                curvedLine.GroupFactorId = line.GroupFactorId;

                if (line.GroupFactorId != 0 && line.GroupFactor != 0)
                {
                    curvedLine.GroupFactor = line.GroupFactor;
                }

                if (this.singleShapeViewModel.ShapeInputType == ShapeInputType.HandKnitting)
                {
                    curvedLine.LineHandKnittingXInStitches = line.SteppingWidth * directionValue;
                    // Hand-knitting heights are stored in courses, half the file's value, so
                    // StufungHoehe 3 gives 1.5.
                    curvedLine.LineHandKnittingYInCourses  = line.SteppingHeight / 2d;
                    curvedLine.SteppingFactorHandKnitting      = line.Factor;

                    // For a non-Gore main line, an inward step (negative X) with a non-default
                    // AbkettelGrenze fixes the sub-line's function: with a threshold of 4, a step
                    // width of 5 becomes BindOff and 2 becomes Narrowing. All other sub-lines keep
                    // a dynamic function.
                    if (shapeLine.ShapeLineFunctionType != ShapeLineFunctionType.Gore && curvedLine.LineHandKnittingXInStitches < 0 && attributeNewBindingOffFromStepWidth != bindingOffFromStepWidth)
                    {
                        curvedLine.IsDynamicLineFunction = false;
                        if (Math.Abs(line.SteppingWidth) >= attributeNewBindingOffFromStepWidth)
                        {
                            curvedLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        }
                        else
                        {
                            curvedLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        }
                    }
                    else
                    {
                        curvedLine.IsDynamicLineFunction = true;
                    }
                }
                else
                {
                    // Outside hand knitting the block's values go to the stepping coordinates
                    // unhalved, with the same bind-off rule as above.
                    curvedLine.LineSteppingXInStitches = line.SteppingWidth * directionValue;
                    curvedLine.LineSteppingYInStitches = line.SteppingHeight;
                    curvedLine.SteppingFactor      = line.Factor;
                    if (shapeLine.ShapeLineFunctionType != ShapeLineFunctionType.Gore && curvedLine.LineSteppingXInStitches < 0 && attributeNewBindingOffFromStepWidth != bindingOffFromStepWidth)
                    {
                        curvedLine.IsDynamicLineFunction = false;
                        if (Math.Abs(line.SteppingWidth) >= attributeNewBindingOffFromStepWidth)
                        {
                            curvedLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;
                        }
                        else
                        {
                            curvedLine.ShapeLineFunctionType = ShapeLineFunctionType.Narrowing;
                        }
                    }
                    else
                    {
                        curvedLine.IsDynamicLineFunction = true;
                    }
                }

                // A sub-line stores its own width only when the block gives a nonzero width that
                // differs from the main line's; otherwise the width is set to null. Narrowing and
                // widening widths below follow the same rule.
                if (line.FadeOutWidth != 0 && line.FadeOutWidth != shapeLine.FadeOutViewModel.Width)
                {
                    curvedLine.FadeOutViewModel.Width = line.FadeOutWidth;
                }
                else
                {
                    curvedLine.FadeOutViewModel.Width = null;
                }

                if (line.NarrowingWidth != 0 && line.NarrowingWidth != shapeLine.NarrowingViewModel.Width)
                {
                    curvedLine.NarrowingViewModel.Width = line.NarrowingWidth;
                }
                else
                {
                    curvedLine.NarrowingViewModel.Width = null;
                }

                if (line.WideningWidth != 0 && line.WideningWidth != shapeLine.WideningViewModel.Width)
                {
                    curvedLine.WideningViewModel.Width = line.WideningWidth;
                }
                else
                {
                    curvedLine.WideningViewModel.Width = null;
                }

                // The filling references are cleared on every sub-line, whatever ReadAttributeData
                // set on the main line.
                curvedLine.NarrowingViewModel.FillingUnionKeyOrId = null;
                curvedLine.NarrowingViewModel.FillingPatternElementKeyOrId = null;
                curvedLine.NarrowingViewModel.ShapeNarrowingLook = null;
                curvedLine.WideningViewModel.FillingUnionKeyOrId = null;
                curvedLine.WideningViewModel.FillingPatternElementKeyOrId = null;
                curvedLine.BindOffViewModel.FillingUnionKeyOrId = null;

                curvedLine.FadeOutViewModel.FillingUnionKeyOrId = null;
                curvedLine.FadeOutViewModel.FillingPatternElementKeyOrId = null;

                // Each sub-line's geometry is updated with CoordinateType.Step, and its function
                // is recomputed afterwards.
                this.shapingBusiness.ShapeLineBusiness.UpdateShapeLineGeometry(curvedLine, CoordinateType.Step);
                this.shapingBusiness.ShapeLineBusiness.UpdateLineFunction(curvedLine);
            }

            // The last group is grouped only when its factor is nonzero, so a final run of blocks
            // whose GroupFactor is 0 stays ungrouped.
            if (groupFactor != 0)
            {
                this.shapingBusiness.ShapeLineBusiness.Group(lines);
                lines.First().GroupFactor = (UInt16)groupFactor;

                if (this.singleShapeViewModel.ShapeInputType == ShapeInputType.HandKnitting)
                {
                    this.shapingBusiness.ShapeLineBusiness.UpdateGroupFactorLis(lines.First(), CoordinateType.HandKnitting);
                }
                else if (this.singleShapeViewModel.ShapeInputType == ShapeInputType.Steps)
                {
                    this.shapingBusiness.ShapeLineBusiness.UpdateGroupFactorLis(lines.First(), CoordinateType.Step);
                }
                else
                {
                    this.shapingBusiness.ShapeLineBusiness.UpdateGroupFactorLis(lines.First(), CoordinateType.Stitch);
                }
            }
        }
        else
        {
            // Without curves the header's input type decides which file values become the line's
            // geometry: StufungX and StufungY for steps, NadelZahl and Reihen for stitches,
            // StufungX and half of StufungY for hand knitting.
            switch (this.singleShapeViewModel.ShapeInputType)
            {
                case ShapeInputType.Steps:
                    shapeLine.LineSteppingXInStitches = attributeStepXInStitches * directionValue;
                    shapeLine.LineSteppingYInStitches = attributeStepYInStitches;
                    shapeLine.SteppingFactor      = attributeIncreaseFactor;
                    break;

                case ShapeInputType.Stitches:
                    // The width takes directionValue's sign, so NadelZahl 8 on the left half of an
                    // increasing element gives -8.
                    shapeLine.LineSizeXInStitches = attributeWidth * directionValue;
                    shapeLine.LineSizeYInStitches = attributeHeight;
                    break;

                case ShapeInputType.HandKnitting:
                    shapeLine.LineHandKnittingXInStitches = attributeStepXInStitches * directionValue;
                    shapeLine.LineHandKnittingYInCourses  = attributeStepYInStitches / 2d;
                    shapeLine.SteppingFactorHandKnitting       = attributeIncreaseFactor;
                    break;
            }

            // Here the geometry update is given the shape's own input type, while curve sub-lines
            // above use CoordinateType.Step.
            this.shapingBusiness.ShapeLineBusiness.UpdateShapeLineGeometry(shapeLine, this.singleShapeViewModel.ShapeInputType);
        }

        // If the computed function already equals the file's Funktion it stays dynamic; otherwise
        // the file's value is fixed, except that a MultiStepNarrowing set by a FairIsle narrowing
        // in ReadAttributeData is kept.
        if (shapeLine.ShapeLineFunctionType == attributeFunction)
        {
            shapeLine.IsDynamicLineFunction = true;
        }
        else if(shapeLine.ShapeLineFunctionType != ShapeLineFunctionType.MultiStepNarrowing)
        {
            shapeLine.IsDynamicLineFunction = false;
            shapeLine.ShapeLineFunctionType = attributeFunction;
        }
    }

    /// <summary>
    /// Reads the attribute sections of one edge into one LineAttributes per section, then applies
    /// them to the main line. The first [Punkt] line ends the sections and hands the rest of the
    /// range to ReadLineDependendShapeMarkData. Returns the [Mindern] section's binding-off
    /// threshold, or without that section the last AbkettelGrenze read, or the project default.
    /// </summary>
    private UInt16 ReadAttributeData(Range<Int64> lineRange, ITableItemShapeLineViewModel shapeLine, Boolean firstLine)
    {
        Boolean useModuleColorStart  = false;
        Int32   isModuleColorStart   = -1;
        Int32   attributeCountMasches = 0;
        Int32   attributeWidth        = 0;
        // Int32.MaxValue means no [ModuleArt] has been read in the current section, and keys are
        // then read without filtering.
        Int32   moduleType            = Int32.MaxValue;
        Guid    attributeID           = Guid.Empty;
        Int32   attributeCount        = 0;
        Boolean attributeisFairIsle   = false;

        AttributeType tag = AttributeType.None;

        // Dictionary.Add throws ArgumentException if the same section tag appears twice in one
        // edge.
        Dictionary<AttributeType, LineAttributes> attr = [];

        IDefaultShapeLineValueData defaultShapeLineValueData = this.shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValues;
        IModuleCollection moduleCollection = this.shapeCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.ModuleCollection;

        UInt16 bindingOffFromStepWidth = this.singleShapeViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValues.BindingOffFromStepWidth;

        UInt16 attributeNewBindingOffFromStepWidth = bindingOffFromStepWidth;

        for (Int64 index = lineRange.From; index <= lineRange.To; index++)
        {
            String line = this.lines[index];

            if (line.Length == 0)
            {
                continue;
            }

            // A section tag or [Punkt] closes the open section, stores it and resets its values,
            // except AbkettelGrenze, which carries into the next section.
            if (AttributeTypeDictionary.ContainsKey(line) || line.StartsWith("[Punkt]"))
            {
                if (tag != AttributeType.None)
                {
                    attr.Add(tag, new LineAttributes
                                      {
                                          UseModuleColor = useModuleColorStart,
                                          CountStitches = attributeCountMasches,
                                          Width = attributeWidth,
                                          ID = attributeID,
                                          DoNotFadeOutJacquard = attributeCount == 1,
                                          IsFairIsle = attributeisFairIsle,
                                          BindingOffFromStepWidth = attributeNewBindingOffFromStepWidth
                        });

                    useModuleColorStart  = false;
                    isModuleColorStart   = -1;
                    attributeCountMasches = 0;
                    attributeWidth        = 0;
                    moduleType            = Int32.MaxValue;
                    attributeID           = Guid.Empty;
                    attributeCount        = 0;
                    attributeisFairIsle   = false;
                }

                if (line.StartsWith("[Punkt]"))
                {
                    // At most one line-bound mark per edge comes from here: the reader stops after
                    // the first mark it attaches and this loop breaks right after the call.
                    this.ReadLineDependendShapeMarkData(lineRange: new Range<Int64>(from: index, to: lineRange.To), shapeLine: shapeLine, firstLine: firstLine);
                    tag = AttributeType.None;
                    break;
                }

                tag = AttributeTypeDictionary[line];
                continue;
            }

            String[] valuePair = line.Split(separator: "=".ToCharArray());
            if ((valuePair.Length < 2) || (valuePair[0].Length < 2) || (valuePair[1].Length < 2))
            {
                continue;
            }

            // Remove the trailing character of the key
            String attributeKey = valuePair[0].Substring(0, valuePair[0].Length - 1);

            // Remove the leading character of the value
            String attributeValue = valuePair[1].Substring(1, valuePair[1].Length - 1);

            // After a [ModuleArt] line, keys are read only while its value equals
            // FuerAlleStrickarten: with FuerAlleStrickarten 2, keys after [ModuleArt] 2 are read
            // and keys after [ModuleArt] 3 are skipped until the next [ModuleArt].
            if ((moduleType != Int32.MaxValue) && (moduleType != isModuleColorStart) && (attributeKey != "[ModuleArt]"))
            {
                continue;
            }

            switch (attributeKey)
            {
                case "ModulFarbeVerwenden":
                    // Only the exact value "ja" counts as true.
                    useModuleColorStart = attributeValue == "ja";
                    break;

                case "FuerAlleStrickarten":
                    isModuleColorStart = Int32.TryParse(attributeValue, out Int32 forAllKnittingTechnique) ? forAllKnittingTechnique : 0;

                    // A value of Int32.MaxValue, the marker for no [ModuleArt], is replaced by 0.
                    if (isModuleColorStart == Int32.MaxValue)
                    {
                        isModuleColorStart = 0;
                    }

                    break;

                case "KeinAutomatAusblenden":
                    // Only 1 sets DoNotFadeOutJacquard when the section is stored.
                    attributeCount = Int32.TryParse(attributeValue, out Int32 outCount) ? outCount : 0;
                    break;

                case "AnzahlMaschen":
                    attributeCountMasches = Int32.TryParse(attributeValue, out Int32 twoColorCountMasches) ? twoColorCountMasches : 0;
                    break;

                case "[ModuleArt]":
                    moduleType = Int32.TryParse(attributeValue, out Int32 type) ? type : -1;
                    break;

                case "ID":
                    attributeID = Guid.TryParse(attributeValue, out Guid guid) ? guid : Guid.Empty;
                    break;

                case "Breite":
                    attributeWidth = Int32.TryParse(attributeValue, out Int32 width) ? width : 0;

                    break;

                case "FairIsleStatus":
                    attributeisFairIsle = (Int32.TryParse(attributeValue, out Int32 outFairIsle) ? outFairIsle : 0) == 1;

                    break;

                case "AbkettelGrenze":
                    // An unreadable or negative value, which does not fit UInt16, falls back to
                    // the project default.
                    attributeNewBindingOffFromStepWidth = UInt16.TryParse(attributeValue, out UInt16 attributeAbkettelGrenze) ? attributeAbkettelGrenze : bindingOffFromStepWidth;
                    break;
            }
        }

        // The last section has no closing tag when the range ends without [Punkt], so it is stored
        // here.
        if (tag != AttributeType.None)
        {
            attr.Add(tag, new LineAttributes
                          {
                              UseModuleColor = useModuleColorStart,
                              CountStitches = attributeCountMasches,
                              Width = attributeWidth,
                              ID = attributeID,
                              DoNotFadeOutJacquard = attributeCount == 1,
                              IsFairIsle = attributeisFairIsle,
                              BindingOffFromStepWidth = attributeNewBindingOffFromStepWidth
                });
        }

        // For each section, an id resolved to a module is written only when it differs from the
        // default, while an id that resolves to nothing, or no id, writes an explicit empty
        // reference; a width different from the default is written as well.
        if (attr.TryGetValue(AttributeType.FadeOut, out LineAttributes fadeOut))
        {
            if (fadeOut.ID != Guid.Empty)
            {
                UnionKeKeyOrId moduleKey = this.GetUnionKeyOrId(guid: fadeOut.ID, keCollection: moduleCollection);

                // GetUnionKeyOrId returns KeKey16.Empty when neither the project nor the
                // repository has the module.
                if (moduleKey != KeKey16.Empty)
                {
                    if (defaultShapeLineValueData.FadeOutFillingKnittingElementKeyOrId != moduleKey)
                    {
                        shapeLine.FadeOutViewModel.FillingUnionKeyOrId = moduleKey;
                    }
                }
                else
                {
                    shapeLine.FadeOutViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(Key16.Empty);
                }
            }
            else
            {
                shapeLine.FadeOutViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(Key16.Empty);
            }

            if ((UInt16)fadeOut.Width != defaultShapeLineValueData.FadeOutWidth)
            {
                shapeLine.FadeOutViewModel.Width = (UInt16)fadeOut.Width;
            }

            // Written whenever the section exists, even when it equals the default.
            shapeLine.FadeOutViewModel.IsNoFadeOutInJacquards = fadeOut.DoNotFadeOutJacquard;
        }

        if (attr.TryGetValue(key: AttributeType.Narrowing, out LineAttributes narrowing))
        {
            // FairIsleStatus 1 makes the line a fixed MultiStepNarrowing, which ReadLineData keeps
            // when it applies Funktion.
            if (narrowing.IsFairIsle)
            {
                shapeLine.ShapeLineFunctionType                    = ShapeLineFunctionType.MultiStepNarrowing;
                shapeLine.IsDynamicLineFunction = false;
            }

            if (narrowing.ID != Guid.Empty)
            {
                UnionKeKeyOrId gesetzKeyId = this.GetUnionKeyOrId(guid: narrowing.ID, keCollection: moduleCollection);

                if (gesetzKeyId != KeKey16.Empty)
                {
                    if (defaultShapeLineValueData.NarrowingFillingUnionKeyOrId != gesetzKeyId)
                    {
                        shapeLine.NarrowingViewModel.FillingUnionKeyOrId = gesetzKeyId;
                    }
                }
                else
                {
                    shapeLine.NarrowingViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);
                }
            }
            else
            {
                shapeLine.NarrowingViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);
            }

            if ((UInt16)narrowing.Width != defaultShapeLineValueData.NarrowingWidth)
            {
                // On a MultiStepNarrowing line a width of 0 is not written.
                if (shapeLine.ShapeLineFunctionType != ShapeLineFunctionType.MultiStepNarrowing || narrowing.Width != 0)
                {
                    shapeLine.NarrowingViewModel.Width = (UInt16)narrowing.Width;
                }
            }
            // The [Mindern] section's threshold is the one returned, overriding any AbkettelGrenze
            // read later.
            attributeNewBindingOffFromStepWidth = narrowing.BindingOffFromStepWidth;
        }

        if (attr.TryGetValue(AttributeType.Widening, out LineAttributes widening))
        {
            if (widening.ID != Guid.Empty)
            {
                UnionKeKeyOrId gesetzKeyId = this.GetUnionKeyOrId(guid: widening.ID, keCollection: moduleCollection);

                if (gesetzKeyId != KeKey16.Empty)
                {
                    if (defaultShapeLineValueData.WideningFillingUnionKeyOrId != gesetzKeyId)
                    {
                        shapeLine.WideningViewModel.FillingUnionKeyOrId = gesetzKeyId;
                    }
                }
                else
                {
                    shapeLine.WideningViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(Key16.Empty);
                }
            }
            else
            {
                shapeLine.WideningViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(Key16.Empty);
            }

            if ((UInt16)widening.Width != defaultShapeLineValueData.WideningWidth)
            {
                shapeLine.WideningViewModel.Width = (UInt16)widening.Width;
            }
        }

        if (attr.TryGetValue(AttributeType.BindOff, out LineAttributes bindOff))
        {
            if (bindOff.ID != Guid.Empty)
            {
                UnionKeKeyOrId gesetzKeyId = this.GetUnionKeyOrId(guid: bindOff.ID, keCollection: moduleCollection);

                if (gesetzKeyId != KeKey16.Empty)
                {
                    if (defaultShapeLineValueData.BindOffKnittingElement != gesetzKeyId)
                    {
                        shapeLine.BindOffViewModel.FillingUnionKeyOrId = gesetzKeyId;
                    }
                }
                else
                {
                    shapeLine.BindOffViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);
                }
            }
            else
            {
                shapeLine.BindOffViewModel.FillingUnionKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);
            }
        }

        return attributeNewBindingOffFromStepWidth;
    }

    /// <summary>
    /// Returns the key of a stitch-length row for an NP value and optional index: an existing
    /// non-Direct row with the same NpIndex whose main node holds that NP value, or else a new
    /// Index row with the next free key.
    /// </summary>
    Key16 GetNpIndex(Int32 value, UInt16? index)
    {
        ITableRefStitchLength stitchLengthTable = this.singleShapeViewModel.ShapeData.PatternProject.TableStitchLength;
        // The Int32? comparison lets a null index match only rows with no index; for value 12 and
        // index null, a row with index 3 does not match even if it holds 12.
        Key16?                stitchLengthKey   = stitchLengthTable.FirstOrDefault(sl => ((Int32?)sl.NpIndex == (Int32?)index) && (sl.ItemType != TableItemStitchLengthType.Direct) && sl.MainNode.GaugeNpMmValues.Any(val => ((Int32?)val.NpValue == (Int32?)value)))?.Key;

        if (stitchLengthKey != null)
        {
            return (Key16)stitchLengthKey;
        }

        ITableItemRefStitchLength newItem = stitchLengthTable.CreateItem();
        newItem.Key        = stitchLengthTable.GetNextFreeKey();
        newItem.ItemType   = TableItemStitchLengthType.Index;
        newItem.NpIndex = index;
        newItem.MainNode.Description = "From Import SHP";

        // The new row gets the same NP value for every gauge id listed by
        // GaugeDefinitionForOwnModulesAndTemplates.
        foreach (Byte gaugeId in GaugeDefinitionForOwnModulesAndTemplates.GaugeIds)
        {
            IStitchLengthGaugeNpMmValue value1 = newItem.MainNode.CreateGaugeNpMmValue(gaugeId);
            // The cast keeps the low 16 bits, so a value above 65535 wraps.
            value1.NpValue = (UInt16)value;
            newItem.MainNode.AddGaugeNpMmValue(value1);
        }

        stitchLengthTable.Add(newItem);

        return newItem.Key;
    }

    /// <summary>
    /// Left marks are read in every case; right marks only when the base element's geometry is
    /// NotMirrored. With a mirrored base, ReadFreeShapeMarkData also sets the knitting element of
    /// each left mark's mirrored partner.
    /// </summary>
    private void CreateFreeShapeMarks()
    {
        foreach (Range<Int64> range in this.leftShapeMarks)
        {
            this.ReadFreeShapeMarkData(range);
        }

        if (this.singleShapeViewModel.BaseShapeElementDataViewModel.GeometryMirrorType == MirrorKind.NotMirrored)
        {
            foreach (Range<Int64> range in this.rightShapeMarks)
            {
                this.ReadFreeShapeMarkData(range);
            }
        }
    }

    /// <summary>
    /// Creates one free mark from a [Punkt] block: NadelZahl and Reihen give its position, and the
    /// first ID line ends the reading, so position keys after ID are ignored. Without an ID the
    /// mark is still placed but gets no knitting element here.
    /// </summary>
    private void ReadFreeShapeMarkData(Range<Int64> lineRange)
    {
        IModuleCollection moduleCollection = this.shapeCollectionViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection;

        Guid attributeID     = Guid.Empty;
        Int32 attributeWidth  = 0;
        Int32 attributeHeight = 0;

        for (Int64 index = lineRange.From; index <= lineRange.To; index++)
        {
            Boolean done = false;

            String line = this.lines[index];

            if (line.Length == 0)
            {
                continue;
            }

            String[] valuePair = line.Split(separator: "=".ToCharArray());
            if ((valuePair.Length < 2) || (valuePair[0].Length < 2) || (valuePair[1].Length < 2))
            {
                continue;
            }

            // Remove the trailing character of the key
            String attributeKey = valuePair[0].Substring(0, valuePair[0].Length - 1);

            // Remove the leading character of the value
            String attributeValue = valuePair[1].Substring(1, valuePair[1].Length - 1);

            switch (attributeKey)
            {
                case "NadelZahl":
                    attributeWidth = Int32.TryParse(attributeValue, out Int32 width) ? width : 0;
                    break;

                case "Reihen":
                    attributeHeight = Int32.TryParse(attributeValue, out Int32 height) ? height : 0;
                    break;

                case "ID":
                    attributeID = Guid.TryParse(attributeValue, out Guid guid) ? guid : Guid.Empty;
                    done        = true;
                    break;
            }

            if (done)
            {
                break;
            }
        }

        // The base element's mirror state is passed on; when the created point reports
        // IsMirroredOnVerticalOriginAxis, its mirrored partner's mark below receives the same
        // knitting element.
        ITableItemGradingPointViewModel shapeMarkGradingPoint = this.shapingBusiness.SingleShapeBusiness.CreateGradingPointForShapeMarkForLineShape(this.singleShapeViewModel, attributeWidth, attributeHeight, this.singleShapeViewModel.BaseShapeElementDataViewModel.GeometryMirrorType == MirrorKind.Mirrored, MarkContentKind.KnittingElement);
        // The mark is found through the key of the grading point just created; if none matches,
        // the block adds nothing further.
        ITableItemShapeMarkViewModel shapeMarkViewModel = this.singleShapeViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.GradingPointKey.Key == shapeMarkGradingPoint.Key.Key);

        if (shapeMarkViewModel == null)
        {
            return;
        }

        if (attributeID != Guid.Empty)
        {
            UnionKeKeyOrId gesetzKeyId = this.GetUnionKeyOrId(guid: attributeID, keCollection: moduleCollection);

            if (gesetzKeyId != KeKey16.Empty)
            {
                shapeMarkViewModel.KnittingElement = gesetzKeyId;
            }
            else
            {
                shapeMarkViewModel.KnittingElement = new UnionKeKeyOrId(Key16.Empty);
            }

            // First throws InvalidOperationException if a point reports itself mirrored but has no
            // mirrored dependency.
            ITableItemGradingPointViewModel mirroredGradingPoint = shapeMarkGradingPoint.IsMirroredOnVerticalOriginAxis ? shapeMarkGradingPoint.GradingPointDependenciesCollection.First(dp => dp.IsMirroredOnVerticalOriginAxis).KindMirrorGradingPointMirroredViewModel : null;

            if (mirroredGradingPoint == null)
            {
                return;
            }

            ITableItemShapeMarkViewModel shapeMarkViewModelMirroredRight = this.singleShapeViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(sm => sm.GradingPointKey.Key == mirroredGradingPoint.Key.Key);

            if (shapeMarkViewModelMirroredRight == null)
            {
                return;
            }

            if (gesetzKeyId != KeKey16.Empty)
            {
                shapeMarkViewModelMirroredRight.KnittingElement = gesetzKeyId;
                // The mirrored mark is set to RightBottom alignment only when a module was found.
                shapeMarkViewModelMirroredRight.Alignment = ShapeSideAnchor.RightBottom;
            }
            else
            {
                shapeMarkViewModelMirroredRight.KnittingElement = new UnionKeKeyOrId(Key16.Empty);
            }
        }
    }

    /// <summary>
    /// Reads one line-bound mark starting at the [Punkt] line that ReadAttributeData found. X, Y,
    /// ID and the [Punkt] value collect until BorderWidthDown, which builds the mark; it is
    /// attached to the line only when an ID was read, and reading then stops.
    /// </summary>
    private void ReadLineDependendShapeMarkData(Range<Int64> lineRange, ITableItemShapeLineViewModel shapeLine, Boolean firstLine)
    {
        IModuleCollection moduleCollection = this.shapeCollectionViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection;

        Boolean isDone = false;

        Guid        attributeID          = Guid.Empty;
        Int32       attributeX           = 0;
        Int32       attributeY           = 0;
        ShapeMarkLinePos attributeAtMMExtra = ShapeMarkLinePos.AtStartPosition;

        for (Int64 index = lineRange.From; index <= lineRange.To; index++)
        {
            String line = this.lines[index];

            if (line.Length == 0)
            {
                continue;
            }

            String[] valuePair = line.Split(separator: "=".ToCharArray());
            if ((valuePair.Length < 2) || (valuePair[0].Length < 2) || (valuePair[1].Length < 2))
            {
                continue;
            }

            // Remove the trailing character of the key
            String attributeKey = valuePair[0].Substring(0, valuePair[0].Length - 1);

            // Remove the leading character of the value
            String attributeValue = valuePair[1].Substring(1, valuePair[1].Length - 1);

            switch (attributeKey)
            {
                case "[Punkt]":
                    // A [Punkt] value of 0, or an unreadable one, puts the mark at the line's
                    // start; any other number puts it at the end.
                    attributeAtMMExtra = (Int32.TryParse(attributeValue, out Int32 ex) ? ex : 0) == 0 ? ShapeMarkLinePos.AtStartPosition : ShapeMarkLinePos.AtEndPosition;
                    break;

                case "X":
                    attributeX = Int32.TryParse(attributeValue, out Int32 x) ? x : 0;
                    break;

                case "Y":
                    attributeY = Int32.TryParse(attributeValue, out Int32 y) ? y : 0;
                    break;

                case "ID":
                    attributeID = Guid.TryParse(attributeValue, out Guid guid) ? guid : Guid.Empty;
                    break;

                case "BorderWidthDown":
                    // On an element's first edge the X offset is reduced by one, and the change is
                    // kept, so a second BorderWidthDown on that edge reduces it again.
                    if (firstLine)
                    {
                        attributeX--;
                    }

                    ITableItemRefShapeMark tableItem = this.singleShapeViewModel.CreateTableItemShapeMark();
                    tableItem.ShapeMarkKind           = ShapeMarkKind.LineDependend;
                    tableItem.MarkContentKind         = MarkContentKind.KnittingElement;
                    tableItem.OffsetInStitchesAtShapeLine = new Position<Int32>(x: attributeX, y: attributeY);
                    // Marks on left-half lines align at RightBottom, all others at LeftBottom.
                    tableItem.Alignment               = shapeLine.LineLocationForMainLine == LineLocation.LeftHalf ? ShapeSideAnchor.RightBottom : ShapeSideAnchor.LeftBottom;
                    tableItem.PositionAtShapeLine     = attributeAtMMExtra;

                    if (attributeID != Guid.Empty)
                    {
                        UnionKeKeyOrId gesetzKeyId = this.GetUnionKeyOrId(guid: attributeID, keCollection: moduleCollection);

                        if (gesetzKeyId != KeKey16.Empty)
                        {
                            tableItem.KnittingElement = gesetzKeyId;
                        }
                        else
                        {
                            tableItem.KnittingElement = new UnionKeKeyOrId(Key16.Empty);
                        }

                        // Without an ID the item built above is not attached, and reading
                        // continues with the next line.
                        shapeLine.AddLineDependentTableItemShapeMark(tableItem);
                        isDone = true;
                        break;
                    }

                    break;
            }

            if (isDone)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Loads the resource mapping into guidDictionary. The dictionary is recreated on each call, so
    /// every import starts from the resource alone.
    /// </summary>
    private void GetGuidDictionary()
    {
        this.guidDictionary = new Dictionary<Guid, (Guid, Boolean)>();

        Assembly assembly     = Assembly.GetExecutingAssembly();
        String   resourceName = assembly.GetManifestResourceNames().FirstOrDefault(name => name.Contains("M1Guids2CpsGuids.txt"));

        if (resourceName != null)
        {
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            this.ReadConfigFile(stream);
        }
    }

    private void ReadConfigFile(Stream stream)
    {
        Boolean isInBlockComment = false;

        using (StreamReader reader = new StreamReader(stream))
        {
            String line;

            while ((line = reader.ReadLine()) != null)
            {
                if (line == String.Empty)
                {
                    continue;
                }

                if (line.StartsWith("/*"))
                {
                    isInBlockComment = true;
                    continue;
                }

                if (isInBlockComment)
                {
                    if (line.EndsWith("*/"))
                    {
                        isInBlockComment = false;
                    }

                    continue;
                }

                if (line.StartsWith("//"))
                {
                    continue;
                }

                String[] columns = line.Split(",".ToCharArray());

                if ((columns.Length < 3) || String.IsNullOrEmpty(columns[0]) || !moduleTags.Contains(columns[0]))
                {
                    continue;
                }

                // The ids are trimmed but the tag is not, and a source id equal to Guid.Empty is
                // skipped. Dictionary.Add throws ArgumentException if a source id appears twice.
                if (Guid.TryParse(columns[1].Trim(), out Guid m1Guid) && (m1Guid != Guid.Empty) && Guid.TryParse(columns[2].Trim(), out Guid newGuid))
                {
                    this.guidDictionary.Add(m1Guid, (newGuid, false));
                }
            }
        }

        stream.Close();
    }

    /// <summary>
    /// Translates a file id into a reference for this project. Needle-action ids return at once as
    /// id references; other ids go through kwStructureGuidDictionary for Kw shapes, or
    /// moduleGuidDictionary and then moduleGuidDictionaryToRight otherwise, with the resource
    /// mapping used only when those tables lack the id. The result is the project module's key,
    /// else the id if the repository has such a module, else KeKey16.Empty.
    /// </summary>
    private UnionKeKeyOrId GetUnionKeyOrId(Guid guid, IModuleCollection keCollection)
    {
        Boolean moduleShouldBeAddedToTheRightCorner = false;

        // Needle-action ids skip every further lookup and are not checked against the project or
        // the repository.
        if (ImportSHP.needleActionGuidDictionary.TryGetValue(guid, out Guid type))
        {
            return new UnionKeKeyOrId(type);
        }

        if(this.isShapeKw)
        {
            if (ImportSHP.kwStructureGuidDictionary.ContainsKey(guid))
            {
                guid = ImportSHP.kwStructureGuidDictionary[guid];
            }
            else if (this.guidDictionary.ContainsKey(guid))
            {
                guid = this.guidDictionary[guid].Item1;
            }
        }
        else
        {
            if (ImportSHP.moduleGuidDictionary.ContainsKey(guid))
            {
                guid = ImportSHP.moduleGuidDictionary[guid];
            }
            else if(ImportSHP.moduleGuidDictionaryToRight.ContainsKey(guid))
            {
                // Ids from this table are flagged so the result is returned with
                // KnittingTechnology.OneXOne and MirrorKind.Mirrored.
                guid = ImportSHP.moduleGuidDictionaryToRight[guid];
                moduleShouldBeAddedToTheRightCorner = true;
            }
            else if (this.guidDictionary.ContainsKey(guid))
            {
                guid = this.guidDictionary[guid].Item1;
            }
        }

        KeKey16 keKey16 = KeKey16.Empty;
        
        // A module already in the project wins over the repository; for flagged ids its unflagged
        // key is combined with OneXOne and Mirrored.
        if (keCollection.ModuleRegionHosts.FirstOrDefault(a => a.Id == guid) is { } moduleRegionHostViewModel)
        {
            if(!moduleShouldBeAddedToTheRightCorner)
                return new UnionKeKeyOrId(moduleRegionHostViewModel.Module.Key);

            return new UnionKeKeyOrId(moduleRegionHostViewModel.Module.Key.UnFlaggedKey, KnittingTechnology.OneXOne,
                                      MirrorKind.Mirrored);
        }

        if (DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(guid) is IRepositoryModule)
        {
            if(moduleShouldBeAddedToTheRightCorner)
                return new UnionKeKeyOrId(guid, KnittingTechnology.OneXOne,
                                          MirrorKind.Mirrored);

            return new UnionKeKeyOrId(guid);
        }

        // Callers compare the result with KeKey16.Empty to tell an unresolved id from a found
        // module.
        return keKey16;
    }

    /// <summary>
    /// Attribute section tags inside an edge, matched against whole lines by ReadLineData and
    /// ReadAttributeData.
    /// </summary>
    private static readonly Dictionary<String, AttributeType> AttributeTypeDictionary = new Dictionary<String, AttributeType>
    {
        { "[Ausblenden]", AttributeType.FadeOut },
        { "[Mindern]", AttributeType.Narrowing },
        { "[Zunehmen]", AttributeType.Widening },
        { "[Abketteln]", AttributeType.BindOff }
    };

    /// <summary>
    /// Section tags that split the file into element headers, edge lists and mark lists; matched
    /// against whole lines by CreateShape and GetStitchDensityValues.
    /// </summary>
    private static readonly Dictionary<String, MainTagType> MainTagTypeDictionary = new Dictionary<String, MainTagType>
    {
        { "[Element]", MainTagType.Element },
        { "[LinienLinks]", MainTagType.LeftLines },
        { "[LinienRechts]", MainTagType.RightLines },
        { "[PunkteLinks]", MainTagType.LeftMarks },
        { "[PunkteRechts]", MainTagType.RightMarks }
    };

    /// <summary>
    /// Maps the Funktion number to a line function; numbers not listed also become WithoutFunction
    /// in ReadLineData.
    /// </summary>
    private static readonly Dictionary<Int32, ShapeLineFunctionType> ShapeLineFunctionDictionary = new Dictionary<Int32, ShapeLineFunctionType>
    {
        { 0, ShapeLineFunctionType.WithoutFunction },
        { 1, ShapeLineFunctionType.Narrowing },
        { 2, ShapeLineFunctionType.Widening },
        { 3, ShapeLineFunctionType.BindOff },
        { 4, ShapeLineFunctionType.WithoutFunction },
        { 5, ShapeLineFunctionType.WithoutFunction },
        { 6, ShapeLineFunctionType.WithoutFunction },
        { 7, ShapeLineFunctionType.WithoutFunction },
        { 8, ShapeLineFunctionType.WithoutFunction },
        { 9, ShapeLineFunctionType.Gore },
        { 10, ShapeLineFunctionType.WithoutFunction }
    };

    /// <summary>
    /// Tag ids of another version's element types (2, 4-7, 10, 11) are commented out; they and any
    /// unlisted id keep the Base type in CreateShapeElements.
    /// </summary>
    private static readonly Dictionary<Int32, ShapeElementType> ShapeElementTypeDictionary = new Dictionary<Int32, ShapeElementType>
    {
        { 1, ShapeElementType.Base },
        // other version: { 2, ShapeElementType.FirstHalf },
        // other version: { 4, ShapeElementType.CutoffHalf },
        // other version: { 5, ShapeElementType.Cutoff },
        // other version: { 6, ShapeElementType.CutoffHalf },
        // other version: { 7, ShapeElementType.SecondHalf },
        // other version: { 10, ShapeElementType.Pocket },
        // other version: { 11, ShapeElementType.Buttonhole }
    };

    /// <summary>
    /// Allowed first columns of the resource mapping; lines with any other tag are skipped by
    /// ReadConfigFile.
    /// </summary>
    private static readonly String[] moduleTags =
    {
        "NarrowingFormModule",
        "NarrowingFormModule_1x1",
        "WideningFormModule",
        "WideningFormModule_1x1",
        "BindOffFormModule",
        "BindOffFormModule_1x1",
        "MultiNarrowingFormModule"
    };

    /// <summary>
    /// File ids that GetUnionKeyOrId hands back as direct id references before any other table;
    /// several source ids share a target.
    /// </summary>
    private static readonly Dictionary<Guid, Guid> needleActionGuidDictionary = new Dictionary<Guid, Guid>
    {
        { Guid.Parse("{8BA020E3-AFBA-46f4-99A5-9DD47B54703E}"), Guid.Parse("{eeec02f2-dedc-4cf9-b533-aa83e245af09}") },
        { Guid.Parse("{B8632F52-827E-4007-8A17-AEA46BF51314}"), Guid.Parse("{c9b79f8b-e242-44b0-a66b-427a340fc1ee}") },
        { Guid.Parse("{B64E45F6-3FBA-40ba-BF12-FE2D8365FAC4}"), Guid.Parse("{7e791f80-53ff-405e-b324-608c57bc1fbd}") },
        { Guid.Parse("{C9DC29BA-A0EC-46ac-84A6-397973796B33}"), Guid.Parse("{d498380b-d419-49fd-91e8-28530b6a33d9}") },
        { Guid.Parse("{B2CBAC27-E858-4626-AF3F-6FBC35C48F34}"), Guid.Parse("{1ef1aace-f5b1-48c8-8b72-325dd63462bc}") },
        { Guid.Parse("{55532F98-B737-46d7-B136-CF6F0253067C}"), Guid.Parse("{B28F814B-F5D1-4A84-9F4B-64C4F7454B6B}") },
        { Guid.Parse("{EA4BB0BD-3918-49a4-B47D-0FED565A1634}"), Guid.Parse("{10681FC5-479F-4F14-BBE0-14BCB701517E}") },
        { Guid.Parse("{3749388C-E5E1-4fc3-B34D-BE3961B88340}"), Guid.Parse("{eeec02f2-dedc-4cf9-b533-aa83e245af09}") },
        { Guid.Parse("{DF273680-C258-45ff-966E-FE4C4475FCBB}"), Guid.Parse("{c9b79f8b-e242-44b0-a66b-427a340fc1ee}") },
        { Guid.Parse("{090A0AF8-D93D-40ab-B049-A5B464429F75}"), Guid.Parse("{eeec02f2-dedc-4cf9-b533-aa83e245af09}") },
        { Guid.Parse("{57C7DC62-67D4-4d9e-B093-6213CDE2B865}"), Guid.Parse("{c9b79f8b-e242-44b0-a66b-427a340fc1ee}") },
        { Guid.Parse("{B5009BE8-9D3E-4c00-9582-523D39A7A3A3}"), Guid.Parse("{eeec02f2-dedc-4cf9-b533-aa83e245af09}") }
    };

    /// <summary>
    /// Replacement ids for non-Kw shapes, checked before moduleGuidDictionaryToRight and the
    /// resource mapping.
    /// </summary>
    private static readonly Dictionary<Guid, Guid> moduleGuidDictionary = new Dictionary<Guid, Guid>
    {
        { Guid.Parse("{E7B3FDC1-FF10-11d3-BCFC-00A0C9FC1475}"), Guid.Parse("{289BD2DC-B57F-49BF-9B95-2DCC277E3A6F}") },
        { Guid.Parse("{B76F0CE8-1BD6-4a8d-A0B2-660C918D0FAC}"), Guid.Parse("{7818be39-6538-4128-8113-5dd8aca12807}") },
        { Guid.Parse("{352D366A-7B4E-465c-B54A-2DFE5943DF86}"), Guid.Parse("{7818be39-6538-4128-8113-5dd8aca12807}") },
        { Guid.Parse("{FB05F2BC-9D7E-11d3-BE1C-00A0C9ECEF97}"), Guid.Parse("{13770cb4-9d81-11d3-be1c-00a0c9ecef97}") },
        { Guid.Parse("{C5B19ACA-DD54-11d3-BE32-00A0C9ECEF97}"), Guid.Parse("{13770cb4-9d81-11d3-be1c-00a0c9ecef97}") },
        { Guid.Parse("{246B9D89-B46D-11d3-BE29-00A0C9ECEF97}"), Guid.Parse("{246b9d8a-b46d-11d3-be29-00a0c9ecef97}") },
        { Guid.Parse("{C5B19ACB-DD54-11d3-BE32-00A0C9ECEF97}"), Guid.Parse("{246b9d8a-b46d-11d3-be29-00a0c9ecef97}") },
        { Guid.Parse("{246B9D94-B46D-11d3-BE29-00A0C9ECEF97}"), Guid.Parse("{246b9d95-b46d-11d3-be29-00a0c9ecef97}") }
    };

    /// <summary>
    /// Replacement ids for non-Kw shapes whose result GetUnionKeyOrId returns with OneXOne and
    /// Mirrored.
    /// </summary>
    private static readonly Dictionary<Guid, Guid> moduleGuidDictionaryToRight = new Dictionary<Guid, Guid>
    {
        { Guid.Parse("{9F674B73-0AFD-11d4-BE04-00A0C9ED653B}"), Guid.Parse("{9F674B72-0AFD-11d4-BE04-00A0C9ED653B}") },
        { Guid.Parse("{00B52E3B-04D9-11d4-8012-00A0C9ED0767}"), Guid.Parse("{00B52E3A-04D9-11d4-8012-00A0C9ED0767}") },
        { Guid.Parse("{00B52E3D-04D9-11d4-8012-00A0C9ED0767}"), Guid.Parse("{00B52E3C-04D9-11d4-8012-00A0C9ED0767}") },
        { Guid.Parse("{A0038068-01E3-11d4-8010-00A0C9ED0767}"), Guid.Parse("{17E99089-01D1-11d4-8010-00A0C9ED0767}") },
        { Guid.Parse("{067B4FDA-01E6-11d4-8010-00A0C9ED0767}"), Guid.Parse("{067B4FD9-01E6-11d4-8010-00A0C9ED0767}") },
        { Guid.Parse("{215A4BB6-00EA-11d4-800F-00A0C9ED0767}"), Guid.Parse("{215A4BB5-00EA-11d4-800F-00A0C9ED0767}") },
        { Guid.Parse("{215A4BD4-00EA-11d4-800F-00A0C9ED0767}"), Guid.Parse("{215A4BD2-00EA-11d4-800F-00A0C9ED0767}") },
        { Guid.Parse("{57FAE224-0024-11d4-800F-00A0C9ED0767}"), Guid.Parse("{57FAE21F-0024-11d4-800F-00A0C9ED0767}") },
        { Guid.Parse("{215A4BCC-00EA-11d4-800F-00A0C9ED0767}"), Guid.Parse("{215A4BCB-00EA-11d4-800F-00A0C9ED0767}") },
        { Guid.Parse("{2693B6AE-000E-11d4-800F-00A0C9ED0767}"), Guid.Parse("{2693B6AB-000E-11d4-800F-00A0C9ED0767}") },
        { Guid.Parse("{D16B83D1-0B1B-11d4-8016-00A0C9ED0767}"), Guid.Parse("{41664F88-0F06-11d4-8017-00A0C9ED0767}") },
        { Guid.Parse("{9F4FFCF3-0C98-11d4-8016-00A0C9ED0767}"), Guid.Parse("{E04385C2-0CA2-11d4-8016-00A0C9ED0767}") },
        { Guid.Parse("{41664F02-0F06-11d4-8017-00A0C9ED0767}"), Guid.Parse("{41664F06-0F06-11d4-8017-00A0C9ED0767}") },
        { Guid.Parse("{3D77B1C8-153C-11d4-801D-00A0C9ED0767}"), Guid.Parse("{3D77B1CC-153C-11d4-801D-00A0C9ED0767}") },
        { Guid.Parse("{3D77B1C4-153C-11d4-801D-00A0C9ED0767}"), Guid.Parse("{3D77B1BE-153C-11d4-801D-00A0C9ED0767}") },
        { Guid.Parse("{3D77B1B1-153C-11d4-801D-00A0C9ED0767}"), Guid.Parse("{3D77B1B8-153C-11d4-801D-00A0C9ED0767}") },
        { Guid.Parse("{23C88F1B-14A4-11d4-801D-00A0C9ED0767}"), Guid.Parse("{3D77B1A8-153C-11d4-801D-00A0C9ED0767}") },
        { Guid.Parse("{23C88F0F-14A4-11d4-801D-00A0C9ED0767}"), Guid.Parse("{23C88F15-14A4-11d4-801D-00A0C9ED0767}") },
        { Guid.Parse("{23C88D51-14A4-11d4-801D-00A0C9ED0767}"), Guid.Parse("{23C88EDA-14A4-11d4-801D-00A0C9ED0767}") },
        { Guid.Parse("{4B1B1380-54C3-4eed-A34F-089C71B18922}"), Guid.Parse("{335788F7-6CC6-4503-9C74-4804ABFEEEC6}") },
        { Guid.Parse("{6E641454-CFDB-11d2-AE47-0000F8081442}"), Guid.Parse("{6E641453-CFDB-11d2-AE47-0000F8081442}") },
        { Guid.Parse("{9CF77C6F-CAD4-11d3-BFFD-00A0C9ED0767}"), Guid.Parse("{F13ACA25-3609-11d3-BDFD-00A0C9ECEF97}") },
        { Guid.Parse("{83384FEE-CAF8-11d2-AE42-0000F8081442}"), Guid.Parse("{83384FED-CAF8-11d2-AE42-0000F8081442}") },
        { Guid.Parse("{6E641456-CFDB-11d2-AE47-0000F8081442}"), Guid.Parse("{6E641455-CFDB-11d2-AE47-0000F8081442}") },
        { Guid.Parse("{9CF77C6D-CAD4-11d3-BFFD-00A0C9ED0767}"), Guid.Parse("{947C6C07-02C5-11d3-AE80-0000F8081442}") },
        { Guid.Parse("{83384FE7-CAF8-11d2-AE42-0000F8081442}"), Guid.Parse("{B9FDA293-CAEA-11d2-AE42-0000F8081442}") },
        { Guid.Parse("{6E641458-CFDB-11d2-AE47-0000F8081442}"), Guid.Parse("{6E641457-CFDB-11d2-AE47-0000F8081442}") },
        { Guid.Parse("{9CF77C70-CAD4-11d3-BFFD-00A0C9ED0767}"), Guid.Parse("{947C6C0E-02C5-11d3-AE80-0000F8081442}") },
        { Guid.Parse("{DD9E0459-CB1F-11d2-AE42-0000F8081442}"), Guid.Parse("{B95A2B44-CB19-11d2-AE42-0000F8081442}") },
        { Guid.Parse("{F522DEDB-3508-11d3-AEAC-0000F8081442}"), Guid.Parse("{F522DED8-3508-11D3-AEAC-0000F8081442}") },
        { Guid.Parse("{F522DED4-3508-11d3-AEAC-0000F8081442}"), Guid.Parse("{9F6E7DB8-3506-11D3-AEAC-0000F8081442}") },
        { Guid.Parse("{E7B3FDC8-FF10-11d3-BCFC-00A0C9FC1475}"), Guid.Parse("{289BD2DC-B57F-49BF-9B95-2DCC277E3A6F}") }
    };

    /// <summary>
    /// Replacement ids for Kw shapes, checked before the resource mapping; the two module tables
    /// above are not consulted for Kw shapes.
    /// </summary>
    private static readonly Dictionary<Guid, Guid> kwStructureGuidDictionary = new Dictionary<Guid, Guid>
    {
        { Guid.Parse("{FB0446B0-B945-4c0e-B7FB-C651ACA0313B}"), Guid.Parse("{AD006A7C-315B-42D7-15A0-C579764AF96A}") },
        { Guid.Parse("{25FF7A37-FCF7-41fd-9964-7B2D2A251914}"), Guid.Parse("{2EF3052D-633F-443C-3162-79C5F82EFB6D}") },
        { Guid.Parse("{D67FD782-A662-4d53-84F8-6D29C190001B}"), Guid.Parse("{A8960D15-3D35-420F-04D9-17CE77C5E3CD}") },
        { Guid.Parse("{DB1AC2C1-5BA5-4236-881E-CCA000DD9E5B}"), Guid.Parse("{C7F4DD13-227D-453C-391F-5DB0E8A6E567}") },
        { Guid.Parse("{30127149-17BB-45da-83A3-C1F7840A96A1}"), Guid.Parse("{B8898E97-E1C3-423C-22BD-484422BA8DCF}") },
        { Guid.Parse("{8BD468D9-44BC-4cb7-8DC1-3DBF89508B90}"), Guid.Parse("{0AC4F611-443B-4164-19B9-B72F01FFF2D3}") },
        { Guid.Parse("{FA9D8C8C-0FD1-4525-AC7E-E969E2B870DC}"), Guid.Parse("{F4FDFFE6-EFAF-4552-2F64-E07360BCF50D}") },
        { Guid.Parse("{7523CA04-1ACA-4568-836E-1801072BA32D}"), Guid.Parse("{34F49982-C736-4955-32FF-6D6F8BA36061}") },
        { Guid.Parse("{8972ABA8-9440-4352-895B-DD4672E4DB40}"), Guid.Parse("{1752E6ED-C369-4A4C-3882-67052F294EE5}") },
        { Guid.Parse("{115698FB-6FBC-4569-93D3-33831055A1F3}"), Guid.Parse("{9471D18A-B16A-4F81-0AD7-69D991B52BEE}") },
        { Guid.Parse("{D010A256-B9DA-4b9c-9C62-E3208E68BC1F}"), Guid.Parse("{F3712EFB-3CCB-4C9C-2978-CE5EC0653201}") },
        { Guid.Parse("{5473DE09-A95E-4394-94EB-4B99B2CF30AD}"), Guid.Parse("{EFFFE335-5458-4868-3200-674E52886C2B}") },
        { Guid.Parse("{D31F85E4-CF9E-41c0-AA1F-67448CC96528}"), Guid.Parse("{471B5023-D20C-49E4-2EE4-0F24F02D7763}") },
        { Guid.Parse("{8D0CA75B-1DB5-429d-8A42-7D13D180A843}"), Guid.Parse("{6DC64E35-5FE6-4D94-1265-B9A36AE1B48C}") },
        { Guid.Parse("{EE3FFDBD-CA7B-4aba-8222-B3E5D10EE0BE}"), Guid.Parse("{76C0B99F-C54D-4F4A-3B1F-6FF05524FD76}") },
        { Guid.Parse("{3A33AD79-AFAE-44db-93AB-C98C1E1AB05B}"), Guid.Parse("{7631CD78-65E3-429C-044A-DD9C15B01702}") },
        { Guid.Parse("{FBA723D8-FB27-4e01-8396-3F22F14344EC}"), Guid.Parse("{229A080A-E059-4218-3706-6FED34CEDF94}") },
        { Guid.Parse("{5769E648-CEF6-4aff-86A1-DF5E87CF6A43}"), Guid.Parse("{81D05167-4B03-4B80-350D-F3FBFBC1E44C}") },
        { Guid.Parse("{94923245-5F9D-4494-B8C5-50FEB3073120}"), Guid.Parse("{40E47C1D-1704-4C4D-29C5-FBF3BF677DB0}") },
        { Guid.Parse("{FEAFF76E-7BDC-474b-AD30-76F2557D4702}"), Guid.Parse("{0F24E48A-E39D-4273-032F-37D198CE48AD}") },
        { Guid.Parse("{DB7E4785-7563-4c43-AE91-05C606D0AC3E}"), Guid.Parse("{65ECBCAD-1CA3-4AED-1095-56F074D0E6AD}") },
        { Guid.Parse("{9B410CB5-2484-4655-A03D-D849C10ACB5C}"), Guid.Parse("{BEEDA1EC-00D4-4D07-14D0-A2B9B1B2CB41}") },
        { Guid.Parse("{A553C621-6320-4cd3-BB7C-DF25DA9EB162}"), Guid.Parse("{BE5FAF21-CC47-447D-28BC-2CBA624FF38C}") },
        { Guid.Parse("{F736D5DD-BF4A-410c-997E-F05C33510013}"), Guid.Parse("{57C009B3-A46C-4A2D-2DC7-273752E181E6}") },
        { Guid.Parse("{A32C98EE-401C-44bf-B297-36AD5DD25265}"), Guid.Parse("{5515949B-6C06-41AF-0F62-8B7F984B7AC3}") },
        { Guid.Parse("{7370C52A-1D83-49e4-85E2-C3373F1BC880}"), Guid.Parse("{6E302F79-300A-4B79-2371-79667110F9FD}") },
        { Guid.Parse("{0A35A798-91BA-4472-B8EE-F753D1BA05B2}"), Guid.Parse("{165A06FA-6679-4036-1113-EB056B568BBB}") },
        { Guid.Parse("{5D4B438A-0956-4f2b-BE7E-93469CDB714C}"), Guid.Parse("{AFA710EE-8F61-4CAE-14B4-0C800B702997}") },
        { Guid.Parse("{EF702F69-C1EB-48c7-9C31-C9BA01CB1C47}"), Guid.Parse("{8EDEA8D0-71F9-4542-2E0E-4A7158BDA464}") },
        { Guid.Parse("{14409AD5-C3CF-4c89-A594-7003B362332B}"), Guid.Parse("{F499CD5D-A537-48F7-0B1D-25C40290878B}") },
        { Guid.Parse("{F52A405C-B1B0-41c5-A0F6-8D4919FC11DD}"), Guid.Parse("{CD04A4CF-9EF1-4EA8-3184-1ABD966A5882}") },
        { Guid.Parse("{B4B32DE6-1045-4011-BF0D-200E4EFCA3FA}"), Guid.Parse("{4BDB4046-1C2B-49D2-2236-BB91660A19E0}") },
        { Guid.Parse("{0B004F2D-AB11-452f-819E-B829AA33C385}"), Guid.Parse("{D7543CD1-915A-462D-0FE4-DC30FFF79630}") },
        { Guid.Parse("{708A8549-36F7-4a2e-9579-5FB258633B99}"), Guid.Parse("{43AA17DC-6477-43C9-2160-3D884C123CBF}") },
        { Guid.Parse("{FB488DE9-78DB-4373-AD53-7E7831881841}"), Guid.Parse("{E2EEBA36-5C95-45EF-08ED-884C8A9D79E4}") },
        { Guid.Parse("{9A8124F3-C458-47f3-8A75-CB8A8C02FFA1}"), Guid.Parse("{4405FC07-21EB-4925-254D-D15CB8431EBA}") },
        { Guid.Parse("{29C9D702-F0AD-4e83-84A4-9C4E2105AA72}"), Guid.Parse("{112BAA45-8029-4C90-053C-A2C4B7066B5B}") },
        { Guid.Parse("{4ECDF8FF-40B4-4ed5-B154-3B4E63CD7D51}"), Guid.Parse("{EA3A579F-E1CC-4A5A-AD95-6B6144A2165F}") },
        { Guid.Parse("{F46F7A05-C7E2-439e-AB83-0A0640279E33}"), Guid.Parse("{63DDDDEC-C036-457F-2B1B-718AA9AAAA39}") },
        { Guid.Parse("{1F94E664-BD26-4642-A0B7-1873485B6180}"), Guid.Parse("{8F848F32-C92F-41E4-B107-54545257B8FB}") },
        { Guid.Parse("{CB61A300-F02C-4458-B4B9-A6532DC63883}"), Guid.Parse("{AC37779E-E869-4EB0-198D-1BFE1826D921}") },
        { Guid.Parse("{0A43368C-AEAE-4fe5-83EF-1BE7371FC9A2}"), Guid.Parse("{E7F5B376-64CD-4137-1861-305A26256117}") },
        { Guid.Parse("{1B9729BF-0426-49c8-B77A-EE198563274A}"), Guid.Parse("{9FBF7FAD-1D77-4B4B-0B41-3C372C0C582F}") },
        { Guid.Parse("{520DC117-50A0-417f-A65A-43A13DD342E4}"), Guid.Parse("{B7A21A51-6A43-4EA7-38DA-38E3D15691B0}") },
        { Guid.Parse("{C4191D46-F7BA-4eef-A9AE-94B09897B9DF}"), Guid.Parse("{AEAC7E6E-8327-4A08-3506-0211ABA97890}") },
        { Guid.Parse("{7B6A6F1B-AFB0-46f2-9DD9-9683E767F684}"), Guid.Parse("{08713243-4AB4-4077-0C26-7BE4F2D7B126}") },
        { Guid.Parse("{8A3E3C1B-88AC-45bd-91F6-81FC1719C135}"), Guid.Parse("{08320F52-E3F9-4D94-108E-7FED9B14C2F9}") },
        { Guid.Parse("{D89A8202-A810-4092-BDB2-4FD905BCE49E}"), Guid.Parse("{04F0DDE0-C7D6-4CAA-3D8D-460337130A8B}") },
        { Guid.Parse("{78C1CA4F-58E7-460d-9EE3-E7DA32272F4B}"), Guid.Parse("{D872560B-2FBE-4FDD-1BED-A86F5A1D5ABE}") },
        { Guid.Parse("{84F111D9-C560-40e4-94C8-205B2B177897}"), Guid.Parse("{55A8A811-DCF6-4823-2DA6-B6B4229D91D3}") },
        { Guid.Parse("{5171CD4D-A4F0-4ce2-8421-D2DBB5761F32}"), Guid.Parse("{A86670E3-4F25-4394-2AD9-E29356ECD9B8}") },
        { Guid.Parse("{B980E16F-CCA3-4ef7-A66F-BAAFB5F1D141}"), Guid.Parse("{1838801C-28EC-445B-04CC-9065C0F65AEC}") },
        { Guid.Parse("{83CB8BD7-6063-4b92-811E-15FBF2C1E865}"), Guid.Parse("{1ECB3900-08D0-433B-0C84-0747074E40FB}") },
        { Guid.Parse("{1CBDF718-2232-4839-91AD-AF001B303E53}"), Guid.Parse("{09A68081-E0D2-4945-3BD6-FC38DAC13AB2}") },
        { Guid.Parse("{1D166E71-7DB1-49bb-A97A-5377B6AA836F}"), Guid.Parse("{112BAA45-8029-4C90-053C-A2C4B7066B5B}") },
        { Guid.Parse("{16CC575D-868E-45de-95D0-29931BEE928F}"), Guid.Parse("{EA3A579F-E1CC-4A5A-AD95-6B6144A2165F}") },
        { Guid.Parse("{36A7F70E-D273-49bb-BD37-7A0677D30CAC}"), Guid.Parse("{63DDDDEC-C036-457F-2B1B-718AA9AAAA39}") },
        { Guid.Parse("{37EACED3-816A-4d73-9372-26F236AAD051}"), Guid.Parse("{8F848F32-C92F-41E4-B107-54545257B8FB}") },
        { Guid.Parse("{6F8EAF8B-53E3-4326-A1A6-4619C13F53A0}"), Guid.Parse("{AC37779E-E869-4EB0-198D-1BFE1826D921}") },
        { Guid.Parse("{76A5A5D2-90E0-4558-ACD1-57F50A69EAF7}"), Guid.Parse("{E7F5B376-64CD-4137-1861-305A26256117}") },
        { Guid.Parse("{5C9A5FB3-07AC-492f-B99F-1C1DB3DA5D23}"), Guid.Parse("{9FBF7FAD-1D77-4B4B-0B41-3C372C0C582F}") },
        { Guid.Parse("{5A204ADB-2F65-46d3-B595-F946FDDC2090}"), Guid.Parse("{B7A21A51-6A43-4EA7-38DA-38E3D15691B0}") },
        { Guid.Parse("{1CA45E45-C380-4739-A8FC-42DC914389FE}"), Guid.Parse("{AEAC7E6E-8327-4A08-3506-0211ABA97890}") },
        { Guid.Parse("{953FAE53-2FC2-4db1-8DF0-73706D4C6585}"), Guid.Parse("{08713243-4AB4-4077-0C26-7BE4F2D7B126}") },
        { Guid.Parse("{B6032E9E-9D4F-451a-8D11-BD6CC888ABAC}"), Guid.Parse("{08320F52-E3F9-4D94-108E-7FED9B14C2F9}") },
        { Guid.Parse("{11EDCCDF-7800-4216-8879-EC33A71C3AD4}"), Guid.Parse("{04F0DDE0-C7D6-4CAA-3D8D-460337130A8B}") },
        { Guid.Parse("{E63D2482-1A59-43ae-A6EF-AD61515CD610}"), Guid.Parse("{D872560B-2FBE-4FDD-1BED-A86F5A1D5ABE}") },
        { Guid.Parse("{05D6094C-F0BA-464c-B6B5-00CE3EF28783}"), Guid.Parse("{55A8A811-DCF6-4823-2DA6-B6B4229D91D3}") }
    };

    /// <summary>
    /// Attribute section of an edge; None means no section is open in ReadAttributeData.
    /// </summary>
    private enum AttributeType
    {
        None       = 0,
        FadeOut    = 1,
        Narrowing  = 2,
        Widening   = 3,
        BindOff    = 4
    }

    /// <summary>
    /// The file section current in CreateShape; it decides whether a closed edge or mark block goes
    /// to the left or the right list.
    /// </summary>
    private enum MainTagType
    {
        None       = 0,
        Element    = 1,
        LeftLines  = 2,
        RightLines = 3,
        LeftMarks  = 4,
        RightMarks = 5
    }

    /// <summary>
    /// Values of one [KurvenLinie] block, each turned into one sub-line by ReadLineData.
    /// </summary>
    private struct CurveLine
    {
        public UInt16  GroupFactor;
        public UInt16  GroupFactorId;
        public Int32   SteppingWidth;
        public Int32   SteppingHeight;
        public UInt16  Factor;
        public Boolean IsHandKnittingSuppressFirstY;
        public UInt16  NarrowingWidth;
        public UInt16  WideningWidth;
        public UInt16  FadeOutWidth;
    }

    /// <summary>
    /// Inclusive line ranges of one element: its header and one range per [Kante] edge on each
    /// side.
    /// </summary>
    private struct ElementArrayRanges
    {
        public Range<Int64>       ElementHeader;
        public List<Range<Int64>> LeftLines;
        public List<Range<Int64>> RightLines;
    }

    /// <summary>
    /// Values of one attribute section, collected by ReadAttributeData and applied to the main line
    /// once all sections are read.
    /// </summary>
    private struct LineAttributes
    {
        public Boolean UseModuleColor;
        public Boolean DoNotFadeOutJacquard;
        public Int32   CountStitches;
        public Guid    ID;
        public Int32   Width;
        public Boolean IsFairIsle;
        /// <summary>
        /// The AbkettelGrenze in force when the section closed, carried over from earlier sections
        /// if the section had none.
        /// </summary>
        public UInt16  BindingOffFromStepWidth;
    }
}
