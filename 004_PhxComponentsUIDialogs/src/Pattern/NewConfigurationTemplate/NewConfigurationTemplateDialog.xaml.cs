using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Pattern.NewConfigurationTemplate
{
    /// <summary>
    /// Asks for the name of a new configuration or setup template (declared nowhere; written from
    /// the template editor's new template commands): the caller sets the header and a proposed
    /// name, and on OK reads the name back.
    /// </summary>
    public partial class NewConfigurationTemplateDialog : DialogBase, INewConfigurationTemplateDialog
    {
        private readonly NewConfigurationTemplateDialogViewModel viewModel;

        public NewConfigurationTemplateDialog()
        {
            viewModel = new NewConfigurationTemplateDialogViewModel();
            DataContext = viewModel;
            InitializeComponent();
            InitViewModel();
        }

        public string NameForCreation { get => viewModel.NameForCreation; set => viewModel.NameForCreation = value; }

        public string DialogHeader { get => viewModel.DialogHeader; set => viewModel.DialogHeader = value; }

        public IMachineData MachineData { get => viewModel.MachineData; set => viewModel.MachineData = value; }
    }
}
