/*
 * Code-behind for a stitch length table control: it builds its XAML and, once a data context is
 * set, passes its data grid to a TableBaseControlViewModel.
 */
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLength;

/// <summary>
/// Interaction logic for TableStitchLengthDesignControl.xaml
/// </summary>
public partial class TableStitchLengthDesignControl : TableControlBase
{
    #region Constructors

    public TableStitchLengthDesignControl()
    {
        InitializeComponent();
    }

    #endregion Constructors

    #region Methods

    protected override void InitialDataContext()
    {
        // Any other DataContext, including null, leaves the grid unregistered.
        if (DataContext is TableBaseControlViewModel dataContext)
        {
            dataContext.SetInitialDataGrid(DataGridControl);
        }
    }

    #endregion Methods

}
