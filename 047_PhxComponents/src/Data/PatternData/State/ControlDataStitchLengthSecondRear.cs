/*
 * A control data entry holding a single Key16 that two inherited flags can hide: while isAuto or
 * isTransparent is set, the Key property reads null, and SetKey makes the value explicit again by
 * clearing both flags. Save writes the key into a YElement under the version the schema gives for
 * dataset140. Load reads attributes c0, b0 and b1 back into the key and the two flags.
 * GetWriteable returns either this instance or a PhxClone result, depending on IsUndoAbility, and
 * IsEqual compares only the Key member after the shared base comparison.
 */
using System;

using System.Data;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State {
  internal class ControlDataStitchLengthSecondRear : ControlDataBase, IControlDataStitchLengthSecondRear, IControlDataStitchLengthSecondRearRw {
    #region members
    private Key16 key;
    #endregion members
    #region ctor
    public ControlDataStitchLengthSecondRear()
      : base() {
    }
    public ControlDataStitchLengthSecondRear(Key16 value)
      : base(false) {
      key = value;
    }
    #endregion ctor
    #region IControlDataStitchLengthSecondRearRw Members
    /// <summary>
    /// When IsUndoAbility is set, the caller gets the PhxClone result cast to the writable
    /// interface, so edits land on that object and this one keeps its state; otherwise edits change
    /// this instance directly.
    /// </summary>
    public IControlDataStitchLengthSecondRearRw GetWriteable() {
      if (IsUndoAbility) {
        return (IControlDataStitchLengthSecondRearRw)PhxClone();
      }
      return this;
    }
    #endregion IControlDataStitchLengthSecondRearRw Members
    #region ControlDataBase Members
    public override ControlDataKind Kind {
      get {
        return ControlDataKind.StitchLengthSecondRear;
      }
    }
    #endregion ControlDataBase Members
    #region IPhxCloneable Members
    public override void Reset() {
      key = Key16.Empty;
    }
    #endregion IPhxCloneable Members
    #region IControlDataStitchLengthSecondRear Members
    /// <summary>
    /// Makes the same choice as the public GetWriteable, for callers that reach this object through
    /// the IControlDataStitchLengthRear interface.
    /// </summary>
    IControlDataStitchLengthRearRw IControlDataStitchLengthRear.GetWriteable() {
      if (IsUndoAbility) {
        return (IControlDataStitchLengthRearRw)PhxClone();
      }
      return this;
    }
    /// <summary>
    /// Null means an automatic or transparent entry, not a missing key.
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
    /// Writes when the Key member differs or either flag is set, so SetKey with the current key on
    /// an automatic entry still makes it explicit; with both flags clear, a Key16 with an equal Key
    /// member is ignored.
    /// </summary>
    public void SetKey(Key16 newKey) {
      if (key.Key != newKey.Key || isAuto || isTransparent) {
        key = newKey;
        isAuto = isTransparent = false;
      }
    }
    #endregion IControlDataStitchLengthSecondRear Members
    #region IDataContract Members
    public override YElement Save(IStorageSchema schema, YElement targetNode) {
      // The schema supplies the version to write; Missing means this dataset is not stored, and
      // null is returned without touching targetNode.
      int version = schema[StorageDataIdentifier.dataset140];
      if (version != (int)DataVersionState.Missing) {
        switch (version) {
          case 1: {
              Save(version, targetNode);
              // Automatic or transparent entries get no c0 attribute, and only key.Key is stored.
              if (!isAuto && !isTransparent) {
                targetNode.SetAttributeValue(XmlKind.c0, key.Key);
              }
              break;
            }
          default:
            // Any version other than 1 throws, with the type name and version in the message.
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
              // Nothing is reset first, so a field whose attribute is absent keeps its current
              // value.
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
                    // Common bookkeeping attributes are handled elsewhere and skipped here.
                    break;
                  case XmlKind.c0: {
                      // A failed read is reported as an invalid value, and the loop moves on to
                      // the next attribute.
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
              // An unsupported version is reported and no attribute is read, but Load still
              // returns true; only a missing version attribute makes it return false.
              FileReportWriter.AddError(node.Name.LocalName, XmlKind.VersionAttribute, FileReport.ErrorType.InvalidValue);
              break;
            }
        }
      } else {
        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
        return false;
      }
      return true;
    }
    #endregion IDataContract Members
    #region IParsable Members
    public override bool Parse(string text) {
      // Writes straight into key and leaves both flags as they are, so Key can still read null
      // after a successful parse.
      return Key16.TryParse(text, out key);
    }
    #endregion IParsable Members
    #region public Members
    internal override bool IsEqual(ControlDataBase other) {
      // The base comparison settles the result unless it returns CheckForDetails; only then is the
      // Key member compared, the same test SetKey uses.
      CompareResult result = ControlDataBase.BaseIsEqual(this, other);
      if (result != CompareResult.CheckForDetails) {
        return result == CompareResult.Equal;
      }
      ControlDataStitchLengthSecondRear otherControlData = (ControlDataStitchLengthSecondRear)other;
      return key.Key == otherControlData.key.Key;
    }
    #endregion public Members
  }
}
