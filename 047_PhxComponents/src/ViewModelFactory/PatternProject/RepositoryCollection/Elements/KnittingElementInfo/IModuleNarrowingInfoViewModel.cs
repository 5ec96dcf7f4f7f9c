/*
 * Declares a module's narrowing options as two pairs of lists: the possible narrowing looks and
 * overlap widths. Each is given once as raw values and once as item view models for display.
 * Change notification comes through INotifyPropertyChanged.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;

using System.Collections.Generic;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo
{
    public interface IModuleNarrowingInfoViewModel: INotifyPropertyChanged
    {
        IList<ShapeNarrowingLook> PossibleShapeNarrowingLook { get; }

        IList<IShapeNarrowingLookItemViewModel> PossibleShapeNarrowingLookItemViewModels { get; }

        IList<ShapeOverlapWidthNarrowing> PossibleShapeOverlapWidthNarrowing { get; }

        IList<IShapeOverlapWidthNarrowingItemViewModel> PossibleShapeOverlapWidthNarrowingItemViewModels { get; }
    }
}
