/*
 * Builds one report record per shape of a pattern project. GetShapeData makes a single call to
 * ReportShapeInfoHelper, which returns per-shape dictionaries and header strings shared by the
 * whole project. It then walks the size-description dictionary and pairs each entry with the value
 * at the same position in every other per-shape dictionary. ShapeInfo carries the per-shape
 * values, the shared header values, up to three customer fields, and translated labels set in its
 * constructor. Sizes, ShapeSizeDescription and MarkingPoint hold the per-size rows nested under
 * each ShapeInfo.
 */
using DevExpress.XtraReports.UI;
using Phx.Components.ViewModelFactory.PatternProject;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

namespace Phx.Components.UI.Dialogs.Common.ReportDesigner.Helpers
{
    public class ReportList
    {
        public static IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }

        /// <summary>
        /// Returns one ShapeInfo per entry of shapeSizesDescription, in that dictionary's
        /// enumeration order, so an empty description dictionary gives an empty list. The other
        /// per-shape dictionaries must enumerate the shapes in the same order, with at least as
        /// many entries.
        /// </summary>
        public static List<ShapeInfo> GetShapeData()
        {
            List<ShapeInfo> shapeInfoList = new List<ShapeInfo>();
            Dictionary<string, List<Sizes>> shapeSizesDescription;
            Dictionary<string, byte[]> shapeThumbnail;
            Dictionary<string, string> shapeName;
            Dictionary<string, int> startHeightInNeedles;
            Dictionary<string, double> stitchDensityWidth;
            Dictionary<string, double> stitchDensityHeightByRows;
            Dictionary<string, double> startStitchDensityNeedles;
            Dictionary<string, double> startStitchDensityRows;
            string dueDate;
            string season;
            string styleNumber;
            string customerNumber;
            string customer;
            string salesperson;
            string editor;
            string articleDescription;
            string linkingGauge;
            string linkingMaterial;
            string comment;

            // A single helper call fills every local above, plus customerField, which is declared
            // inline and holds the customer-defined field names and their values.
            ReportShapeInfoHelper.GetDataForShapeDescription(out shapeSizesDescription, out shapeThumbnail, out shapeName, out startHeightInNeedles, out stitchDensityWidth, out stitchDensityHeightByRows, out startStitchDensityNeedles, out startStitchDensityRows, out dueDate, out season, out styleNumber, out customerNumber, out customer, out salesperson, out editor, out articleDescription, out linkingGauge, out linkingMaterial, out comment, out Dictionary<string, string> customerField);

            // Position index shared by all the per-shape lists. It goes up once per loop pass, so
            // the third size entry takes the third thumbnail, the third name and so on.
            int counter = 0;

            // The values are copied into lists so they can be read by position. Keys are dropped
            // here, so shapes are matched by order, not by key. If any list is shorter than
            // shapeSizesDescription, indexing it in the loop throws ArgumentOutOfRangeException.
            List<byte[]> thumbnailList = shapeThumbnail.Select(thumbnail => thumbnail.Value).ToList();
            List<string> nameList = shapeName.Select(x => x.Value).ToList();
            List<double> stitchDensityWidthList = stitchDensityWidth.Select(x => x.Value).ToList();
            List<double> stitchDensityHeightByRowsList = stitchDensityHeightByRows.Select(x => x.Value).ToList();
            List<int> startHeightInNeedlesList = startHeightInNeedles.Select(x => x.Value).ToList();
            List<double> startStitchDensityNeedlesList = startStitchDensityNeedles.Select(x => x.Value).ToList();
            List<double> startStitchDensityRowsList = startStitchDensityRows.Select(x => x.Value).ToList();
            // These empty defaults remain for any slot that the customer-field dictionary has no
            // entry for.
            string firstFieldName = string.Empty;
            string secondFieldName = string.Empty;
            string thirdFieldName = string.Empty;

            // ElementAt throws once the index passes the key count, and the catch swallows it.
            // Names read before the failure are kept: with two keys, the first and second names
            // are set and the third stays empty.
            try
            {
                // Which field counts as "first" is decided by the dictionary's key enumeration
                // order, not by any sort.
                firstFieldName = customerField.Keys.ElementAt(0);
                secondFieldName = customerField.Keys.ElementAt(1);
                thirdFieldName = customerField.Keys.ElementAt(2);
            }
            catch
            {
                // ignored
            }

            foreach (var item in shapeSizesDescription)
            {
                var shapeInfo = new ShapeInfo();
                List<Sizes> descriptions = item.Value;

                // The list from the dictionary is assigned as is, so the ShapeInfo and the
                // dictionary entry share one list instance.
                shapeInfo.SizesList = descriptions;
                shapeInfo.Thumbnail = thumbnailList[counter];
                shapeInfo.Name = nameList[counter];
                shapeInfo.StitchDensityWidth = stitchDensityWidthList[counter];
                shapeInfo.StitchDensityHeightByRows = stitchDensityHeightByRowsList[counter];
                // These header values are project-wide and are copied unchanged into every
                // ShapeInfo.
                shapeInfo.DueDate = dueDate;
                shapeInfo.Season = season;
                shapeInfo.StyleNumber = styleNumber;
                shapeInfo.CustomerNumber = customerNumber;
                shapeInfo.Customer = customer;
                shapeInfo.Salesperson = salesperson;
                shapeInfo.Editor = editor;
                shapeInfo.ArticleDescription = articleDescription;
                shapeInfo.LinkingGauge = linkingGauge;
                shapeInfo.LinkingMaterial = linkingMaterial;
                shapeInfo.Comment = comment;
                // The same dictionary instance is handed to every ShapeInfo, so a change made
                // through one of them shows in all.
                shapeInfo.CustomerFields = customerField;
                shapeInfo.StartHeightInNeedles = startHeightInNeedlesList[counter];
                shapeInfo.StartStitchDensityNeedles = startStitchDensityNeedlesList[counter];
                shapeInfo.StartStitchDensityRows = startStitchDensityRowsList[counter];

                // Each custom-field slot is filled only when its lookup succeeds. Otherwise the
                // property stays null and the report gets no tuple for that slot.
                if (customerField.TryGetValue(firstFieldName, out var value))
                {
                    shapeInfo.FirstCustomField = new Tuple<string, string>(firstFieldName, value);
                }

                if (customerField.TryGetValue(secondFieldName, out var value1))
                {
                    shapeInfo.SecondCustomField = new Tuple<string, string>(secondFieldName, value1);
                }

                if (customerField.TryGetValue(thirdFieldName, out var value2))
                {
                    shapeInfo.ThirdCustomField = new Tuple<string, string>(thirdFieldName, value2);
                }

                shapeInfoList.Add(shapeInfo);
                // The counter must advance after the record is added, so the next description
                // entry reads the next position in every list.
                counter++;
            }

            return shapeInfoList;
        }
    }

    /// <summary>
    /// Report data source for one shape. The settable properties are filled by GetShapeData. The
    /// Text_ properties are getter-only label strings that can be assigned only in the constructor.
    /// </summary>
    public class ShapeInfo
    {
        #region Properties
        public byte[] Thumbnail { get; set; }
        public List<Sizes> SizesList { get; set; }
        public string Name { get; set; }
        public double StitchDensityWidth { get; set; }
        public double StitchDensityHeightByRows { get; set; }
        public string DueDate { get; set; }
        public string Season { get; set; }
        public string StyleNumber { get; set; }
        public string CustomerNumber { get; set; }
        public string Customer { get; set; }
        public string Salesperson { get; set; }
        public string Editor { get; set; }
        public string ArticleDescription { get; set; }
        public string LinkingGauge { get; set; }
        public string LinkingMaterial { get; set; }
        public string Comment { get; set; }
        public int StartHeightInNeedles { get; set; }
        public double StartStitchDensityNeedles { get; set; }
        public double StartStitchDensityRows { get; set; }
        /// <summary>
        /// CustomerFields holds every customer field. FirstCustomField, SecondCustomField and
        /// ThirdCustomField each pair the name and value of one of the first three keys.
        /// </summary>
        public Dictionary<string, string> CustomerFields { get; set; }
        public Tuple<string, string> FirstCustomField { get; set; }
        public Tuple<string, string> SecondCustomField { get; set; }
        public Tuple<string, string> ThirdCustomField { get; set; }
        /// <summary>
        /// The label text is read once, when the object is built. Switching the translation
        /// language later does not change labels on ShapeInfo objects that already exist.
        /// </summary>
        public string Text_DueDate { get; }
        public string Text_Season { get; }
        public string Text_StyleNumber { get; }
        public string Text_CustomerNumber { get; }
        public string Text_Customer { get; }
        public string Text_Salesperson { get; }
        public string Text_Editor { get; }
        public string Text_ArticleDescription { get; }
        public string Text_LinkingGauge { get; }
        public string Text_LinkingMaterial { get; }
        public string Text_Comment { get; }
        public string Text_StitchDensity { get; }
        public string Text_Needles { get; }
        public string Text_Rows { get; }
        public string Text_Start { get; }
        public string Text_Asymmetric_Right { get; }
        public string Text_Asymmetric_Left { get; }
        public string Text_MarkingPoints { get; }
        public string Text_Centimeter { get; }
        public string Text_Stitches { get; }
        public string Text_Name { get; }
        #endregion

        #region Constructor
        /// <summary>
        /// SizesList starts as an empty list, so a ShapeInfo built elsewhere never exposes a null
        /// size list. Each label is looked up by key in TranslationManager.Translation and turned
        /// into a string, so building a ShapeInfo needs the translation table to be loaded.
        /// </summary>
        public ShapeInfo()
        {
            //setting labels for the component
            SizesList = new List<Sizes>();
            Text_DueDate = Phx.Translation.TranslationManager.Translation["ShapeGradingDescription_Label_DueDate"].ToString();
            Text_Season = Phx.Translation.TranslationManager.Translation["ShapeGradingDescription_Label_Season"].ToString();
            Text_StyleNumber = Phx.Translation.TranslationManager.Translation["ShapeGradingDescription_Label_StyleNumber"].ToString();
            Text_CustomerNumber = Phx.Translation.TranslationManager.Translation["ShapeGradingDescription_Label_CustomerNumber"].ToString();
            Text_Customer = Phx.Translation.TranslationManager.Translation["ShapeGradingDescription_Label_Customer"].ToString();
            Text_Salesperson = Phx.Translation.TranslationManager.Translation["ShapeGradingDescription_Label_Retailer"].ToString();
            Text_Editor = Phx.Translation.TranslationManager.Translation["ShapeGradingDescription_Label_Technician"].ToString();
            Text_ArticleDescription = Phx.Translation.TranslationManager.Translation["ShapeGradingDescription_Label_ArticleDescription"].ToString();
            Text_LinkingGauge = Phx.Translation.TranslationManager.Translation["ShapeGradingDescription_Label_LinkingGauge"].ToString();
            Text_LinkingMaterial = Phx.Translation.TranslationManager.Translation["ShapeGradingDescription_Label_LinkingMaterial"].ToString();
            Text_Comment = Phx.Translation.TranslationManager.Translation["ShapeGradingDescription_Label_Comment"].ToString();
            Text_StitchDensity = Phx.Translation.TranslationManager.Translation["SingleShapeTypePropertyControl_Label_StitchDensityPattern"].ToString();
            Text_Needles = Phx.Translation.TranslationManager.Translation["Needles"].ToString();
            Text_Rows = Phx.Translation.TranslationManager.Translation["SymbolView_Tooltip_TextPartRows"].ToString();
            Text_Start = Phx.Translation.TranslationManager.Translation["SingleShapeTypePropertyControl_GroupBoxHeader_Start"].ToString();
            // The right-side asymmetric label uses the key without a side suffix, while the
            // left-side label uses the key ending in _Left.
            Text_Asymmetric_Right = Phx.Translation.TranslationManager.Translation["ShapeDataReport_AsymmetricShape"].ToString();
            Text_Asymmetric_Left = Phx.Translation.TranslationManager.Translation["ShapeDataReport_AsymmetricShape_Left"].ToString();
            Text_MarkingPoints = Phx.Translation.TranslationManager.Translation["ShapeDataReport_Label_MarkingPoints"].ToString();
            Text_Centimeter = Phx.Translation.TranslationManager.Translation["ShapeDataReport_Label_Centimeter"].ToString();
            Text_Stitches = Phx.Translation.TranslationManager.Translation["ShapeDataReport_Label_Stitches"].ToString();
            Text_Name = Phx.Translation.TranslationManager.Translation["ShapeDataReport_Label_Name"].ToString();


        }
        #endregion
    }

    /// <summary>
    /// One size of a shape, with its marking points and separate left-side and right-side
    /// description rows. The constructor creates both side lists, but MarkingPoints stays null
    /// until a caller assigns it.
    /// </summary>
    public class Sizes
    {
        public List<MarkingPoint> MarkingPoints { get; set; }
        public bool IsShapeElement { get; set; }
        public string Size { get; set; }
        /// <summary>
        /// Left-side rows and right-side rows are kept apart, so the report can list the two sides
        /// separately.
        /// </summary>
        public List<ShapeSizeDescription> DescriptionOfLeftSide { get; set; }
        public List<ShapeSizeDescription> DescriptionOfRightSide { get; set; }

        public Sizes()
        {
            DescriptionOfLeftSide = new List<ShapeSizeDescription>();
            DescriptionOfRightSide = new List<ShapeSizeDescription>();
        }
    }
    /// <summary>
    /// One row of a size description. The nullable integers can mark a value as absent rather than
    /// zero, while NumberOfRowsKnit must always hold a number.
    /// </summary>
    public class ShapeSizeDescription
    {
        public string FunctionName { get; set; }
        public int? StepWidth { get; set; }
        public int? NumberOfSteps { get; set; }
        public int? NeedlesWidth { get; set; }
        public int NumberOfRowsKnit { get; set; }
        public int? GroupFactor { get; set; }
        public int? GroupFactorId { get; set; }
        public bool IsFirst { get; set; }
        public bool IsLast{ get; set; }
        public int? BlockSize { get; set; }

        /// <summary>
        /// Only the first five arguments are required. Group factor values and block size default
        /// to null, and IsFirst and IsLast default to false, so a plain row can be built as new
        /// ShapeSizeDescription(name, 2, 3, 10, 6).
        /// </summary>
        public ShapeSizeDescription(string functionName, int? stepWidth, int? numberOfSteps, int? needlesWidth, int numberOfRowsKnit, int? groupFactor = null, int? groupFactorId = null, bool isFirst = false, bool isLast = false, int? blockSize = null)
        {
            FunctionName = functionName;
            StepWidth = stepWidth;
            NumberOfSteps = numberOfSteps;
            NeedlesWidth = needlesWidth;
            NumberOfRowsKnit = numberOfRowsKnit;
            GroupFactor = groupFactor;
            GroupFactorId = groupFactorId;
            IsFirst = isFirst;
            IsLast = isLast;
            BlockSize = blockSize;
        }
    }
    /// <summary>
    /// One marked position on a shape, given both in centimetres and in stitches.
    /// </summary>
    public class MarkingPoint
    {
        public double XPositionCm { get; set; }
        public double YPositionCm { get; set; }
        public int XPositionStitches { get; set; }
        public int YPositionStitches { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The constructor stores both coordinate pairs exactly as given and converts nothing
        /// between them, so the caller must pass a centimetre pair and a stitch pair that agree.
        /// </summary>
        public MarkingPoint(double xPositionCm, double yPositionCm, int xPositionStitches, int yPositionStitches, string name)
        {
            XPositionCm = xPositionCm;
            YPositionCm = yPositionCm;
            XPositionStitches = xPositionStitches;
            YPositionStitches = yPositionStitches;
            Name = name;
        }
    }
}
