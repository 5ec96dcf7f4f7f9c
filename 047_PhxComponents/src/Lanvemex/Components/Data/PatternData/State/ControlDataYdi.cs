/*
 * Holds one Key16 value for a Ydi control entry, with an explicit mode and the inherited auto and
 * transparent modes. Key exposes the value only in explicit mode, and SetKey both stores a value
 * and switches back to explicit mode. Save writes the value as attribute c0 only in explicit mode,
 * and Load reads c0 and both mode flags back into the fields. GetWriteable hands out a clone while
 * undo-ability is set, so the instance kept for undo keeps its value.
 */
using Phx.Components.Data.PatternData;


namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Contains a 'YDI' specific value.
    /// </summary>
    internal class ControlDataYdi : ControlDataBase, IControlDataYdi, IControlDataYdiRw
    {
        /// <summary>The yellow illumination value.</summary>
        private Key16 key;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDataYdi"/> class.
        /// This constructor only is used to generate writable copies (do not renumber).
        /// </summary>
        public ControlDataYdi() // writable copy only
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDataYdi"/> class.
        /// </summary>
        /// <param name="value">The present yellow illumination color.</param>
        public ControlDataYdi(Key16 value)
            : base(false)
        {
            key = value;
        }

        /// <summary>
        /// Creates new or gets existing writable copy. 
        /// </summary>
        /// <returns>Writable copy.</returns>
        public IControlDataYdiRw GetWriteable()
        {
            // With undo-ability set, callers write into a clone; otherwise they write into this
            // instance directly.
            if (IsUndoAbility == true)
            {
                return (IControlDataYdiRw)PhxClone(); // writable clone
            }
            return this;
        }

        public override ControlDataKind Kind => ControlDataKind.Ydi;

        public override void Reset()
        {
            // Only the key is cleared; isAuto and isTransparent keep their current values.
            key = Key16.Empty;
        }

        public Key16? Key
        {
            get
            {
                // In auto or transparent mode this returns null, even though the field still holds
                // its last key.
                if ((isAuto == false) && (isTransparent == false)) { return key; }
                else { return null; }
            }
        }

        public void SetKey(Key16 newKey)
        {
            // A call with the same key still leaves auto or transparent mode: with key 5 and
            // isAuto true, SetKey(5) stores 5 and clears isAuto.
            if (key.Key != newKey.Key || isAuto == true || isTransparent == true)
            {
                key = newKey;
                isAuto = false;
                isTransparent = false;
            }
        }

        #region Methods

        /// <summary>
        /// Save this complete instance of a YDI to XML node.
        /// </summary>
        /// <param name="targetNode">XML destination node.</param>
        /// <param name="schema">Storage schema.</param>
        /// <returns>XML representation of the data.</returns>
        public override YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            // A schema version of -1 means this data set is not stored, and Save returns null.
            var version = schema[StorageDataIdentifier.dataset157];
            if (version != -1)
            {
                switch (version)
                {
                    // For any version other than 2 nothing is written, and the result depends only
                    // on what targetNode already holds.
                    case 2:
                        {
                            Save(version, targetNode);
                            // In auto or transparent mode c0 is omitted, so a later Load leaves
                            // key at its prior value.
                            if (isAuto == false && isTransparent == false)
                            {
                                targetNode.SetAttributeValue("c0", key.Key);
                            }
                        }
                        break;
                }

                // A node holding nothing beyond the version attribute comes back as null.
                return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
            }

            return null;
        }

        public override bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 2:
                    for (var attrName = node.AttribIteratorXmlKindFirst(); attrName != XmlKind.Invalid; attrName = node.AttribIteratorXmlKindNext())
                    {
                        switch (attrName)
                        {
                            // The value is read straight into key. A failed read is reported, but
                            // loading continues.
                            case XmlKind.c0: if (node.AttribIteratorValue(out key)) { } else { FileReportWriter.AddError(node.Name.LocalName, attrName, FileReport.ErrorType.InvalidValue, false); } break;
                            // These known attributes are accepted without action, so they do not
                            // raise ValueIgnored warnings.
                            case XmlKind.Key_Version: break;
                            case XmlKind.ugk0: break;
                            case XmlKind.ugk1: break;
                            case XmlKind.ugk2: break;
                            case XmlKind.ugk3: break;
                            case XmlKind.ugk4: break;
                            case XmlKind.ugk5: break;
                            case XmlKind.ugk6: break;
                            case XmlKind.ugk7: break;
                            case XmlKind.Key_Data: break;
                            // The mode flags are read into the base fields directly and bypass the
                            // IsAuto and IsTransparent setters.
                            case XmlKind.Key_IsAuto: if (node.AttribIteratorValue(out isAuto)) { } else { FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false); } break;
                            case XmlKind.Key_IsTransparent: if (node.AttribIteratorValue(out isTransparent)) { } else { FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false); } break;
                            default: FileReportWriter.AddWarning(node.Name.LocalName, attrName, FileReport.WarningType.ValueIgnored); break;
                        }
                    }
                    break;
                default:
                    // An unknown version is reported, but Load still returns true and leaves the
                    // fields unchanged.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                    break;
            }

            return true;
        }

        public override bool Parse(string text)
        {
            // Parse sets only key and not the mode flags, so a parsed key stays hidden by Key
            // while either flag is set.
            return Key16.TryParse(text, out key);
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            var res = BaseIsEqual(this, other);
            if (res == CompareResult.CheckForDetails)
            {
                var o = (ControlDataYdi)other;
                // The numeric keys are compared only when BaseIsEqual asks for details; any other
                // result decides on its own.
                return key.Key == o.key.Key;
            }
            else { return res == CompareResult.Equal; }
        }


        #endregion
    }
}
