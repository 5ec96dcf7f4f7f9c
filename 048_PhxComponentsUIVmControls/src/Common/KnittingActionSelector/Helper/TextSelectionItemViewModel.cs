namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
    /// <summary>
    /// Zeigt Text an.
    /// </summary>
    /// <remarks>
    /// Wird verwendet, um anzuzeigen, daß Patterns oder Elemente hinzugezogen werden sollen.
    /// </remarks>
    public abstract class TextSelectionItemViewModel : KnittingActionSelectionItemViewModel
    {
        /// <summary>
        /// Starts as null until Text is first assigned.
        /// </summary>
        private string text;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextSelectionItemViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">Das ViewModel übergeordnete ViewModel.</param>
        protected TextSelectionItemViewModel(KnittingActionSelectorHelper parentViewModel)
            : base(parentViewModel)
        {
        }

        /// <inheritdoc/>
        public override bool IsLocalElement => false;

        /// <summary>
        /// Gets or sets den anzuzeigenden Text.
        /// </summary>
        public string Text
        {
            get => this.text;
            set
            {
                // Compares through the getter so change notification fires only for a real change;
                // setting the same string again raises nothing.
                if (this.Text != value)
                {
                    this.text = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }
    }
}
