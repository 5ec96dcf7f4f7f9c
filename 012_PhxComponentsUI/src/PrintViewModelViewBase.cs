/*
 * Base view model for an editable print page built from header, content and footer panels. Init
 * turns the print options into columns for a measurement table and a stitch density table, fills
 * the stitch density rows, then prepares the panels with the width the tables need. Ribbon
 * commands insert or delete items in the panel held in static ActiveOutLinesOrderingPanel, so
 * every instance shares which panel and item are active. IsModified and ResetModifiedFlag combine
 * the three panels.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows.Media;
using System.Windows;
using TableView;

namespace Phx.Components.UI;

using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.UI;
using static Phx.Components.UI.Printing;

internal class PrintViewModelViewBase : PrintViewModelBase
{
    /// <summary>
    /// These statics are shared by every instance; the commands below act on whatever panel,
    /// placeholder and item were last stored here.
    /// </summary>
    public static PlaceHolder PlaceHolderForInsert { get; set; }
    /// <summary>
    /// True when any of the footer, content or header panel reports a change.
    /// </summary>
    public virtual bool IsModified => panelFooter.IsModified || panelContent.IsModified || panelHeader.IsModified;
    public static OutlinesOrderingPanel ActiveOutLinesOrderingPanel { get; set; }
    public static Point ActiveRightMousePosition { get; set; }
    public static TransformInteraction ActiveTransformInteraction { get; set; }
    public static Arrow ActiveArrow { get; set; }

    /// <summary>
    /// Writes the key as four uppercase hex digits into the second group of an otherwise zero GUID;
    /// key 26 gives 00000000-001A-0000-0000-000000000000.
    /// </summary>
    public static Guid CreateGuidFromKey16(Key16 key) => Guid.Parse("00000000-" + key.Key.ToString("X4") + "-0000-0000-000000000000");

    protected readonly List<StitchDensityPrintItem> stitchDensityTableItemsToPrint = new List<StitchDensityPrintItem>();
    protected readonly UndoList undoList = new UndoList();

    protected OutlinesOrderingPanel panelContent;
    protected Brush viewBrush;
    protected int tablewidth;

    protected IShapeSizeDataViewModel ShapeSizeDataViewModel { get; set; }

    /// <summary>
    /// Columns are appended, so each call adds a full set to the given table views.
    /// ShapeSizeDataViewModel must be set when the measurement table is on, and panelContent
    /// always, since both are dereferenced here.
    /// </summary>
    public void Init(TableView.TableView tableViewMeasurement, TableView.TableView tableViewStitchDensity)
    {
        // Zero means no table area is reserved in the content layout.
        tablewidth = 0;
        if (IsPrintMeasurementWithMeasurementTable)
        {
            var firstMeasurementItem = PrintableTableItemsMeasurement.FirstOrDefault();
            tableViewMeasurement.Columns.Add(new TableViewColumn { Title = string.Empty, Width = 25, HorizontalContentAlignment = HorizontalAlignment.Center, ContextBindingPath = Property.NameOf(() => firstMeasurementItem.DisplayIndex) });
            tableViewMeasurement.Columns.Add(new TableViewColumn { Title = Translation["Designation_HeaderTables"].ToString(), Width = 180, HorizontalContentAlignment = HorizontalAlignment.Left, ContextBindingPath = Property.NameOf(() => firstMeasurementItem.MeasurementItem.Description) });
            // Centimetre input binds the length in cm, anything else binds inches; both display
            // one decimal.
            if (ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.UserInputUnit == Data.PatternData.Shape.ShapeInputUnit.cm)
            {
                tableViewMeasurement.Columns.Add(new TableViewColumn { Title = ShapeSizeDataViewModel.Name, Title2 = UnitName, Width = 30, HorizontalContentAlignment = HorizontalAlignment.Right, ContextBindingPath = Property.NameOf(() => firstMeasurementItem.MeasurementItem.CurrentSizeSpecificMeasurementOrFormula.LengthInCm), ContextConverter = new DoubleFormatConverter("N1") });
            }
            else
            {
                tableViewMeasurement.Columns.Add(new TableViewColumn { Title = ShapeSizeDataViewModel.Name, Title2 = UnitName, Width = 30, HorizontalContentAlignment = HorizontalAlignment.Right, ContextBindingPath = Property.NameOf(() => firstMeasurementItem.MeasurementItem.CurrentSizeSpecificMeasurementOrFormula.LengthInInch), ContextConverter = new DoubleFormatConverter("N1") });
            }
            tablewidth = 230;
        }
        if (IsPrintMeasurementWithStitchDensityTable)
        {
            // Cleared first so repeated calls rebuild the printed rows instead of appending to
            // them.
            stitchDensityTableItemsToPrint.Clear();
            foreach (var item in ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items)
            {
                // Only referenced densities are printed; a key of 3 with any after-knit value
                // yields rows "3" and "3.1".
                if (item.IsReferenced)
                {
                    var printItem = new StitchDensityPrintItem { Index = item.Key.Key.ToString(), Description = item.Description, Needles = item.Needles, Rows = item.Rows };
                    stitchDensityTableItemsToPrint.Add(printItem);
                    if (item.NeedlesAfterKnitForChecking != null || item.RowsAfterKnitForChecking != null)
                    {
                        var printItemNeedleRow = new StitchDensityPrintItem { Index = item.Key.Key + ".1", Description = Phx.Translation.TranslationManager.Translation["Printing_DimensionAfterKnit"].ToString(), Needles = item.NeedlesAfterKnitForChecking, Rows = item.RowsAfterKnitForChecking };
                        stitchDensityTableItemsToPrint.Add(printItemNeedleRow);
                    }
                }
            }
            tableViewStitchDensity.Columns.Add(new TableViewColumn { Title = Translation["NumberHeaderTables"].ToString(), Width = 25, HorizontalContentAlignment = HorizontalAlignment.Center, ContextBindingPath = Property.NameOf(() => stitchDensityTableItemsToPrint[0].Index) });
            tableViewStitchDensity.Columns.Add(new TableViewColumn { Title = Translation["Designation_HeaderTables"].ToString(), Width = 140, HorizontalContentAlignment = HorizontalAlignment.Left, ContextBindingPath = Property.NameOf(() => stitchDensityTableItemsToPrint[0].Description) });
            tableViewStitchDensity.Columns.Add(new TableViewColumn { Title = Translation["WidthStitchHeaderTables"].ToString(), Width = 35, HorizontalContentAlignment = HorizontalAlignment.Right, ContextBindingPath = Property.NameOf(() => stitchDensityTableItemsToPrint[0].Needles), ContextConverter = new DoubleFormatConverter("N2") });
            tableViewStitchDensity.Columns.Add(new TableViewColumn { Title = Translation["HeightStitchHeaderTables"].ToString(), Width = 35, HorizontalContentAlignment = HorizontalAlignment.Right, ContextBindingPath = Property.NameOf(() => stitchDensityTableItemsToPrint[0].Rows), ContextConverter = new DoubleFormatConverter("N2") });
            // Max keeps the reserved width at 230 whether one or both tables are on; it stays 0
            // only when neither is.
            tablewidth = Math.Max(tablewidth, 230);
        }

        // Header and footer receive the view model before InitFromData; the content flag is set
        // before CreateLayout, which gets the reserved table width.
        panelHeader.ShapeCollectionViewModel = ShapeCollectionViewModel;
        panelFooter.ShapeCollectionViewModel = ShapeCollectionViewModel;
        panelHeader.InitFromData();
        panelFooter.InitFromData();
        panelContent.IsPrintMeasurementKnitSpecifications = IsPrintMeasurementKnitSpecifications;
        panelContent.CreateLayout(tablewidth);
    }

    /// <summary>
    /// Clears the flag on the same three panels that IsModified reads.
    /// </summary>
    internal virtual void ResetModifiedFlag()
    {
        panelFooter.ResetModifiedFlag();
        panelContent.ResetModifiedFlag();
        panelHeader.ResetModifiedFlag();
    }

    /// <summary>
    /// Each command is created on first access and cached in the protected field that follows it;
    /// all act on ActiveOutLinesOrderingPanel.
    /// </summary>
    public ActionRibbonCommand InsertTextCommand => insertTextCommand ??= new ActionRibbonCommand(InsertTextExecute) { LabelTranslationKey = "Printing_InsertText" };

    protected ActionRibbonCommand insertTextCommand;

    public ActionRibbonCommand InsertPlaceholderCommand => insertPlaceholderCommand ??= new ActionRibbonCommand(InsertPlaceholderExecute, _ => PlaceHolderForInsert != null, true) { LabelTranslationKey = "Printing_InsertPlaceholder" };

    protected ActionRibbonCommand insertPlaceholderCommand;

    public ActionRibbonCommand InsertPlaceholderWithTitleCommand => insertPlaceholderWithTitleCommand ??= new ActionRibbonCommand(InsertPlaceholderWithTitleExecute, _ => PlaceHolderForInsert != null, true) { LabelTranslationKey = "Printing_InsertPlaceholderWithTitle" };

    protected ActionRibbonCommand insertPlaceholderWithTitleCommand;

    public ActionRibbonCommand InsertLeftImageCommand => insertLeftImageCommand ??= new ActionRibbonCommand(InsertLeftImageExecute, _ => CanInsertImage(), true) { LabelTranslationKey = "Printing_InsertLeftImage" };

    protected ActionRibbonCommand insertLeftImageCommand;

    /// <summary>
    /// Shown only when the grading definition has a first image and insertion is currently
    /// possible.
    /// </summary>
    public bool IsLeftImageVisible => ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Image1 != null && CanInsertImage();

    public ActionRibbonCommand InsertRightImageCommand => insertRightImageCommand ??= new ActionRibbonCommand(InsertRightImageExecute, _ => CanInsertImage(), true) { LabelTranslationKey = "Printing_InsertRightImage" };

    protected ActionRibbonCommand insertRightImageCommand;

    public bool IsRightImageVisible => ShapeCollectionViewModel.GradingDataViewModel.GradingDefinitionViewModel.Image2 != null && CanInsertImage();

    private void InsertTextExecute()
    {
        ActiveOutLinesOrderingPanel.InsertText(Phx.Translation.TranslationManager.Translation["Printing_NewText"].ToString());
    }

    private void InsertLeftImageExecute()
    {
        // The two image slots use keys just under the top of the range: 65534 for the left image,
        // 65533 for the right.
        ActiveOutLinesOrderingPanel.InsertImage(new Key16(UInt16.MaxValue - 1));
    }

    private void InsertRightImageExecute()
    {
        ActiveOutLinesOrderingPanel.InsertImage(new Key16(UInt16.MaxValue - 2));
    }

    private bool CanInsertImage()
    {
        // Dereferences ActiveOutLinesOrderingPanel, so a panel must be active whenever the command
        // state or image visibility is queried.
        return ActiveOutLinesOrderingPanel.ShapeCollectionViewModel != null && IsPrintEditMode;
    }

    private void InsertPlaceholderExecute()
    {
        // Repeats the CanExecute condition so a direct call without a chosen placeholder does
        // nothing.
        if (PlaceHolderForInsert != null)
        {
            ActiveOutLinesOrderingPanel.InsertText(PlaceHolderForInsert.Name);
        }
    }

    private void InsertPlaceholderWithTitleExecute()
    {
        if (PlaceHolderForInsert != null)
        {
            ActiveOutLinesOrderingPanel.InsertText(PlaceHolderForInsert.NameWithTitle);
        }
    }

    public ActionRibbonCommand InsertTableCommand => insertTableCommand ??= new ActionRibbonCommand(InsertTableExecute) { LabelTranslationKey = "Printing_InsertTable" };

    protected ActionRibbonCommand insertTableCommand;

    private void InsertTableExecute()
    {
        ActiveOutLinesOrderingPanel.InsertTable();
    }

    public ActionRibbonCommand InsertArrowCommand => insertArrowCommand ??= new ActionRibbonCommand(InsertArrowExecute) { LabelTranslationKey = "Printing_InsertArrow" };

    protected ActionRibbonCommand insertArrowCommand;

    private void InsertArrowExecute()
    {
        ActiveOutLinesOrderingPanel.InsertArrow();
    }

    public ActionRibbonCommand DeleteCommand => deleteCommand ??= new ActionRibbonCommand(DeleteExecute) { LabelTranslationKey = "PrintingDeleteItemCommand" };

    protected ActionRibbonCommand deleteCommand;

    private void DeleteExecute()
    {
        // Nothing is deleted unless an item is selected.
        if (ActiveTransformInteraction != null)
        {
            ActiveOutLinesOrderingPanel.DeleteItem(ActiveTransformInteraction);
        }
    }

    public OutlinesOrderingPanel PanelContent => panelContent;

    public Brush ViewBrush
    {
        get => viewBrush;
        set { viewBrush = value; OnAutoPropertyChanged("ViewBrush"); }
    }

    public bool IsPrintEditMode { get; set; }

    public bool IsPrintMeasurementWithMeasurementTable { get; set; }

    public bool IsPrintMeasurementWithStitchDensityTable { get; set; }

    public bool IsPrintMeasurementKnitSpecifications { get; set; }

    public IEnumerable<PrintableMeasurementItem> PrintableTableItemsMeasurement { get; set; }

    /// <summary>
    /// Filtered lazily on each enumeration; Where throws if PrintableTableItemsMeasurement is null.
    /// </summary>
    public IEnumerable<PrintableMeasurementItem> PrintableTableItemsMeasurementWithoutDimensings => PrintableTableItemsMeasurement.Where(i => i.Dimensioning == null);

    public IEnumerable<StitchDensityPrintItem> StitchDensityTableItems => stitchDensityTableItemsToPrint;

    /// <summary>
    /// Reserves the table area when either table is enabled.
    /// </summary>
    public Visibility AnyTableVisibility => IsPrintMeasurementWithMeasurementTable || IsPrintMeasurementWithStitchDensityTable ? Visibility.Visible : Visibility.Collapsed;

    public Visibility SmallMeasureTableVisibility => IsPrintMeasurementWithMeasurementTable ? Visibility.Visible : Visibility.Collapsed;

    public Visibility SmallStitchDensityTableVisibility => IsPrintMeasurementWithStitchDensityTable ? Visibility.Visible : Visibility.Collapsed;

    protected Size PageSize { get; set; }

    /// <summary>
    /// Uses the same cm test as Init, so the column subtitle matches the bound length.
    /// </summary>
    private string UnitName => ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.UserInputUnit == Data.PatternData.Shape.ShapeInputUnit.cm ? Phx.Translation.TranslationManager.Translation["cmUnitItem"].ToString() : Phx.Translation.TranslationManager.Translation["InchUnitItem"].ToString();
}
