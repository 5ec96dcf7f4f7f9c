/*
 * A control data entry holding a single UInt16 number that the inherited isAuto and isTransparent
 * flags can hide: Number reads null while either flag is set, and SetNumber stores a value and
 * clears both. Save writes the number to attribute c0 under the schema version for dataset142.
 * Load reads c0, b0 and b1 back into the number and the flags. Reset sets the number to 0, and
 * IsEqual compares the numbers after the shared base checks.
 */
using System;

using System.Data;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State {
  internal class ControlDataStrokeNumber : ControlDataBase, IControlDataStrokeNumber, IControlDataStrokeNumberRw {
    #region members
    /// <summary>
    /// Any value from 0 to 65535 is accepted; 0 is also the Reset value, so a reset entry with both
    /// flags clear reads 0.
    /// </summary>
    private UInt16 number;
    #endregion members
    #region ctor
    public ControlDataStrokeNumber()
      : base() {
    }
    public ControlDataStrokeNumber(UInt16 number)
      : base(false) {
      this.number = number;
    }
    #endregion ctor
    #region IControlDataStrokeNumberRw Members
    /// <summary>
    /// IsUndoAbility decides whether edits through the returned view go to a PhxClone result or
    /// straight to this instance.
    /// </summary>
    public IControlDataStrokeNumberRw GetWriteable() {
      if (IsUndoAbility) {
        return (IControlDataStrokeNumberRw)PhxClone();
      }
      return this;
    }
    #endregion IControlDataStrokeNumberRw Members
    #region ControlDataBase Members
    public override ControlDataKind Kind {
      get {
        return ControlDataKind.StrokeNumber;
      }
    }
    #endregion ControlDataBase Members
    #region IPhxCloneable Members
    public override void Reset() {
      number = 0;
    }
    #endregion IPhxCloneable Members
    #region IControlDataStrokeNumber Members
    /// <summary>
    /// Null means automatic or transparent, so a caller must not read null as 0.
    /// </summary>
    public UInt16? Number {
      get {
        if ((isAuto == false) && (isTransparent == false)) {
          return number;
        }
        return null;
      }
    }
    public void SetNumber(UInt16 value) {
      // For example, SetNumber(5) on an automatic entry that already stores 5 still runs, clearing
      // isAuto, so Number then reads 5.
      if (number != value || isAuto || isTransparent) {
        number = value;
        isAuto = isTransparent = false;
      }
    }
    #endregion IControlDataStrokeNumber Members
    #region IDataContract Members
    public override YElement Save(IStorageSchema schema, YElement targetNode) {
      // Missing means dataset142 is not part of this schema, so nothing is written and null comes
      // back.
      int version = schema[StorageDataIdentifier.dataset142];
      if (version != (int)DataVersionState.Missing) {
        switch (version) {
          case 1: {
              Save(version, targetNode);
              if (!isAuto && !isTransparent) {
                targetNode.SetAttributeValue(XmlKind.c0, number);
              }
              break;
            }
          default:
            // Only version 1 is handled; any other version throws a VersionNotFoundException
            // naming this type and the version.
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
              // Attributes are applied in the order the node yields them, and absent ones leave
              // their fields unchanged.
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
                    // Bookkeeping attributes are read elsewhere.
                    break;
                  case XmlKind.c0: {
                      // A value that fails to read is reported as invalid, and the loop continues.
                      if (node.AttribIteratorValue(out number) == false) {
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
              // The version is reported as invalid and nothing is read, yet the method falls
              // through to return true.
              FileReportWriter.AddError(node.Name.LocalName, XmlKind.VersionAttribute, FileReport.ErrorType.InvalidValue);
              break;
            }
        }
      } else {
        // Without a version attribute, the node is reported as the wrong node and Load returns
        // false, its only false result.
        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
        return false;
      }
      return true;
    }
    #endregion IDataContract Members
    #region IParsable Members
    public override bool Parse(string text) {
      // UInt16.TryParse rejects out-of-range text such as "70000" or "-1" and then leaves number
      // at 0; on success the flags are not touched, so Number may still read null.
      return UInt16.TryParse(text, out number);
    }
    #endregion IParsable Members
    #region public Members
    internal override bool IsEqual(ControlDataBase other) {
      // When the base comparison returns CheckForDetails, equality comes down to the two stored
      // numbers.
      CompareResult result = ControlDataBase.BaseIsEqual(this, other);
      if (result != CompareResult.CheckForDetails) {
        return result == CompareResult.Equal;
      }
      ControlDataStrokeNumber otherControlData = (ControlDataStrokeNumber)other;
      return number == otherControlData.number;
    }
    #endregion public Members
  }
}
