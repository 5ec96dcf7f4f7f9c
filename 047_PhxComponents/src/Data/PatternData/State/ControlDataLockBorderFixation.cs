/*
 * Holds one border-fixation lock kind as pattern state data, exposed through a read interface and
 * a writable interface on the same object. Readers get the kind, or a bool view of it, only while
 * neither the auto flag nor the transparent flag from the base class is set; otherwise they get
 * null. Each setter clears both flags whenever it stores a value, which turns an inherited state
 * into an explicit one. Save and Load carry the kind through a versioned element. Version 1 keeps
 * only whether the kind is locked, as a bool. Version 2 keeps the kind itself.
 */
namespace Phx.Components.Data.PatternData.State
{
    using System;

    internal class ControlDataLockBorderFixation : ControlDataBase, IControlDataLockBorderFixation, IControlDataLockBorderFixationRw
    {
        /// <summary>
        /// The stored kind survives while the auto or transparent flag is set; the getters only
        /// hide it, and Reset puts it back to NotLocked.
        /// </summary>
        private LockBorderFixationKind lockKind;

        public ControlDataLockBorderFixation()
        {}

        /// <summary>
        /// Passes false to the base constructor, which the parameterless constructor does not do,
        /// and starts with the kind as given.
        /// </summary>
        public ControlDataLockBorderFixation(LockBorderFixationKind kind)
            : base(false)
        {
            this.lockKind = kind;
        }

        /// <summary>
        /// When IsUndoAbility is set, edits must go to the object PhxClone returns instead of to
        /// this one, so callers have to write through the returned reference.
        /// </summary>
        public IControlDataLockBorderFixationRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (IControlDataLockBorderFixationRw)this.PhxClone();
            }

            return this;
        }

        public override ControlDataKind Kind
        {
            get { return ControlDataKind.LockBorderFixation; }
        }

        public override void Reset()
        {
            // Only the kind returns to NotLocked; the auto and transparent flags keep their
            // values.
            lockKind = LockBorderFixationKind.NotLocked;
        }

        #region IControlDataLockBorderFixation Members

        [System.Xml.Serialization.XmlIgnore]
        public bool? IsLocked
        {
            get
            {
                // Example: kind Locked with isAuto set gives null. With both flags clear it gives
                // true, and so does any kind other than NotLocked.
                if (!isAuto && !isTransparent)
                {
                    return lockKind != LockBorderFixationKind.NotLocked;
                }

                return null;
            }
        }


        /// <summary>
        /// True locks and false unlocks; either way both flags end cleared.
        /// </summary>
        public void SetLocked(bool value)
        {
            // The state changes only when the lock differs from value or is inherited, so an
            // already locked kind is not overwritten by true.
            if ((lockKind == LockBorderFixationKind.NotLocked) == value || isAuto || isTransparent)
            {
                // Example: with isTransparent set and a kind other than Locked or NotLocked
                // stored, SetLocked(true) enters here and replaces that kind with Locked; with
                // both flags clear, the same call would leave it untouched.
                lockKind = value ? LockBorderFixationKind.Locked : LockBorderFixationKind.NotLocked;
                isAuto = false;
                isTransparent = false;
            }
        }

        public LockBorderFixationKind? Lock
        {
            get
            {
                if (!isAuto && !isTransparent)
                {
                    return lockKind;
                }

                return null;
            }
        }

        public void SetLock(LockBorderFixationKind kind)
        {
            // Of the two setters, only this one writes any differing kind exactly as given, so it
            // can store kinds other than Locked and NotLocked.
            if (lockKind != kind || isAuto || isTransparent)
            {
                lockKind = kind;
                isAuto = false;
                isTransparent = false;
            }
        }

        #endregion

        /// <summary>
        /// The schema entry for dataset273 picks the format version. -1 skips saving and returns
        /// null. A version other than 1 or 2 throws VersionNotFoundException, naming this type and
        /// the number.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int ver = schema[StorageDataIdentifier.dataset273];
            switch (ver)
            {
                case -1:
                    return null; // no save
                case 1:
                    // The base Save(ver, targetNode) writes the shared part first. The kind is
                    // added only when neither flag is set, so an inherited state stores no value.
                    Save(ver, targetNode);
                    if (!isAuto && !isTransparent)
                    {
                        // Version 1 has only a bool, so every kind other than NotLocked is written
                        // as true and comes back from Load as Locked.
                        targetNode.SetAttributeValue("c0", lockKind != LockBorderFixationKind.NotLocked);
                    }
                    break;
                case 2:
                    Save(ver, targetNode);
                    if (!isAuto && !isTransparent)
                    {
                        // Version 2 writes the kind itself, and Load reads it back with
                        // Enum.TryParse.
                        targetNode.SetAttributeValue("c0", lockKind);
                    }
                    break;
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + ver.ToString());
            }

            // If nothing but the version attribute ended up in the node, for example for an auto
            // state whose base part added nothing, the element is dropped by returning null.
            if (targetNode.HasElementsOrAttributesExceptV)
            {
                return targetNode;
            }

            return null; // no save
        }

        public override bool Load(YElement node)
        {
            // The fields are not reset first, so an attribute missing from the node leaves the
            // current value in place.
            int ver = node.VersionAttribute();
            switch (ver)
            {
                case -1:
                    // A node without a version is reported as a wrong node, and this is the only
                    // path that returns false.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    {
                        // Walks the attributes by kind. The kinds from Version to ReplacementData
                        // are skipped without a report, and any kind not handled below falls
                        // through to the ValueIgnored warning.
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
                                        // The value is read into a local, so text that is not a
                                        // bool leaves lockKind unchanged and only adds an error.
                                        if (node.AttribIteratorValue(out bool b))
                                        {
                                            lockKind = b ? LockBorderFixationKind.Locked : LockBorderFixationKind.NotLocked;
                                        }
                                        else
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                        }

                                        continue;
                                    }

                                case System.Xml.Linq.XmlKind.IsAuto:
                                    // The empty branch is the success path; the value goes
                                    // straight into the base flag.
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
                                        // If reading the string fails, TryParse is not called and
                                        // lockKind stays as it was. If the name does not parse,
                                        // Enum.TryParse has already put the enum's default value
                                        // into lockKind.
                                        if (node.AttribIteratorValue(out attribValue) &&
                                            Enum.TryParse(attribValue, out lockKind))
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
                    // An unknown version adds an error and reads nothing, yet the method still
                    // returns true.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Parses only an enum name into the kind; text that is refused leaves the kind as it was.
        /// The auto and transparent flags are not touched.
        /// </summary>
        public override bool Parse(string text)
        {
            if (!Enum.TryParse(text, out LockBorderFixationKind kind))
            {
                return false;
            }

            lockKind = kind;
            return true;
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            // BaseIsEqual settles the result unless it answers CheckForDetails; only then is the
            // kind compared.
            CompareResult result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
            {
                return result == CompareResult.Equal;
            }

            // The cast relies on BaseIsEqual answering CheckForDetails only when other is of this
            // type.
            ControlDataLockBorderFixation me = (ControlDataLockBorderFixation)(object)other;
            return lockKind == me.lockKind;
        }
    }
}
