using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

/// <summary>
///  Provides services for updating the start state of designs.
/// </summary>
internal class UpdateStartService : IUpdateStartService
{
    readonly List<DesignStateListener> singleShapeListeners = [];

    /// <summary>
    ///  Registers a design state to be monitored for updates.
    /// </summary>
    public void RegisterDesignState(IDesignStateData designStateData)
    {
        // A design state gets at most one listener; registering it again does nothing, so its
        // handler is never attached twice.
        lock (singleShapeListeners)
        {
            var designListener = singleShapeListeners.FirstOrDefault(a => a.DesignStateData == designStateData);

            if (designListener is null)
            {
                var listener = new DesignStateListener(designStateData);

                singleShapeListeners.Add(listener);
            }
        }
    }

    /// <summary>
    ///  Unregisters a design state from monitoring.
    /// </summary>
    public void UnregisterDesignState(IDesignStateData designStateData)
    {
        lock (singleShapeListeners)
        {
            var listener = singleShapeListeners.FirstOrDefault(a => a.DesignStateData == designStateData);

            if (listener is not null)
            {
                // The listener is unsubscribed before it is dropped from the list.
                listener.Cleanup();

                singleShapeListeners.Remove(listener);
            }
        }
    }

    /// <summary>
    ///  Checks if a design state is registered for monitoring.
    /// </summary>
    public bool IsDesignStateRegistered(IDesignStateData designStateData)
    {
        lock (singleShapeListeners)
        {
            return singleShapeListeners.Any(a => a.DesignStateData == designStateData);
        }
    }
}
