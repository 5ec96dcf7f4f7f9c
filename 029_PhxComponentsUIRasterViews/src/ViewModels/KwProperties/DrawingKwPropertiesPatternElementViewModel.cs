namespace Phx.Components.UI.RasterViews.ViewModels.KwProperties
{
    /// <summary>
    /// Stellt ViewModel für <c>DrawingKwFrame</c> des <c>PatternElementKwView</c> und den Zugriff
    /// auf <c>PropertyGrid</c> bereit.
    /// </summary>
    public class DrawingKwPropertiesPatternElementViewModel : DrawingKwPropertiesViewModel
    {
        /// <inheritdoc/>
        public DrawingKwPropertiesPatternElementViewModel(PatternElementKwViewViewModel patternElementKwViewViewModel) : base(patternElementKwViewViewModel)
        {
            // Kept as the concrete pattern element view-model, giving callers its specific members
            // without casting the instance passed to the base constructor.
            this.PatternElementKwViewViewModel = patternElementKwViewViewModel;
        }

        /// <inheritdoc/>
        public PatternElementKwViewViewModel PatternElementKwViewViewModel { get; }
    }
}
