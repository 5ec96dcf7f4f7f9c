/*
 * Round-trips the machine settings of a pattern file. Most tests write an item with Save against
 * FixedVersionSchema, which gives every data set one version, then parse the text back and check
 * that Load restores the values or refuses the node. The other tests check that a property set is
 * visible to DataChanged listeners, that CopyTo carries the presser foot's mounted types, that
 * Process replays base steps for undo and redo, and that the jacquard symbol map works both ways.
 * The tests share no state; each one builds its own items.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

using Xunit;

namespace Phx.Tests.Data.DataProject
{
  /// <summary>
  /// The machine settings a pattern file carries for the yarn carriers (their settings and their
  /// stagger per track, the auxiliary take-down) are read back under the short names their Save
  /// writes.
  /// </summary>
  public class MachineSettingsStorageTests
  {
    [Fact]
    public void YarnCarrierSetting_ComesBackFromItsSavedNode()
    {
      var written = new McAttribYcSettingItem { YcType = YcType.Intarsia1, YarnID = 7, YcID = 12, YcGroundPositionID = 2 };
      // Save returns the node it fills. It is turned into text and parsed again below, so Load
      // reads a fresh node the way it would read a file.
      YElement node = written.Save(new FixedVersionSchema(), new YElement("YcSetting"));

      var read = new McAttribYcSettingItem();
      Assert.True(read.Load(YElement.Parse(node.ToString())));
      Assert.Equal(YcType.Intarsia1, read.YcType);
      Assert.Equal(7, read.YarnID);
      Assert.Equal(12, read.YcID);
      Assert.Equal(2, read.YcGroundPositionID);
    }

    [Fact]
    public void YarnCarrierStagger_ComesBackFromItsSavedNode_AndANodeWithoutVersionIsRefused()
    {
      // Each of the seven fields gets its own value. If any two attributes were swapped, such as a
      // left and a right, the tuple comparison would fail.
      var written = new McAttribYcStaggerItem { TrackNumber = 3, NormalLeft = 10, NormalRight = 11, ClampLeft = 20, ClampRight = 21, KawLeft = 30, KawRight = 31 };
      YElement node = written.Save(new FixedVersionSchema(), new YElement("YcStagger"));

      var read = new McAttribYcStaggerItem();
      Assert.True(read.Load(YElement.Parse(node.ToString())));
      Assert.Equal((3, 10, 11, 20, 21, 30, 31), (read.TrackNumber, read.NormalLeft, read.NormalRight, read.ClampLeft, read.ClampRight, read.KawLeft, read.KawRight));

      // The node has a0 but no v attribute, and Load returns false, so the version attribute is
      // required.
      Assert.False(new McAttribYcStaggerItem().Load(YElement.Parse("<YcStagger a0=\"3\" />")));
    }

    [Fact]
    public void AuxiliaryTakeDownChoice_IsSavedOnlyOnceMade_AndAMachineWithoutOneKeepsItOff()
    {
      var schema = new FixedVersionSchema();
      var takeDown = new McAttribAuxTakeDown();
      // A fresh McAttribAuxTakeDown has no choice made, so Save returns null and nothing is
      // written.
      Assert.Null(takeDown.Save(schema, new YElement("AuxTakeDown")));

      Assert.True(takeDown.Load(YElement.Parse("<AuxTakeDown v=\"1\" a0=\"true\" />")));
      // The loaded true is not kept: IsEnabled reads false after the load.
      Assert.False(takeDown.IsEnabled);
      YElement saved = takeDown.Save(schema, new YElement("AuxTakeDown"));
      // The save writes a0 as false, the off state, not the true that was read. The save itself
      // happens because the load made a choice.
      Assert.False(bool.Parse(saved.Attribute("a0").Value));

      // This is the same node without v, and it is refused just like the stagger item.
      Assert.False(new McAttribAuxTakeDown().Load(YElement.Parse("<AuxTakeDown a0=\"true\" />")));
    }

    [Fact]
    public void IntarsiaDriveTypeAndAnOffComb_ComeBackFromTheirSavedNodes()
    {
      var schema = new FixedVersionSchema();
      var written = new McAttribSupportedYc { IntarsiaYarnCarrierDriveType = IntarsiaYarnCarrierDriveType.IntarsiaYarnCarrierDriveType2 };
      YElement node = written.Save(schema, new YElement("SupportedYc"));

      var read = new McAttribSupportedYc();
      Assert.True(read.Load(YElement.Parse(node.ToString())));
      Assert.Equal(IntarsiaYarnCarrierDriveType.IntarsiaYarnCarrierDriveType2, read.IntarsiaYarnCarrierDriveType);

      // An off comb is saved as the version alone; reading it back keeps the choice to save.
      var comb = new McAttribComb();
      Assert.True(comb.Load(YElement.Parse("<Comb v=\"1\" />")));
      Assert.False(comb.IsEnabled);
      // Unlike the take-down and clamp items before any load, Save returns a node here even though
      // the comb is off.
      Assert.NotNull(comb.Save(schema, new YElement("Comb")));
    }

    [Fact]
    public void YarnMeasuringListeners_ReadTheValueJustSet()
    {
      var measuring = new McAttribYarnMeasuring();
      var seen = new List<FournisseurType>();
      EventHandler<EventArgs<YarnMeasuringProperties>> handler = (sender, e) =>
      {
        // The handler ignores notices for other properties. It reads the property from the object,
        // not from the event, so it records what a listener sees at the moment the event is
        // raised.
        if (e.Argument == YarnMeasuringProperties.FournisseurTypeId)
          seen.Add(measuring.FournisseurTypeId);
      };
      measuring.DataChanged += handler;

      measuring.FournisseurTypeId = FournisseurType.Storage;

      // A single entry holding Storage shows that one set raises one notice, and that the new
      // value is already stored when the notice arrives.
      Assert.Equal(new[] { FournisseurType.Storage }, seen);
      // Keeps the delegate reachable through the set and the assert, so the result does not depend
      // on how DataChanged holds its handlers.
      GC.KeepAlive(handler);
    }

    [Fact]
    public void CopiedPresserFoot_KeepsItsMountedTypesForSaving()
    {
      var presserFoot = new McAttribPresserFoot();
      presserFoot.MountedTypesFront = new[] { PresserFootTypeId.Type_S, PresserFootTypeId.NoPresserFoot, PresserFootTypeId.NoPresserFoot,
                                              PresserFootTypeId.NoPresserFoot, PresserFootTypeId.NoPresserFoot, PresserFootTypeId.NoPresserFoot };

      var copy = new McAttribPresserFoot();
      presserFoot.CopyTo(copy);

      // Version 3 is used for this save. The a0 attribute holds the front types as a
      // comma-separated list, which starts with Type_S.
      YElement saved = copy.Save(new FixedVersionSchema(3), new YElement("PresserFoot"));
      Assert.NotNull(saved);
      Assert.StartsWith("Type_S,", saved.Attribute("a0").Value);
    }

    [Fact]
    public void MachineBaseSteps_AreReplayedByUndoAndRedo()
    {
      var attrib = (McAttribBase)new McAttrib(null).BaseData;
      // The task carries old value -1 and new value 5. Redo applies the new one, and
      // IsClientMachine then reads true, so a name server id set by redo also marks the machine as
      // a client.
      attrib.Process(new DataTaskRef<int>(attrib, -1, 5, McBaseProperties.NameServerId), ProcessType.Redo);
      Assert.Equal(5, attrib.NameServerId);
      Assert.True(attrib.IsClientMachine);

      // Undo applies the task's old value, false, so IsClientMachine is cleared again.
      attrib.Process(new DataTaskRef<bool>(attrib, false, true, McBaseProperties.IsClientMachine), ProcessType.Undo);
      Assert.False(attrib.IsClientMachine);
    }

    [Fact]
    public void McJacquardBuildingBlocks_MapBothWays_AndAnUnknownBlockGetsTheFallbackSymbol()
    {
      var guid = new Guid("2A12E6F4-0B18-4103-862A-9ACF4D0C00AA");

      // These three calls form a round trip: guid to machine jacquard symbol, that symbol to its
      // normal symbol, and the normal symbol back to the same guid.
      Assert.Equal((SymbolId)2846, McJacquardSymbolModuleGuidToSymbolIdMap.GetMcJacSymbolId(guid));
      Assert.Equal((SymbolId)1546, McJacquardSymbolModuleGuidToSymbolIdMap.GetNormalSymbolIdByMcJacSymbolId((SymbolId)2846));
      Assert.Equal(guid, McJacquardSymbolModuleGuidToSymbolIdMap.GetGuidByNormalSymbolId((SymbolId)1546));
      // A guid absent from the map, Guid.Empty here, gets the fallback symbol instead of an
      // exception.
      Assert.Equal((SymbolId)1336, McJacquardSymbolModuleGuidToSymbolIdMap.GetMcJacSymbolId(Guid.Empty));
    }
  }
}
