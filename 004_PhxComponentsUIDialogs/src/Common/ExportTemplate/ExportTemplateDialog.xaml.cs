using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Common.ExportTemplate
{
    /// <summary>
    /// Chooses what a setup template export writes (declared nowhere; written from the template
    /// editor's save and the main window's export command): the setup template items and the
    /// single pattern whose setup is exported.
    /// </summary>
    public partial class ExportTemplateDialog : DialogBase, IExportTemplateDialog
    {
        private readonly ExportTemplateDialogViewModel viewModel;

        public ExportTemplateDialog()
        {
            viewModel = new ExportTemplateDialogViewModel();
            DataContext = viewModel;
            InitializeComponent();
            InitViewModel();
        }

        public ISinglePatternDataViewModel SinglePatternDataViewModel => viewModel.SinglePatternDataViewModel;

        public List<SetupTemplateItem> GetSetupTemplateItemsToExport() => viewModel.GetSetupTemplateItemsToExport();

        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel) => viewModel.Init(patternProjectDataViewModel);
    }
}
