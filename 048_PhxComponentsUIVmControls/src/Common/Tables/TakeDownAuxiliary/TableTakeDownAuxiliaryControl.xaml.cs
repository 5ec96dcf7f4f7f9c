using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Windows;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.TakeDownAuxiliary;

public class TableTakeDownAuxiliaryControl :
TableControlBase,
System.Windows.Markup.IComponentConnector
{

    /// <summary>
    /// DataGridControl Name Field
    /// </summary>
        
    internal Phx.Components.UI.VmControls.Common.Tables.Base.TableDataGridBase DataGridControl;

    private bool _contentLoaded;

    /// <summary>
    /// TableTakeDownAuxiliaryControl
    /// </summary>
    public TableTakeDownAuxiliaryControl()
    {
        this.InitializeComponent();
    }

    protected override void InitialDataContext()
    {
        var vm = (this.DataContext as
                Phx.Components.UI.VmControls.Common.Tables.Base.TableBaseControlViewModel);
        vm?.SetInitialDataGrid(DataGridControl);
    }

    /// <summary>
    /// InitializeComponent
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.5.0")]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
            return;
        }
        _contentLoaded = true;
        System.Uri resourceLocator = new System.Uri("/Dalranix.Cps.VmControls;component/common/tables/takedownauxiliary/tabletakedownauxiliarycontrol.xaml", System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocator);
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.5.0")]
    internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
    {
        return System.Delegate.CreateDelegate(delegateType, this, handler);
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.5.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        if (connectionId == 1)
        {
            this.DataGridControl = ((Phx.Components.UI.VmControls.Common.Tables.Base.TableDataGridBase)(target));
            return;
        }
        this._contentLoaded = true;
    }
}

public class TableTakeDownAuxiliaryController
{
    #region member variable

    private TableTakeDownAuxiliaryControl view;
    private TableTakeDownAuxiliaryControlViewModel viewModel;

    #endregion

    #region get set

    public FrameworkElement View => this.view;

    #endregion

    #region public methodes

    public void Init(ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef.ITableTakeDownAuxiliaryViewModel tableTakeDownAuxiliaryViewModel)
    {
        this.view = new TableTakeDownAuxiliaryControl();
        this.viewModel = new TableTakeDownAuxiliaryControlViewModel(tableTakeDownAuxiliaryViewModel);

        this.view.DataContext = this.viewModel;
    }


    public void Cleanup()
    {
        this.viewModel.Cleanup();
        this.viewModel = null;
        this.view = null;
    }

    #endregion
}
