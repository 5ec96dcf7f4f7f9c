/*
 * Holds one Key16 setting of kind RackingCorrection that can also be in an automatic or
 * transparent state, in which readers see no key. Changes go to the instance returned by
 * GetWriteable, and SetKey stores a key and leaves both states. Save writes the key as attribute
 * c0 next to the base attributes, using the format version from the storage schema. Load reads a
 * node by the version found on that node. Parse and IsEqual work on the same key.
 */
using System;
using System.Data;
using System.Reactive.Subjects;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;


namespace Phx.Components.Data.PatternData.State {
  internal class ControlDataRackingCorrection : ControlDataBase, IControlDataRackingCorrectionRw
    , IControlDataRackingCorrection {
    /// <summary>
    /// The key is kept while the instance is automatic or transparent; the getter and Save decide
    /// whether it is shown.
    /// </summary>
    private Key16 key;

    public ControlDataRackingCorrection() {}

    public ControlDataRackingCorrection(Key16 value) : base(false) { key = value; }

    public IControlDataRackingCorrectionRw GetWriteable() {
      // With undo enabled the change goes to a clone, so the current instance stays as the undo
      // state. Callers must write to the returned object, not to the one they called this on.
      return IsUndoAbility
        ? (IControlDataRackingCorrectionRw)PhxClone() : this;
    }

    public override ControlDataKind Kind {
      get {
        return ControlDataKind.RackingCorrection;
      }
    }

    public override void Reset() {
      key = Key16.Empty;
    }

    public Key16? Key {
      get {
        // Returns null instead of the stored key while either flag is set.
        return isAuto || isTransparent ? (Key16?)null : key;
      }
    }

    public void SetKey(Key16 value) {
      // Only the numeric Key parts are compared. Setting the same key on an automatic or
      // transparent instance still runs, and clearing both flags makes the entry explicit.
      if(key.Key != value.Key || isAuto || isTransparent) {
        key = value;
        isAuto = false;
        isTransparent = false;
      }
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode) {
      // A schema version of -1 returns null without touching targetNode; any version other than 1
      // throws.
      Int32 version = schema[StorageDataIdentifier.dataset125];
      if(version != -1) {
        switch(version) {
          case 1: {
              Save(version, targetNode);
              // Only an explicit entry writes its key, so an automatic or transparent one holds
              // just the base attributes.
              if(isAuto == false && isTransparent == false) {
                targetNode.SetAttributeValue("c0", (Int32)key.Key);
              }
            }
            break;
          default:
            throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
        }
        // Null tells the caller the node carries nothing beyond its version attribute, so no empty
        // node is kept.
        return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
      }
      return null;
    }

    public override bool Load(YElement node) {
      var nodeVersion = node.VersionAttribute();
      switch(nodeVersion) {
        case 1: {
            // Bookkeeping attribute kinds are skipped with continue; a kind not matched falls out
            // of the switch and is reported as an ignored value.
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
                    // On a failed read the error is reported and the earlier key stays.
                    if(node.AttribIteratorValue(out value)) {
                      key = new Key16(value);
                    }
                    else{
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
        // A version of -1 is reported as a wrong node and is the only case that returns false. An
        // unknown version is reported but still returns true with nothing read.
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
      // Writes the key directly and leaves both flags as they are.
      return Key16.TryParse(text, out key);
    }

    internal override bool IsEqual(ControlDataBase other) {
      // Equal or Unequal from BaseIsEqual decides at once; any other result leaves only the
      // numeric keys to compare.
      switch(BaseIsEqual(this, other)) {
        case CompareResult.Unequal: return false;
        case CompareResult.Equal: return true;
      }
      var otherControlDataRackingCorrection = (ControlDataRackingCorrection)other;
      return key.Key == otherControlDataRackingCorrection.key.Key;
    }

  }

}
