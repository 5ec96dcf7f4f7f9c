/*
 * Defines the view model for a project's color arrangements. It exposes a read-only observable
 * list of local view models, links back to the owning project view model and the underlying data
 * collection, and looks up entries by data object or by Key16. A separate path returns temporary
 * view models, either created for a data object or fetched in edit mode, and a matching cleanup
 * call takes them back.
 */
using System.Collections.ObjectModel;

using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection
{
    public interface IColorArrangementCollectionViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Bindings can observe additions and removals through this ReadOnlyObservableCollection,
        /// but callers cannot add or remove items through it; changes must come from the
        /// implementing class.
        /// </summary>
        ReadOnlyObservableCollection<IColorArrangementLocalViewModel> Collection { get; }

        /// <summary>
        /// Back-reference to the owning project, whose ColorArrangementCollectionViewModel property
        /// returns a view model of this interface type.
        /// </summary>
        IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        IColorArrangementCollection ColorArrangementCollection { get; }

        /// <summary>
        /// One of two lookup overloads: this one resolves from the data object, the other from a
        /// Key16, the same type as IColorArrangementLocalViewModel.Key.
        /// </summary>
        IColorArrangementLocalViewModel GetColorArrangementLocalViewModel(IColorArrangementData colorArrangeElementData);

        /// <summary>
        /// Creation and cleanup of temporary view models are separate calls on the same
        /// IColorArrangementLocalTemporaryViewModel type, so a caller holding one from here can
        /// pass it to the cleanup method below.
        /// </summary>
        IColorArrangementLocalTemporaryViewModel CreateColorArrangementUnmanagedViewModel(
            IColorArrangementData colorArrangeElementData);
        void CleanupUnmanagedColorArrangementViewModel(
            IColorArrangementLocalTemporaryViewModel colorArrangementLocalViewModel);
        IColorArrangementLocalViewModel GetColorArrangementLocalViewModel(Key16 keKey16);

        /// <summary>
        /// Returns the same temporary type as the create method, resolved from a data object for
        /// edit mode.
        /// </summary>
        IColorArrangementLocalTemporaryViewModel GetColorArrangementLocalInEditModeViewModel(
            IColorArrangementData colorArrangementElementData);
    }
}
