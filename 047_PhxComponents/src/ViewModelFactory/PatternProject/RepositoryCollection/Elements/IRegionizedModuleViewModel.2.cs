/*
 * Declares a module's per-region view model, with change notification through
 * INotifyPropertyChanged. It exposes the region's key, kind, data and thumbnail, plus info view
 * models for widening, narrowing, jacquard and knit-in/out.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo;

using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public partial interface IRegionizedModuleViewModel: IRepositoryBindingBase, INotifyPropertyChanged
{
    Key16 Key { get; }

    DataColor DataColor { get; set; }

    int SortIndex { get; set; }

    IRegionizedModuleData RegionizedModule { get; }

    IModuleRegionData ModuleRegionData { get; }

    ModuleRegionKind RegionKind { get; }

    IModuleWideningInfoViewModel ModuleWideningInfoViewModel { get; }

    IModuleNarrowingInfoViewModel ModuleNarrowingInfoViewModel { get; }

    IModuleJacquardInfoViewModel ModuleJacquardInfoViewModel { get; }

    IModuleKnitInOutInfoViewModel ModuleKnitInOutInfoViewModel { get; }

    /// <summary>
    /// Links back to the owning module, whose region properties and lookups lead forward to this
    /// type.
    /// </summary>
    IModuleViewModelBase ParentModuleViewModel { get; }

    byte[] ThumbnailData { get; }
}
