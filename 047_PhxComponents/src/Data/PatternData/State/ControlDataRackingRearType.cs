/*
 * Holds a RackingTypeKind setting of kind RackingRearType that readers cannot see while the
 * automatic or transparent flag is set. Changes go through the instance from GetWriteable, where
 * SetRackingType stores a type and clears both flags. Save writes the type as attribute c0 under
 * the schema version for this data set. Load parses it back from the attribute text. Parse and
 * IsEqual work on the same single field.
 */
using System;
using System.Data;
using System.Reactive.Subjects;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State {
  internal class ControlDataRackingRearType : ControlDataBase, IControlDataRackingRearTypeRw
    , IControlDataRackingRearType {

    /// <summary>
    /// A new instance holds the enum's default value until this is set, loaded or parsed.
    /// </summary>
    private RackingTypeKind rackingType;

    public IControlDataRackingRearTypeRw GetWriteable() {
      // With undo enabled a clone is returned for editing and the current instance stays
      // unchanged. Callers must keep using the returned object.
      return IsUndoAbility
        ? (IControlDataRackingRearTypeRw)PhxClone() : this;
    }

    public override ControlDataKind Kind {
      get {
        return ControlDataKind.RackingRearType;
      }
    }

    public override void Reset() {
      // NotForRacking is the reset state.
      // rackingType = RackingTypeKind.NotForRacking; (other version: RackingTypeKind holds no "nothing" value)
    }

    public RackingTypeKind? RackingType {
      // The stored type stays in the field but reads as null while either flag is set.
      get { return isAuto || isTransparent ? (RackingTypeKind?)null : rackingType; }
    }
    
    public void SetRackingType(RackingTypeKind value) {
      // Runs when the type differs or a flag is set, so setting the current type on an automatic
      // entry makes it explicit.
      if(rackingType != value || isAuto || isTransparent) {
        rackingType = value;
        isAuto = false;
        isTransparent = false;
      }
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode) {
      // A schema version of -1 skips this data set and returns null; only version 1 is written,
      // and any other version throws.
      Int32 version = schema[StorageDataIdentifier.dataset126];
      if(version != -1) {
        switch(version) {
          case 1: {
              Save(version, targetNode);
              // Automatic and transparent entries write no c0, only the base attributes.
              if(isAuto == false && isTransparent == false) {
                targetNode.SetAttributeValue("c0", rackingType);
              }
            }
            break;
          default:
            throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
        }
        // Returns null when the node ended up with nothing but its version attribute.
        return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
      }
      return null;
    }

    public override bool Load(YElement node) {
      var nodeVersion = node.VersionAttribute();
      switch(nodeVersion) {
        case 1: {
            // Bookkeeping kinds are skipped; anything the switch does not match is reported as an
            // ignored value.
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
                    String str;
                    // If the attribute cannot be read, the error is reported and the field stays.
                    // If Enum.TryParse fails, the error is reported and the field is left at the
                    // enum default.
                    if(node.AttribIteratorValue(out str)==false || Enum.TryParse(str, out rackingType) == false) {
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
        // Only a -1 version returns false, after a wrong node error. Other unknown versions are
        // reported and return true.
        case -1: {
            FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
            return false;
          }
        default: {
            FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
            break;
          }
      }
      return true;
    }

    public override bool Parse(string text) {
      // Enum.TryParse here is case sensitive and also accepts numeric text, even a number that
      // names no member. On failure the field becomes the enum default, and the flags are never
      // touched.
      return Enum.TryParse(text, out rackingType);
    }

    internal override bool IsEqual(ControlDataBase other) {
      // BaseIsEqual settles Equal or Unequal itself; otherwise the racking types decide.
      switch(BaseIsEqual(this, other)) {
        case CompareResult.Unequal: return false;
        case CompareResult.Equal: return true;
      }
      var otherControlDataRackingRearType = (ControlDataRackingRearType)other;
      return rackingType == otherControlDataRackingRearType.rackingType;
    }
  }
}
