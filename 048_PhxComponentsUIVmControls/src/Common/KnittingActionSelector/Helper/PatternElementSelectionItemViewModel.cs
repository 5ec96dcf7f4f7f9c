namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
    using Phx.Components.Data.PatternData;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

    /// <summary>
    /// Auswahl eines Elementes aus der Liste eines Repositories.
    /// </summary>
    public class PatternElementSelectionItemViewModel : KnittingActionSelectionItemViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PatternElementSelectionItemViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">Das übergeornete ViewModel.</param>
        /// <param name="patternElementViewModelBase">Das Pattern Element View Model.</param>
        public PatternElementSelectionItemViewModel(KnittingActionSelectorHelper parentViewModel, IPatternElementViewModelBase patternElementViewModelBase)
            : base(parentViewModel)
        {
            // The element must be set before reading KeyOrId from it; a null element throws here.
            this.PatternElementViewModelBase = patternElementViewModelBase;
            this.Type = KnittingActionSelectionItemType.PatternElement;
            // The key is a snapshot taken at construction, not a live link to the element.
            this.KeyOrId = this.PatternElementViewModelBase.KeyOrId;
        }

        /// <summary>
        /// Gets das View Model, welches ein Element repräsentiert.
        /// </summary>
        public IPatternElementViewModelBase PatternElementViewModelBase { get; }

        /// <inheritdoc/>
        public override UnionKeKeyOrId? KeyOrId { get; set; }

        /// <inheritdoc/>
        public override bool IsLocalElement => this.PatternElementViewModelBase.IsLocalElement;

        /// <inheritdoc/>
        public override void UpdateVisibility()
        {
            // Starts from the parent's pattern-element switch; the local check below can only turn
            // visibility off, never on.
            this.IsVisible = this.ParentViewModel.ShowPatternElements;

            // Falls dies nicht angezeigt werden soll, Up-in Element testen und ignorieren
            if (!this.ParentViewModel.ShowLocalElements && this.IsLocalElement)
            {
                // Local elements are hidden whenever the parent excludes them, even if pattern
                // elements are shown.
                this.IsVisible = false;
            }
        }
    }
}
