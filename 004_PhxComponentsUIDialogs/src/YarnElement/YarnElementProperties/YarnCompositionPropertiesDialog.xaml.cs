using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties
{
    /// <summary>
    /// The yarn composition properties window (declared nowhere; the main window's yarn carrier
    /// properties service asks for <see cref="IYarnCompositionPropertiesDialog"/>): it shows
    /// <see cref="YarnCompositionPropertiesDialogViewModel"/>.
    /// </summary>
    public partial class YarnCompositionPropertiesDialog : DialogBase, IYarnCompositionPropertiesDialog
    {
        public YarnCompositionPropertiesDialog()
        {
            InitializeComponent();
        }

        private YarnCompositionPropertiesDialogViewModel CompositionViewModel => DataContext as YarnCompositionPropertiesDialogViewModel;

        public bool IsReadOnly
        {
            get => CompositionViewModel.IsReadOnly;
            set => CompositionViewModel.IsReadOnly = value;
        }

        public void Init(IYarnElementViewModel yarnElementViewModel)
        {
            DataContext = new YarnCompositionPropertiesDialogViewModel(yarnElementViewModel);
            InitViewModel();
        }
    }
}
