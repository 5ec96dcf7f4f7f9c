/*
 * Holds one pattern-data control entry with a single instruction for how an in-between flat board
 * is transferred into a pile. The getter returns null while the inherited isAuto or isTransparent
 * flag is set, and the setter stores the value and clears both flags. Save writes the instruction
 * as attribute c0 for storage version 1, and Load reads a version 1 node back, sending bad or
 * unknown attributes to FileReportWriter. Parse takes the instruction name alone, and GetWriteable
 * returns a clone instead of this when undo is active.
 */
using System;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Represents control data for instruction for the kind of transfer for an in-between flat board when being placed into a pile.
    /// </summary>
    internal class ControlDataTransferSeparateKw : ControlDataBase, IControlDataTransferSeparateKw, IControlDataTransferSeparateKwRw
    {
        /// <summary>
        /// The stored instruction stays kept while the entry is auto or transparent; only the
        /// getter hides it.
        /// </summary>
        private IControlDataEnums.TransferSeparateKw transferSeparateKwInstruction;

        /// <summary>
        /// Under IsUndoAbility the PhxClone result is returned, so changes must be made on the
        /// returned reference, not on this object.
        /// </summary>
        public IControlDataTransferSeparateKwRw GetWriteable()
        {
            if (IsUndoAbility)
            {
                return (IControlDataTransferSeparateKwRw)PhxClone();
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
            get { return ControlDataKind.TransferSeparateKw; }

        }

        /// <summary>
        /// Resets all values to initial condition.
        /// </summary>
        public override void Reset()
        {
            // Only the instruction is reset; the auto and transparent flags stay as they are.
            transferSeparateKwInstruction = IControlDataEnums.TransferSeparateKw.Off;
        }
        #endregion

        #region IHmiControlTransferSeparateKw implementation
        /// <summary>
        /// Gets the TransferSeparateKw instruction.
        /// </summary>
        /// <value>The TransferSeparateKw instruction.</value>
        public IControlDataEnums.TransferSeparateKw? TransferSeparateKwInstruction
        {
            // Null signals an auto or transparent entry, not a missing value.
            get { return (isAuto || isTransparent) ? (IControlDataEnums.TransferSeparateKw?)null : transferSeparateKwInstruction; }
        }

        public void SetTransferSeparateKwInstruction(IControlDataEnums.TransferSeparateKw value)
        {
            // Clearing a flag counts as a change. With isTransparent true and Off stored, setting
            // Off still makes the entry explicit, and the getter returns Off.
            if (transferSeparateKwInstruction != value || isAuto || isTransparent)
            {
                transferSeparateKwInstruction = value;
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
            // A schema version of -1 skips the entry, 1 is the only format written, and anything
            // else throws.
            int versionOfSave = schema[StorageDataIdentifier.dataset150];

            switch (versionOfSave)
            {
                case -1:
                    return null;

                case 1:
                    {
                        #region Save of current version
                        // The versioned overload runs first; an auto or transparent entry gets
                        // nothing beyond what it writes.
                        Save(versionOfSave, targetNode);
                        if (!isAuto && !isTransparent)
                        {
                            // Unlike the multi-system entry, the instruction is written even when
                            // Off, so any explicit entry saves c0.
                            targetNode.SetAttributeValue("c0", transferSeparateKwInstruction);
                        }
                        #endregion
                        break;
                    }

                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + versionOfSave);
            }

            // The node is kept only if it holds more than V; an explicit entry always has c0, so
            // it is always kept.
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
                // A node without a usable version is a WrongNode error and makes the load return
                // false.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            if (versionOfLoad == 1)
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
                                // On a failed Enum.TryParse the field becomes the enum's zero
                                // value, not the value it held before.
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out transferSeparateKwInstruction))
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

                        // Unknown attributes raise a ValueIgnored warning and the loop goes on
                        // with the next one.
                        default:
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
            // Value errors and an unsupported version are only reported; the load still returns
            // true.
            return true;
        }
        #endregion

        public override bool Parse(string text)
        {
            // The whole text must be one instruction name or number. On failure the field is set
            // to the enum's zero value and false is returned.
            return Enum.TryParse(text, out transferSeparateKwInstruction);
        }

        /// <summary>
        /// Only the single instruction is compared once BaseIsEqual asks for details; the cast
        /// throws InvalidCastException for another class.
        /// </summary>
        internal override bool IsEqual(ControlDataBase other)
        {
            CompareResult result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
            {
                return result == CompareResult.Equal;
            }

            ControlDataTransferSeparateKw o = (ControlDataTransferSeparateKw)other;
            return transferSeparateKwInstruction == o.transferSeparateKwInstruction;
        }
    }
}
