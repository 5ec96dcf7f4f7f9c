using System;

namespace Phx.Components.Business
{
    /// <summary>
    /// One registration of a single pattern's expanded state at the
    /// <see cref="IUpdateExpandedStateService"/>. The expanded state stays expanded and queued for
    /// updates while a token of its design state is alive; disposing the token releases the
    /// registration.
    /// </summary>
    public interface IUpdateExpandedStateRegisterToken : IDisposable
    {
    }
}
