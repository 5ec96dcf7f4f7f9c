using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.PrintData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.UserControls;

/// <summary>
/// The view model behind the print properties pages (PrintPropertiesController sets it as the
/// page's DataContext, then runs Init). Init lays out the print document of its mode through
/// <see cref="Printing"/> for the open project's shape collection on the paper of the printer's
/// print ticket: in the customer layout mode the customer layout page (the layout file of that
/// paper, created when there is none, as Printing does for a missing default layout), otherwise
/// the measurement page of the selected size with the fabric pieces. A customer layout that was
/// changed is saved to its file when the dialog closes.
/// </summary>
internal class PrintPropertiesControlViewModel : BindingBase, ICleanup
{
    private readonly PrintMode mode;
    private Printing printing;
    private ICustomerLayout customerLayout;
    private string paperId;

    public PrintPropertiesControlViewModel(PrintMode mode, Window parent)
    {
        this.mode = mode;
        Parent = parent;
    }

    public Window Parent { get; }

    /// <summary>
    /// The document Init laid out (null when no printer is selected or it reports no page size).
    /// </summary>
    public IDocumentPaginatorSource Document { get; private set; }

    public void Init()
    {
        var shapeCollectionViewModel = DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ShapeCollectionViewModel;
        printing = new Printing
        {
            ShapeCollectionViewModel = shapeCollectionViewModel,
            PrintingShapeSizeDataViewModel = shapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel,
            PrintingFabricPieces = shapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.ToList()
        };
        paperId = printing.PrintTicket?.PageMediaSize?.PageMediaSizeName?.ToString();

        if (mode == PrintMode.CustomerLayout)
        {
            customerLayout = DependencyInjectionFactory.GetInstance<ICustomerLayout>();
            if (!customerLayout.LoadFile(ApplicationSettings.Directories.PrintLayoutDirectory + paperId))
            {
                customerLayout.Create(paperId);
            }

            Document = printing.CreateCustomerLayoutDocument(customerLayout);
        }
        else
        {
            Document = printing.CreateDocument(paperId);
        }

        OnAutoPropertyChanged(nameof(Document));
    }

    public void OnClosing(CancelEventArgs cancelEventArgs)
    {
        if (customerLayout != null && printing.IsModified)
        {
            customerLayout.SaveFile(ApplicationSettings.Directories.PrintLayoutDirectory + paperId);
            printing.ResetModifiedFlag();
        }
    }

    public void Cleanup()
    {
        Document = null;
        customerLayout = null;
        printing = null;
    }
}
