/*
 * Holds one pattern-data control entry for the transfer multi-system: an instruction, a transfer
 * direction, two free text order values and two byte distances. Each value is read through a
 * nullable getter that yields null while the inherited isAuto or isTransparent flag is set. It is
 * written through a Set method that clears both flags, so setting any value makes the entry
 * explicit. Save writes only the non-default values as attributes c0 to c5 for storage version 2,
 * and Load reads a version 2 node back attribute by attribute, reporting bad values to
 * FileReportWriter. Parse fills the fields from comma-separated text, and GetWriteable hands
 * callers the object to set values on.
 */
using System;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Represents control data for transfer multi system.
    /// </summary>
    internal class ControlDataTransferMultiSystem : ControlDataBase, IControlDataTransferMultiSystem, IControlDataTransferMultiSystemRw
    {
        /// <summary>
        /// The fields keep their values while the entry is auto or transparent; the getters only
        /// hide them, and within this class they change only through Reset, the setters, Load and
        /// Parse.
        /// </summary>
        private IControlDataEnums.TransferMultiSystem transferMultiSystemInstruction;
        private IControlDataEnums.TransferDirectionInstruction transferDirectionInstruction;
        /// <summary>
        /// The free values start as empty strings, so a null from their getters means auto or
        /// transparent, never an unset value.
        /// </summary>
        private string freeDefinedOrderValueLeft = String.Empty;
        private string freeDefinedOrderValueRight = String.Empty;
        private byte maxDistance = 0;
        private byte distanceFromRacking = 0;

        public ControlDataTransferMultiSystem()
        { }

        /// <summary>
        /// Reset is not called here, so only the instruction is set; the direction keeps the enum's
        /// zero value, and the strings and distances keep their initializers.
        /// </summary>
        public ControlDataTransferMultiSystem(IControlDataEnums.TransferMultiSystem value) :
            base(false)
        {
            this.transferMultiSystemInstruction = value;
        }

        /// <summary>
        /// When IsUndoAbility is set, the result of PhxClone is returned instead of this, so
        /// callers must make their changes through the returned reference for them to land on the
        /// right object.
        /// </summary>
        public IControlDataTransferMultiSystemRw GetWriteable()
        {
            if (IsUndoAbility)
            {
                return (IControlDataTransferMultiSystemRw)PhxClone();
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
            get { return ControlDataKind.TransferMultiSystem; }
        }

        /// <summary>
        /// Resets all values to initial condition.
        /// </summary>
        public override void Reset()
        {
            // The isAuto and isTransparent flags are left as they are. The values set here are the
            // same defaults that Save leaves out, so an explicit entry that has just been reset
            // writes none of c0 to c5.
            transferMultiSystemInstruction = IControlDataEnums.TransferMultiSystem.Off;
            transferDirectionInstruction = IControlDataEnums.TransferDirectionInstruction.ToFrontAndToRear;
            freeDefinedOrderValueLeft = String.Empty;
            freeDefinedOrderValueRight = String.Empty;
            maxDistance = 0;
            distanceFromRacking = 0;
        }
        #endregion

        #region IHmiControlTransferMultiSystem implementation
        /// <summary>
        /// Gets the TransferMultiSystem instruction.
        /// </summary>
        /// <value>The TransferMultiSystem instruction.</value>
        public IControlDataEnums.TransferMultiSystem? TransferMultiSystemInstruction
        {
            // Null stands for "not explicitly set" whenever either flag is on, whatever value is
            // stored.
            get { return (isAuto || isTransparent) ? (IControlDataEnums.TransferMultiSystem?)null : transferMultiSystemInstruction; }
        }

        public void SetTransferMultiSystemInstruction(IControlDataEnums.TransferMultiSystem value)
        {
            // The flags count as a change even when the value is equal. For example, with isAuto
            // true and Off stored, setting Off still clears isAuto, and the getter then returns
            // Off instead of null. Setting the same value on an explicit entry does nothing.
            if (transferMultiSystemInstruction != value || isAuto || isTransparent)
            {
                transferMultiSystemInstruction = value;
                isAuto = false;
                isTransparent = false;
            }
        }
        
        /// <summary>
        /// Gets the free variable for transfer-left.
        /// </summary>
        /// <value>The free variable for transfer-left.</value>
        public string FreeDefinedOrderValueLeft
        {
            // Returns null rather than the stored text while auto or transparent, so callers must
            // not take null as empty.
            get { return (isAuto || isTransparent) ? null : freeDefinedOrderValueLeft; }
        }

        public void SetFreeDefinedOrderValueLeft(string value)
        {
            if (freeDefinedOrderValueLeft != value || isAuto || isTransparent)
            {
                freeDefinedOrderValueLeft = value;
                isAuto = false;
                isTransparent = false;
            }
        }
        
        /// <summary>
        /// Gets the free variable for transfer-right.
        /// </summary>
        /// <value>The free variable for transfer-right.</value>
        public string FreeDefinedOrderValueRight
        {
            get { return (isAuto || isTransparent) ? null : freeDefinedOrderValueRight; }
        }

        public void SetFreeDefinedOrderValueRight(string value)
        {
            if (freeDefinedOrderValueRight != value || isAuto || isTransparent)
            {
                freeDefinedOrderValueRight = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        /// <summary>
        /// Gets the max distance value used for multi-double-layer transfer mode, value x 4 in 100/10 inch.
        /// </summary>
        /// <value>The max distance value for multi-double-layer transfer.</value>
        public byte? MaxDistance
        {
            // Example: with isTransparent false, isAuto false and a stored 12, the getter yields
            // 12; if either flag is true it yields null and the 12 stays stored.
            get { return (isAuto || isTransparent) ? (byte?)null : maxDistance; }
        }

        public void SetMaxDistance(byte value)
        {
            if (maxDistance != value || isAuto || isTransparent)
            {
                maxDistance = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        /// <summary>
        /// Gets the distance value of the 10 inch max racking height used for multi-double-layer transfer mode, value x 4 in 100/10 inch.
        /// </summary>
        /// <value>The distance value of the 10 inch max racking height.</value>
        public byte? DistanceFromRacking
        {
            get { return (isAuto || isTransparent) ? (byte?)null : distanceFromRacking; }
        }

        public void SetDistanceFromRacking(byte value)
        {
            if (distanceFromRacking != value || isAuto || isTransparent)
            {
                distanceFromRacking = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        /// <summary>
        /// Gets the the transfer direction for free variable transfer.
        /// </summary>
        /// <value>The free variable transfer direction.</value>
        public IControlDataEnums.TransferDirectionInstruction? TransferDirectionInstruction
        {
            get { return (isAuto || isTransparent) ? (IControlDataEnums.TransferDirectionInstruction?)null : transferDirectionInstruction; }
        }

        public void SetTransferDirectionInstruction(IControlDataEnums.TransferDirectionInstruction value)
        {
            if (transferDirectionInstruction != value || isAuto || isTransparent)
            {
                transferDirectionInstruction = value;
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
            // The schema picks the storage format version for this kind of entry; -1 means the
            // entry is not saved at all.
            int versionOfSave = schema[StorageDataIdentifier.dataset149];

            switch (versionOfSave)
            {
                case -1:
                    return null;

                case 2:
                    {
                        #region Save of current version
                        // The versioned overload runs before the c attributes are added. For auto
                        // or transparent entries, it is all that is written.
                        Save(versionOfSave, targetNode);
                        if (!isAuto && !isTransparent)
                        {
                            // Default values (Off, empty strings, zero distances) are left
                            // out to keep the file small; a load keeps the defaults for absent
                            // attributes.
                            if (transferMultiSystemInstruction != IControlDataEnums.TransferMultiSystem.Off)
                            {
                                targetNode.SetAttributeValue("c0", transferMultiSystemInstruction);
                            }
                            if (transferDirectionInstruction != IControlDataEnums.TransferDirectionInstruction.ToFrontAndToRear)
                            {
                                targetNode.SetAttributeValue("c1", transferDirectionInstruction);
                            }
                            if (!String.IsNullOrEmpty(freeDefinedOrderValueLeft))
                            {
                                targetNode.SetAttributeValue("c2", freeDefinedOrderValueLeft);
                            }
                            if (!String.IsNullOrEmpty(freeDefinedOrderValueRight))
                            {
                                targetNode.SetAttributeValue("c3", freeDefinedOrderValueRight);
                            }
                            if (maxDistance != 0)
                            {
                                // Distances are written as int numbers, not as byte objects.
                                targetNode.SetAttributeValue("c4", (int)maxDistance);
                            }
                            if (distanceFromRacking != 0)
                            {
                                targetNode.SetAttributeValue("c5", (int)distanceFromRacking);
                            }
                        }
                        #endregion
                        break;
                    }

                default:
                    // Only version 2 is known here, so any other schema version stops the save
                    // with an exception instead of writing a node in an unknown format.
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + versionOfSave);
            }

            // Returns null when the node holds nothing but the V attribute. For example, an
            // explicit entry with all default values adds no c attribute, so unless the versioned
            // Save added something else, nothing is stored.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        /// <summary>
        /// Loads the specified node from an XML file.
        /// </summary>
        /// <param name="node">The XML node.</param>
        public override bool Load(YElement node)
        {
            // -1 from VersionAttribute marks a node that is not a valid entry. That is reported as
            // a WrongNode error and the load fails with false.
            int versionOfLoad = node.VersionAttribute();
            if (versionOfLoad == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            // Version 2 is the only format read. Any other version is reported but leaves every
            // field untouched.
            if (versionOfLoad == 2)
            {
                // Attributes are visited one at a time through the node's iterator until it yields
                // NotDefined. Their order does not matter, because each case writes a different
                // field.
                for (XmlKind qualifier = node.AttribIteratorXmlKindFirst(); qualifier != XmlKind.NotDefined; qualifier = node.AttribIteratorXmlKindNext())
                {
                    switch (qualifier)
                    {
                        // These qualifiers are accepted without action in this method, so they
                        // raise neither error nor warning.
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
                                // If Enum.TryParse fails it sets the field to the enum's zero
                                // value, so a bad c0 text replaces the previous instruction rather
                                // than keeping it. Numeric text also parses, even when no member
                                // has that number.
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out transferMultiSystemInstruction))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, qualifier, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            }

                        case XmlKind.Qualifier1:
                            {
                                string value;
                                if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out transferDirectionInstruction))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, qualifier, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            }

                        case XmlKind.Qualifier2:
                            {
                                // The text is read straight into the field, and the field may be
                                // changed even when the read reports failure.
                                if (!node.AttribIteratorValue(out freeDefinedOrderValueLeft))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, qualifier, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            }

                        case XmlKind.Qualifier3:
                            {
                                if (!node.AttribIteratorValue(out freeDefinedOrderValueRight))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, qualifier, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            }

                        case XmlKind.Qualifier4:
                            {
                                // A value that does not fit the byte range of 0 to 255 cannot be
                                // read as a byte and is reported as invalid.
                                if (!node.AttribIteratorValue(out maxDistance))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, qualifier, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            }
                        case XmlKind.Qualifier5:
                            {
                                if (!node.AttribIteratorValue(out distanceFromRacking))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, qualifier, FileReport.ErrorType.InvalidValue, false);
                                }
                                break;
                            }

                        // The flags are loaded alongside the c values, so an auto entry keeps any
                        // stored values hidden behind null getters.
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

                        // Attributes this class does not know are skipped with a ValueIgnored
                        // warning, not an error, so the load goes on.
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
            // Returns true even after value errors or an unsupported version; only a missing
            // version makes the load fail.
            return true;
        }
        #endregion

        public override bool Parse(string text)
        {
            // Expected form: instruction, then optional direction, left value, right value and
            // distance, separated by commas. Example: "Off,ToFrontAndToRear,L1,R1,12" sets the
            // instruction to Off, the direction to ToFrontAndToRear, the left value to L1, the
            // right value to R1 and distanceFromRacking to 12.
            string[] textArray = text.Split(",".ToCharArray());
            // A failed step returns false, but fields set by earlier steps keep their new values;
            // fields after the failure are not touched.
            if (!Enum.TryParse(textArray[0], out transferMultiSystemInstruction))
            {
                return false;
            }
            if (textArray.Length > 1 &&
                !Enum.TryParse(textArray[1], out transferDirectionInstruction))
            {
                return false;
            }
            // The text fields are taken as given, without trimming, and a present but empty field
            // sets an empty string.
            if (textArray.Length > 2)
            {
                freeDefinedOrderValueLeft = textArray[2];
            }
            if (textArray.Length > 3)
            {
                freeDefinedOrderValueRight = textArray[3];
            }
            // The fifth field goes into distanceFromRacking; maxDistance is not set by Parse. Any
            // fields after the fifth are ignored.
            if (textArray.Length > 4 &&
                !byte.TryParse(textArray[4], out distanceFromRacking))
            {
                return false;
            }
            return true;
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            // BaseIsEqual settles the comparison unless it asks for details, and only then are the
            // fields of this class compared.
            CompareResult result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
            {
                return result == CompareResult.Equal;
            }

            // The cast throws InvalidCastException if other is of another class.
            ControlDataTransferMultiSystem o = (ControlDataTransferMultiSystem)other;
            // Strings compare by value, so a null and an empty free value count as different here,
            // even though Save leaves both out.
            return
                transferMultiSystemInstruction == o.transferMultiSystemInstruction &&
                transferDirectionInstruction == o.transferDirectionInstruction &&
                freeDefinedOrderValueLeft == o.freeDefinedOrderValueLeft &&
                freeDefinedOrderValueRight == o.freeDefinedOrderValueRight &&
                maxDistance == o.maxDistance &&
                distanceFromRacking == o.distanceFromRacking;
        }
    }
}
