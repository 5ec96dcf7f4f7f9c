using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option;

namespace Phx.Components.UI.Dialogs.Common.LayoutManagement
{
    /// <summary>
    /// The layout management window (declared nowhere; the ribbon's layout command asks for
    /// <see cref="ILayoutManagementDialog"/>): it shows <see cref="LayoutManagementDialogViewModel"/>
    /// over the main window's option management.
    /// </summary>
    public partial class LayoutManagementDialog : DialogBase, ILayoutManagementDialog
    {
        public LayoutManagementDialog()
        {
            InitializeComponent();
        }

        public void Init(IOptionManagementViewModel optionManagementViewModel)
        {
            DataContext = new LayoutManagementDialogViewModel(optionManagementViewModel);
            InitViewModel();
        }
    }
}
