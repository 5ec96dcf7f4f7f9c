/*
 * Holds a signed rear racking value with a maximum instruction and a relation instruction. An
 * unknown state sits beside the automatic and transparent flags the class uses. While any of these
 * three flags is set, Value and both instruction getters return null. Each Set method writes its
 * field and clears all three flags, and a change of IsUnknown first returns the data to its
 * defaults. Save writes format version 3 as attributes c0 to c3. Load reads version 3 directly and
 * reads version 2, which has no unknown attribute, by turning a loaded automatic flag into
 * unknown. Parse reads comma separated text of up to three parts.
 */
using System;
using System.Data;
using System.Reactive.Subjects;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State {
  internal class ControlDataRackingRearValue : ControlDataBase, IControlDataRackingRearValueRw
    , IControlDataRackingRearValue {

    public static SByte CurrentRackingForOldFS = 0;

    private Boolean isUnknown;

    /// <summary>
    /// Both constructors clear all three flags; the second also passes false to the base
    /// constructor and stores the given value.
    /// </summary>
    public ControlDataRackingRearValue() {
      isAuto = false;
      isTransparent = false;
      isUnknown = false;
    }

    public ControlDataRackingRearValue(SByte value)
      :base(false) {
      this.value = value;
      isAuto = false;
      isTransparent = false;
      isUnknown = false;
    }

    public IControlDataRackingRearValueRw GetWriteable() {
      return IsUndoAbility
        ? (IControlDataRackingRearValueRw)PhxClone() : this;
    }

    public override ControlDataKind Kind {
      get {
        return ControlDataKind.RackingRearValue;
      }
    }

    /// <summary>
    /// Restores value 0, RackingMax.Off and RackingRelation.Absolute and clears isUnknown, but
    /// leaves the automatic and transparent flags alone. The IsUnknown setter clears those itself
    /// after calling this.
    /// </summary>
    public override void Reset() {
      isUnknown = false;
      value = 0;
      rackingMaxInstruction = RackingMax.Off;
      rackingRelationInstruction = RackingRelation.Absolute;
    }

    SByte value;
    public SByte? Value {
      // Unknown hides the value just as automatic and transparent do, so a null here needs the
      // flags to tell which state applies.
      get { return isAuto || isUnknown || isTransparent ? (SByte?)null : value; }
    }
    
    public void SetValue(SByte newValue) {
      // Also runs when the value matches but a flag is set, so writing the current value on an
      // unknown entry makes it explicit again.
      if(value != newValue || isAuto || isUnknown || isTransparent) {
        value = newValue;
        isAuto = false;
        isUnknown = false;
        isTransparent = false;
      }
    }

    /// <summary>
    /// The getter reports the stored flag. Setting true goes through IsUnknown and so ends with
    /// isAuto false and isUnknown true, while setting false changes nothing.
    /// </summary>
    public override bool IsAuto {
      get {
        return isAuto;
      }
      set {
        if(value) {
          IsUnknown = true;
        }
      }
    }

    public Boolean IsUnknown {
      get {
        return isUnknown;
      }
      set {
        // Only a real change acts, and the data is reset before the flag is stored. For example,
        // with value 5, another max instruction and unknown false, setting true leaves value 0,
        // RackingMax.Off, RackingRelation.Absolute and unknown true. Setting false afterwards also
        // lands on those defaults.
        if(isUnknown != value) {
          Reset();
          isUnknown = value;
          isTransparent = false;
          isAuto = false;
        }
      }
    }


    public RackingMax? RackingMaxInstruction {
      // Shares the hiding rule of Value, so an unknown entry reports no instruction even though
      // the field still holds one.
      get { return isAuto || isUnknown || isTransparent ? (RackingMax?)null : rackingMaxInstruction; }
    }
    
    public void SetRackingMaxInstruction(RackingMax newValue) {
      if(rackingMaxInstruction != newValue || isAuto || isUnknown || isTransparent) {
        rackingMaxInstruction = newValue;
        isAuto = false;
        isUnknown = false;
        isTransparent = false;
      }
    }
    RackingMax rackingMaxInstruction;

    public RackingRelation? RackingRelationInstruction {
      get { return isAuto || isUnknown || isTransparent ? (RackingRelation?)null : rackingRelationInstruction; }
    }

    public void SetRackingRelationInstruction(RackingRelation newValue) {
      if(rackingRelationInstruction != newValue || isAuto || isUnknown || isTransparent) {
        rackingRelationInstruction = newValue;
        isAuto = false;
        isUnknown = false;
        isTransparent = false;
      }
    }
    RackingRelation rackingRelationInstruction;

    public override YElement Save(IStorageSchema schema, YElement targetNode) {
      // Only format version 3 can be written; -1 skips the data set and returns null, and any
      // other version throws.
      Int32 version = schema[StorageDataIdentifier.dataset127];
      if(version != -1) {
        switch(version) {
          case 3: {
              Save(version, targetNode);
              // An explicit entry writes the value, both instructions and the unknown flag as c0
              // to c3. Automatic and transparent entries keep only the base attributes.
              if(isAuto == false && isTransparent == false) {
                targetNode.SetAttributeValue("c0", (Int32)value);
                targetNode.SetAttributeValue("c1", rackingMaxInstruction);
                targetNode.SetAttributeValue("c2", rackingRelationInstruction);
                targetNode.SetAttributeValue("c3", isUnknown);
              }
            }
            break;
          default:
            throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
        }
        return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
      }
      return null;
    }

    public override bool Load(YElement node) {
      var nodeVersion = node.VersionAttribute();
      switch(nodeVersion) {
        // Only -1 returns false, after a wrong node error. Version 1 and any other unlisted
        // version fall to default, are reported, and return true with nothing read.
        case -1: {
            FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
            return false;
          }
        // This branch has no IsUnknown case, so such an attribute on a version 2 node ends in the
        // ignored value warning.
        case 2: {
            for(var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext()) {
              switch(xmlKind) {
                case XmlKind.Ignore:                   continue;
                case XmlKind.Mid:                      continue;
                case XmlKind.Operation:                continue;
                case XmlKind.OperationCatalog:         continue;
                case XmlKind.OperationOrder:           continue;
                case XmlKind.OrderNumber:              continue;
                case XmlKind.OrderSequenceNumber:      continue;
                case XmlKind.OrderType:                continue;
                case XmlKind.Variant:                  continue;
                case XmlKind.Version:                  continue;
                case XmlKind.Value: {
                    if(node.AttribIteratorValue(out value) == false) {
                      FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                    }
                    continue;
                  }

                case XmlKind.RackingMax: {
                    String str;
                    if(node.AttribIteratorValue(out str) == false || Enum.TryParse(str, out rackingMaxInstruction) == false) {
                      FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                    }
                    continue;
                  }
                case XmlKind.RackingRelation: {
                    String str;
                    if(node.AttribIteratorValue(out str) == false || Enum.TryParse(str, out rackingRelationInstruction) == false) {
                      FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                    }
                    continue;
                  }
                case XmlKind.IsAutomatic: {
                    if(node.AttribIteratorValue(out isAuto) == false) {
                      FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                    }
                    continue;
                  }
                case XmlKind.IsTransparent: {
                    if(node.AttribIteratorValue(out isTransparent) == false) {
                      FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                    }
                    continue;
                  }
              }
              FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
            }
            // After all attributes are read, a version 2 automatic flag is mapped to unknown, as
            // the IsAuto setter does. Unlike that setter, the loaded value and instructions are
            // kept rather than reset.
            if(isAuto)
            {
              isUnknown = true;
              isAuto = false;
            }
          }
          break;
        // Version 3 reads the unknown flag from its own attribute and keeps the automatic flag as
        // stored.
        case 3: {
            for(var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext()) {
              switch(xmlKind) {
                case XmlKind.Ignore:                   continue;
                case XmlKind.Mid:                      continue;
                case XmlKind.Operation:                continue;
                case XmlKind.OperationCatalog:         continue;
                case XmlKind.OperationOrder:           continue;
                case XmlKind.OrderNumber:              continue;
                case XmlKind.OrderSequenceNumber:      continue;
                case XmlKind.OrderType:                continue;
                case XmlKind.Variant:                  continue;
                case XmlKind.Version:                  continue;
                case XmlKind.Value: {
                    if(node.AttribIteratorValue(out value) == false) {
                      FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                    }
                    continue;
                  }

                case XmlKind.RackingMax: {
                    String str;
                    if(node.AttribIteratorValue(out str) == false || Enum.TryParse(str, out rackingMaxInstruction) == false) {
                      FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                    }
                    continue;
                  }
                case XmlKind.RackingRelation: {
                    String str;
                    if(node.AttribIteratorValue(out str) == false || Enum.TryParse(str, out rackingRelationInstruction) == false) {
                      FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                    }
                    continue;
                  }
                case XmlKind.IsUnknown: {
                    if(node.AttribIteratorValue(out isUnknown) == false) {
                      FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                    }
                    continue;
                  }
                case XmlKind.IsAutomatic: {
                    if(node.AttribIteratorValue(out isAuto) == false) {
                      FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                    }
                    continue;
                  }
                case XmlKind.IsTransparent: {
                    if(node.AttribIteratorValue(out isTransparent) == false) {
                      FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                    }
                    continue;
                  }
              }
              FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
            }
          }
          break;
        default: {
            FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
            break;
          }
      }
      return true;
    }

    public override bool Parse(string text) {
      // Split always yields at least one part, so values[0] exists; empty text gives one empty
      // part, which fails SByte.TryParse. The form is value[,max[,relation]], so "-3,Off" sets
      // value -3 and RackingMax.Off and leaves the relation untouched. Parts parsed before a
      // failing one stay written, and no flag is changed.
      var values = text.Split(",".ToCharArray());
      if(SByte.TryParse(values[0], out value) == false) {
        return false;
      }
      if(values.Length > 1 && Enum.TryParse(values[1], out rackingMaxInstruction)==false) {
        return false;
      }
      if(values.Length > 2 && Enum.TryParse(values[2], out rackingRelationInstruction) == false) {
        return false;
      }
      return true;
    }

    internal override bool IsEqual(ControlDataBase other) {
      switch(BaseIsEqual(this, other)) {
        case CompareResult.Unequal: return false;
        case CompareResult.Equal: return true;
      }
      var otherControlDataRackingRearValue = (ControlDataRackingRearValue)other;
      // Compares the unknown flag and all three data fields; the automatic and transparent flags
      // are not compared here.
      return value == otherControlDataRackingRearValue.value
        && isUnknown == otherControlDataRackingRearValue.isUnknown
        && rackingMaxInstruction == otherControlDataRackingRearValue.rackingMaxInstruction
        && rackingRelationInstruction == otherControlDataRackingRearValue.rackingRelationInstruction
        ;
    }
  }
}
