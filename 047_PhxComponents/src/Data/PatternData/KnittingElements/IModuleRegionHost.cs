using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Wraps one module and exposes its regions; ICleanup releases the host.
/// </summary>
[Guid("A484FEB4-A031-493B-A731-4249F5427579")]
public interface IModuleRegionHost : ICleanup
{
    /// <summary>
    /// Attached module
    /// </summary>
    /// 
    IModuleData Module { get; set; }

    /// <summary>
    /// Identifier of the host.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// After loading a module the method <see cref="ModuleRegionHost.Update"/> is used to initialize the module regions and make other preparations.
    /// </summary>
    void Update();

    /// <summary>
    /// Gets the designable region module.
    /// </summary>
    /// <returns></returns>
    [NotNull]
    IRegionizedModuleData GetActiveRegionizedDesignModule();

    /// <summary>
    /// Gets the designable region module.
    /// </summary>
    /// <returns></returns>
    IRegionizedModuleData GetRegionizedDesignModule(ModuleRegionKind regionKind);

    /// <summary>
    /// Never null, unlike the lookup by region kind below.
    /// </summary>
    [NotNull]
    IRegionizedModuleData GetActiveRegionizedModule();

    /// <summary>
    /// Returns the module from region regionKind
    /// </summary>
    /// <param name="regionKind"></param>
    /// <returns></returns>
    IRegionizedModuleData GetRegionizedModule(ModuleRegionKind regionKind);

    /// <summary>
    /// Check this before asking for a region by kind.
    /// </summary>
    bool IsRegionAvailable(ModuleRegionKind regionKind);

    /// <summary>
    /// If the data is loaded externally into the attached module
    /// </summary>
    void CheckAndSetActiveRegion();
}
