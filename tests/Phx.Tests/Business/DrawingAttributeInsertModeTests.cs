/*
 * Checks that DrawingAttributeInsertMode turns a GlobalStatusInsertMode flag set into its five
 * per-kind switches and back, and that Changed reports only the kinds that changed, once.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Business.DrawingAttribute;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Xunit;

namespace Phx.Tests.Business
{
  public class DrawingAttributeInsertModeTests
  {
    [Fact]
    public void InsertMode_RoundTripsTheGlobalMode_AndReportsOnlyTheChangedKindsOnce()
    {
      var insertMode = new DrawingAttributeInsertMode();
      var received = new List<GlobalStatusInsertMode>();
      EventHandler<EventArgs<GlobalStatusInsertMode>> handler = (s, e) => received.Add(e.Argument);
      insertMode.Changed += handler;

      insertMode.SetGlobalStatusInsertMode(GlobalStatusInsertMode.Colors | GlobalStatusInsertMode.StitchLength, silent: false);

      Assert.Equal(GlobalStatusInsertMode.Colors | GlobalStatusInsertMode.StitchLength, insertMode.GetGlobalStatusInsertMode());
      Assert.Equal((true, false, false, false, true), (insertMode.IsInsertModeColors, insertMode.IsInsertModeControlData,
        insertMode.IsInsertModeNeedleActions, insertMode.IsInsertModeShapeSymbols, insertMode.IsInsertModeStitchLength));
      // Colors and StitchLength are set yet absent from the report, and the other three are
      // cleared and reported. So a new instance must start with all five kinds on.
      Assert.Equal(new[] { GlobalStatusInsertMode.ControlData | GlobalStatusInsertMode.NeedleActions | GlobalStatusInsertMode.ShapeSymbols }, received);

      // Setting the same mode again must add no event, leaving just the first one.
      insertMode.SetGlobalStatusInsertMode(GlobalStatusInsertMode.Colors);
      Assert.Single(received);
      // Keeps the handler delegate reachable until after the last assertion.
      GC.KeepAlive(handler);
    }
  }
}
