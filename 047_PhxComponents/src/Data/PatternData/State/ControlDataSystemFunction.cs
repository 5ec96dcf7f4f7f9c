/*
 * A control data entry holding one SystemFunctionKind value behind the inherited isAuto and
 * isTransparent flags: SystemFunction reads null while either flag is set, and SetSystemFunction
 * stores a value and clears both. Save writes the value's name to attribute c0 under the schema
 * version for dataset272 and accepts only version 2. Load accepts versions 1 and 2 and reads both
 * the same way, parsing c0 with Enum.TryParse and reading b0 and b1 into the flags. IsEqual
 * compares the stored kinds after the shared base checks.
 */
using System;

using System.Data;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State {
  internal class ControlDataSystemFunction : ControlDataBase, IControlDataSystemFunction, IControlDataSystemFunctionRw {
    #region members
    private SystemFunctionKind systemFunction;
    #endregion members
    #region ctor
    public ControlDataSystemFunction()
      : base() {
    }
    public ControlDataSystemFunction(SystemFunctionKind systemFunction)
      : base(false) {
      this.systemFunction = systemFunction;
    }
    #endregion ctor
    #region IControlDataSystemFunctionRw Members
    /// <summary>
    /// With IsUndoAbility set, the caller edits the PhxClone result instead of this instance.
    /// </summary>
    public IControlDataSystemFunctionRw GetWriteable() {
      if (IsUndoAbility) {
        return (IControlDataSystemFunctionRw)PhxClone();
      }
      return this;
    }
    #endregion
    #region ControlDataBase Members
    public override ControlDataKind Kind {
      get {
        return ControlDataKind.SystemFunction;
      }
    }
    #endregion ControlDataBase Members
    #region IPhxCloneable Members
    public override void Reset() {
      // Nothing is the reset value.
      // systemFunction = SystemFunctionKind.Nothing; (other version: SystemFunctionKind holds no "nothing" value)
    }
    #endregion IPhxCloneable Members
    #region IControlDataSystemFunction Members
    /// <summary>
    /// The stored kind is exposed only for an explicit entry; the automatic and transparent cases
    /// both yield null.
    /// </summary>
    public SystemFunctionKind? SystemFunction {
      get {
        if ((isAuto == false) && (isTransparent == false)) {
          return systemFunction;
        }
        return null;
      }
    }
    public void SetSystemFunction(SystemFunctionKind value) {
      // Either flag forces the write even when the value is unchanged, and both flags end up
      // clear, so the entry is explicit afterwards.
      if (systemFunction != value || isAuto || isTransparent) {
        systemFunction = value;
        isAuto = isTransparent = false;
      }
    }
    #endregion IControlDataSystemFunction Members
    #region IDataContract Members
    public override YElement Save(IStorageSchema schema, YElement targetNode) {
      int version = schema[StorageDataIdentifier.dataset272];
      if (version != (int)DataVersionState.Missing) {
        switch (version) {
          // Only version 2 is written; a schema asking for version 1 throws below, although Load
          // still reads version 1.
          case 2: {
              Save(version, targetNode);
              if (!isAuto && !isTransparent) {
                // ToString gives the member name, or the number for a value with no named member,
                // and Load turns either form back through Enum.TryParse.
                targetNode.SetAttributeValue(XmlKind.c0, systemFunction.ToString());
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
          // Versions 1 and 2 share one attribute layout for reading.
          case 1:
          case 2: {
              // The loop overwrites only fields whose attributes appear; the rest keep their
              // current values.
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
                    // Shared bookkeeping attributes are skipped.
                    break;
                  case XmlKind.c0: {
                      string value;
                      // The || stops at a failed read, leaving systemFunction as it was; a string
                      // that is read but does not parse sets systemFunction to the enum's zero
                      // value. Both cases add an InvalidValue error, and reading goes on.
                      if ((node.AttribIteratorValue(out value) == false) ||
                         (Enum.TryParse(value, out systemFunction) == false)) {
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
              // An unsupported version is reported, no attribute is read, and the method still
              // ends with true.
              FileReportWriter.AddError(node.Name.LocalName, XmlKind.VersionAttribute, FileReport.ErrorType.InvalidValue);
              break;
            }
        }
      } else {
        // Only a node with no version attribute makes Load return false.
        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
        return false;
      }
      return true;
    }
    #endregion IDataContract Members
    #region IParsable Members
    public override bool Parse(string text) {
      // Leaves the flags alone, so a parsed kind stays hidden while either flag is set; on
      // failure, systemFunction is set to the enum's zero value.
      return Enum.TryParse(text, out systemFunction);
    }
    #endregion IParsable Members
    #region public Members
    internal override bool IsEqual(ControlDataBase other) {
      // The stored kinds are compared only when the base comparison returns CheckForDetails.
      CompareResult result = ControlDataBase.BaseIsEqual(this, other);
      if (result != CompareResult.CheckForDetails) {
        return result == CompareResult.Equal;
      }
      ControlDataSystemFunction otherControlData = (ControlDataSystemFunction)other;
      return systemFunction == otherControlData.systemFunction;
    }
    #endregion public Members
  }
}
