/*
 * Each test saves a control data object into an empty element through a FixedVersionSchema, then
 * loads that element into a separate object and checks its mode and value. Load reports success as
 * a bool, which is asserted before any field is read. The last test runs one loop over factories
 * for five control data kinds, so each kind gets a fresh object to save and another to load into.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

using Xunit;

namespace Phx.Tests.Data.State
{
  /// <summary>
  /// A row's instruction settings load back from what their Save writes: the collection chamber
  /// monitoring instruction under "c0" (data set 102), the yarn carrier call (Ypi) as its key and
  /// instruction kind (version 3); the auto and transparent modes go out and come back as the base flags.
  /// </summary>
  public class InstructionControlDataStorageTests
  {
    [Fact]
    public void Instruction_SavedUnderC0_LoadsBack()
    {
      var data = new ControlDataCollectionChamberMonitoring(CollectionChamberMonitoring.BMSOn);
      YElement saved = data.Save(new FixedVersionSchema(), new YElement("d0"));
      // The instruction is stored by its enum name, not by its number.
      Assert.Equal("BMSOn", saved.Attribute("c0").Value);

      var loaded = new ControlDataCollectionChamberMonitoring();
      Assert.True(loaded.Load(saved));
      Assert.False(loaded.IsAuto);
      Assert.Equal(CollectionChamberMonitoring.BMSOn, loaded.CollectionChamberMonitoringInstruction);

      // The transparent setting still holds On. After loading, the instruction reads null, so the
      // hidden value is not exposed.
      var transparent = new ControlDataCollectionChamberMonitoring(CollectionChamberMonitoring.On) { IsTransparent = true };
      var loadedTransparent = new ControlDataCollectionChamberMonitoring();
      Assert.True(loadedTransparent.Load(transparent.Save(new FixedVersionSchema(), new YElement("d0"))));
      Assert.True(loadedTransparent.IsTransparent);
      Assert.Null(loadedTransparent.CollectionChamberMonitoringInstruction);
    }

    [Fact]
    public void YarnCarrierCall_KeyAndKind_LoadBack()
    {
      // Building from a key gives the Key instruction kind.
      var data = new ControlDataYpi(new Key16(5));
      // Version 3 writes the key as its number under Key, and the instruction kind by name under
      // Type.
      YElement saved = data.Save(new FixedVersionSchema(3), new YElement("d0"));
      Assert.Equal("5", saved.Attribute("Key").Value);
      Assert.Equal("Key", saved.Attribute("Type").Value);

      var loaded = new ControlDataYpi();
      Assert.True(loaded.Load(saved));
      Assert.False(loaded.IsAuto);
      Assert.Equal(YpiInstructionKind.Key, loaded.YpiInstruction);
      Assert.Equal((ushort)5, loaded.Key!.Value.Key);
    }

    [Fact]
    public void ExplicitAndTransparentModes_LoadBackFromTheBaseFlags()
    {
      // Factories are used so that each round gets new objects for saving and for loading.
      var explicitEntries = new Func<ControlDataBase>[]
      {
        () => new ControlDataKwLayer(KwLayer.L1),
        () => new ControlDataKnittingOut(true),
        () => new ControlDataKnittingSystem(IControlDataEnums.KnittingSystem.S2),
        () => new ControlDataKwNarrowingSequence(IControlDataEnums.KwNarrowingSequence.Delayed),
        () => new ControlDataKwStructureTransferSequence(IControlDataEnums.KwStructureTransferSequence.Delayed),
      };
      foreach (var create in explicitEntries)
      {
        ControlDataBase data = create();
        ControlDataBase loaded = create();
        // The loading object is put in auto mode first, so the assertion shows that Load takes the
        // explicit mode from the node instead of keeping its own.
        loaded.IsAuto = true;
        Assert.True(loaded.Load(data.Save(new FixedVersionSchema(), new YElement("d0"))));
        Assert.False(loaded.IsAuto, data.GetType().Name);

        // The same object is saved again as transparent, and a fresh one loads it.
        data.IsTransparent = true;
        loaded = create();
        Assert.True(loaded.Load(data.Save(new FixedVersionSchema(), new YElement("d0"))));
        Assert.True(loaded.IsTransparent, data.GetType().Name);
      }
    }
  }
}
