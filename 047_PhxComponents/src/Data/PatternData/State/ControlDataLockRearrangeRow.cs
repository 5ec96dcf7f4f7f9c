/*
 * Holds one lock instruction for row rearranging as pattern state data, readable through one
 * interface and writable through another. The getter returns the instruction only while neither
 * the auto flag nor the transparent flag is set. SetInstruction stores a value and clears both
 * flags. Only format version 2 exists for Save and Load; it writes the instruction itself and
 * reads it back by enum name.
 */
namespace Phx.Components.Data.PatternData.State
{
    using System;

    internal class ControlDataLockRearrangeRow : ControlDataBase, IControlDataLockRearrangeRow, IControlDataLockRearrangeRowRw
    {
        /// <summary>
        /// Reset does not touch this field, so it keeps its value until a setter, Load or Parse
        /// writes it.
        /// </summary>
        private LockInstructionKind lockInstruction;

        public ControlDataLockRearrangeRow()
        {}

        /// <summary>
        /// Passes false to the base constructor, unlike the parameterless constructor, and starts
        /// with the given instruction.
        /// </summary>
        public ControlDataLockRearrangeRow(LockInstructionKind lockInstruction)
            : base(false)
        {
            this.lockInstruction = lockInstruction;
        }

        /// <summary>
        /// When IsUndoAbility is set, writes belong on the object PhxClone returns, so callers must
        /// keep and use the returned reference.
        /// </summary>
        public IControlDataLockRearrangeRowRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (IControlDataLockRearrangeRowRw)this.PhxClone();
            }

            return this;
        }

        public override ControlDataKind Kind
        {
            get { return ControlDataKind.LockRearrangeRow; }
        }

        /// <summary>
        /// Nothing is cleared here: the instruction and both flags keep their values.
        /// </summary>
        public override void Reset()
        {
            // lockInstruction = LockInstructionKind.NoInfo; (other version: LockInstructionKind holds no "nothing" value)
        }

        #region IControlDataLockRearrangeRow Members

        public LockInstructionKind? LockInstruction
        {
            get
            {
                // Example: with isAuto set this yields null even though lockInstruction still
                // holds a value.
                if (!isAuto && !isTransparent)
                {
                    return lockInstruction;
                }

                return null;
            }
        }

        public void SetInstruction(LockInstructionKind value)
        {
            // A call with the same value still runs when a flag is set, so it can turn an
            // inherited state into an explicit one.
            if (lockInstruction != value || isAuto || isTransparent)
            {
                lockInstruction = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        #endregion

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The dataset115 entry picks the version. -1 skips saving, and any version other than
            // 2 throws VersionNotFoundException.
            int ver = schema[StorageDataIdentifier.dataset115];
            switch (ver)
            {
                case -1:
                    return null; // no save
                case 2:
                    Save(ver, targetNode);
                    if (!isAuto && !isTransparent)
                    {
                        // The instruction is written only when neither flag is set; otherwise the
                        // node may hold only the version and the method returns null.
                        targetNode.SetAttributeValue("c0", lockInstruction);
                    }

                    break;
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + ver.ToString());
            }

            if (targetNode.HasElementsOrAttributesExceptV)
            {
                return targetNode;
            }

            return null; // no save
        }

        public override bool Load(YElement node)
        {
            // The field is not reset before reading, so attributes absent from the node leave the
            // current instruction and flags in place.
            int ver = node.VersionAttribute();
            switch (ver)
            {
                case -1:
                    // A missing version is reported as a wrong node and is the only way this
                    // method returns false.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 2:
                    {
                        for (System.Xml.Linq.XmlKind kind = node.AttribIteratorXmlKindFirst();
                            kind != System.Xml.Linq.XmlKind.XmlInvalidXmlKind;
                            kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                case System.Xml.Linq.XmlKind.Version:
                                    continue;

                                case System.Xml.Linq.XmlKind.ListLast:
                                    continue;

                                case System.Xml.Linq.XmlKind.ListFirst:
                                    continue;

                                case System.Xml.Linq.XmlKind.ListPrevious:
                                    continue;

                                case System.Xml.Linq.XmlKind.Image:
                                    continue;

                                case System.Xml.Linq.XmlKind.Rectangle:
                                    continue;

                                case System.Xml.Linq.XmlKind.Vector:
                                    continue;

                                case System.Xml.Linq.XmlKind.KeyValuePair:
                                    continue;

                                case System.Xml.Linq.XmlKind.DetailedRangeFloat:
                                    continue;

                                case System.Xml.Linq.XmlKind.ReplacementData:
                                    continue;

                                case System.Xml.Linq.XmlKind.Enabled:
                                    {
                                        string attribValue;
                                        // On a failed enum parse, Enum.TryParse has already
                                        // written the default value into lockInstruction, so the
                                        // earlier instruction is lost and an error is added.
                                        if (node.AttribIteratorValue(out attribValue) &&
                                            Enum.TryParse(attribValue, out lockInstruction))
                                        {}
                                        else
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                        }

                                        continue;
                                    }

                                case System.Xml.Linq.XmlKind.IsAuto:
                                    if (node.AttribIteratorValue(out isAuto))
                                    {}
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;

                                case System.Xml.Linq.XmlKind.IsTransparent:
                                    if (node.AttribIteratorValue(out isTransparent))
                                    {}
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;
                            }

                            FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                        }
                    }

                    break;
                default:
                    // Version 1 falls here too, because only version 2 is read; the error is added
                    // and true is still returned.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                    break;
            }

            return true;
        }

        public override bool Parse(string text)
        {
            // Writes straight into the field, so text that fails to parse replaces the instruction
            // with the enum's default value and returns false. The flags are not changed.
            return Enum.TryParse(text, out lockInstruction);
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            // The instruction is compared only when BaseIsEqual answers CheckForDetails, and the
            // cast relies on other then being of this type.
            CompareResult result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
            {
                return result == CompareResult.Equal;
            }

            ControlDataLockRearrangeRow me = (ControlDataLockRearrangeRow)(object)other;
            return lockInstruction == me.lockInstruction;
        }
    }
}
