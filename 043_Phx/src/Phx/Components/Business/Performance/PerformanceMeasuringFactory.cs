using System;
using System.Diagnostics;

namespace Phx.Components.Business.Performance
{
    /// <summary>
    /// Hands out measuring scopes for a piece of business logic: a scope takes the time from its
    /// creation to its disposal and writes it, with the owner's type and the scope name, to the trace.
    /// </summary>
    public sealed class PerformanceMeasuringFactory
    {
        public static PerformanceMeasuringFactory Instance { get; } = new PerformanceMeasuringFactory();

        private PerformanceMeasuringFactory()
        {
        }

        public IDisposable CreateBusinessLogicScope(object owner, string name)
        {
            return new Scope(owner?.GetType().Name + "." + name);
        }

        private sealed class Scope : IDisposable
        {
            private readonly string name;
            private readonly Stopwatch stopwatch = Stopwatch.StartNew();

            public Scope(string name)
            {
                this.name = name;
            }

            public void Dispose()
            {
                stopwatch.Stop();
                Trace.WriteLine($"{name}: {stopwatch.ElapsedMilliseconds} ms");
            }
        }
    }
}
