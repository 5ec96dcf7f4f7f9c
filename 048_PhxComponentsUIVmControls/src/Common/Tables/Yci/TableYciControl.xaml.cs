/*
 * Code-behind that hands the control's data grids to its view model once the data context is set.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

namespace Phx.Components.UI.VmControls.Common.Tables.Yci
{
    /// <summary>
    /// Interaktionslogik für TableYciControl.xaml
    /// </summary>
    public partial class TableYciControl 
    { 
        #region Constructors

        public TableYciControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The two casts are checked independently. A TableBaseControlViewModel gets the second
        /// grid as its initial grid. A YciSubContainerViewModel gets the first grid for normal
        /// items and the second for special items. A context of neither type is left untouched.
        /// </summary>
        protected override void InitialDataContext()
        {
            var tableBaseControlViewModel = DataContext as TableBaseControlViewModel;
            tableBaseControlViewModel?.SetInitialDataGrid(TableDataGridBase2);
            var tableWithSubContainerViewModel = DataContext as YciSubContainerViewModel;
            if(tableWithSubContainerViewModel!=null)
            {
                tableWithSubContainerViewModel.TableYciControlViewModel.TableNormalItems = TableDataGridBase;
                tableWithSubContainerViewModel.TableYciControlViewModel.TableSpecialItems = TableDataGridBase2;
            }
        }

        #endregion
    }
}
