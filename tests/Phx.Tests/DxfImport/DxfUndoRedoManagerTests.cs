using System.Collections.Generic;
using Phx.Components.UI.Dialogs.Common.DxfImport.Undo;
using Xunit;

namespace Phx.Tests.DxfImport
{
  public class DxfUndoRedoManagerTests
  {
    private sealed class Step : IUndoRedoCommand
    {
      private readonly string name;
      private readonly List<string> log;

      public Step(string name, List<string> log)
      {
        this.name = name;
        this.log = log;
      }

      public void Undo() => log.Add("undo " + name);

      public void Redo() => log.Add("redo " + name);
    }

    // The DXF import dialog undoes and redoes its mirror, rotate, scale, move and point reduction
    // steps one level at a time, newest first.
    [Fact]
    public void UndoThenRedo_ReplaysTheNewestStepFirst()
    {
      var log = new List<string>();
      var manager = new UndoRedoManager();
      manager.Add(new Step("mirror", log));
      manager.Add(new Step("rotate", log));

      manager.Undo(1);
      manager.Undo(1);
      manager.Redo(1);

      Assert.Equal(new[] { "undo rotate", "undo mirror", "redo mirror" }, log);
      Assert.True(manager.CanUndo);
      Assert.True(manager.CanRedo);
    }

    // More levels than steps stop at the last step.
    [Fact]
    public void Undo_MoreLevelsThanSteps_UndoesEachStepOnce()
    {
      var log = new List<string>();
      var manager = new UndoRedoManager();
      manager.Add(new Step("scale", log));

      manager.Undo(3);

      Assert.Equal(new[] { "undo scale" }, log);
      Assert.False(manager.CanUndo);
    }

    // A new step after an undo drops what could have been redone.
    [Fact]
    public void Add_AfterUndo_ClearsRedo()
    {
      var log = new List<string>();
      var manager = new UndoRedoManager();
      manager.Add(new Step("move", log));
      manager.Undo(1);

      manager.Add(new Step("rotate", log));

      Assert.False(manager.CanRedo);
    }
  }
}
