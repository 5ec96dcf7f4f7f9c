/*
 * A control data entry holding one IControlDataEnums.Stroke value behind the inherited isAuto and
 * isTransparent flags: StrokeInstruction reads null while either flag is set, and
 * SetStrokeInstruction stores a value and clears both. Save writes the value to attribute c0 under
 * the schema version for dataset141. Load parses c0 back from its text with Enum.TryParse and
 * reads b0 and b1 into the flags. GetWriteable chooses between this instance and a PhxClone result
 * according to IsUndoAbility.
 */
using System;

using System.Data;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State {
  internal class ControlDataStroke : ControlDataBase, IControlDataStroke, IControlDataStrokeRw {
    #region members
    private IControlDataEnums.Stroke strokeInstruction;
    #endregion members
    #region ctor
    public ControlDataStroke()
      : base() {
    }
    public ControlDataStroke(IControlDataEnums.Stroke strokeInstruction)
      : base(false) {
      this.strokeInstruction = strokeInstruction;
    }
    #endregion ctor
    #region IControlDataStrokeRw Members
    /// <summary>
    /// When IsUndoAbility is true, the writable view is the PhxClone result, so changes made
    /// through it leave this instance as it is.
    /// </summary>
    public IControlDataStrokeRw GetWriteable() {
      if (IsUndoAbility) {
        return (IControlDataStrokeRw)PhxClone();
      }
      return this;
    }
    #endregion IControlDataStrokeRw Members
    #region ControlDataBase Members
    public override ControlDataKind Kind {
      get {
        return ControlDataKind.Stroke;
      }
    }
    #endregion ControlDataBase Members
    #region IPhxCloneable Members
    public override void Reset() {
      // Nothing is the default instruction after a reset.
      // strokeInstruction = IControlDataEnums.Stroke.Nothing; (other version: Stroke holds no "nothing" value)
    }
    #endregion IPhxCloneable Members
    #region IControlDataStroke Members
    /// <summary>
    /// Null covers both the automatic and the transparent case, and this property does not tell
    /// them apart.
    /// </summary>
    public IControlDataEnums.Stroke? StrokeInstruction {
      get {
        if ((isAuto == false) && (isTransparent == false)) {
          return strokeInstruction;
        }
        return null;
      }
    }
    public void SetStrokeInstruction(IControlDataEnums.Stroke value) {
      // Passing the current value to an automatic or transparent entry still takes effect, because
      // the flags alone trigger the write and are then cleared.
      if (strokeInstruction != value || isAuto || isTransparent) {
        strokeInstruction = value;
        isAuto = isTransparent = false;
      }
    }
    #endregion IControlDataStroke Members
    #region IDataContract Members
    public override YElement Save(IStorageSchema schema, YElement targetNode) {
      // A Missing version for dataset141 means the entry is not stored, and null is returned with
      // targetNode untouched.
      int version = schema[StorageDataIdentifier.dataset141];
      if (version != (int)DataVersionState.Missing) {
        switch (version) {
          case 1: {
              Save(version, targetNode);
              // The instruction is written only for explicit entries; Load reads c0 as a string
              // and parses it with Enum.TryParse.
              if (!isAuto && !isTransparent) {
                targetNode.SetAttributeValue(XmlKind.c0, strokeInstruction);
              }
              break;
            }
          default:
            // Only version 1 can be written; any other schema version throws.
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
              // Fields not named by an attribute keep their previous values, since nothing is
              // cleared before the loop.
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
                    // Shared bookkeeping attributes are ignored here.
                    break;
                  case XmlKind.c0: {
                      string value;
                      // If the string cannot be read, the || short-circuits and strokeInstruction
                      // keeps its value; if it is read but Enum.TryParse fails, strokeInstruction
                      // becomes the enum's zero value. Either way the error is reported and
                      // loading continues.
                      if ((node.AttribIteratorValue(out value) == false) || (Enum.TryParse(value, out strokeInstruction) == false)) {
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
              // An unknown version is reported, but Load still returns true with nothing read;
              // only a missing version attribute returns false.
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
      // Enum.TryParse accepts defined names and also numeric strings, including numbers with no
      // named member, and sets the enum's zero value on failure; the flags are left untouched.
      return Enum.TryParse(text, out strokeInstruction);
    }
    #endregion IParsable Members
    #region public Members
    internal override bool IsEqual(ControlDataBase other) {
      // The base comparison decides first; strokeInstruction is compared only when it returns
      // CheckForDetails.
      CompareResult result = ControlDataBase.BaseIsEqual(this, other);
      if (result != CompareResult.CheckForDetails) {
        return result == CompareResult.Equal;
      }
      ControlDataStroke otherControlData = (ControlDataStroke)other;
      return strokeInstruction == otherControlData.strokeInstruction;
    }
    #endregion public Members
  }
}
