using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.BasicControls.Controls
{
    /// <summary>
    /// Interaction logic for ApplyOkCancelButtons.xaml
    /// </summary>
    public partial class ApplyOkCancelButtons : System.Windows.Controls.Grid
    {
        #region Fields

        #region Dependency fields (properties)

        /// <summary>
        /// Dependency property for the <see cref="OkButtonText"/> property.
        /// </summary>
        public static readonly DependencyProperty OkButtonTextProperty =
            DependencyProperty.Register(
                nameof(OkButtonText),
                typeof(string),
                typeof(ApplyOkCancelButtons),
                new PropertyMetadata());

        /// <summary>
        /// Dependency property for the <see cref="ApplyButtonText"/> property.
        /// </summary>
        public static readonly DependencyProperty ApplyButtonTextProperty =
            DependencyProperty.Register(
                nameof(ApplyButtonText),
                typeof(string),
                typeof(ApplyOkCancelButtons),
                new PropertyMetadata());

        /// <summary>
        /// Dependency property for the <see cref="ApplyButtonCommand"/> property.
        /// </summary>
        public static readonly DependencyProperty ApplyButtonCommandProperty =
            DependencyProperty.Register(
                nameof(ApplyButtonCommand),
                typeof(ICommand),
                typeof(ApplyOkCancelButtons),
                new PropertyMetadata());

        /// <summary>
        /// Dependency property for the <see cref="CancelButtonText"/> property.
        /// </summary>
        public static readonly DependencyProperty CancelButtonTextProperty =
            DependencyProperty.Register(
                nameof(CancelButtonText),
                typeof(string),
                typeof(ApplyOkCancelButtons),
                new PropertyMetadata());

        /// <summary>
        /// Dependency property for the <see cref="OkButtonCommand"/> property.
        /// </summary>
        public static readonly DependencyProperty OkButtonCommandProperty =
            DependencyProperty.Register(
                nameof(OkButtonCommand),
                typeof(ICommand),
                typeof(ApplyOkCancelButtons),
                new PropertyMetadata());

        /// <summary>
        /// Dependency property for the <see cref="CancelButtonCommand"/> property.
        /// </summary>
        public static readonly DependencyProperty CancelButtonCommandProperty =
            DependencyProperty.Register(
                nameof(CancelButtonCommand),
                typeof(ICommand),
                typeof(ApplyOkCancelButtons),
                new PropertyMetadata());

        /// <summary>
        /// Dependency property for the <see cref="IsSlim"/> property.
        /// </summary>
        public static readonly DependencyProperty IsSlimProperty =
            DependencyProperty.Register(
                nameof(IsSlim),
                typeof(bool),
                typeof(ApplyOkCancelButtons),
                new PropertyMetadata(false, OnWidthDependencyPropertyChanged));

        /// <summary>
        /// Dependency property for the <see cref="CommandButtonWidth"/> property.
        /// </summary>
        public static readonly DependencyProperty CommandButtonWidthProperty =
            DependencyProperty.Register(
                nameof(CommandButtonWidth),
                typeof(GridLength),
                typeof(ApplyOkCancelButtons),
                new PropertyMetadata(new GridLength(158)));

        /// <summary>
        /// Dependency property for the <see cref="CommandButtonOuterDistance"/> property.
        /// </summary>
        public static readonly DependencyProperty CommandButtonOuterDistanceProperty =
            DependencyProperty.Register(
                nameof(CommandButtonOuterDistance),
                typeof(GridLength),
                typeof(ApplyOkCancelButtons),
                new PropertyMetadata(new GridLength(60)));

        #endregion Dependency fields (properties)

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="ICommand"/> for the apply button.
        /// </summary>
        public ICommand ApplyButtonCommand
        {
            get => (ICommand)this.GetValue(ApplyButtonCommandProperty);
            set => this.SetValue(ApplyButtonCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the text of the apply button.
        /// </summary>
        public string ApplyButtonText
        {
            get => (string)this.GetValue(ApplyButtonTextProperty);
            set => this.SetValue(ApplyButtonTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="ICommand"/> for the cancel button.
        /// </summary>
        public ICommand CancelButtonCommand
        {
            get => (ICommand)this.GetValue(CancelButtonCommandProperty);
            set => this.SetValue(CancelButtonCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the text of the cancel button.
        /// </summary>
        public string CancelButtonText
        {
            get => (string)this.GetValue(CancelButtonTextProperty);
            set => this.SetValue(CancelButtonTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the command button outer distance.
        /// </summary>
        public GridLength CommandButtonOuterDistance
        {
            get => (GridLength)this.GetValue(CommandButtonOuterDistanceProperty);
            set => this.SetValue(CommandButtonOuterDistanceProperty, value);
        }

        /// <summary>
        /// Gets or sets the command button width.
        /// </summary>
        public GridLength CommandButtonWidth
        {
            get => (GridLength)this.GetValue(CommandButtonWidthProperty);
            set => this.SetValue(CommandButtonWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this button panel shows slim.
        /// </summary>
        public bool IsSlim
        {
            get => (bool)this.GetValue(IsSlimProperty);
            set => this.SetValue(IsSlimProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="ICommand"/> for the OK button.
        /// </summary>
        public ICommand OkButtonCommand
        {
            get => (ICommand)this.GetValue(OkButtonCommandProperty);
            set => this.SetValue(OkButtonCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the text of the OK button.
        /// </summary>
        public string OkButtonText
        {
            get => (string)this.GetValue(OkButtonTextProperty);
            set => this.SetValue(OkButtonTextProperty, value);
        }

        /// <summary>
        /// This callback is registered on IsSlimProperty and recomputes both grid lengths from it.
        /// </summary>
        private static void OnWidthDependencyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is ApplyOkCancelButtons buttons)
            {
                // Only IsSlim triggers this callback. Changing the width or distance properties
                // directly does not re-run it, and a later IsSlim change overwrites those values.
                buttons.UpdateButtonWidth();
            }
        }

        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplyOkCancelButtons" /> class.
        /// </summary>
        public ApplyOkCancelButtons()
        {
            // This is set before InitializeComponent, so a VerticalAlignment given in the XAML of
            // this control overrides the bottom default.
            this.VerticalAlignment = VerticalAlignment.Bottom;
            this.InitializeComponent();
        }


        private void UpdateButtonWidth()
        {
            if (this.IsSlim)
            {
                // The slim layout uses an outer distance of 20 and a button width of 88.
                this.CommandButtonOuterDistance = new GridLength(20);
                // Setting the width here gives it a local value, which replaces any value from a
                // binding or style.
                this.CommandButtonWidth = new GridLength(88);
            }
            else
            {
                // These values match the registered defaults of 60 and 158, so turning IsSlim off
                // restores the initial layout.
                this.CommandButtonOuterDistance = new GridLength(60);
                this.CommandButtonWidth = new GridLength(158);
            }
        }
    }
}
