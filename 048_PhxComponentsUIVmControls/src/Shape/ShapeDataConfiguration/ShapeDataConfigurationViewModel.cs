using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.VmControls.Shape.ShapeDataConfiguration
{
    /// <summary>
    /// Viewmodel for shape data configuration view.
    /// </summary>
    [HelpTopicAttribute(HelpTopicId.Scope_Pattern_Shape)]
    public class ShapeDataConfigurationViewModel : ShapeDataConfigurationBaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeDataConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The <see cref="IShapeCollectionViewModel"/> displayed in the selected job window.</param>
        public ShapeDataConfigurationViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
            : base(shapeCollectionViewModel)
        {
            // Default shape line values come from the non-KW defaults view model; the base class
            // needs this set before any stepping property is read.
            this.ShapeGradingDefaultsViewModel = new ShapeGradingDefaults.ShapeGradingDefaultsViewModel(this.GradingPropertiesDataViewModel, true);
        }
    }
}
