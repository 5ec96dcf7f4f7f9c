using System;
using PatternData = Phx.Components.Data.PatternData;

namespace Phx.Components.Business
{
    /// <summary>
    /// Token handed out by <see cref="UpdateExpandedStateService.RegisterExpandedState"/>; the
    /// service knows its registrations by <see cref="Id"/>. Dispose unregisters it, a second
    /// Dispose does nothing (the service ignores released tokens).
    /// </summary>
    internal class UpdateExpandedStateRegisterToken : IUpdateExpandedStateRegisterToken
    {
        private readonly PatternData.Pattern.ISinglePatternData singlePattern;

        public UpdateExpandedStateRegisterToken(PatternData.Pattern.ISinglePatternData singlePattern)
        {
            this.singlePattern = singlePattern;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public void Dispose()
        {
            (DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>() as UpdateExpandedStateService)?.UnregisterExpandedState(this.singlePattern, this);
        }
    }
}
