using Phx.Components.UI.VmControls.Shape.ShapeLineAttribute;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMainLineType;
using static Phx.Components.ViewModelFactory.ViewModel;
using ActiproSoftware.Windows.Extensions;


namespace Phx.Components.UI.VmControls.Common.Helpers;

/// <summary>
/// Builds the line-function choices for attributing lines of a shape pattern; join lines, bundling
/// side lines and knitting limits are never offered.
/// </summary>
internal static class ShapeLineAttributeHelpers
{
    public static ObservableCollection<AutoShapeLineFunctionTypeItemViewModel> CreateAutoShapeLineFunctionTypeItemViewModels()
    {
        // The dynamic entry wraps no line function (null) and always comes first, ahead of the
        // filtered types.
        var autoShapeLineFunctionTypeItemViewModels = new ObservableCollection<AutoShapeLineFunctionTypeItemViewModel>
        {
            new(null) { IsDynamicLineFunction = true },
        };

        // Any line function type not listed maps to false, so newly added types stay hidden until
        // listed here.
        var shapeLineFunctionTypeItemViewModels = Factory.GetShapeLineFunctionTypeViewModel().Items.Where(shapeLineFunctionTypeItemViewModel => shapeLineFunctionTypeItemViewModel.Value switch
        {
            // ShapeLineFunctionType.Internal => true, (other version)
            // ShapeLineFunctionType.External => true, (other version)
            // ShapeLineFunctionType.ExternalLimit => true, (other version)
            // ShapeLineFunctionType.IpiExternalLimit => true, (other version)
            // ShapeLineFunctionType.CenterLine => true, (other version)
            // ShapeLineFunctionType.MainLine => true, (other version)
            // ShapeLineFunctionType.JoinLine => false, (other version)
            // ShapeLineFunctionType.KnitSideLine => true, (other version)
            // ShapeLineFunctionType.BundlingSideLine => false, (other version)
            // ShapeLineFunctionType.KnittingLimit => false, (other version)
            _ => false,
        });

        // Filtered types keep the order the factory's Items gives them.
        autoShapeLineFunctionTypeItemViewModels.AddRange(shapeLineFunctionTypeItemViewModels.Select(shapeLineFunctionTypeItemViewModel => new AutoShapeLineFunctionTypeItemViewModel(shapeLineFunctionTypeItemViewModel)));

        return autoShapeLineFunctionTypeItemViewModels;
    }
}
