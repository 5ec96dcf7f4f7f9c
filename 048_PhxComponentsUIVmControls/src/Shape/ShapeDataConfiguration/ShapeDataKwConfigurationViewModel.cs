using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.UI.VmControls.Shape.ShapeGradingDefaults;

namespace Phx.Components.UI.VmControls.Shape.ShapeDataConfiguration
{
    /// <summary>
    /// Viewmodel for shape data configuration of a new job...
    /// </summary>
    [HelpTopicAttribute(HelpTopicId.Scope_Pattern_Shape)]
    public class ShapeDataKwConfigurationViewModel : ShapeDataConfigurationBaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeDataKwConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The <see cref="IShapeCollectionViewModel"/> displayed in the selected job window.</param>
        public ShapeDataKwConfigurationViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
            : base(shapeCollectionViewModel)
        {
            // Uses the KW defaults, so stepping properties read KW default line values.
            this.ShapeGradingDefaultsViewModel = new KwShapeGradingDefaultsViewModel(this.GradingPropertiesDataViewModel, true);
        }
    }
}
