using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

/// <summary>
///  Defines methods for updating the start state of designs.
/// </summary>
[Guid("EEEF043A-9F8A-44B1-9165-FB55E667C31D")]
[Singleton]
public interface IUpdateStartService
{
    /// <summary>
    ///  Registers a design state to be monitored for updates.
    /// </summary>
    public abstract void RegisterDesignState(IDesignStateData designStateData);

    /// <summary>
    ///  Unregisters a design state from monitoring.
    /// </summary>
    public abstract void UnregisterDesignState(IDesignStateData designStateData);

    /// <summary>
    ///  Checks if a design state is registered for monitoring.
    /// </summary>
    public abstract bool IsDesignStateRegistered(IDesignStateData designStateData);
}
