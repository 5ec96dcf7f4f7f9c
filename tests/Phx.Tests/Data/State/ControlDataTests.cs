/*
 * Each test builds its own control data objects, changes them through setters or the mode
 * properties, and reads the result back. No test shares state with another. Equality is always
 * called through the IControlDataBase overload by casting the argument. The last test checks the
 * ControlDataKind enum against the count constant, so that the kinds 1 to N are exactly the enum's
 * members.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Xunit;

namespace Phx.Tests.Data.State
{
  /// <summary>
  /// A row's control setting is auto, transparent or an explicit value: the value reads null
  /// unless explicit, a mode switch drops it, two settings compare by mode first and by value
  /// last, and a setting kept for undo is edited through a copy.
  /// </summary>
  public class ControlDataTests
  {
    [Fact]
    public void Setting_IsAutoUntilSet_AndAModeSwitchDropsTheValue()
    {
      // A setting built without a value starts in auto mode, and its instruction reads null.
      var data = new ControlDataKnittingSystem();
      Assert.True(data.IsAuto);
      Assert.Null(data.KnittingSystemInstruction);

      // Giving an explicit value ends auto mode.
      data.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S4);
      Assert.False(data.IsAuto);
      Assert.Equal(IControlDataEnums.KnittingSystem.S4, data.KnittingSystemInstruction);

      // Transparent mode hides the value: the instruction reads null even though S4 was set just
      // before.
      data.IsTransparent = true;
      Assert.False(data.IsAuto);
      Assert.Null(data.KnittingSystemInstruction);

      // Leaving transparent mode does not bring S4 back. The value comes back as None, which shows
      // that the mode switch dropped it.
      data.IsTransparent = false;
      Assert.Equal(IControlDataEnums.KnittingSystem.None, data.KnittingSystemInstruction);
    }

    [Fact]
    public void Settings_CompareByModeAndKindFirst_ThenByValue()
    {
      var a = new ControlDataKnittingSystem(IControlDataEnums.KnittingSystem.S2);
      var b = new ControlDataKnittingSystem(IControlDataEnums.KnittingSystem.S2);
      var c = new ControlDataKnittingSystem(IControlDataEnums.KnittingSystem.S5);
      // The casts pick the IsEqual overload that takes the interface, so that is the comparison
      // under test.
      Assert.True(a.IsEqual((IControlDataBase)b));
      Assert.False(a.IsEqual((IControlDataBase)c));

      // Once both are auto, S2 and S5 compare equal because the value is no longer compared. The
      // auto a and the explicit b differ even though both hold S2.
      a.IsAuto = true;
      c.IsAuto = true;
      Assert.True(a.IsEqual((IControlDataBase)c));
      Assert.False(a.IsEqual((IControlDataBase)b));

      var reclaiming = new ControlDataReclaimingFront(new Key16(3));
      Assert.True(reclaiming.IsEqual((IControlDataBase)new ControlDataReclaimingFront(new Key16(3))));
      Assert.False(reclaiming.IsEqual((IControlDataBase)new ControlDataReclaimingFront(new Key16(4))));
      // A setting of another kind never compares equal, whatever its mode or value.
      Assert.False(reclaiming.IsEqual((IControlDataBase)b));
    }

    [Fact]
    public void SettingKeptForUndo_IsEditedThroughACopy()
    {
      var kept = new ControlDataKnittingSystem(IControlDataEnums.KnittingSystem.S1);
      // While the setting keeps undo ability, GetWriteable hands back a separate object, so
      // editing it leaves the kept S1 untouched.
      var copy = kept.GetWriteable();
      copy.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.S3);
      Assert.Equal(IControlDataEnums.KnittingSystem.S1, kept.KnittingSystemInstruction);
      Assert.Equal(IControlDataEnums.KnittingSystem.S3, copy.KnittingSystemInstruction);

      // Without undo ability, GetWriteable returns the same instance, and edits land on the
      // original.
      kept.IsUndoAbility = false;
      Assert.Same(kept, kept.GetWriteable());
    }

    [Fact]
    public void Parse_ReadsTheValueOrRefuses()
    {
      var data = new ControlDataReclaimingFront(new Key16(1));
      // Parse takes the key as digits and reports success as a bool.
      Assert.True(data.Parse("12"));
      // Key is nullable; it holds a value here only because the parse above succeeded.
      Assert.Equal((ushort)12, data.Key!.Value.Key);
      Assert.False(data.Parse("twelve"));
    }

    [Fact]
    public void RefusedParse_KeepsTheValue()
    {
      // Both refusals below must leave the Open instruction and the delay of 20 exactly as they
      // were.
      var open = new ControlDataTakeDownMainOpen(IControlDataEnums.TakeDownMainOpen.Open);
      open.SetClosingDelayTime(20);
      Assert.False(open.Parse("Shut,30"));
      // A known instruction name with a delay of 300 is refused as well.
      Assert.False(open.Parse("OpenCloseDelayed,300"));
      Assert.Equal(IControlDataEnums.TakeDownMainOpen.Open, open.TakeDownMainOpenInstruction);
      Assert.Equal((byte)20, open.ClosingDelayTime);

      var lockData = new ControlDataLockBorderFixation(LockBorderFixationKind.LockedLeft);
      // Loose is not a lock kind name, so the lock stays LockedLeft.
      Assert.False(lockData.Parse("Loose"));
      Assert.Equal(LockBorderFixationKind.LockedLeft, lockData.Lock);
    }

    [Fact]
    public void SetLocked_LocksAndUnlocks()
    {
      var data = new ControlDataLockBorderFixation(LockBorderFixationKind.LockedLeft);
      // Locking a setting that is already locked keeps its side, LockedLeft.
      data.SetLocked(true);
      Assert.Equal(LockBorderFixationKind.LockedLeft, data.Lock);
      data.SetLocked(false);
      Assert.False(data.IsLocked);
      // In auto mode, unlocking sets the lock to NotLocked and locking sets it again, so SetLocked
      // also works without an explicit value.
      data.IsAuto = true;
      data.SetLocked(false);
      Assert.Equal(LockBorderFixationKind.NotLocked, data.Lock);
      data.SetLocked(true);
      Assert.True(data.IsLocked);
    }

    [Fact]
    public void KindCount_CountsEveryKindFromOne()
    {
      // The loop runs from 1 through the count inclusive, and each value in that range must be a
      // defined kind.
      for (int kind = 1; kind <= ControlDataKindCount.NumControlDataKinds; kind++)
      {
        Assert.True(System.Enum.IsDefined((ControlDataKind)kind), $"no kind {kind}");
      }
      // With 1..N all defined and exactly N members, the enum holds no other value. For example, a
      // count of 40 allows no member 0 and none above 40.
      Assert.Equal(System.Enum.GetValues<ControlDataKind>().Length, ControlDataKindCount.NumControlDataKinds);
    }
  }
}
