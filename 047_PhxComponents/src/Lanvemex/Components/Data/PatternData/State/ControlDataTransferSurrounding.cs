/*
 * Holds one pattern-data control entry for the transfer surrounding of a sorting machine: an
 * instruction plus a byte value. The nullable getters return null while the inherited isAuto or
 * isTransparent flag is set, and each setter stores its value and clears both flags. Save always
 * writes both fields, as c0 and c1, for storage version 2, while Load accepts nodes of version 1
 * or 2. Parse reads the byte first and then the instruction from comma-separated text.
 * GetWriteable returns a clone instead of this when undo is active.
 */
using System;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Represents control data for the transfer control surrounding of a sorting machine.
    /// </summary>
    internal class ControlDataTransferSurrounding : ControlDataBase, IControlDataTransferSurrounding, IControlDataTransferSurroundingRw
    {
        private TransferSurrounding transferSurroundingInstruction;
        /// <summary>
        /// The byte field shares its name with the locals and parameters named value used in this
        /// class, so which one a line means depends on scope.
        /// </summary>
        private byte value;

        /// <summary>
        /// The parameterless constructor sets Off explicitly, and value stays 0.
        /// </summary>
        public ControlDataTransferSurrounding()
        {
            // Unlike the byte constructor, this one calls the base constructor without arguments.
            transferSurroundingInstruction = TransferSurrounding.Off;
        }

        /// <summary>
        /// Initializes a new instance of the ControlDataTransferSurrounding class.
        /// </summary>
        /// <param name="value">The TransferSurrounding value.</param>
        public ControlDataTransferSurrounding(byte value) :
            base(false)
        {
            transferSurroundingInstruction = TransferSurrounding.Off;
            // Only the byte is taken from the caller; the instruction starts as Off.
            this.value = value;
        }

        public IControlDataTransferSurroundingRw GetWriteable()
        {
            if (IsUndoAbility)
            {
                // With IsUndoAbility set, callers get the PhxClone result and must apply their
                // changes through it.
                return (IControlDataTransferSurroundingRw)PhxClone();
            }

            // else
            return this;
        }

        #region IHmiControlBase implementation
        /// <summary>
        /// Gets the kind.
        /// </summary>
        /// <value>The kind.</value>
        public override ControlDataKind Kind
        {
            get { return ControlDataKind.TransferSurrounding; }
        }

        /// <summary>
        /// Resets all values to initial condition.
        /// </summary>
        public override void Reset()
        {
            transferSurroundingInstruction = TransferSurrounding.Off;
            // The flags are untouched, so an auto entry stays auto after a reset.
            value = 0;
        }
        #endregion

        #region IHmiControlTransferSurroundingSorting implementation
        /// <summary>
        /// Gets the TransferSurrounding instruction.
        /// </summary>
        /// <value>The TransferSurrounding instruction.</value>
        public TransferSurrounding? TransferSurroundingInstruction
        {
            get { return (isAuto || isTransparent) ? (TransferSurrounding?)null : transferSurroundingInstruction; }
        }

        public void SetTransferSurroundingInstruction(TransferSurrounding newValue)
        {
            // A pending auto or transparent flag counts as a change. With isAuto true and Off
            // stored, setting Off clears the flag, and the getter then returns Off.
            if (transferSurroundingInstruction != newValue || isAuto || isTransparent)
            {
                transferSurroundingInstruction = newValue;
                isAuto = false;
                isTransparent = false;
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public byte? Value
        {
            // Example: a stored 5 with both flags false reads as 5; with isAuto true it reads as
            // null while 5 stays stored.
            get { return (isAuto || isTransparent) ? (byte?)null : value; }
        }

        public void SetValue(byte newValue)
        {
            // The same rule as the instruction setter: an equal value still clears the flags if
            // either is set.
            if (value != newValue || isAuto || isTransparent)
            {
                value = newValue;
                isAuto = false;
                isTransparent = false;
            }
        }
        #endregion

        #region IDataContract implementation
        /// <summary>
        /// Saves to an XML file.
        /// </summary>
        /// <returns>The XElement node to save; a null value if the node is not to be saved</returns>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // A schema version of -1 skips the entry, 2 is the only format written, and any other
            // version throws VersionNotFoundException.
            int versionOfSave = schema[StorageDataIdentifier.dataset151];

            switch (versionOfSave)
            {
                case -1:
                    return null;

                case 2:
                    {
                        #region Save of current version
                        Save(versionOfSave, targetNode);
                        if (!isAuto && !isTransparent)
                        {
                            // Both attributes are always written for explicit entries, including
                            // Off and a value of 0.
                            targetNode.SetAttributeValue("c0", transferSurroundingInstruction);
                            targetNode.SetAttributeValue("c1", (int)value);
                        }
                        #endregion
                        break;
                    }

                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + versionOfSave);
            }

            // An explicit entry always has c0 and c1, so it is always kept. An auto or transparent
            // entry is kept only if the versioned Save added attributes besides V.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        /// <summary>
        /// Loads the specified node from an XML file.
        /// </summary>
        /// <param name="node">The XML node.</param>
        public override bool Load(YElement node)
        {
            int versionOfLoad = node.VersionAttribute();
            if (versionOfLoad == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            // Both older version 1 and current version 2 nodes are read the same way. Saving
            // always uses version 2.
            if (versionOfLoad is 1 or 2)
            {
                for (XmlKind qualifier = node.AttribIteratorXmlKindFirst(); qualifier != XmlKind.NotDefined; qualifier = node.AttribIteratorXmlKindNext())
                {
                    switch (qualifier)
                    {
                        case XmlKind.QualifierV:
                        case XmlKind.QualifierId:
                        case XmlKind.IsInherited:
                        case XmlKind.IsLocked:
                        case XmlKind.IsHidden:
                        case XmlKind.IsDefault:
                        case XmlKind.IsModified:
                        case XmlKind.IsSelected:
                        case XmlKind.IsChecked:
                        case XmlKind.IsEnabled:
                            break;

                        case XmlKind.Qualifier0:
                            {
                                string value;
                                // This string value is a local of this block only. A failed parse
                                // sets the instruction to the enum's zero value.
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out transferSurroundingInstruction))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, qualifier, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            }

                        case XmlKind.Qualifier1:
                            {
                                // Outside the Qualifier0 block, value refers to the byte field, so
                                // c1 is read straight into it; text outside 0 to 255 is reported
                                // as invalid.
                                if (!node.AttribIteratorValue(out value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, qualifier, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            }

                        case XmlKind.IsAuto:
                            {
                                if (!node.AttribIteratorValue(out isAuto))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            }

                        case XmlKind.IsTransparent:
                            {
                                if (!node.AttribIteratorValue(out isTransparent))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            }

                        default:
                            // Attributes not handled above are reported with a ValueIgnored
                            // warning and skipped.
                            FileReportWriter.AddWarning(node.Name.LocalName, qualifier, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
            }
            else
            {
                // Not supported version.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
            }
            // Returns true after value errors or an unsupported version; only a missing version
            // fails the load.
            return true;
        }
        #endregion

        public override bool Parse(string text)
        {
            // Expected form: byte value, then an optional instruction. Example: "5,Off" sets the
            // value to 5 and the instruction to Off. "300" fails with the value set to 0, and
            // fields after the second are ignored.
            string[] textArray = text.Split(",".ToCharArray());
            if (!byte.TryParse(textArray[0], out value))
            {
                return false;
            }
            if (textArray.Length > 1 &&
                !Enum.TryParse(textArray[1], out transferSurroundingInstruction))
            {
                return false;
            }
            return true;
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            // Both fields are compared only when BaseIsEqual leaves the decision open; the cast
            // throws for another class.
            CompareResult result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
            {
                return result == CompareResult.Equal;
            }

            ControlDataTransferSurrounding o = (ControlDataTransferSurrounding)other;
            return transferSurroundingInstruction == o.transferSurroundingInstruction && value == o.value;
        }
    }
}
