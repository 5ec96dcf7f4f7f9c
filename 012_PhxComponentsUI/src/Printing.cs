/*
 * Builds WPF FixedDocument print previews of a knit specification and sends them to the printer
 * through one PrintDialog. CreateDocument reads the page size and imageable area from the queue's
 * capabilities. CreatePrintPreview then resolves a print layout for the paper, filters the
 * measurement, stitch density, knitting range and yarn rows to print, and hands each non-empty set
 * to a table engine. CalculateNumberOfPages arranges the engines' page descriptions into page
 * layouts before any page is rendered, so every pager text can show the total. Each page is a
 * FixedPage holding one print control placed at the imageable origin and sized to the printable
 * area. CreateCustomerLayoutDocument builds a single page instead, and that page's view model is
 * what IsModified reports on.
 */
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Data.PatternData.PrintData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Phx.Components.UI
{
  /// <summary>
  /// This class is responsible for the presentation and control
  /// of the printing functionality of the knit specification.
  /// </summary>
  internal class Printing
  {
   
    /// <summary>
    /// Taken from the dialog once, in the constructor, and passed to GetPrintCapabilities; setting
    /// PrintQueue later does not replace it.
    /// </summary>
    private readonly PrintTicket printTicket;
    private PrintQueue printQueue;
    /// <summary>
    /// Document under construction; it is non-null only while CreateDocument or
    /// CreateCustomerLayoutDocument is building it, and every rendered page is added to it.
    /// </summary>
    private FixedDocument document;
    /// <summary>
    /// Full oriented media size from the print capabilities; it sizes every FixedPage and is also
    /// exposed as PaperSize and passed to TablePrintViewModel.
    /// </summary>
    private Size pageSize;
    /// <summary>
    /// Size of the imageable area; every print control is sized to it, and the table engines
    /// receive it to split their rows into pages.
    /// </summary>
    private Size printableSize;
    /// <summary>
    /// Offset of the imageable area from the page corner, used as the Left and Top of every print
    /// control.
    /// </summary>
    private Size originSize;
    /// <summary>
    /// Resolved for the current paper by CreatePrintPreview; RenderMeasurementPage, RenderGksTable
    /// and RenderYarnTable read it, so they rely on CreatePrintPreview having set it first.
    /// </summary>
    private IDefaultLayout defaultlayout;
    /// <summary>
    /// Each engine is null when its filtered row set is empty, and CalculateNumberOfPages and
    /// CreatePrintPreview test for that before using it.
    /// </summary>
    private PrintingMeasurementTableEngine printingMeasurementTableEngine;
    private PrintingStitchDensityTableEngine printingStitchDensityTableEngine;
    private PrintingYarnTableEngine printingYarnTableEngine;
    private PrintingKnittingRangeTableEngine printingKnittingRangeTableEngine;
    /// <summary>
    /// Set only by RenderCustomerLayoutPage and kept after the document is returned, so IsModified
    /// and ResetModifiedFlag act on the last customer layout built.
    /// </summary>
    private CustomerLayoutViewModel customLayoutViewModel;
    /// <summary>
    /// Total shown in every pager text; it is computed before any page is rendered.
    /// </summary>
    private int numberOfPages;

    #region properties

    public IShapeCollectionViewModel ShapeCollectionViewModel { get; set; }
    public IShapeSizeDataViewModel PrintingShapeSizeDataViewModel { get; set; }
    public IEnumerable<ITableItemFabricPieceViewModel> PrintingFabricPieces { get; set; }
    public bool IsPrintMeasurementKnitSpecifications { get; set; }
    public bool IsPrintMeasurementWithMeasurementTable { get; set; }
    public bool IsPrintMeasurementWithStitchDensityTable { get; set; }
    public bool IsPrintTableMeasurement { get; set; }
    public bool IsPrintTableMeasurement_WithSublines { get; set; }
    public bool IsPrintTableMeasurement_WithCorrection { get; set; }
    public bool IsPrintTableStitchDensity { get; set; }
    public bool IsPrintTableYarn { get; set; }
    public bool IsPrintTableKnittingRange { get; set; }
    /// <summary>
    /// Gates both the table page loop and the yarn page loop in CreatePrintPreview.
    /// </summary>
    public bool IsPrintAnyTable
    {
      get { return IsPrintTableMeasurement || IsPrintTableKnittingRange || IsPrintTableStitchDensity || IsPrintTableYarn; }
    }
    /// <summary>
    /// Defaults to true, so the specification page is printed unless the caller turns it off or no
    /// shape size is set.
    /// </summary>
    public bool IsPrintMeasurement { get; set; } = true;
    public bool IsPrintEditMode { get; set; }
    public bool IsPrintTrueScaling { get; set; }

    #endregion

    private readonly PrintDialog printDialog = new PrintDialog();

    /// <summary>
    /// Starts from the dialog's current queue and ticket.
    /// </summary>
    public Printing()
    {
      printQueue = printDialog.PrintQueue;
      printTicket = printDialog.PrintTicket;
    }

    public Size PaperSize
    {
      get { return pageSize; }
    }

    /// <summary>
    /// Builds the full preview for the given paper. It returns null when no queue is set, or when
    /// the capabilities lack an imageable area or an oriented media width or height. Otherwise it
    /// refreshes the page geometry fields and builds the pages into a new FixedDocument.
    /// </summary>
    public IDocumentPaginatorSource CreateDocument(string paperId)
    {
      if (printQueue == null)
      {
        return null;
      }

      KeyboardTunnelHelper.Clear();

      var printcapabilities = printQueue.GetPrintCapabilities(printTicket);

      if (printcapabilities.PageImageableArea == null ||
        (!printcapabilities.OrientedPageMediaWidth.HasValue || !printcapabilities.OrientedPageMediaHeight.HasValue))
      {
        return null;
      }

      pageSize = new Size(printcapabilities.OrientedPageMediaWidth.Value, printcapabilities.OrientedPageMediaHeight.Value);
      printableSize = new Size(printcapabilities.PageImageableArea.ExtentWidth, printcapabilities.PageImageableArea.ExtentHeight);
      originSize = new Size(printcapabilities.PageImageableArea.OriginWidth, printcapabilities.PageImageableArea.OriginHeight);
      document = new FixedDocument();
      CreatePrintPreview(paperId);
      // Hands the built document out and clears the field, so a later build starts from an empty
      // document rather than adding to this one.
      var d = document;
      document = null;
      return d;
    }

    /// <summary>
    /// Same checks and page geometry as CreateDocument, but the document holds only one page,
    /// rendered from the given customer layout.
    /// </summary>
    public IDocumentPaginatorSource CreateCustomerLayoutDocument(ICustomerLayout customerLayout)
    {
      if (printQueue == null)
      {
        return null;
      }

      KeyboardTunnelHelper.Clear();

      var printcapabilities = printQueue.GetPrintCapabilities(printTicket);

      if (printcapabilities.PageImageableArea == null ||
        (!printcapabilities.OrientedPageMediaWidth.HasValue || !printcapabilities.OrientedPageMediaHeight.HasValue))
      {
        return null;
      }

      pageSize = new Size(printcapabilities.OrientedPageMediaWidth.Value, printcapabilities.OrientedPageMediaHeight.Value);
      printableSize = new Size(printcapabilities.PageImageableArea.ExtentWidth, printcapabilities.PageImageableArea.ExtentHeight);
      originSize = new Size(printcapabilities.PageImageableArea.OriginWidth, printcapabilities.PageImageableArea.OriginHeight);
      document = new FixedDocument();
      CreateCustomerLayout(customerLayout);
      var d = document;
      document = null;
      return d;
    }

    /// <summary>
    /// Prints through the same dialog whose queue the PrintQueue setter keeps in sync.
    /// </summary>
    public void Print(DocumentPaginator documentPaginator, string description)
    {
      printDialog.PrintDocument(documentPaginator, description);
    }

    public PrintQueue PrintQueue
    {
      get
      {
        return printQueue;
      }
      set
      {
        // Assigning both the field and the dialog keeps the capabilities read by CreateDocument
        // and the printing done by Print on the same queue.
        printQueue = printDialog.PrintQueue = value;
      }
    }

    public PrintTicket PrintTicket
    {
      get { return printTicket; }
    }

    internal bool IsModified
    {
      // False until a customer layout page has been rendered, because the view model is only
      // created there.
      get { return customLayoutViewModel != null && customLayoutViewModel.IsModified; }
    }

    internal void ResetModifiedFlag()
    {
      if (customLayoutViewModel != null)
      {
        customLayoutViewModel.ResetModifiedFlag();
      }
    }

    #region inner classes

    /// <summary>
    /// One row of the printed measurement table. It is either a measurement or formula taken from
    /// MeasurementItem or, when Dimensioning is set, a subline for a dimensioning that depends on
    /// that measurement. Every property checks Dimensioning first, so a subline shows no display
    /// index and takes its description, value and corrections from the tuple.
    /// </summary>
    [DebuggerDisplay("DisplayIndex: {MeasurementItem.DisplayIndex}, #{MeasurementItem.Key}, {MeasurementItem.Description}")]
    [System.Reflection.Obfuscation]
    internal class PrintableMeasurementItem : System.IComparable<PrintableMeasurementItem>
    {
      public string DisplayIndex
      {
        get
        {
          if (Dimensioning != null)
          {
            return string.Empty;
          }
          else
          {
            return MeasurementItem.DisplayIndex;
          }
        }
      }

      public string Description
      {
        get
        {
          if (Dimensioning != null)
          {
            return Dimensioning.Item1;
          }
          else
          {
            return MeasurementItem.Description;
          }
        }
      }

      /// <summary>
      /// For a plain row, this is the length in cm in a cm project; otherwise it is the inch length
      /// rounded to one decimal, so 12.34 in becomes 12.3.
      /// </summary>
      public double Value
      {
        get
        {
          if (Dimensioning != null)
          {
            return Dimensioning.Item2;
          }
          else
          {
            if (MeasurementItem.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.UserInputUnit == ShapeInputUnit.cm)
            {
              return MeasurementItem.CurrentSizeSpecificMeasurementOrFormula.LengthInCm;
            }
            else
            {
              return System.Math.Round(MeasurementItem.CurrentSizeSpecificMeasurementOrFormula.LengthInInch, 1);
            }
          }
        }
      }

      /// <summary>
      /// Null for plain rows. For sublines, Item3 holds the correction computed when the subline
      /// was built, already converted to the project's input unit.
      /// </summary>
      public double? CorrectionInCm
      {
        get
        {
          if (Dimensioning != null)
          {
            return Dimensioning.Item3;
          }
          else
          {
            return null;
          }
        }
      }

      /// <summary>
      /// Null for plain rows; for sublines, this is the CorrectionInStitches value stored as Item4.
      /// </summary>
      public short? CorrectionInUnit
      {
        get
        {
          if (Dimensioning != null)
          {
            return Dimensioning.Item4;
          }
          else
          {
            return null;
          }
        }
      }

      public ITableItemRefMeasurementOrFormulaBaseViewModel MeasurementItem { get; set; }

      /// <summary>
      /// Tuple items in order are description, value, correction and stitches correction, all
      /// filled by PrintableTableItemsMeasurement.
      /// </summary>
      public Tuple<string, double, double, short> Dimensioning { get; set; }

      /// <summary>
      /// Orders by the underlying item's Index; a subline shares its measurement's item and so
      /// compares equal to it.
      /// </summary>
      public int CompareTo(PrintableMeasurementItem other)
      {
        return MeasurementItem.Index.CompareTo(other.MeasurementItem.Index);
      }
    }

    /// <summary>
    /// Up to three table page descriptions that share one printed page: measurement on the left,
    /// stitch density on the right and knitting range below.
    /// </summary>
    internal class PageLayout
    {
      public IPageDescription LeftDescription { get; set; }
      public IPageDescription RightDescription { get; set; }
      public IPageDescription BottomDescription { get; set; }
    }

    #endregion

    #region variables
    /// <summary>
    /// Table pages keyed by zero-based page position. Keys stay contiguous because new pages are
    /// added at key Count and the last page is read at Count - 1.
    /// </summary>
    private Dictionary<int, PageLayout> tablePageLayouts;
    #endregion

    #region functions

    /// <summary>
    /// Resolves the layout, builds the table engines, counts the pages and renders them in this
    /// order: specification page, table pages, yarn pages. The page count has to be known before
    /// rendering because each pager text includes the total.
    /// </summary>
    private void CreatePrintPreview(string paperId)
    {
      // A stored layout for this paper is used first. Otherwise one is built from a customer
      // layout file named by the paper id in the print layout directory, or from a new customer
      // layout created for the paper when that file cannot be loaded.
      defaultlayout = ShapeCollectionViewModel.ShapeCollection.PrintLayouts.FirstOrDefault(l => l.PaperId == paperId);

      if (defaultlayout == null)
      {
        ICustomerLayout customerLayout = DependencyInjectionFactory.GetInstance<ICustomerLayout>();
        if (!customerLayout.LoadFile(ApplicationSettings.Directories.PrintLayoutDirectory + paperId))
        {
          customerLayout.Create(paperId);
        }
        defaultlayout = ShapeCollectionViewModel.ShapeCollection.CreatePrintLayout();
        defaultlayout.Create(customerLayout);
      }
      // The measurement engine is also built when only the in-page measurement table is requested,
      // but CalculateNumberOfPages adds its pages only when IsPrintTableMeasurement is set.
      var printableTableItemsMeasurement = PrintableTableItemsMeasurement.ToList();
      if (printableTableItemsMeasurement.Count > 0)
      {
        printingMeasurementTableEngine = new PrintingMeasurementTableEngine()
        {
          PrintableTableMeasurementEntries = printableTableItemsMeasurement,
          PrintableSize = printableSize,
          ShapeCollectionViewModel = ShapeCollectionViewModel
        };
        PrintingMeasurementTableEngine.IsPrintTableMeasurement_WithCorrection = IsPrintTableMeasurement_WithCorrection;
        PrintingMeasurementTableEngine.IsPrintTableMeasurement_WithSublines = IsPrintTableMeasurement_WithSublines;
      }
      else
      {
        printingMeasurementTableEngine = null;
      }
      var printableTableItemsStitchDensity = PrintableTableItemsStitchDensity.ToList();
      if (printableTableItemsStitchDensity.Count > 0)
      {
        printingStitchDensityTableEngine = new PrintingStitchDensityTableEngine()
        {
          PrintableTableStitchDensityEntries = printableTableItemsStitchDensity,
          PrintableSize = printableSize,
          ShapeCollectionViewModel = ShapeCollectionViewModel
        };
      }
      else
      {
        printingStitchDensityTableEngine = null;
      }
      var printableTableItemsKnittingRange = PrintableTableItemsKnittingRange.ToList();
      if (printableTableItemsKnittingRange.Count > 0)
      {
        printingKnittingRangeTableEngine = new PrintingKnittingRangeTableEngine(this)
        {
          PrintableTableKnittingRangeEntries = printableTableItemsKnittingRange,
          PrintableSize = printableSize
        };
      }
      else
      {
        printingKnittingRangeTableEngine = null;
      }
      var printableTableItemsYarn = PrintableTableItemsYarn.ToList();
      if (printableTableItemsYarn.Count > 0)
      {
        printingYarnTableEngine = new PrintingYarnTableEngine(this)
        {
          PrintableTableYarnEntries = printableTableItemsYarn,
          PrintableSize = printableSize
        };
      }
      else
      {
        printingYarnTableEngine = null;
      }
      // Must come after engine creation, because it reads the engines and fills the
      // tablePageLayouts that the loop below renders.
      CalculateNumberOfPages();
      var currentPage = 1;
      if (IsPrintMeasurement && PrintingShapeSizeDataViewModel != null) // this actually prints the Specification (contains a size drawing and a fitches view)
      {
        var shapeSizeDataViewModel = PrintingShapeSizeDataViewModel as IShapeSizeDataViewModel;
        var container = new PageContent
        {
          Child = RenderMeasurementPage(shapeSizeDataViewModel, currentPage++, paperId)
        };

        document.Pages.Add(container);
      }

      if (IsPrintAnyTable)
      {
        // Each layout entry becomes one table page. The casts hold because the left, right and
        // bottom slots are filled only from the measurement, stitch density and knitting range
        // engines respectively; empty slots stay null and RenderGksTable skips them.
        foreach (var pageDescriptions in tablePageLayouts.Values)
        {
          var container = new PageContent
          {
            Child = RenderGksTable((PrintingMeasurementTableEngine.MeasurementPageDescription)pageDescriptions.LeftDescription, (PrintingStitchDensityTableEngine.StitchDensityPageDescription)pageDescriptions.RightDescription, (PrintingKnittingRangeTableEngine.KnittingRangePageDescription)pageDescriptions.BottomDescription, currentPage++)
          };
          document.Pages.Add(container);
        }

        // Yarn tables always get pages of their own, placed after all other table pages.
        if (printingYarnTableEngine != null)
        {
          foreach (var pageDescription in printingYarnTableEngine.PageDescriptions)
          {
            var container = new PageContent()
            {
              Child = RenderYarnTable(pageDescription, currentPage++)
            };
            document.Pages.Add(container);
          }
        }
      }
    }

    /// <summary>
    /// A customer layout document is always one page, so the count is fixed at 1 before the pager
    /// text is built.
    /// </summary>
    private void CreateCustomerLayout(ICustomerLayout customerLayout)
    {
      numberOfPages = 1;
      var container = new PageContent
      {
        Child = RenderCustomerLayoutPage(customerLayout)
      };
      document.Pages.Add(container);
    }

    /// <summary>
    /// Horizontal gap, in the same units as the printable width, reserved between side-by-side
    /// measurement and stitch density tables.
    /// </summary>
    public static int SeparatorBetweenTables
    {
      get { return 30; }
    }

    /// <summary>
    /// Fills tablePageLayouts in three passes: measurement on the left, stitch density on the
    /// right, knitting range at the bottom. It then adds the yarn engine's pages, which never share
    /// a page. Each engine's PageDescriptions are read only after its CalculatePageCount has run.
    /// </summary>
    private void CalculateNumberOfPages()
    {
      numberOfPages = 0;

      if (IsPrintMeasurement && PrintingShapeSizeDataViewModel != null)
      {
        numberOfPages += 1;
      }
      // Rebuilt on each call so that pages from a previous preview do not carry over.
      tablePageLayouts = new Dictionary<int, PageLayout>();
      if (printingMeasurementTableEngine != null && IsPrintTableMeasurement)
      {
        int leftPages = printingMeasurementTableEngine.CalculatePageCount();

        if (leftPages > 0)
        {
          for (int i = 0; i < leftPages; i++)
          {
            tablePageLayouts[i] = new PageLayout
            {
              LeftDescription = printingMeasurementTableEngine.PageDescriptions.ElementAt(i)
            };
          }
        }
      }
      if (printingStitchDensityTableEngine != null)
      {
        int rightPages = printingStitchDensityTableEngine.CalculatePageCount();

        if (rightPages > 0)
        {
          // Sharing pages is only attempted when measurement pages already exist; with no
          // measurement pages, the stitch density pages start at key 0.
          if (tablePageLayouts.Count > 0 && printingMeasurementTableEngine != null)
          {
            // if possible, print shorter tables side-by-side
            if (printingMeasurementTableEngine.PageDescriptions.First().RequiredWidth +
              printingStitchDensityTableEngine.PageDescriptions.First().RequiredWidth + SeparatorBetweenTables < printableSize.Width)
            {
              // The side-by-side test uses the widths of each table's first page. For example, 300
              // + 350 + 30 = 680 fits a printable width of 720, so stitch density page i joins
              // measurement page i, and any extra stitch density pages get new entries.
              for (int i = 0; i < rightPages; i++)
              {
                if (tablePageLayouts.ContainsKey(i))
                {
                  tablePageLayouts[i].RightDescription = printingStitchDensityTableEngine.PageDescriptions.ElementAt(i);
                }
                else
                {
                  tablePageLayouts[i] = new PageLayout()
                  {
                    RightDescription = printingStitchDensityTableEngine.PageDescriptions.ElementAt(i)
                  };
                }
              }
            }
            else
            {
              // Too wide to share, so stitch density pages are appended after the measurement
              // pages, each at key Count.
              for (int i = 0; i < rightPages; i++)
              {
                tablePageLayouts[tablePageLayouts.Count] = new PageLayout()
                {
                  RightDescription = printingStitchDensityTableEngine.PageDescriptions.ElementAt(i),
                };
              }
            }
          }
          else
          {
            for (int i = 0; i < rightPages; i++)
            {
              tablePageLayouts[i] = new PageLayout()
              {
                RightDescription = printingStitchDensityTableEngine.PageDescriptions.ElementAt(i)
              };
            }
          }
        }
      }
      if (printingKnittingRangeTableEngine != null)
      {
        int bottomPages = printingKnittingRangeTableEngine.CalculatePageCount();

        if (bottomPages > 0)
        {
          // A single knitting range page may go under the last existing page if the height
          // estimate fits. Example: the last page holds 20 measurement rows and 12 stitch density
          // rows, so entryCount is 20. With 10 knitting range rows the estimate is (20 + 10) * 18
          // + 300 = 840, which fits a printable height of 1000.
          if (bottomPages == 1 && tablePageLayouts.Count > 0)
          {
            int entryCount = Math.Max(tablePageLayouts[tablePageLayouts.Count - 1].LeftDescription?.Entries ?? 0, tablePageLayouts[tablePageLayouts.Count - 1].RightDescription?.Entries ?? 0);
            int requiredHeight = (entryCount + printingKnittingRangeTableEngine.PrintableTableKnittingRangeEntries.Count) * 18 + 300;

            if (requiredHeight < printableSize.Height)
            {
              tablePageLayouts[tablePageLayouts.Count - 1].BottomDescription = printingKnittingRangeTableEngine.PageDescriptions.First();
            }
            else
            {
              tablePageLayouts[tablePageLayouts.Count] = new PageLayout()
              {
                BottomDescription = printingKnittingRangeTableEngine.PageDescriptions.First(),
              };
            }
          }
          else
          {
            // With several knitting range pages, or no earlier pages, every knitting range page
            // gets its own entry at the end.
            for (int i = 0; i < bottomPages; i++)
            {
              tablePageLayouts[tablePageLayouts.Count] = new PageLayout()
              {
                BottomDescription = printingKnittingRangeTableEngine.PageDescriptions.ElementAt(i),
              };
            }
          }
        }
      }
      // Table pages count once per layout entry, however many tables share that entry.
      numberOfPages += tablePageLayouts.Count;
      if (printingYarnTableEngine != null)
      {
        numberOfPages += printingYarnTableEngine.CalculatePageCount();
      }
    }

    /// <summary>
    /// Renders the customer layout page and keeps its view model for IsModified. With true scaling
    /// the knit specifications are switched off, and the pager always reads page 1 of
    /// numberOfPages.
    /// </summary>
    private FixedPage RenderCustomerLayoutPage(ICustomerLayout customerLayout)
    {
      var page = new FixedPage
      {
        Width = pageSize.Width,
        Height = pageSize.Height
      };

      var control = new CustomerLayoutPrintControl();
      FixedPage.SetLeft(control, originSize.Width);
      FixedPage.SetTop(control, originSize.Height);
      control.Width = printableSize.Width;
      control.Height = printableSize.Height;

      var size = new Size(printableSize.Width, printableSize.Height);
      customLayoutViewModel = new CustomerLayoutViewModel(size, customerLayout)
      {
        ShapeCollectionViewModel = ShapeCollectionViewModel,
        IsPrintMeasurementKnitSpecifications = IsPrintMeasurementKnitSpecifications && !IsPrintTrueScaling,
        IsPrintMeasurementWithMeasurementTable = IsPrintMeasurementWithMeasurementTable,
        IsPrintMeasurementWithStitchDensityTable = IsPrintMeasurementWithStitchDensityTable,
        PagerInfo = string.Format(TranslationManager.Translation["Printing_PagerInfo"].ToString(), 1, numberOfPages)
      };

      control.SetViewModel(customLayoutViewModel);
      page.Children.Add(control);

      return page;
    }

    /// <summary>
    /// Renders the specification page. The shape size's stored layout for this paper is refreshed
    /// from defaultlayout, or created from it when none exists. With true scaling, the measurement
    /// and stitch density tables inside the page are switched off.
    /// </summary>
    private FixedPage RenderMeasurementPage(IShapeSizeDataViewModel shapeSizeDataViewModel, int currentPage, string paperId)
    {
      var page = new FixedPage
      {
        Width = pageSize.Width,
        Height = pageSize.Height
      };

      var control = new MeasurementPrintControl();
      FixedPage.SetLeft(control, originSize.Width);
      FixedPage.SetTop(control, originSize.Height);
      control.Width = printableSize.Width;
      control.Height = printableSize.Height;

      var size = new Size(printableSize.Width, printableSize.Height);
      var shapeSizeLayout = shapeSizeDataViewModel.PrintLayouts.FirstOrDefault(s => s.PaperId == paperId);

      if (shapeSizeLayout == null)
      {
        shapeSizeLayout = shapeSizeDataViewModel.ShapeSize.CreatePrintLayout();
        shapeSizeLayout.Create(defaultlayout);
      }
      else
      {
        shapeSizeLayout.Update(defaultlayout);
      }

      var viewModel = new MeasurementPrintViewModel(size, ShapeCollectionViewModel, shapeSizeDataViewModel, PrintingFabricPieces, shapeSizeLayout, IsPrintEditMode)
      {
        IsPrintMeasurementKnitSpecifications = IsPrintMeasurementKnitSpecifications,
        IsPrintMeasurementWithMeasurementTable = IsPrintMeasurementWithMeasurementTable && !IsPrintTrueScaling,
        IsPrintMeasurementWithStitchDensityTable = IsPrintMeasurementWithStitchDensityTable && !IsPrintTrueScaling,
        PrintableTableItemsMeasurement = PrintableTableItemsMeasurement,
        PagerInfo = string.Format(TranslationManager.Translation["Printing_PagerInfo"].ToString(), currentPage, numberOfPages),
      };

      // Static setting shared by every OutlinesOrderingPanel; it is set here, before the view
      // model is attached to the control.
      OutlinesOrderingPanel.IsTrueScaling = IsPrintTrueScaling;

      control.SetViewModel(viewModel);
      page.Children.Add(control);

      return page;
    }

    /// <summary>
    /// Renders one table page with whichever of the three tables its layout entry holds; a null
    /// description leaves that slot empty. The TablePrintViewModel is initialised only after
    /// ShapeCollectionViewModel and PagerInfo are assigned.
    /// </summary>
    private FixedPage RenderGksTable(PrintingMeasurementTableEngine.MeasurementPageDescription measurementPageDescription, PrintingStitchDensityTableEngine.StitchDensityPageDescription stitchDensityPageDescription, PrintingKnittingRangeTableEngine.KnittingRangePageDescription knittingRangePageDescription, int currentPage)
    {
      var page = new FixedPage
      {
        Width = pageSize.Width,
        Height = pageSize.Height
      };

      var control = new GksTablesPrintControl();
      FixedPage.SetLeft(control, originSize.Width);
      FixedPage.SetTop(control, originSize.Height);
      control.Width = printableSize.Width;
      control.Height = printableSize.Height;

      var viewModel = new TablePrintViewModel(this.PaperSize, this.defaultlayout);
      control.DataContext = viewModel;

      viewModel.ShapeCollectionViewModel = ShapeCollectionViewModel;
      viewModel.PagerInfo = string.Format(TranslationManager.Translation["Printing_PagerInfo"].ToString(), currentPage, numberOfPages);
      viewModel.Init();

      if (measurementPageDescription != null)
      {
        var measurementView = new MeasurementTableGrid();

        var measurementViewModel = new MeasurementTableGridViewModel(measurementPageDescription);
        measurementView.SetViewModel(measurementViewModel);

        viewModel.MeasurementView = measurementView;
      }

      if (stitchDensityPageDescription != null)
      {
        var stitchDensityView = new StitchDensityTableGrid();

        var stitchDensityViewModel = new StitchDensityTableGridViewModel(stitchDensityPageDescription)
        {
          ShapeCollectionViewModel = viewModel.ShapeCollectionViewModel
        };

        stitchDensityView.SetViewModel(stitchDensityViewModel);

        viewModel.StitchDensityView = stitchDensityView;
      }

      if (knittingRangePageDescription != null)
      {
        var knittingRangeView = new KnittingRangeTableGrid();

        var knittingRangeViewModel = new KnittingRangeTableGridViewModel(knittingRangePageDescription);

        knittingRangeView.SetViewModel(knittingRangeViewModel);

        viewModel.KnittingRangeView = knittingRangeView;

        // The knitting range table gets a 20-unit top margin only when another table sits above it
        // on the same page.
        if (viewModel.MeasurementView != null || viewModel.StitchDensityView != null)
        {
          viewModel.KnittingRangeViewSeparator = new Thickness(0, 20, 0, 0);
        }
        else
        {
          viewModel.KnittingRangeViewSeparator = new Thickness(0, 0, 0, 0);
        }
      }

      page.Children.Add(control);

      return page;
    }
    /// <summary>
    /// Renders one yarn table page; the yarn grid goes into the view model's MeasurementView slot,
    /// since no other table shares the page.
    /// </summary>
    private FixedPage RenderYarnTable(PrintingYarnTableEngine.YarnPageDescription description, int currentPage)
    {
      var page = new FixedPage
      {
        Width = pageSize.Width,
        Height = pageSize.Height
      };

      var control = new YarnTablePrintControl();
      FixedPage.SetLeft(control, originSize.Width);
      FixedPage.SetTop(control, originSize.Height);
      control.Width = printableSize.Width;
      control.Height = printableSize.Height;

      var viewModel = new TablePrintViewModel(this.PaperSize, this.defaultlayout);
      control.DataContext = viewModel;

      viewModel.ShapeCollectionViewModel = ShapeCollectionViewModel;
      viewModel.PagerInfo = string.Format(TranslationManager.Translation["Printing_PagerInfo"].ToString(), currentPage, numberOfPages);
      viewModel.Init();

      var yarnView = new YarnTableGrid();

      var yarnViewModel = new YarnTableGridViewModel(description);
      yarnView.SetViewModel(yarnViewModel);

      viewModel.MeasurementView = yarnView;

      page.Children.Add(control);

      return page;
    }

    #endregion

    #region Printable Measurements

    /// <summary>
    /// Printable measurements and formulas, with optional dimensioning sublines inserted after their measurement.
    /// </summary>
    internal IEnumerable<PrintableMeasurementItem> PrintableTableItemsMeasurement
    {
      get
      {
        // Rebuilt on every access. Both lists stay empty unless a measurement table is printed
        // either on its own pages or inside the specification page.
        var listPrintableMeasurements = new List<PrintableMeasurementItem>();
        var listPrintableFormulas = new List<PrintableMeasurementItem>();

        if (IsPrintTableMeasurement || IsPrintMeasurementWithMeasurementTable)
        {
          ITableDimensioningViewModel tableDimensioning = ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel;
          ITableMeasurementViewModel tableMeasurementViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel;
          ITableFormulaViewModel tableFormulaViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel;

          foreach (ITableItemMeasurementViewModel tableItemMeasurementViewModel in tableMeasurementViewModel.Items)
          {
            // Only measurements that are marked for print out, referenced and flagged
            // IsMeasurement are listed. Measurements and formulas are each sorted by Index through
            // PrintableMeasurementItem.CompareTo.
            if (tableItemMeasurementViewModel.IsPrintOut && tableItemMeasurementViewModel.IsReferenced && tableItemMeasurementViewModel.IsMeasurement)
            {
              var ti = new PrintableMeasurementItem
              {
                MeasurementItem = tableItemMeasurementViewModel
              };
              listPrintableMeasurements.Add(ti);
            }
          }
          listPrintableMeasurements.Sort();

          foreach (ITableItemFormulaViewModel tableItemFormulaViewModel in tableFormulaViewModel.Items)
          {
            if (tableItemFormulaViewModel.IsPrintOut && tableItemFormulaViewModel.IsReferenced)
            {
              var ti = new PrintableMeasurementItem
              {
                MeasurementItem = tableItemFormulaViewModel
              };
              listPrintableFormulas.Add(ti);
            }
          }
          listPrintableFormulas.Sort();

          if (IsPrintTableMeasurement_WithSublines)
          {
            // insert correction lines

            foreach (ITableItemDimensioningViewModel itemDimensioningViewModel in tableDimensioning.Items)
            {
              if (itemDimensioningViewModel.IsDependentOnMeasurement)
              {
                if (itemDimensioningViewModel.MeasurementKey.HasValue)
                {
                  // Only measurements already selected get sublines; a dimensioning whose
                  // measurement was filtered out adds nothing.
                  PrintableMeasurementItem ti = listPrintableMeasurements.FirstOrDefault(m => m.MeasurementItem.Key.Key == itemDimensioningViewModel.MeasurementKey.Value.Key);

                  if (ti != null)
                  {
                    var newTi = new PrintableMeasurementItem
                    {
                      MeasurementItem = ti.MeasurementItem
                    };

                    // Correction and value are in the project's input unit: cm values are
                    // unchanged, otherwise they are divided by 2.54 and rounded to one decimal. A
                    // 5 cm correction becomes 1.968..., shown as 2.0. The value is length plus
                    // correction, so 40 + 5 gives 45 cm, or 17.7 in.
                    double correction = (ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.UserInputUnit == ShapeInputUnit.cm) ?
                      itemDimensioningViewModel.CurrentSizeSpecificDimensioningViewModel.CorrectionInCm :
                      System.Math.Round(itemDimensioningViewModel.CurrentSizeSpecificDimensioningViewModel.CorrectionInCm / 2.54, 1);

                    double value = (ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.UserInputUnit == ShapeInputUnit.cm) ?
                        itemDimensioningViewModel.CurrentSizeSpecificDimensioningViewModel.CorrectionInCm + itemDimensioningViewModel.CurrentSizeSpecificDimensioningViewModel.LengthInCm :
                        System.Math.Round((itemDimensioningViewModel.CurrentSizeSpecificDimensioningViewModel.CorrectionInCm + itemDimensioningViewModel.CurrentSizeSpecificDimensioningViewModel.LengthInCm) / 2.54, 1);

                    newTi.Dimensioning = new Tuple<string, double, double, short>(
                      "<-> " + itemDimensioningViewModel.FabricPieceViewModel.Name,
                      value,
                      correction,
                      itemDimensioningViewModel.CurrentSizeSpecificDimensioningViewModel.CorrectionInStitches);

                    // Each subline is inserted directly after its measurement, so when several
                    // dimensionings depend on one measurement, later ones end up above earlier
                    // ones. At the end of the list, Add and Insert give the same place.
                    int curIdx = listPrintableMeasurements.IndexOf(ti);

                    if (curIdx < listPrintableMeasurements.Count - 1)
                    {
                      listPrintableMeasurements.Insert(curIdx + 1, newTi);
                    }
                    else
                    {
                      listPrintableMeasurements.Add(newTi);
                    }
                  }
                }
              }
            }
          }
        }
        // Union compares the items by reference, since PrintableMeasurementItem does not override
        // equality, so every entry is kept: measurements with their sublines first, then formulas.
        return listPrintableMeasurements.Union(listPrintableFormulas);
      }
    }

    internal IEnumerable<ITableItemYarnViewModel> PrintableTableItemsYarn
    {
      get
      {
        var listPrintableItems = new List<ITableItemYarnViewModel>();

        if (IsPrintTableYarn)
        {
          // var shapingGrading = DependencyInjectionFactory.GetInstance<IShapingGrading>();
          // shapingGrading.ShapeSizeBusiness.UpdateYarnConsumptionForAllSizes(ShapeCollectionViewModel); (declared nowhere; no code shows how a size's yarn consumption is calculated)

          var tableYarn = this.ShapeCollectionViewModel.PatternProjectDataViewModel.TableYarnViewModel;

          // Adds one row per referenced color assignment with a non-zero yarn key, so a yarn
          // assigned to several colors is listed once per assignment. First throws if no yarn in
          // the yarn table has that key. The result is ordered by YarnNumber.
          foreach (var itemTable in this.ShapeCollectionViewModel.PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel.Items)
          {
            if (itemTable.IsReferenced && itemTable.YarnKey.Key != 0)
            {
              var item = tableYarn.Items.First(m => m.Key.Key == itemTable.YarnKey.Key);
              listPrintableItems.Add(item);
            }
          }
        }

        return listPrintableItems.OrderBy(m => m.YarnNumber);
      }
    }

    internal IEnumerable<ITableItemStitchDensityViewModel> PrintableTableItemsStitchDensity
    {
      get
      {
        // Lazy iterator: the filter runs again on each enumeration, and CreatePrintPreview
        // enumerates it once through ToList.
        if (this.IsPrintTableStitchDensity)
        {
          foreach (var tableItem in this.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items)
          {
            if (tableItem.IsReferenced)
            {
              yield return tableItem;
            }
          }
        }
      }
    }

    internal IEnumerable<ITableItemKnittingRangeViewModel> PrintableTableItemsKnittingRange
    {
      get
      {
        if (this.IsPrintTableKnittingRange)
        {
          // Items are visited in MainIndex order. A sub item that is not referenced itself is
          // still printed when its main item is referenced.
          foreach (var tableItem in this.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items.OrderBy(m => m.MainIndex))
          {
            if (tableItem.IsReferenced)
            {
              yield return tableItem;
            }
            else if(tableItem.IsSubItem)
            {
              if (((ITableItemKnittingRangeViewModel)tableItem.GetMainItem()).IsReferenced)
              {
                yield return tableItem;
              }
            }
          }
        }
      }
    }

    #endregion

  }
}
