/*
 * Declares a singleton, disposable service with three members. A single pattern is registered
 * asynchronously, yielding a token, then checked with IsRegisteredExpandedState, or passed to
 * UpdateNow.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business
{
    [Singleton]
    [Guid("A8CA5EC7-83D4-4E96-B74B-47CF5B3E598A")]
    public interface IUpdateExpandedStateService : IDisposable
    {
        [NotNull]
        Task<IUpdateExpandedStateRegisterToken> RegisterExpandedState([NotNull] ISinglePatternData singlePattern);
        bool IsRegisteredExpandedState([NotNull] ISinglePatternData singlePattern);

        void UpdateNow(ISinglePatternData singlePattern);
    }
}
