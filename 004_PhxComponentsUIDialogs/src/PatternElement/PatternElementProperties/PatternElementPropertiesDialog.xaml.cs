using System;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.PatternElement.PatternElementProperties;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.PatternElement.PatternElementProperties
{
    /// <summary>
    /// The properties window of a pattern element (declared nowhere; written from its callers, the
    /// main window's properties dialog service and KnitExplorer's repository item, after the
    /// single shape properties dialog): it shows 048's properties view, which writes each change
    /// itself; Update shows another element; while the window is active its element is the
    /// transaction manager's data.
    /// </summary>
    public partial class PatternElementPropertiesDialog : DialogBase, IPatternElementPropertiesDialog
    {
        private PatternElementPropertiesDialogViewModel viewModel;

        public PatternElementPropertiesDialog()
        {
            InitializeComponent();
        }

        public void Init(IPatternElementLocalViewModel patternElementLocalViewModel, bool isReadOnly, IRepositoryItemBase repositoryItemBase)
        {
            viewModel = new PatternElementPropertiesDialogViewModel(
                new PatternElementPropertiesViewModel(patternElementLocalViewModel, isReadOnly, repositoryItemBase));
            DataContext = viewModel;
            InitViewModel();
        }

        public void Update(IPatternElementLocalViewModel patternElementLocalViewModel)
        {
            viewModel.Update(patternElementLocalViewModel);
        }

        public override void Cleanup()
        {
            viewModel?.Cleanup();
            viewModel = null;
            base.Cleanup();
        }

        protected override void OnActivated(EventArgs e)
        {
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = viewModel.PropertiesViewModel.PatternElementLocalViewModel.PatternElementData;
            base.OnActivated(e);
        }
    }

    public class PatternElementPropertiesDialogViewModel : DialogViewModelBase
    {
        public PatternElementPropertiesDialogViewModel(PatternElementPropertiesViewModel propertiesViewModel)
        {
            PropertiesViewModel = propertiesViewModel;
            UpdateTitle();
        }

        public PatternElementPropertiesViewModel PropertiesViewModel { get; }

        public void Update(IPatternElementLocalViewModel patternElementLocalViewModel)
        {
            PropertiesViewModel.PatternElementLocalViewModel = patternElementLocalViewModel;
            UpdateTitle();
        }

        public override void Cleanup()
        {
            PropertiesViewModel.Cleanup();
            base.Cleanup();
        }

        private void UpdateTitle()
        {
            // The title the transaction manager gives a pattern element's properties.
            Title = TranslationManager.Translation["PatternElementPropertiesDialog_Title"].ToString() + " - " + PropertiesViewModel.PatternElementLocalViewModel.Name;
        }
    }
}
