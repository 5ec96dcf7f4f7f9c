using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.KnittingElement.KnittingElementProperties;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.KnittingElement.KnittingElementProperties
{
    /// <summary>
    /// The properties window of a knitting element (declared nowhere; written from its callers, the
    /// main window's properties dialog service and KnitExplorer's repository item, as the module
    /// arrangement's properties dialog): it shows 048's properties view, which writes each change
    /// itself; while the window is active its module is the transaction manager's data.
    /// </summary>
    public partial class KnittingElementPropertiesDialog : DialogBase, IKnittingElementPropertiesDialog
    {
        private KnittingElementPropertiesDialogViewModel viewModel;

        public KnittingElementPropertiesDialog()
        {
            InitializeComponent();
        }

        public bool IsReadOnly
        {
            get => viewModel.PropertiesViewModel.IsReadOnly;
            set => viewModel.PropertiesViewModel.IsReadOnly = value;
        }

        public void Init(IModuleData module, IRepositoryItemBase repositoryItemBase)
        {
            viewModel = new KnittingElementPropertiesDialogViewModel(module, new KnittingElementPropertiesViewModel(module, repositoryItemBase));
            DataContext = viewModel;
            InitViewModel();
        }

        public override void Cleanup()
        {
            viewModel?.Cleanup();
            viewModel = null;
            base.Cleanup();
        }

        protected override void OnActivated(EventArgs e)
        {
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = viewModel.Module;
            base.OnActivated(e);
        }
    }

    public class KnittingElementPropertiesDialogViewModel : DialogViewModelBase
    {
        public KnittingElementPropertiesDialogViewModel(IModuleData module, KnittingElementPropertiesViewModel propertiesViewModel)
        {
            Module = module;
            PropertiesViewModel = propertiesViewModel;
            // The title the transaction manager gives a knitting element's properties.
            Title = TranslationManager.Translation["KnittingElementPropertiesDialog_Title"].ToString() + " - " + module.MetaData.Name;
        }

        public IModuleData Module { get; }

        public KnittingElementPropertiesViewModel PropertiesViewModel { get; }

        public override void Cleanup()
        {
            PropertiesViewModel.Cleanup();
            base.Cleanup();
        }
    }
}
