/*
 * Backs a print page for a shape-size measurement layout. The constructor splits the page into
 * header, content and footer OutlinesOrderingPanel instances. Each panel is bound to the matching
 * item list of the layout, and all three share one undo list and use this object as their data
 * context. Header and footer heights live on the layout itself and are clamped at zero. The
 * copy-to-default command moves the selected item out of this layout into the shape collection's
 * layout for the same paper. It then pushes that layout into each matching shape-size layout and
 * publishes a PrintingUpdateMessage.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data.PatternData.PrintData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.UserControls;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

#endregion

namespace Phx.Components.UI;

internal class MeasurementPrintViewModel : PrintViewModelViewBase
{
    /// <summary>
    /// Layout that holds the heights and the three item lists; the height properties and the panels
    /// read and write it directly.
    /// </summary>
    private readonly IShapeSizeLayout layout;

    private ActionRibbonCommand? copyToDefaultLayoutCommand;

    public ActionRibbonCommand RestoreLayout => PrintingCommands.RestoreMeasurementPrintLayout;

    public ActionRibbonCommand CopyToDefaultLayoutCommand
    {
        get
        {
            if (copyToDefaultLayoutCommand is null)
            {
                // Created on the first read and reused on later reads.
                copyToDefaultLayoutCommand = new ActionRibbonCommand(CopyToDefaultLayoutComandExecute)
                {
                    LabelTranslationKey = "Printing_CopyToDefaultLayoutCommand"
                };
            }

            return copyToDefaultLayoutCommand;
        }
    }

    public MeasurementPrintViewModel(
        Size pageSize,
        IShapeCollectionViewModel shapeCollectionViewModel,
        IShapeSizeDataViewModel shapeSizeDataViewModel,
        IEnumerable<ITableItemFabricPieceViewModel> fabricPieceItems,
        IShapeSizeLayout layout,
        bool isPrintEditMode)
    {
        ShapeCollectionViewModel = shapeCollectionViewModel;
        ShapeSizeDataViewModel = shapeSizeDataViewModel;
        PageSize = pageSize;

        // Must be assigned before the panels are built, because HeaderHeight and FooterHeight read
        // from this layout.
        this.layout = layout;

        IsPrintEditMode = isPrintEditMode;

        OutlinesOrderingPanel.IsEditMode = isPrintEditMode;

        // The header panel spans the full page width but only HeaderHeight in height.
        var pageSizeCopy = new Size(pageSize.Width, HeaderHeight);

        panelHeader = new OutlinesOrderingPanel(layout.PrintItemsHeader, undoList, PrintMode.Page)
        {
            PageSize = pageSizeCopy,
            ShapeCollectionViewModel = shapeCollectionViewModel,
            DataContext = this,
            Display = nameof(Display.Header)
        };

        // The content panel gets what remains after the header and footer, less 4 more; for
        // example, a page height of 1000 with a header of 80 and a footer of 60 gives 856.
        pageSizeCopy = new Size(pageSize.Width, PageSize.Height - HeaderHeight - FooterHeight - 4);

        panelContent = new OutlinesOrderingPanel(layout.PrintItems, undoList, PrintMode.Page)
        {
            PageSize = pageSizeCopy,
            ShapeCollectionViewModel = shapeCollectionViewModel,
            DataContext = this,
            Display = nameof(Display.Content)
        };

        pageSizeCopy = new Size(pageSize.Width, FooterHeight);

        panelFooter = new OutlinesOrderingPanel(layout.PrintItemsFooter, undoList, PrintMode.Page)
        {
            PageSize = pageSizeCopy,
            ShapeCollectionViewModel = shapeCollectionViewModel,
            DataContext = this,
            Display = nameof(Display.Footer)
        };

        // Only the content panel receives the fabric pieces.
        panelContent.FabricPieces = fabricPieceItems;

        panelHeader.ShapeSizeDataViewModel = shapeSizeDataViewModel;
        panelContent.ShapeSizeDataViewModel = shapeSizeDataViewModel;
        panelFooter.ShapeSizeDataViewModel = shapeSizeDataViewModel;
    }

    public double HeaderHeight
    {
        get => layout.HeaderHeight;
        set
        {
            // Negative input is stored as zero, so -5 becomes 0; change notification fires only
            // when the stored value actually differs.
            var setValue = Math.Max(0, value);

            if (!layout.HeaderHeight.Equals(setValue))
            {
                layout.HeaderHeight = setValue;
                OnAutoPropertyChanged();
            }
        }
    }

    public double FooterHeight
    {
        get => layout.FooterHeight;
        set
        {
            // Same clamping and notification rule as HeaderHeight.
            var setValue = Math.Max(0, value);

            if (!layout.FooterHeight.Equals(setValue))
            {
                layout.FooterHeight = setValue;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsPrintTrueScaling { get; set; }

    private void CopyToDefaultLayoutComandExecute()
    {
        // The target is the first layout in the collection with this layout's PaperId; if none
        // matches, nothing is copied.
        var defaultLayout =
            ShapeCollectionViewModel.ShapeCollection.PrintLayouts.FirstOrDefault(
                d => d.PaperId == layout.PaperId);

        if (defaultLayout is null)
        {
            return;
        }

        List<IPrintItemBase> currentPrintItems;
        List<IPrintItemBase> currentPrintItemsFooter;
        List<IPrintItemBase> currentPrintItemsHeader;

        // An active arrow takes precedence over an active transform interaction; whichever is
        // chosen, its Id selects matching items from all three regions.
        if (ActiveArrow is not null)
        {
            currentPrintItems = layout.PrintItems.Items
                                         .Where(x => x.Id == ActiveArrow.Id)
                                         .ToList();

            currentPrintItemsFooter = layout.PrintItemsFooter.Items
                                                       .Where(x => x.Id == ActiveArrow.Id)
                                                       .ToList();

            currentPrintItemsHeader = layout.PrintItemsHeader.Items
                                                       .Where(x => x.Id == ActiveArrow.Id)
                                                       .ToList();
        }
        else if (ActiveTransformInteraction is not null)
        {
            currentPrintItems = layout.PrintItems.Items
                                         .Where(x => x.Id == ActiveTransformInteraction.Id)
                                         .ToList();

            currentPrintItemsFooter = layout.PrintItemsFooter.Items
                                                       .Where(x => x.Id == ActiveTransformInteraction.Id)
                                                       .ToList();

            currentPrintItemsHeader = layout.PrintItemsHeader.Items
                                                       .Where(x => x.Id == ActiveTransformInteraction.Id)
                                                       .ToList();
        }
        else
        {
            // With neither selection active, the command leaves both layouts unchanged.
            return;
        }

        // Each region is copied into the same region of the default layout, so header items stay
        // in the header and footer items stay in the footer.
        CopyPrintItemsFromCurrentToDefaultLayout(currentPrintItems, defaultLayout.PrintItems, layout.PrintItems);

        CopyPrintItemsFromCurrentToDefaultLayout(
            currentPrintItemsFooter,
            defaultLayout.PrintItemsFooter,
            layout.PrintItemsFooter);

        CopyPrintItemsFromCurrentToDefaultLayout(
            currentPrintItemsHeader,
            defaultLayout.PrintItemsHeader,
            layout.PrintItemsHeader);

        // Every shape size's layout with the same paper id is refreshed from the updated default
        // layout.
        foreach (var shapeSize in ShapeCollectionViewModel.ShapeSizeCollection)
        {
            foreach (var sizeLayout in shapeSize.PrintLayouts)
            {
                if (sizeLayout.PaperId == defaultLayout.PaperId)
                {
                    sizeLayout.Update(defaultLayout);
                }
            }
        }

        // Publishing the message lets listeners redraw after the layouts change.
        EventAggregator.Publish(new PrintingUpdateMessage());
    }

    private static void CopyPrintItemsFromCurrentToDefaultLayout(
                List<IPrintItemBase> sourcePrintItems,
                IPrintItems defaultLayoutPrintItems,
                IPrintItems currentLayoutPrintItems)
    {
        // Each text item's writable form is Set into the default list and the original is removed
        // from the current list, so the item moves rather than being duplicated. Because the
        // source is a separate list built with ToList, removing from the layout does not disturb
        // this loop.
        foreach (var printItemText in sourcePrintItems.OfType<IPrintItemText>())
        {
            defaultLayoutPrintItems.Set(printItemText.GetWritable());
            currentLayoutPrintItems.Remove(printItemText);
        }

        // Tables follow the same move rule as text items.
        foreach (var printItemTable in sourcePrintItems.OfType<IPrintItemTable>())
        {
            defaultLayoutPrintItems.Set(printItemTable.GetWritable());
            currentLayoutPrintItems.Remove(printItemTable);
        }

        // Arrows follow the same move rule as text items.
        foreach (var printItemArrow in sourcePrintItems.OfType<IPrintItemArrow>())
        {
            defaultLayoutPrintItems.Set(printItemArrow.GetWritable());
            currentLayoutPrintItems.Remove(printItemArrow);
        }

        // Images follow the same move rule; items of any type other than these four stay in the
        // current layout.
        foreach (var printItemImage in sourcePrintItems.OfType<IPrintItemImage>())
        {
            defaultLayoutPrintItems.Set(printItemImage.GetWritable());
            currentLayoutPrintItems.Remove(printItemImage);
        }
    }
}
