/*
 * Code-behind for the Ydi table view. When its data context is set, it hands the view's data grids
 * to the view model. A base table view model gets the second grid as its initial grid. A Ydi
 * sub-container gets the first grid for normal items and the second for special items. The two
 * type checks are independent.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.Ydi
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    using Phx.Components.UI.VmControls.Common.Tables.Base;
    using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;
    
    /// <summary>
    /// Interaktionslogik für TableYdiControl.xaml
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:Parameternamen müssen innerhalb der Camel-Schreibweise stehen", Justification = "Reviewed. Suppression is OK here.")]
    public partial class TableYdiControl : TableControlBase
    {        
        public TableYdiControl()
        {
            this.InitializeComponent();
        }

        protected override void InitialDataContext()
        {
            if (this.DataContext is TableBaseControlViewModel tableViewModelBase)
            {
                tableViewModelBase.SetInitialDataGrid(this.TableDataGridBase2);
            }

            if (this.DataContext is YdiSubContainerViewModel ydiSubContainerViewModel)
            {
                ydiSubContainerViewModel.TableYdiControlViewModel.TableNormalItems = this.TableDataGridBase;
                ydiSubContainerViewModel.TableYdiControlViewModel.TableSpecialItems = this.TableDataGridBase2;
            }
        }
    }
}
