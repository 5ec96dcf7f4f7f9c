/*
 * Holds either a module arrangement instruction or a Key16 key as pattern state data. The two
 * setters keep these mutually exclusive: a real instruction clears the key, and a non-zero key
 * sets the instruction back to NoInfo. Both getters return null while the auto or transparent flag
 * is set, and each setter clears those flags. Save writes only the parts that carry a value, and
 * Load reads them back without enforcing the exclusion.
 */
namespace Phx.Components.Data.PatternData.State
{
    using System;

    internal class ControlDataMa: ControlDataBase, IControlDataMa, IControlDataMaRw
    {
        /// <summary>
        /// NoInfo is the empty value; Save omits the attribute for it.
        /// </summary>
        private ModuleArragementKind moduleArrangementInstruction;
        /// <summary>
        /// A Key of 0 counts as no key in Save, SetKey and IsEqual.
        /// </summary>
        private Key16 key;
        public ControlDataMa()
        {}

        public ControlDataMa(ModuleArragementKind value)
            : base(false)
        {
            moduleArrangementInstruction = value;
        }

        /// <summary>
        /// Starts with a key and NoInfo, matching the state that SetKey leaves behind.
        /// </summary>
        public ControlDataMa(Key16 key)
            : base(false)
        {
            moduleArrangementInstruction = ModuleArragementKind.NoInfo;
            this.key = key;
        }

        public IControlDataMaRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (IControlDataMaRw)this.PhxClone();
            }

            return this;
        }

        public override ControlDataKind Kind
        {
            get { return ControlDataKind.MA; }
        }

        /// <summary>
        /// Clears both instruction and key, leaving the flags as they are.
        /// </summary>
        public override void Reset()
        {
            moduleArrangementInstruction = ModuleArragementKind.NoInfo;
            key = Key16.Empty;
        }

        #region IControlDataModuleAdjust Members

        public ModuleArragementKind? ModuleArrangementInstruction
        {
            get
            {
                if (!isAuto && !isTransparent)
                {
                    return moduleArrangementInstruction;
                }

                return null;
            }
        }


        public void SetModuleArrangementInstruction(ModuleArragementKind value)
        {
            if (moduleArrangementInstruction != value || isAuto || isTransparent)
            {
                // Example: setting any instruction except NoInfo drops the key to Key16.Empty, so
                // a later Save writes no key attribute.
                if (value != ModuleArragementKind.NoInfo)
                {
                    key = Key16.Empty;
                }

                moduleArrangementInstruction = value;
                IsAuto = false;
                isTransparent = false;
            }
        }

        public Key16? Key
        {
            get
            {
                if (!isAuto && !isTransparent)
                {
                    return key;
                }

                return null;
            }
        }

        public void SetKey(Key16 newKey)
        {
            // Only the Key member is compared, so a Key16 that differs only in other members does
            // not count as a change unless a flag is set.
            if (key.Key != newKey.Key || isAuto || isTransparent)
            {
                // A non-zero key clears the instruction. A zero key leaves it, so SetKey with Key
                // 0 just removes the key.
                if (newKey.Key != 0)
                {
                    moduleArrangementInstruction = ModuleArragementKind.NoInfo;
                }

                IsAuto = false;
                key = newKey;


                isAuto = false;
                isTransparent = false;
            }
        }

        #endregion

        /// <summary>
        /// The dataset116 entry picks the version. -1 skips saving, and any version other than 1
        /// throws VersionNotFoundException.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int ver = schema[StorageDataIdentifier.dataset116];
            switch (ver)
            {
                case -1:
                    return null; // no save
                case 1:
                    Save(ver, targetNode);
                    if (!isAuto && !isTransparent)
                    {
                        // Each part is written only when it carries a value. Example: instruction
                        // NoInfo with key 0 writes neither attribute, and unless the base part
                        // added something, the method returns null.
                        if (moduleArrangementInstruction != ModuleArragementKind.NoInfo)
                        {
                            targetNode.SetAttributeValue("m0", moduleArrangementInstruction);
                        }

                        if (key.Key != 0)
                        {
                            // The key is stored as its numeric Key value cast to int.
                            targetNode.SetAttributeValue("m1", (int)key.Key);
                        }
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
        /// Nothing is reset before reading, so values absent from the node are kept. An instruction
        /// and a key read from one node are both kept, since the clearing rule lives only in the
        /// setters.
        /// </summary>
        public override bool Load(YElement node)
        {
            int ver = node.VersionAttribute();
            switch (ver)
            {
                case -1:
                    // A node without a version is reported as a wrong node; this is the only path
                    // that returns false.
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

                                case System.Xml.Linq.XmlKind.ModuleArrangement:
                                    {
                                        string attribValue;
                                        // If the name fails to parse, Enum.TryParse has already
                                        // written the enum's default value into the field before
                                        // the error is added.
                                        if (node.AttribIteratorValue(out attribValue) &&
                                            Enum.TryParse(attribValue, out moduleArrangementInstruction))
                                        {}
                                        else
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                        }

                                        continue;
                                    }

                                case System.Xml.Linq.XmlKind.DimSourceStart:
                                    // The key is read straight into the field, with no check
                                    // against the instruction read from the same node.
                                    if (node.AttribIteratorValue(out key))
                                    {}
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                    }

                                    continue;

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
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                    break;
            }

            return true;
        }

        public override bool Parse(string text)
        {
            // Expects exactly "key,instruction". Example: "a,b" passes the count check, while text
            // with no comma or with two commas returns false before any field is written.
            string[] args = text.Split(",".ToCharArray());
            if (args.Length != 2)
            {
                return false;
            }

            // The key is parsed first, and the instruction is parsed only if that succeeds. Both
            // are stored together without the clearing rule of the setters, and the flags are not
            // changed.
            return Key16.TryParse(args[0], out key)
                && Enum.TryParse(args[1], out moduleArrangementInstruction);
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            // Details are compared only when BaseIsEqual answers CheckForDetails. Then the
            // instruction and the numeric Key must both match.
            CompareResult result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
            {
                return result == CompareResult.Equal;
            }

            ControlDataMa me = (ControlDataMa)(object)other;
            return moduleArrangementInstruction == me.moduleArrangementInstruction
                && key.Key == me.key.Key;
        }
    }
}
