/*
 * Holds one Key16 setting of kind ReclaimingFront that readers cannot see while the automatic or
 * transparent flag is set. Edits go to the instance from GetWriteable, where SetKey stores a key
 * and makes the entry explicit. Save writes the key as attribute c0 after the base attributes,
 * under the schema version for this data set. Load reads it back by the version found on the node.
 * Parse and IsEqual act on the same key.
 */
using System;
using System.Data;
using System.Reactive.Subjects;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State {
  internal class ControlDataReclaimingFront : ControlDataBase, IControlDataReclaimingFrontRw
    , IControlDataReclaimingFront {
    /// <summary>
    /// The key stays stored while a flag hides it, and becomes visible again once both flags are
    /// cleared.
    /// </summary>
    private Key16 key;

    public ControlDataReclaimingFront() {}

    public ControlDataReclaimingFront(Key16 value) : base(false) { key = value; }

    public IControlDataReclaimingFrontRw GetWriteable() {
      // With undo enabled a clone receives the change and this instance is kept as it was. Later
      // writes must therefore go to the returned object.
      return IsUndoAbility
        ? (IControlDataReclaimingFrontRw)PhxClone() : this;
    }

    public override ControlDataKind Kind {
      get {
        return ControlDataKind.ReclaimingFront;
      }
    }

    public override void Reset() {
      key = Key16.Empty;
    }

    public Key16? Key {
      get {
        // Null while either flag is set, otherwise the stored key.
        return isAuto || isTransparent ? (Key16?)null : key;
      }
    }

    public void SetKey(Key16 newKey) {
      // Keys are compared by their numeric Key only. A matching key on an automatic or transparent
      // instance still runs, clearing both flags.
      if(key.Key != newKey.Key || isAuto || isTransparent) {
        key = newKey;
        isAuto = false;
        isTransparent = false;
      }
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode) {
      // -1 from the schema means nothing is written and null is returned; versions other than 1
      // throw.
      Int32 version = schema[StorageDataIdentifier.dataset128];
      if(version != -1) {
        switch(version) {
          case 1: {
              Save(version, targetNode);
              // Only explicit entries get a c0 attribute; flagged entries carry just the base
              // attributes.
              if(isAuto == false && isTransparent == false) {
                targetNode.SetAttributeValue("c0", (Int32)key.Key);
              }
            }
            break;
          default:
            throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
        }
        // An empty node apart from its version attribute is dropped by returning null.
        return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
      }
      return null;
    }

    public override bool Load(YElement node) {
      var nodeVersion = node.VersionAttribute();
      switch(nodeVersion) {
        case 1: {
            // Attribute kinds listed with continue are skipped quietly; any other kind reaches the
            // ignored value warning below the switch.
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
                    UInt16 value;
                    // A failed read reports an error and keeps the earlier key.
                    if(node.AttribIteratorValue(out value)) {
                      key = new Key16(value);
                    }
                    else {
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
        // Only this case returns false, after reporting a wrong node. Unknown versions are
        // reported and still return true.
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
      // Writes the parsed key into the field directly; the flags are not changed.
      return Key16.TryParse(text, out key);
    }

    internal override bool IsEqual(ControlDataBase other) {
      // BaseIsEqual answers Equal or Unequal directly; otherwise the numeric keys decide.
      switch(BaseIsEqual(this, other)) {
        case CompareResult.Unequal: return false;
        case CompareResult.Equal: return true;
      }
      var otherControlDataReclaimingFront = (ControlDataReclaimingFront)other;
      return key.Key == otherControlDataReclaimingFront.key.Key;
    }

  }

}
