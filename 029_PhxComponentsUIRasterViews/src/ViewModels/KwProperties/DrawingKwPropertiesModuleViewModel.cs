namespace Phx.Components.UI.RasterViews.ViewModels.KwProperties
{
    /// <summary>
    /// Stellt ViewModel für <c>DrawingFrame</c> des <c>ModuleKwView</c> und den Zugriff auf
    /// <c>PropertyGrid</c> bereit.
    /// </summary>
    public class DrawingKwPropertiesModuleViewModel : DrawingKwPropertiesViewModel
    {
        /// <inheritdoc/>
        public DrawingKwPropertiesModuleViewModel(ModuleKwViewViewModel moduleKwViewViewModel) : base(moduleKwViewViewModel)
        {
            // Stored typed alongside the base registration so callers get module-specific members
            // without casting.
            this.ModuleKwViewViewModel = moduleKwViewViewModel;
        }

        /// <inheritdoc/>
        public ModuleKwViewViewModel ModuleKwViewViewModel { get; }
    }
}
