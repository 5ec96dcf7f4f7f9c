/*
 * Declares a module's widening options as the possible overlap widths, given both as raw values
 * and as item view models. Unlike the narrowing contract, it has no change notification.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;

using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo
{
    public interface IModuleWideningInfoViewModel
    {
        IList<ShapeOverlapWidthWidening> PossibleShapeOverlapWidthWidening { get; }

        IList<IShapeOverlapWidthWideningItemViewModel> PossibleShapeOverlapWidthWideningItemViewModels { get; }
    }
}
