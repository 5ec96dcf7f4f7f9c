using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Module view used per region; Key is a KeKey16, not a Key16.
/// </summary>
public interface IRegionizedModuleData : IKnittingElementBaseData, IPhxCloneable<IModuleData>
{
    /// <summary>
    /// MetaData
    /// </summary>
    [NotNull]
    IModuleMetaData MetaData { get; }
    
    /// <summary>
    /// Parent
    /// </summary>
    [NotNull]
    IModuleCollection Collection { get; }

    /// <summary>
    /// Child StateData
    /// </summary>
    IModuleStateData StateData { get; }

    /// <summary>
    /// Intern. Schlüssel. Wird in anderen Objekten verwendet um das Modul zu identifizieren(Berechnungskennzeichen, MachineId)
    /// </summary>
    /// <remarks></remarks>
    KeKey16 Key { get; set; }

    /// <summary>
    /// Read-only flags computed by the implementation.
    /// </summary>
    bool IsShadow { get; }

    bool IsFormModule { get; }

    bool HasAutomaticDesignSymbolsCaculation { get; }

    /// <summary>
    /// The setter is obsolete, so only code that must change the type should write it.
    /// </summary>
    ModuleTypes ModuleType { get;[Obsolete("Only temporary - do not use") ] set; }

    ModuleSubTypes ModuleSubType { get; set; }
}
