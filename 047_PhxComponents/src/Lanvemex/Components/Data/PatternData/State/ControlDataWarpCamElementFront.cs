/*
 * Holds one pattern-data control entry with a single instruction for the Warp-Cam modules. The
 * nullable getter returns null while the inherited isAuto or isTransparent flag is set, and the
 * setter stores the value and clears both flags. Save writes the instruction as attribute c0 for
 * storage version 1, and Load reads a version 1 node back with errors and warnings sent to
 * FileReportWriter. Parse takes the instruction alone, and GetWriteable returns a clone instead of
 * this when undo is active.
 */
using System;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Represents control data for the instruction for the Warp-Cam modules.
    /// </summary>
    internal class ControlDataWarpCamElementFront : ControlDataBase, IControlDataWarpCamElementFront, IControlDataWarpCamElementFrontRw
    {
        /// <summary>
        /// The instruction stays stored while the entry is auto or transparent; only the getter
        /// hides it behind null.
        /// </summary>
        private WarpCamElementInstruction instruction;

        public IControlDataWarpCamElementFrontRw GetWriteable()
        {
            // The PhxClone result replaces this when IsUndoAbility is set, so changes must go
            // through the returned reference.
            if (IsUndoAbility)
            {
                return (IControlDataWarpCamElementFrontRw)PhxClone();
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
            get { return ControlDataKind.WarpCamElementFront; }

        }

        /// <summary>
        /// Resets all values to initial condition.
        /// </summary>
        public override void Reset()
        {
            // The reset state is Off, as in the transfer entries.
            instruction = WarpCamElementInstruction.Off;
        }
        #endregion

        #region IHmiControlWarpCamElementFront implementation
        /// <summary>
        /// Gets the WarpCamElement instruction.
        /// </summary>
        /// <value>The WarpCamElement instruction.</value>
        public WarpCamElementInstruction? Instruction
        {
            // A null result means the entry is auto or transparent, not that no instruction is
            // stored.
            get { return (isAuto || isTransparent) ? (WarpCamElementInstruction?)null : instruction; }
        }

        public void SetInstruction(WarpCamElementInstruction value)
        {
            // The flags count as a change. For example, with isAuto true and Off stored, setting
            // Off makes the entry explicit, and the getter then returns Off.
            if (instruction != value || isAuto || isTransparent)
            {
                instruction = value;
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
            // A version of -1 leaves the entry out of the file, 1 is the only format written, and
            // any other version throws.
            int versionOfSave = schema[StorageDataIdentifier.dataset274];

            switch (versionOfSave)
            {
                case -1:
                    return null;

                case 1:
                    {
                        #region Save of current version
                        Save(versionOfSave, targetNode);
                        if (!isAuto && !isTransparent)
                        {
                            // Always written for explicit entries, so a saved node holds c0 even
                            // when it is the reset value Off.
                            targetNode.SetAttributeValue("c0", instruction);
                        }
                        #endregion
                        break;
                    }

                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + versionOfSave);
            }

            // Because explicit entries always carry c0, they always return the node. Auto or
            // transparent entries return it only if the versioned Save added more than V.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        /// <summary>
        /// Loads the specified node from an XML file.
        /// </summary>
        /// <param name="node">The XML node.</param>
        public override bool Load(YElement node)
        {
            int versionOfLoad = node.VersionAttribute();
            // A node with no valid version is reported as WrongNode and the load returns false.
            if (versionOfLoad == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            // Only version 1 is read; other versions are reported and leave the instruction
            // unchanged.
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
                                // A failed Enum.TryParse leaves the instruction at the enum's zero
                                // value, not at its earlier value.
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out instruction))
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

                        // Attributes not handled above produce a ValueIgnored warning instead of
                        // stopping the load.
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
            // Returns true even after value errors or an unsupported version.
            return true;
        }
        #endregion

        public override bool Parse(string text)
        {
            // The whole text must be one instruction name or number; on failure the field is set
            // to the enum's zero value and false is returned.
            return Enum.TryParse(text, out instruction);
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            // Only the instruction is compared when BaseIsEqual returns CheckForDetails; the cast
            // throws InvalidCastException for another class.
            CompareResult result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
            {
                return result == CompareResult.Equal;
            }

            var o = (ControlDataWarpCamElementFront)other;
            return instruction == o.instruction;
        }
    }
}
