/*
 * Holds one bool that marks the machine as slow, stored as pattern state data behind a read
 * interface and a writable interface. The getter returns the bool only while neither the auto flag
 * nor the transparent flag from the base class is set. SetIsSlow stores a value and clears both
 * flags. Save and Load carry the bool in format version 1.
 */
namespace Phx.Components.Data.PatternData.State
{
    internal class ControlDataMachineSlow : ControlDataBase, IControlDataMachineSlow, IControlDataMachineSlowRw
    {
        /// <summary>
        /// Kept while a flag hides it; Reset sets it to false.
        /// </summary>
        private bool isSlow;

        /// <summary>
        /// When IsUndoAbility is set, writes must go to the object PhxClone returns, so callers
        /// need the returned reference.
        /// </summary>
        public IControlDataMachineSlowRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (IControlDataMachineSlowRw)this.PhxClone();
            }

            return this;
        }

        public override ControlDataKind Kind
        {
            get { return ControlDataKind.MachineSlow; }
        }

        /// <summary>
        /// Only the bool is cleared; the auto and transparent flags keep their values.
        /// </summary>
        public override void Reset()
        {
            isSlow = false;
        }

        #region IControlDataMachineSlow Members

        public bool? IsSlow
        {
            get
            {
                // Example: isSlow true with isTransparent set yields null; with both flags clear
                // it yields true.
                if (!isAuto && !isTransparent)
                {
                    return isSlow;
                }

                return null;
            }
        }

        public void SetIsSlow(bool flag)
        {
            // The same value is stored again when a flag is set, so the call still makes the state
            // explicit.
            if (isSlow != flag || isAuto || isTransparent)
            {
                isSlow = flag;
                isAuto = false;
                isTransparent = false;
            }
        }

        #endregion

        public override string ToString()
        {
            // IsSlow prints as empty text when it is null. Example: an auto state gives "A:True
            // T:False IsSlow:".
            return $"ControlDataMachineSlow: A:{this.IsAuto} T:{this.IsTransparent} IsSlow:{this.IsSlow}";
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The dataset117 entry picks the version. -1 skips saving, version 1 writes the bool
            // only when neither flag is set, and any other version throws
            // VersionNotFoundException.
            int ver = schema[StorageDataIdentifier.dataset117];
            switch (ver)
            {
                case -1:
                    return null; // no save
                case 1:
                    Save(ver, targetNode);
                    if (!isAuto && !isTransparent)
                    {
                        targetNode.SetAttributeValue("c0", isSlow);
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

        /// <summary>
        /// Fields are not reset before reading, so attributes missing from the node keep the
        /// current values.
        /// </summary>
        public override bool Load(YElement node)
        {
            int ver = node.VersionAttribute();
            switch (ver)
            {
                case -1:
                    // Only a node without a version makes Load return false, after it is reported
                    // as a wrong node.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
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
                                        // The value is read straight into isSlow; a failed read
                                        // adds an error.
                                        if (node.AttribIteratorValue(out isSlow))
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
                    // An unknown version adds an error and reads nothing, but true is still
                    // returned.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                    break;
            }

            return true;
        }

        public override bool Parse(string text)
        {
            // bool.TryParse sets isSlow to false when the text is not "true" or "false" in any
            // casing, and then returns false. The flags are not changed.
            return bool.TryParse(text, out isSlow);
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            // BaseIsEqual decides the result unless it answers CheckForDetails. Only then is the
            // other object cast to this type and the bools compared.
            CompareResult result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
            {
                return result == CompareResult.Equal;
            }

            ControlDataMachineSlow me = (ControlDataMachineSlow)(object)other;
            return isSlow == me.isSlow;
        }
    }
}
