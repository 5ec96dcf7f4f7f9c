/*
 * Code-behind for the stitch length second table, which TableStitchLengthSecondController creates;
 * once a TableBaseControlViewModel is the data context, its data grid is handed to that view
 * model.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLengthSecond;

/// <summary>
/// Interaction logic for TableStitchLengthSecondControl.xaml
/// </summary>
public partial class TableStitchLengthSecondControl : TableControlBase
{
    #region Constructors

    public TableStitchLengthSecondControl()
    {
        InitializeComponent();
    }

    #endregion Constructors

    #region Methods

    protected override void InitialDataContext()
    {
        if (this.DataContext is TableBaseControlViewModel dataContext)
        {
            dataContext.SetInitialDataGrid(DataGridControl);
        }
    }

    #endregion Methods

}
