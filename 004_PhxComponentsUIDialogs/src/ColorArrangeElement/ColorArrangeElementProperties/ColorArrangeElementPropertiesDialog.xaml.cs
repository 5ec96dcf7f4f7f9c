using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.ColorArrangeElement.ColorArrangeElementProperties;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.ColorArrangeElement.ColorArrangeElementProperties
{
    /// <summary>
    /// The properties window of a colour arrangement (declared nowhere; written from its callers,
    /// the main window's properties dialog service and KnitExplorer's repository item, after the
    /// single shape properties dialog): it shows 048's properties view, which writes each change
    /// itself; while the window is active its arrangement is the transaction manager's data.
    /// </summary>
    public partial class ColorArrangeElementPropertiesDialog : DialogBase, IColorArrangeElementPropertiesDialog
    {
        private ColorArrangeElementPropertiesDialogViewModel viewModel;

        public ColorArrangeElementPropertiesDialog()
        {
            InitializeComponent();
        }

        public bool IsReadOnly
        {
            get => viewModel.PropertiesViewModel.IsReadOnly;
            set => viewModel.PropertiesViewModel.IsReadOnly = value;
        }

        public void Init(IColorArrangementData colorArrangementData, bool isReadOnly, IRepositoryItemBase repositoryItemBase)
        {
            viewModel = new ColorArrangeElementPropertiesDialogViewModel(colorArrangementData,
                new ColorArrangeElementPropertiesViewModel(colorArrangementData, isReadOnly, repositoryItemBase));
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
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = viewModel.ColorArrangementData;
            base.OnActivated(e);
        }
    }

    public class ColorArrangeElementPropertiesDialogViewModel : DialogViewModelBase
    {
        public ColorArrangeElementPropertiesDialogViewModel(IColorArrangementData colorArrangementData, ColorArrangeElementPropertiesViewModel propertiesViewModel)
        {
            ColorArrangementData = colorArrangementData;
            PropertiesViewModel = propertiesViewModel;
            // The title the transaction manager gives a colour arrangement's properties.
            Title = TranslationManager.Translation["Dialogs_PropertyDialog_Title"].ToString() + " - " + colorArrangementData.MetaData.Name;
        }

        public IColorArrangementData ColorArrangementData { get; }

        public ColorArrangeElementPropertiesViewModel PropertiesViewModel { get; }

        public override void Cleanup()
        {
            PropertiesViewModel.Cleanup();
            base.Cleanup();
        }
    }
}
