/*
 * Reads the parameter tables of an imported pattern file from XML into the project's tables: yarn
 * colours, plating colours, multi-system colours, carriage speeds, and the stitch length, second
 * stitch length and reclaiming tables. Each reader picks its target table from currentSection,
 * using either the whole pattern's project or the current pattern element's project, and returns
 * without reading anything in any other section. It then walks the entry elements, matches child
 * names case-insensitively by lowering them first, fills one table item and commits it through
 * AddOrReplace; most unexpected names are passed to DebugShowParseErr. The speed and stitch
 * readers first look up an existing item by its itemid so that repeated entries update it, and
 * they record default keys in fields shared with the rest of the importer.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Xml.Linq;
using Microsoft.VisualBasic.CompilerServices;

namespace Phx.Components.Business.Importers.M1Import
{
  public partial class ImportSPF : IImportSPF
  {
    /// <summary>
    /// Fills the colour table from colorentry elements. An entry is committed only if it carried a
    /// mainkey, a subindex or an accepted color, so a key on its own leaves the entry out. Key text
    /// must be a whole number from 0 to 65535, since Convert.ToUInt16 throws on anything else.
    /// </summary>
    private void ReadParameterTableColor(XElement node)
    {
      ITableRefColor tableRefColor = (ITableRefColor) null;
      // Only the Pattern and PatternElement sections have a target table; in any other section the
      // variable stays null and the method returns at once.
      switch (this.currentSection)
      {
        case ImportSPF.Section.Pattern:
          tableRefColor = this.patternCollection.PatternProject.TableColor;
          break;
        case ImportSPF.Section.PatternElement:
          tableRefColor = ((IKnittingElementBaseData) this.currentPatternElementData).PatternProject.TableColor;
          break;
      }
      if (tableRefColor == null)
        return;
      foreach (XNode node1 in node.Nodes())
      {
        XElement xelement = (XElement) node1;
        // The name is lowered first, so this binary CompareString still matches the tag in any
        // letter case.
        if (Operators.CompareString(xelement.Name.ToString().ToLowerInvariant(), "colorentry", false) == 0)
        {
          ITableItemRefColor itemRefColor = tableRefColor.CreateItem();
          // flag1 marks the entry as worth committing; num1 holds the subindex and num2 the
          // mainkey until after the loop, because the derived colour needs both.
          bool flag1 = false;
          byte num1 = 0;
          ushort num2 = 0;
          foreach (XNode node2 in xelement.Nodes())
          {
            XElement subElement = (XElement) node2;
            string lowerInvariant = subElement.Name.ToString().ToLowerInvariant();
            if (Operators.CompareString(lowerInvariant, "key", false) != 0)
            {
              if (Operators.CompareString(lowerInvariant, "mainkey", false) == 0)
              {
                // mainkey names the table entry whose colour a subindex shade is based on.
                num2 = Convert.ToUInt16(subElement.Value);
                flag1 = true;
              }
              else if (Operators.CompareString(lowerInvariant, "color", false) != 0)
              {
                if (Operators.CompareString(lowerInvariant, "subindex", false) == 0)
                {
                  num1 = Convert.ToByte(subElement.Value);
                  flag1 = true;
                }
                else if (Operators.CompareString(lowerInvariant, "used", false) != 0)
                  this.DebugShowParseErr(subElement, "Ignored");
              }
              else if (itemRefColor.Key.Key != (ushort) 0)
              {
                // A color is accepted only when a nonzero key was read from an earlier sibling, so
                // key has to come before color inside the entry; otherwise the colour is dropped
                // without a report.
                string[] strArray = subElement.Value.Split(',');
                // The value is "r,g,b" with each part a byte from 0 to 255, so "255,128,0" gives
                // DataColor(255,128,0).
                itemRefColor.ItemColor = new DataColor(Convert.ToByte(strArray[0]), Convert.ToByte(strArray[1]), Convert.ToByte(strArray[2]));
                flag1 = true;
              }
            }
            else
              itemRefColor.Key = new Key16()
              {
                Key = Convert.ToUInt16(subElement.Value)
              };
          }
          if (flag1)
          {
            // A subindex above zero replaces any explicit color with a shade that
            // SubColorBrushCreator makes from the colour of the item under mainkey. For example,
            // mainkey 3 and subindex 2 derive from item 3's colour with sub-index 2. This runs
            // after the loop, so item 3 is read from the table as it stands when this entry is
            // finished.
            if ((int) num1 > 0)
              itemRefColor.ItemColor = DataColor.SubColorBrushCreator(tableRefColor[new Key16(num2)].ItemColor.Color, num1);
            // An empty description is copied from the item already stored under the same key, so a
            // re-imported entry keeps its name; only a key that is new to the table falls back to
            // the key's string form.
            if (itemRefColor.Description.Length == 0)
            {
              if (tableRefColor.ContainsKey(itemRefColor.Key))
              {
                itemRefColor.Description = tableRefColor[itemRefColor.Key].Description;
              }
              else
              {
                Key16 key = itemRefColor.Key;
                itemRefColor.Description = key.ToString();
              }
            }
            // Only entries whose flag was raised reach AddOrReplace.
            ImportExtensionFuctions.AddOrReplace((ITableRefBase<ITableItemRefColor>) tableRefColor, itemRefColor);
          }
        }
        else
          this.DebugShowParseErr((XElement) node1, "Ignored");
      }
    }

    /// <summary>
    /// Fills the plating colour table from platingcolorentry elements. When clearDataFromTemplate
    /// is true, the table is emptied just before the first committed entry, so the file's entries
    /// replace what the table held instead of merging with it.
    /// </summary>
    private void ReadParameterTableColorPlating(XElement node, bool clearDataFromTemplate)
    {
      ITableRefPlatingColor tableRefPlatingColor = (ITableRefPlatingColor) null;
      switch (this.currentSection)
      {
        case ImportSPF.Section.Pattern:
          tableRefPlatingColor = this.patternCollection.PatternProject.TablePlatingColor;
          break;
        case ImportSPF.Section.PatternElement:
          tableRefPlatingColor = ((IKnittingElementBaseData) this.currentPatternElementData).PatternProject.TablePlatingColor;
          break;
      }
      if (tableRefPlatingColor == null)
        return;
      foreach (XNode node1 in node.Nodes())
      {
        XElement xelement = (XElement) node1;
        if (Operators.CompareString(xelement.Name.ToString().ToLowerInvariant(), "platingcolorentry", false) == 0)
        {
          ITableItemRefPlatingColor itemRefPlatingColor = tableRefPlatingColor.CreateItem();
          // flag is raised by a key or by at least one plating index; isikatplating,
          // presserfoottypekind and ypiindices on their own do not commit an entry.
          bool flag = false;
          foreach (XNode node2 in xelement.Nodes())
          {
            XElement subElement = (XElement) node2;
            string lowerInvariant = subElement.Name.ToString().ToLowerInvariant();
            switch (lowerInvariant)
            {
              case "key":
                itemRefPlatingColor.Key = new Key16()
                {
                  Key = Convert.ToUInt16(subElement.Value)
                };
                flag = true;
                break;
              case "platingindices":
                int num1 = 0;
                // The comma list fills colour-key slots in order from 0, so "4,7,9" puts key 4 in
                // slot 0, key 7 in slot 1 and key 9 in slot 2, each part going through
                // Key16.Parse.
                foreach (string str1 in subElement.Value.Split(','))
                {
                  itemRefPlatingColor.SetColorKey(num1++, Key16.Parse(str1));
                  flag = true;
                }
                break;
              case "isikatplating":
                // The value is read as a byte before it becomes a boolean, so "0" gives false and
                // 1 to 255 give true.
                bool flag2 = Convert.ToBoolean(Convert.ToByte(subElement.Value));
                itemRefPlatingColor.IsIkatPlating = flag2;
                break;
              case "presserfoottypekind":
                int val = Convert.ToInt32(subElement.Value);
                // A negative value leaves PresserFootType unset, so -1 in the file means no
                // presser-foot type.
                if (val >= 0)
                  itemRefPlatingColor.PresserFootType = new PresserFootTypeKind?((PresserFootTypeKind) val);
                break;
              case "ypiindices":
                // num3 counts positions from 1 and covers four yarn slots; parts past the fourth
                // are read but change nothing.
                int num3 = 0;
                foreach (string str2 in subElement.Value.Split(','))
                {
                  ++num3;
                  int result;
                  // At each position a numeric part sets that slot's Ypi key, and any other text
                  // sets the slot's weft-yarn flags instead. For example, "12,Q,,7" gives Ypi1Key
                  // 12, WeftYarnFlags2 Q, default WeftYarnFlags3 because the part is empty, and
                  // Ypi4Key 7.
                  if (int.TryParse(str2, out result))
                  {
                    switch (num3)
                    {
                      case 1:
                        itemRefPlatingColor.Ypi1Key = (Key16) result;
                        break;
                      case 2:
                        itemRefPlatingColor.Ypi2Key = (Key16) result;
                        break;
                      case 3:
                        itemRefPlatingColor.Ypi3Key = (Key16) result;
                        break;
                      case 4:
                        itemRefPlatingColor.Ypi4Key = (Key16) result;
                        break;
                    }
                  }
                  else
                  {
                    WeftYarnFlags weftYarnFlags = default(WeftYarnFlags);
                    // The tokens Q, Qs and Qw are compared exactly, letter case included; any
                    // other text leaves the default flags value.
                    if (Operators.CompareString(str2, "Q", false) == 0)
                      weftYarnFlags = WeftYarnFlags.Q;
                    else if (Operators.CompareString(str2, "Qs", false) == 0)
                      weftYarnFlags = WeftYarnFlags.Qs;
                    else if (Operators.CompareString(str2, "Qw", false) == 0)
                      weftYarnFlags = WeftYarnFlags.Qw;
                    switch (num3)
                    {
                      case 1:
                        itemRefPlatingColor.WeftYarnFlags1 = weftYarnFlags;
                        break;
                      case 2:
                        itemRefPlatingColor.WeftYarnFlags2 = weftYarnFlags;
                        break;
                      case 3:
                        itemRefPlatingColor.WeftYarnFlags3 = weftYarnFlags;
                        break;
                      case 4:
                        itemRefPlatingColor.WeftYarnFlags4 = weftYarnFlags;
                        break;
                    }
                  }
                }
                break;
              default:
                this.DebugShowParseErr(subElement, "Ignored");
                break;
            }
          }
          if (flag)
          {
            if (clearDataFromTemplate)
            {
              // Items are removed one at a time by the key of the first remaining item until the
              // table is empty; this runs only once the file has supplied a committed entry, so a
              // file with no valid entries leaves the table as it was.
              while (tableRefPlatingColor.Count > 0)
                tableRefPlatingColor.Remove(tableRefPlatingColor.FirstOrDefault<ITableItemRefPlatingColor>().Key);
              // Resetting the parameter limits the clearing to the first committed entry, so later
              // entries in the same call add to what this call has already stored.
              clearDataFromTemplate = false;
            }
            ImportExtensionFuctions.AddOrReplace((ITableRefBase<ITableItemRefPlatingColor>) tableRefPlatingColor, itemRefPlatingColor);
          }
        }
        else
          this.DebugShowParseErr((XElement) node1, "Ignored");
      }
    }

    /// <summary>
    /// Fills the multi-system colour table from multisystemcolorentry elements. Only
    /// multisystemindices raises the flag, so an entry that has a key and an optimize setting but
    /// no indices is dropped.
    /// </summary>
    private void ReadParameterTableColorMultiSystem(XElement node)
    {
      ITableRefMultiSystemColor refMultiSystemColor = (ITableRefMultiSystemColor) null;
      switch (this.currentSection)
      {
        case ImportSPF.Section.Pattern:
          refMultiSystemColor = this.patternCollection.PatternProject.TableMultiSystemColor;
          break;
        case ImportSPF.Section.PatternElement:
          refMultiSystemColor = ((IKnittingElementBaseData) this.currentPatternElementData).PatternProject.TableMultiSystemColor;
          break;
      }
      if (refMultiSystemColor == null)
        return;
      foreach (XNode node1 in node.Nodes())
      {
        XElement xelement = (XElement) node1;
        if (Operators.CompareString(xelement.Name.ToString().ToLowerInvariant(), "multisystemcolorentry", false) == 0)
        {
          ITableItemRefMultiSystemColor itemRefMultiSystemColor = refMultiSystemColor.CreateItem();
          bool flag = false;
          foreach (XNode node2 in xelement.Nodes())
          {
            XElement subElement = (XElement) node2;
            string lowerInvariant = subElement.Name.ToString().ToLowerInvariant();
            Key16 index;
            if (Operators.CompareString(lowerInvariant, "key", false) != 0)
            {
              if (Operators.CompareString(lowerInvariant, "multisystemindices", false) != 0)
              {
                // Any nonzero value selects Optimized, and zero selects Even.
                if (Operators.CompareString(lowerInvariant, "multisystemoptimize", false) == 0)
                  itemRefMultiSystemColor.MultiSystemKnitting = ((int) Convert.ToUInt16(subElement.Value) > 0 ? MultiSystem.Optimized : MultiSystem.Even);
                else
                  this.DebugShowParseErr(subElement, "Ignored");
              }
              else
              {
                // The comma list fills colour-key slots 0, 1, 2 and so on in order, each part
                // going through Key16.Parse.
                string[] strArray = subElement.Value.Split(',');
                int num = 0;
                string[] indices = strArray;
                int index1 = 0;
                while (index1 < indices.Length)
                {
                  string k = indices[index1];
                  itemRefMultiSystemColor.SetColorKey(num++, Key16.Parse(k));
                  flag = true;
                  ++index1;
                }
              }
            }
            else
            {
              // Setting the key raises no flag here, unlike in the plating reader.
              index = new Key16()
              {
                Key = Convert.ToUInt16(subElement.Value)
              };
              itemRefMultiSystemColor.Key = index;
            }
          }
          if (flag)
            ImportExtensionFuctions.AddOrReplace((ITableRefBase<ITableItemRefMultiSystemColor>) refMultiSystemColor, itemRefMultiSystemColor);
        }
        else
          this.DebugShowParseErr((XElement) node1, "Ignored");
      }
    }

    /// <summary>
    /// Fills the carriage speed table from parametertablespeeditem elements. An item whose itemid
    /// is already in the table is changed where it sits; otherwise a new item is created and
    /// committed through AddOrReplace after all its children are read.
    /// </summary>
    private void ReadParameterTableCarriageSpeedPattern(XElement node)
    {
      ITableRefCarriageSpeed tableRefCarriageSpeed = (ITableRefCarriageSpeed) null;
      switch (this.currentSection)
      {
        case ImportSPF.Section.Pattern:
          tableRefCarriageSpeed = this.patternCollection.PatternProject.TableCarriageSpeed;
          break;
        case ImportSPF.Section.PatternElement:
          tableRefCarriageSpeed = ((IKnittingElementBaseData) this.currentPatternElementData).PatternProject.TableCarriageSpeed;
          break;
      }
      if (tableRefCarriageSpeed == null)
        return;
      foreach (XNode node1 in node.Nodes())
      {
        XElement xelement1 = (XElement) node1;
        if (Operators.CompareString(xelement1.Name.ToString().ToLowerInvariant(), "parametertablespeeditem", false) == 0)
        {
          bool flag = false;
          ITableItemRefCarriageSpeed itemRefCarriageSpeed = (ITableItemRefCarriageSpeed) null;
          // This first pass looks only for the first itemid child, so the lookup works wherever
          // itemid sits among the siblings.
          foreach (XNode node2 in xelement1.Nodes())
          {
            XElement subElement = (XElement) node2;
            if (Operators.CompareString(subElement.Name.ToString().ToLowerInvariant(), "itemid", false) == 0)
            {
              // The lambda converts the itemid text again for each item it compares; an itemid
              // that matches nothing yields null, as does an entry with no itemid.
              itemRefCarriageSpeed = tableRefCarriageSpeed.FirstOrDefault<ITableItemRefCarriageSpeed>((Func<ITableItemRefCarriageSpeed, bool>) (a => a.Key.Key == Convert.ToUInt16(subElement.Value)));
              break;
            }
          }
          // Here flag means the item is new, not that data was found, so a new item is always
          // committed, even if none of its children were recognised.
          if (itemRefCarriageSpeed == null)
          {
            itemRefCarriageSpeed = tableRefCarriageSpeed.CreateItem();
            flag = true;
          }
          foreach (XNode node2 in xelement1.Nodes())
          {
            XElement xelement2 = (XElement) node2;
            string lowerInvariant = xelement2.Name.ToString().ToLowerInvariant();
            switch (lowerInvariant)
            {
              case "itemcolor":
                string[] strArray1 = xelement2.Value.Split(',');
                itemRefCarriageSpeed.ItemColor = new DataColor(Convert.ToByte(strArray1[0]), Convert.ToByte(strArray1[1]), Convert.ToByte(strArray1[2]));
                continue;
              case "itemid":
                itemRefCarriageSpeed.Key = new Key16()
                {
                  Key = Convert.ToUInt16(xelement2.Value)
                };
                continue;
              case "name":
                // For an existing item the name is written only when it has no description yet, so
                // a name already in the table is kept.
                if (!flag && !string.IsNullOrEmpty(itemRefCarriageSpeed.MainNode.Description))
                  continue;
                itemRefCarriageSpeed.MainNode.Description = xelement2.Value;
                continue;
              case "direct":
                // The direct or index type is set only on new items, so an existing item keeps its
                // type; a true value selects Direct and false selects Index.
                if (!flag)
                  continue;
                itemRefCarriageSpeed.ItemType = Convert.ToBoolean(Convert.ToByte(xelement2.Value)) ? TableItemCarriageSpeedType.Direct : TableItemCarriageSpeedType.Index;
                continue;
              case "msecindex":
                // msecindex, speed, sintral and favorite are written on new and existing items
                // alike.
                itemRefCarriageSpeed.MsecIndex = new ushort?(Convert.ToUInt16(xelement2.Value));
                continue;
              case "speed":
                itemRefCarriageSpeed.MainNode.Speed = new ushort?(Convert.ToUInt16(xelement2.Value));
                continue;
              case "sintral":
                itemRefCarriageSpeed.IsInSetup = Convert.ToBoolean(Convert.ToByte(xelement2.Value));
                continue;
              case "favorite":
                itemRefCarriageSpeed.IsFavorite = Convert.ToBoolean(Convert.ToByte(xelement2.Value));
                continue;
              case "isdefaultspeed":
                // When the flag is set, the default carriage speed key becomes the item's key as
                // read so far; for a new item that is the itemid only if itemid came earlier in
                // the entry. A later entry marked as default replaces an earlier one.
                if (!Convert.ToBoolean(Convert.ToByte(xelement2.Value)))
                  continue;
                this.DefaultKey_CarriageSpeed = itemRefCarriageSpeed.Key;
                continue;
              default:
                // used elements are accepted and skipped without a report.
                if (Operators.CompareString(lowerInvariant, "used", false) == 0)
                  continue;
                this.DebugShowParseErr(xelement2, "Ignored");
                continue;
            }
          }
          if (flag)
            ImportExtensionFuctions.AddOrReplace((ITableRefBase<ITableItemRefCarriageSpeed>) tableRefCarriageSpeed, itemRefCarriageSpeed);
        }
        else
          this.DebugShowParseErr((XElement) node1, "Ignored");
      }
    }

    /// <summary>
    /// Fills the stitch length table from parametertablenpitem elements, using the same
    /// find-or-create rule as the speed table, and stores the value pairs per gauge.
    /// </summary>
    private void ReadParameterTableNPPattern(XElement node)
    {
      ITableRefStitchLength tableRefStitchLength = (ITableRefStitchLength) null;
      switch (this.currentSection)
      {
        case ImportSPF.Section.Pattern:
          tableRefStitchLength = this.patternCollection.PatternProject.TableStitchLength;
          break;
        case ImportSPF.Section.PatternElement:
          tableRefStitchLength = ((IKnittingElementBaseData) this.currentPatternElementData).PatternProject.TableStitchLength;
          break;
      }
      if (tableRefStitchLength == null)
        return;
      // In the Pattern section the values go under the machine's gauge id; for a pattern element
      // gaugeId stays 0.
      byte gaugeId = 0;
      if (this.currentSection == ImportSPF.Section.Pattern)
        gaugeId = this.patternCollection.MachineData.Attrib.Gauges.GaugeId;
      foreach (XNode node1 in node.Nodes())
      {
        XElement xelement1 = (XElement) node1;
        if (Operators.CompareString(xelement1.Name.ToString().ToLowerInvariant(), "parametertablenpitem", false) == 0)
        {
          bool flag = false;
          ITableItemRefStitchLength itemRefStitchLength = (ITableItemRefStitchLength) null;
          foreach (XNode node2 in xelement1.Nodes())
          {
            XElement subElement = (XElement) node2;
            if (Operators.CompareString(subElement.Name.ToString().ToLowerInvariant(), "itemid", false) == 0)
            {
              itemRefStitchLength = tableRefStitchLength.FirstOrDefault<ITableItemRefStitchLength>((Func<ITableItemRefStitchLength, bool>) (a => a.Key.Key == Convert.ToUInt16(subElement.Value)));
              break;
            }
          }
          if (itemRefStitchLength == null)
          {
            itemRefStitchLength = tableRefStitchLength.CreateItem();
            flag = true;
          }
          // num holds the last valuenp seen in this entry, and valuemm pairs it with the mm value,
          // so valuenp has to come first. For example, valuenp 120 followed by valuemm 45 stores
          // NpValue 120 and MmValue 45; in the reverse order NpValue would be 0.
          ushort num = 0;
          foreach (XNode node2 in xelement1.Nodes())
          {
            XElement xelement2 = (XElement) node2;
            string lowerInvariant = xelement2.Name.ToString().ToLowerInvariant();
            switch (lowerInvariant)
            {
              case "itemcolor":
                string[] strArray = xelement2.Value.Split(',');
                itemRefStitchLength.ItemColor = new DataColor(Convert.ToByte(strArray[0]), Convert.ToByte(strArray[1]), Convert.ToByte(strArray[2]));
                continue;
              case "itemid":
                itemRefStitchLength.Key = new Key16()
                {
                  Key = Convert.ToUInt16(xelement2.Value)
                };
                continue;
              case "name":
                if (!flag && !string.IsNullOrEmpty(itemRefStitchLength.MainNode.Description))
                  continue;
                itemRefStitchLength.MainNode.Description = xelement2.Value;
                continue;
              case "direct":
                if (!flag)
                  continue;
                itemRefStitchLength.ItemType = Convert.ToBoolean(Convert.ToByte(xelement2.Value)) ? TableItemStitchLengthType.Direct : TableItemStitchLengthType.Index;
                continue;
              case "valuemm":
                // Finds the value record for gaugeId, creating and adding one if the item has none
                // yet; this runs for existing items too, so their values for this gauge are
                // overwritten.
                IStitchLengthGaugeNpMmValue npMmValue = itemRefStitchLength.MainNode.GaugeNpMmValues.FirstOrDefault<IStitchLengthGaugeNpMmValue>((Func<IStitchLengthGaugeNpMmValue, bool>) (a => (int) a.GaugeId == (int) gaugeId));
                if (npMmValue == null)
                {
                  npMmValue = itemRefStitchLength.MainNode.CreateGaugeNpMmValue(gaugeId);
                  itemRefStitchLength.MainNode.AddGaugeNpMmValue(npMmValue);
                }
                ushort num2 = Convert.ToUInt16(xelement2.Value);
                npMmValue.NpValue = new ushort?(num);
                npMmValue.MmValue = new ushort?(num2);
                continue;
              case "npindex":
                ushort num3 = Convert.ToUInt16(xelement2.Value);
                // Indices from 0 to 254 are kept, and 255 or above sets NpIndex to null, so 255
                // marks no index.
                if ((int) num3 < (int) byte.MaxValue)
                {
                  itemRefStitchLength.NpIndex = new ushort?(num3);
                  continue;
                }
                itemRefStitchLength.NpIndex = new ushort?();
                continue;
              case "valuenp":
                num = Convert.ToUInt16(xelement2.Value);
                continue;
              case "pts":
                // 0 selects Variable, 1 Fixed and 2 SwingStroke; any other number falls back to
                // Fixed.
                switch (Convert.ToUInt16(xelement2.Value))
                {
                  case 0:
                    itemRefStitchLength.MainNode.PowerTensionSettings = new PowerTensionSettingsMode?(PowerTensionSettingsMode.Variable);
                    continue;
                  case 1:
                    itemRefStitchLength.MainNode.PowerTensionSettings = new PowerTensionSettingsMode?(PowerTensionSettingsMode.Fixed);
                    continue;
                  case 2:
                    itemRefStitchLength.MainNode.PowerTensionSettings = new PowerTensionSettingsMode?(PowerTensionSettingsMode.SwingStroke);
                    continue;
                  default:
                    itemRefStitchLength.MainNode.PowerTensionSettings = new PowerTensionSettingsMode?(PowerTensionSettingsMode.Fixed);
                    continue;
                }
              case "favorite":
                itemRefStitchLength.IsFavorite = Convert.ToBoolean(Convert.ToByte(xelement2.Value));
                continue;
              case "sintral":
                itemRefStitchLength.IsInSetup = Convert.ToBoolean(Convert.ToByte(xelement2.Value));
                continue;
              case "isdefaultfront":
              // Both spellings set the front default key from the item's key as read so far, so
              // for a new item itemid should come earlier in the entry.
              case "isdefaultnpfront":
                if (!Convert.ToBoolean(Convert.ToByte(xelement2.Value)))
                  continue;
                this.DefaultKey_StitchLengthFront = itemRefStitchLength.Key;
                continue;
              case "isdefaultrear":
              // Both spellings set the rear default key in the same way as the front one.
              case "isdefaultnprear":
                if (!Convert.ToBoolean(Convert.ToByte(xelement2.Value)))
                  continue;
                this.DefaultKey_StitchLengthRear = itemRefStitchLength.Key;
                continue;
              default:
                if (Operators.CompareString(lowerInvariant, "used", false) == 0)
                  continue;
                this.DebugShowParseErr(xelement2, "Ignored");
                continue;
            }
          }
          // Only new items are committed; changes to existing items were made on the item found in
          // the table.
          if (flag)
            ImportExtensionFuctions.AddOrReplace((ITableRefBase<ITableItemRefStitchLength>) tableRefStitchLength, itemRefStitchLength);
        }
        else
          this.DebugShowParseErr((XElement) node1, "Ignored");
      }
    }

    /// <summary>
    /// Fills the second stitch length table from parametertablenpsitem elements, using the same
    /// find-or-create rule. Children of the table with other names are skipped here without a debug
    /// report.
    /// </summary>
    private void ReadParameterTableNPSPattern(XElement node)
    {
      ITableRefStitchLengthSecond lengthSecond = (ITableRefStitchLengthSecond) null;
      switch (this.currentSection)
      {
        case ImportSPF.Section.Pattern:
          lengthSecond = this.patternCollection.PatternProject.TableStitchLengthSecond;
          break;
        case ImportSPF.Section.PatternElement:
          lengthSecond = ((IKnittingElementBaseData) this.currentPatternElementData).PatternProject.TableStitchLengthSecond;
          break;
      }
      if (lengthSecond == null)
        return;
      foreach (XNode node1 in node.Nodes())
      {
        XElement xelement1 = (XElement) node1;
        if (Operators.CompareString(xelement1.Name.ToString().ToLowerInvariant(), "parametertablenpsitem", false) == 0)
        {
          bool flag = false;
          ITableItemRefStitchLengthSecond lengthSecond1 = (ITableItemRefStitchLengthSecond) null;
          foreach (XNode node2 in xelement1.Nodes())
          {
            XElement subElement = (XElement) node2;
            if (Operators.CompareString(subElement.Name.ToString().ToLowerInvariant(), "itemid", false) == 0)
            {
              lengthSecond1 = lengthSecond.FirstOrDefault<ITableItemRefStitchLengthSecond>((Func<ITableItemRefStitchLengthSecond, bool>) (a => a.Key.Key == Convert.ToUInt16(subElement.Value)));
              break;
            }
          }
          if (lengthSecond1 == null)
          {
            lengthSecond1 = lengthSecond.CreateItem();
            flag = true;
          }
          foreach (XNode node2 in xelement1.Nodes())
          {
            XElement xelement2 = (XElement) node2;
            string lowerInvariant = xelement2.Name.ToString().ToLowerInvariant();
            switch (lowerInvariant)
            {
              case "itemcolor":
                string[] strArray = xelement2.Value.Split(',');
                lengthSecond1.ItemColor = new DataColor(Convert.ToByte(strArray[0]), Convert.ToByte(strArray[1]), Convert.ToByte(strArray[2]));
                continue;
              case "itemid":
                lengthSecond1.Key = new Key16()
                {
                  Key = Convert.ToUInt16(xelement2.Value)
                };
                continue;
              case "npsindex":
                // npsindex values from 0 to 254 are kept, and 255 or above sets NpsIndex to null.
                ushort num = Convert.ToUInt16(xelement2.Value);
                if ((int) num < (int) byte.MaxValue)
                {
                  lengthSecond1.NpsIndex = new ushort?(num);
                  continue;
                }
                lengthSecond1.NpsIndex = new ushort?();
                continue;
              case "value":
                // The value is a signed 16-bit number, so a negative entry such as -20 is kept as
                // it is.
                lengthSecond1.MainNode.Value = new short?(Convert.ToInt16(xelement2.Value));
                continue;
              case "direct":
                // The direct or index type applies only to new items.
                if (!flag)
                  continue;
                lengthSecond1.ItemType = Convert.ToBoolean(Convert.ToByte(xelement2.Value)) ? TableItemStitchLengthSecondType.Direct : TableItemStitchLengthSecondType.Index;
                continue;
              case "favorite":
                lengthSecond1.IsFavorite = Convert.ToBoolean(Convert.ToByte(xelement2.Value));
                continue;
              case "sintral":
                lengthSecond1.IsInSetup = Convert.ToBoolean(Convert.ToByte(xelement2.Value));
                continue;
              case "name":
                if (!flag && !string.IsNullOrEmpty(lengthSecond1.MainNode.Description))
                  continue;
                lengthSecond1.MainNode.Description = xelement2.Value;
                continue;
              default:
                if (Operators.CompareString(lowerInvariant, "used", false) == 0)
                  continue;
                this.DebugShowParseErr(xelement2, "Ignored");
                continue;
            }
          }
          if (flag)
            ImportExtensionFuctions.AddOrReplace((ITableRefBase<ITableItemRefStitchLengthSecond>) lengthSecond, lengthSecond1);
        }
      }
    }

    /// <summary>
    /// Fills TableReclaiming from parametertablevnpitem elements with the same find-or-create rule;
    /// the vnpindex value is stored as PnpIndex.
    /// </summary>
    private void ReadParameterTablePNPPattern(XElement node)
    {
      ITableRefReclaiming tableRefReclaiming = (ITableRefReclaiming) null;
      switch (this.currentSection)
      {
        case ImportSPF.Section.Pattern:
          tableRefReclaiming = this.patternCollection.PatternProject.TableReclaiming;
          break;
        case ImportSPF.Section.PatternElement:
          tableRefReclaiming = ((IKnittingElementBaseData) this.currentPatternElementData).PatternProject.TableReclaiming;
          break;
      }
      if (tableRefReclaiming == null)
        return;
      foreach (XNode node1 in node.Nodes())
      {
        XElement xelement1 = (XElement) node1;
        if (Operators.CompareString(xelement1.Name.ToString().ToLowerInvariant(), "parametertablevnpitem", false) == 0)
        {
          bool flag = false;
          ITableItemRefReclaiming itemRefReclaiming = (ITableItemRefReclaiming) null;
          foreach (XNode node2 in xelement1.Nodes())
          {
            XElement subElement = (XElement) node2;
            if (Operators.CompareString(subElement.Name.ToString().ToLowerInvariant(), "itemid", false) == 0)
            {
              itemRefReclaiming = tableRefReclaiming.FirstOrDefault<ITableItemRefReclaiming>((Func<ITableItemRefReclaiming, bool>) (a => a.Key.Key == Convert.ToUInt16(subElement.Value)));
              break;
            }
          }
          if (itemRefReclaiming == null)
          {
            itemRefReclaiming = tableRefReclaiming.CreateItem();
            flag = true;
          }
          foreach (XNode node2 in xelement1.Nodes())
          {
            XElement xelement2 = (XElement) node2;
            string lowerInvariant = xelement2.Name.ToString().ToLowerInvariant();
            switch (lowerInvariant)
            {
              case "itemcolor":
                string[] strArray = xelement2.Value.Split(',');
                itemRefReclaiming.ItemColor = new DataColor(Convert.ToByte(strArray[0]), Convert.ToByte(strArray[1]), Convert.ToByte(strArray[2]));
                continue;
              case "itemid":
                itemRefReclaiming.Key = new Key16()
                {
                  Key = Convert.ToUInt16(xelement2.Value)
                };
                continue;
              case "vnpindex":
                // vnpindex values from 0 to 254 are kept, and 255 or above sets PnpIndex to null.
                ushort num = Convert.ToUInt16(xelement2.Value);
                if ((int) num < (int) byte.MaxValue)
                {
                  itemRefReclaiming.PnpIndex = new ushort?(num);
                  continue;
                }
                itemRefReclaiming.PnpIndex = new ushort?();
                continue;
              case "value":
                itemRefReclaiming.MainNode.Value = new short?(Convert.ToInt16(xelement2.Value));
                continue;
              case "direct":
                if (!flag)
                  continue;
                itemRefReclaiming.ItemType = Convert.ToBoolean(Convert.ToByte(xelement2.Value)) ? TableItemReclaimingType.Direct : TableItemReclaimingType.Index;
                continue;
              case "favorite":
                itemRefReclaiming.IsFavorite = Convert.ToBoolean(Convert.ToByte(xelement2.Value));
                continue;
              case "sintral":
                itemRefReclaiming.IsInSetup = Convert.ToBoolean(Convert.ToByte(xelement2.Value));
                continue;
              case "name":
                // The name is written for new items, or for existing ones that have no description
                // yet.
                if (!flag && !string.IsNullOrEmpty(itemRefReclaiming.MainNode.Description))
                  continue;
                itemRefReclaiming.MainNode.Description = xelement2.Value;
                continue;
              default:
                if (Operators.CompareString(lowerInvariant, "used", false) == 0)
                  continue;
                this.DebugShowParseErr(xelement2, "Ignored");
                continue;
            }
          }
          if (flag)
            ImportExtensionFuctions.AddOrReplace((ITableRefBase<ITableItemRefReclaiming>) tableRefReclaiming, itemRefReclaiming);
        }
        else
          this.DebugShowParseErr((XElement) node1, "Ignored");
      }
    }
  }
}
