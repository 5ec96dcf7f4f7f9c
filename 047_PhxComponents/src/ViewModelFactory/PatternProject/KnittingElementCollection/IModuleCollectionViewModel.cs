/*
 * Defines the view model for a project's modules. Besides the main observable list, it keeps a
 * second observable list of temporary view models that are in edit mode. Lookups resolve by data
 * object, KeKey16 or Key16, and temporary view models are created and cleaned up through separate
 * calls.
 */
using System.Collections.ObjectModel;

using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;

public interface IModuleCollectionViewModel : IRepositoryBindingBase
{
    IModuleCollection ModuleCollection { get; }

    IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    /// <summary>
    /// Two read-only lists: managed local view models, and temporary view models in edit mode; only
    /// this collection interface exposes the second list.
    /// </summary>
    ReadOnlyObservableCollection<IModuleLocalViewModel> Collection { get; }
    ReadOnlyObservableCollection<IModuleLocalTemporaryViewModel> InEditModeCollection { get; }

    /// <summary>
    /// Three lookup overloads; the KeKey16 one matches the type of IModuleLocalViewModel.Key, and
    /// the Key16 one takes the other key type.
    /// </summary>
    IModuleLocalViewModel GetModuleLocalViewModel(IModuleData module);

    IModuleLocalViewModel GetModuleLocalViewModel(KeKey16 keKey16);

    IModuleLocalViewModel GetModuleLocalViewModel(Key16 key16);

    /// <summary>
    /// Returns a temporary view model for a data object in edit mode; InEditModeCollection exposes
    /// such temporary view models to bindings.
    /// </summary>
    IModuleLocalTemporaryViewModel GetModuleLocalInEditModeViewModel(IModuleData moduleData);

    /// <summary>
    /// Create and cleanup share the IModuleLocalTemporaryViewModel type, so an instance from here
    /// can be passed to CleanupUnmanagedModuleViewModel.
    /// </summary>
    IModuleLocalTemporaryViewModel CreateModuleUmanangedViewModel(IModuleData moduleData);
    void CleanupUnmanagedModuleViewModel(IModuleLocalTemporaryViewModel moduleLocalTemporaryViewModel);
}
