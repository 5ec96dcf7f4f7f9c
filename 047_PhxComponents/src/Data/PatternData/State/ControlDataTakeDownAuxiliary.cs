/*
 * A control data entry holding a single Key16 that the inherited isAuto and isTransparent flags
 * can hide: Key reads null while either flag is set, and SetKey stores a key and clears both. Save
 * writes key.Key to attribute c0 under the schema version for dataset144. Load reads c0, b0 and b1
 * back into the key and the flags. ToString prints both flags and the possibly null key, and
 * IsEqual compares only the Key members after the shared base checks.
 */
using System;

using System.Data;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State {
  internal class ControlDataTakeDownAuxiliary : ControlDataBase, IControlDataTakeDownAuxiliary, IControlDataTakeDownAuxiliaryRw {
    #region members
    /// <summary>
    /// Reset puts Key16.Empty here but leaves the flags as they are.
    /// </summary>
    private Key16 key;
    #endregion members
    #region ctor
    public ControlDataTakeDownAuxiliary()
      : base() {
    }
    public ControlDataTakeDownAuxiliary(Key16 value)
      : base(false) {
      key = value;
    }
    #endregion ctor
    #region IControlDataTakeDownAuxiliaryRw Members
    /// <summary>
    /// Depending on IsUndoAbility, the writable view is either a PhxClone result or this very
    /// instance.
    /// </summary>
    public IControlDataTakeDownAuxiliaryRw GetWriteable() {
      if (IsUndoAbility) {
        return (IControlDataTakeDownAuxiliaryRw)PhxClone();
      }
      return this;
    }
    #endregion IControlDataTakeDownAuxiliaryRw Members
    #region ControlDataBase Members
    public override ControlDataKind Kind {
      get {
        return ControlDataKind.TakeDownAuxiliary;
      }
    }
    #endregion ControlDataBase Members
    #region IPhxCloneable Members
    public override void Reset() {
      key = Key16.Empty;
    }
    #endregion IPhxCloneable Members
    #region IControlDataTakeDownAuxiliary Members
    /// <summary>
    /// This null is the only way to tell a hidden key from a present one; the stored key is not
    /// returned while a flag is set.
    /// </summary>
    public Key16? Key {
      get {
        if ((isAuto == false) && (isTransparent == false)) {
          return key;
        }
        return null;
      }
    }
    /// <summary>
    /// Only the Key member is compared, so an equal key is skipped unless a flag is set; in that
    /// case the assignment happens and both flags are cleared.
    /// </summary>
    public void SetKey(Key16 newKey) {
      if (key.Key != newKey.Key || isAuto || isTransparent) {
        key = newKey;
        isAuto = isTransparent = false;
      }
    }
    public override string ToString() {
      // The key comes from the Key property, so an automatic or transparent entry prints with an
      // empty Key part, because interpolating a null Key16? adds nothing.
      return $"ControlDataTakeDownAuxiliary: A:{IsAuto} T:{IsTransparent} Key:{Key}";
    }
    #endregion IControlDataTakeDownAuxiliary Members
    #region IDataContract Members
    public override YElement Save(IStorageSchema schema, YElement targetNode) {
      // Missing for dataset144 returns null without writing anything.
      int version = schema[StorageDataIdentifier.dataset144];
      if (version != (int)DataVersionState.Missing) {
        switch (version) {
          case 1: {
              Save(version, targetNode);
              // c0 appears only for an explicit entry and holds key.Key, while Load reads it back
              // into a whole Key16.
              if (!isAuto && !isTransparent) {
                targetNode.SetAttributeValue(XmlKind.c0, key.Key);
              }
              break;
            }
          default:
            throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
        }
        return targetNode.HasElementsOrAttributesExceptV == false ? null : targetNode;
      }
      return null;
    }
    public override bool Load(YElement node) {
      int version = node.VersionAttribute();
      if (version != (int)DataVersionState.Missing) {
        switch (version) {
          case 1: {
              // No field is cleared first, so attributes absent from the node leave the current
              // values in place.
              for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NotExists; kind = node.AttribIteratorXmlKindNext()) {
                switch (kind) {
                  case XmlKind.VersionAttribute:
                  // other version: case StorageDataIdentifier.TimestampGregorianAttribute: (no such kind here)
                  // other version: case StorageDataIdentifier.DeletedAttribute: (no such kind here)
                  // other version: case StorageDataIdentifier.GroupAttribute: (no such kind here)
                  // other version: case StorageDataIdentifier.VisibleAttribute: (no such kind here)
                  // other version: case StorageDataIdentifier.ParentReferenceAttribute: (no such kind here)
                  // other version: case StorageDataIdentifier.TimestampJulianAttribute: (no such kind here)
                  // other version: case StorageDataIdentifier.TagAttribute: (no such kind here)
                  // other version: case StorageDataIdentifier.NodetypeAttribute: (no such kind here)
                  // other version: case StorageDataIdentifier.DataNodeSize: (no such kind here)
                    // Bookkeeping attributes are skipped here.
                    break;
                  case XmlKind.c0: {
                      // On a failed read the error names the attribute kind, while b0 and b1
                      // failures below name the node instead.
                      if (node.AttribIteratorValue(out key) == false) {
                        FileReportWriter.AddError(node.Name.LocalName, (System.Enum)kind, FileReport.ErrorType.InvalidValue);
                      }
                      break;
                    }
                  case XmlKind.b0: {
                      if (node.AttribIteratorValue(out isAuto) == false) {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                      }
                      break;
                    }
                  case XmlKind.b1: {
                      if (node.AttribIteratorValue(out isTransparent) == false) {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                      }
                      break;
                    }
                  default: {
                      FileReportWriter.AddWarning(node.Name.LocalName, (System.Enum)kind, FileReport.WarningType.ValueIgnored);
                      break;
                    }
                }
              }
              break;
            }
          default: {
              // The version is reported as invalid, yet Load returns true with no attribute read.
              FileReportWriter.AddError(node.Name.LocalName, XmlKind.VersionAttribute, FileReport.ErrorType.InvalidValue);
              break;
            }
        }
      } else {
        // This is the only false result: the node lacks a version attribute.
        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
        return false;
      }
      return true;
    }
    #endregion IDataContract Members
    #region IParsable Members
    public override bool Parse(string text) {
      // Fills key directly and leaves the flags alone, so Key may still read null after a
      // successful parse.
      return Key16.TryParse(text, out key);
    }
    #endregion IParsable Members
    #region public Members
    internal override bool IsEqual(ControlDataBase other) {
      // The Key members are compared only when the base comparison returns CheckForDetails.
      CompareResult result = ControlDataBase.BaseIsEqual(this, other);
      if (result != CompareResult.CheckForDetails) {
        return result == CompareResult.Equal;
      }
      ControlDataTakeDownAuxiliary otherControlData = (ControlDataTakeDownAuxiliary)other;
      return key.Key == otherControlData.key.Key;
    }
    #endregion public Members
  }
}
