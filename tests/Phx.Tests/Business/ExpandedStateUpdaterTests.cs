using System;
using System.Reflection;
using System.Threading;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Xunit;

namespace Phx.Tests.Business
{
  // The expanded state updater runs one queued update at a time under its update event. An update
  // that finds the order's expanded-state lock held by a writer is put off, and the event is free
  // again, so a later update can start. The updater is made as for assembly automation (no event
  // aggregator), a setting that no other test may see meanwhile.
  [CollectionDefinition(nameof(ExpandedStateUpdaterTests), DisableParallelization = true)]
  [Collection(nameof(ExpandedStateUpdaterTests))]
  public class ExpandedStateUpdaterTests
  {
    private static T Create<T>(string member, object value)
    {
      var proxy = DispatchProxy.Create<T, FormModuleTests.FakeProxy>();
      ((FormModuleTests.FakeProxy)(object)proxy).Members[member] = value;
      return proxy;
    }

    [Fact]
    public void UpdateWhileAWriterHoldsTheOrderLock_LeavesTheUpdateEventFree()
    {
      using var expandedStateLock = new ReaderWriterLockSlim();
      var pattern = Create<ISinglePatternData>("Order", Create<IOrderData>("LockForExpandedStates", expandedStateLock));
      var assembly = typeof(IStateLayerMerger).Assembly;
      var updaterType = assembly.GetType("Phx.Components.Business.ExpandedStateUpdater", true)!;
      var messageType = assembly.GetType("Phx.Components.Business.ExecuteInitialUpdateMessage", true)!;
      var applicationKind = ApplicationSettings.ApplicationKind;
      ApplicationSettings.ApplicationKind = ApplicationKind.AssemblyAutomation;
      object updater;
      try
      {
        updater = Activator.CreateInstance(updaterType, true)!;
      }
      finally
      {
        ApplicationSettings.ApplicationKind = applicationKind;
      }
      var message = Activator.CreateInstance(messageType, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { pattern }, null);

      using var writing = new ManualResetEventSlim();
      using var written = new ManualResetEventSlim();
      var writer = new Thread(() =>
      {
        expandedStateLock.EnterWriteLock();
        writing.Set();
        written.Wait();
        expandedStateLock.ExitWriteLock();
      });
      writer.Start();
      writing.Wait();
      try
      {
        typeof(IEventAggregatorConsumer<>).MakeGenericType(messageType).GetMethod("Handle")!.Invoke(updater, new[] { message });
      }
      finally
      {
        written.Set();
        writer.Join();
      }

      var updateFree = (ManualResetEvent)updaterType.GetField("updateFree", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(updater)!;
      Assert.True(updateFree.WaitOne(0));
      ((IDisposable)updater).Dispose();
    }
  }
}
