using System.Windows.Media;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Common.ColorSelection
{
    /// <summary>
    /// Picks a colour (declared nowhere; written from its callers, the colour fields of the
    /// element lists, properties and tables): the caller sets SelectedColor, shows the dialog and
    /// takes SelectedColor when it was closed with OK. The red, green and blue parts are set
    /// apart; alpha only when CanChangeAlpha is set, else it stays as given.
    /// </summary>
    public partial class ColorSelectionDialog : DialogBase, IColorSelectionDialog
    {
        private readonly ColorSelectionDialogViewModel viewModel = new ColorSelectionDialogViewModel();

        public ColorSelectionDialog()
        {
            InitializeComponent();
            DataContext = viewModel;
            InitViewModel();
        }

        public Color SelectedColor
        {
            get => viewModel.SelectedColor;
            set => viewModel.SelectedColor = value;
        }

        public bool CanChangeAlpha
        {
            get => viewModel.CanChangeAlpha;
            set => viewModel.CanChangeAlpha = value;
        }
    }

    public class ColorSelectionDialogViewModel : DialogViewModelBase
    {
        private Color selectedColor = Colors.White;
        private bool canChangeAlpha;

        public ColorSelectionDialogViewModel()
        {
            // Key chosen in the family of the dialog titles (Dialogs_PropertyDialog_Title).
            Title = TranslationManager.Translation["Dialogs_ColorSelectionDialog_Title"].ToString();
        }

        public Color SelectedColor
        {
            get => selectedColor;
            set
            {
                if (selectedColor != value)
                {
                    selectedColor = value;
                    OnAllPropertiesChanged();
                }
            }
        }

        public bool CanChangeAlpha
        {
            get => canChangeAlpha;
            set
            {
                if (canChangeAlpha != value)
                {
                    canChangeAlpha = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public byte Red
        {
            get => selectedColor.R;
            set => SelectedColor = Color.FromArgb(selectedColor.A, value, selectedColor.G, selectedColor.B);
        }

        public byte Green
        {
            get => selectedColor.G;
            set => SelectedColor = Color.FromArgb(selectedColor.A, selectedColor.R, value, selectedColor.B);
        }

        public byte Blue
        {
            get => selectedColor.B;
            set => SelectedColor = Color.FromArgb(selectedColor.A, selectedColor.R, selectedColor.G, value);
        }

        public byte Alpha
        {
            get => selectedColor.A;
            set => SelectedColor = Color.FromArgb(value, selectedColor.R, selectedColor.G, selectedColor.B);
        }
    }
}
