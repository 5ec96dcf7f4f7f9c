using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.KnittingArrangeElement.KnittingArrangeElementProperties;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.KnittingArrangeElement.KnittingArrangeElementProperties
{
    /// <summary>
    /// The properties window of a module arrangement (declared nowhere; written from its callers,
    /// the main window's properties dialog service and KnitExplorer's repository item, after the
    /// single shape properties dialog): it shows 048's properties view, which writes each change
    /// itself; while the window is active its arrangement is the transaction manager's data.
    /// </summary>
    public partial class KnittingArrangeElementPropertiesDialog : DialogBase, IKnittingArrangeElementPropertiesDialog
    {
        private KnittingArrangeElementPropertiesDialogViewModel viewModel;

        public KnittingArrangeElementPropertiesDialog()
        {
            InitializeComponent();
        }

        public bool IsReadOnly
        {
            get => viewModel.PropertiesViewModel.IsReadOnly;
            set => viewModel.PropertiesViewModel.IsReadOnly = value;
        }

        public void Init(IModuleArrangementData moduleArrangementData, bool isReadOnly, IRepositoryItemBase repositoryItemBase)
        {
            viewModel = new KnittingArrangeElementPropertiesDialogViewModel(moduleArrangementData,
                new KnittingArrangeElementPropertiesViewModel(moduleArrangementData, isReadOnly, repositoryItemBase));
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
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = viewModel.ModuleArrangementData;
            base.OnActivated(e);
        }
    }

    public class KnittingArrangeElementPropertiesDialogViewModel : DialogViewModelBase
    {
        public KnittingArrangeElementPropertiesDialogViewModel(IModuleArrangementData moduleArrangementData, KnittingArrangeElementPropertiesViewModel propertiesViewModel)
        {
            ModuleArrangementData = moduleArrangementData;
            PropertiesViewModel = propertiesViewModel;
            // The title the transaction manager gives a module arrangement's properties.
            Title = TranslationManager.Translation["Dialogs_PropertyDialog_Title"].ToString() + " - " + moduleArrangementData.MetaData.Name;
        }

        public IModuleArrangementData ModuleArrangementData { get; }

        public KnittingArrangeElementPropertiesViewModel PropertiesViewModel { get; }

        public override void Cleanup()
        {
            PropertiesViewModel.Cleanup();
            base.Cleanup();
        }
    }
}
