/*
 * Holds one boolean off flag for a Ylc control entry. IsOff reports the flag only when neither the
 * auto flag nor the transparent flag is set, and SetIsOff stores the flag and clears both modes.
 * Save supports schema version 1 only, and writes the flag as attribute c0 in explicit mode. Load
 * reads c0 and both mode flags back, and Parse accepts the text forms of a boolean.
 */
using Phx.Components.Data.PatternData;


namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Represents the YLC command.
    /// </summary>
    internal class ControlDataYlc : ControlDataBase, IControlDataYlc, IControlDataYlcRw
    {
        /// <summary>YLC = YL off?</summary>
        private bool isOff;

        /// <summary>
        /// Creates new or gets existing writable copy. 
        /// </summary>
        /// <returns>Writable copy.</returns>
        public IControlDataYlcRw GetWriteable()
        {
            // With undo-ability set, a clone is returned so the undo buffer keeps the previous
            // flag.
            if (IsUndoAbility == true)
            {
                return (IControlDataYlcRw)PhxClone(); // writable clone
            }
            return this;
        }

        public override ControlDataKind Kind => ControlDataKind.Ylc;

        public override void Reset()
        {
            // Reset clears only isOff and leaves the mode flags as they are.
            isOff = false;
        }

        public bool? IsOff
        {
            get
            {
                // Null means auto or transparent mode; the stored isOff still holds its last
                // value.
                if ((isAuto == false) && (isTransparent == false)) { return isOff; }
                else { return null; }
            }
        }

        public void SetIsOff(bool flag)
        {
            // Calling with an unchanged flag still leaves auto or transparent mode: isOff false
            // with isTransparent true, then SetIsOff(false), clears isTransparent.
            if (isOff != flag || isAuto == true || isTransparent == true)
            {
                isOff = flag;
                isAuto = false;
                isTransparent = false;
            }
        }

        #region Methods

        /// <summary>
        /// Save this complete instance of YLC to XML node.
        /// </summary>
        /// <param name="targetNode">XML destination node.</param>
        /// <param name="schema">Storage schema.</param>
        /// <returns>XML representation of the data.</returns>
        public override YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            // A schema version of -1 means the flag is not stored, and Save returns null.
            var version = schema[StorageDataIdentifier.dataset308];
            if (version != -1)
            {
                switch (version)
                {
                    case 1:
                        {
                            Save(version, targetNode);

                            // The flag is written only in explicit mode, so loading a node without
                            // c0 keeps isOff at its prior value.
                            if (isAuto == false && isTransparent == false)
                            {
                                targetNode.SetAttributeValue("c0", isOff);
                            }
                        }
                        break;
                    default:
                        // Any stored version other than 1 throws instead of writing.
                        throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version.ToString());
                }

                // Returns null when the node holds nothing beyond the version attribute.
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
                case 1:
                    for (var attrName = node.AttribIteratorXmlKindFirst(); attrName != XmlKind.Invalid; attrName = node.AttribIteratorXmlKindNext())
                    {
                        switch (attrName)
                        {
                            // The boolean is read directly into isOff. An unreadable value is
                            // reported, but loading goes on.
                            case XmlKind.c0: if (node.AttribIteratorValue(out isOff)) { } else { FileReportWriter.AddError(node.Name.LocalName, attrName, FileReport.ErrorType.InvalidValue, false); } break;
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
                            // The mode flags are written straight into the base fields and bypass
                            // the property setters.
                            case XmlKind.Key_IsAuto: if (node.AttribIteratorValue(out isAuto)) { } else { FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false); } break;
                            case XmlKind.Key_IsTransparent: if (node.AttribIteratorValue(out isTransparent)) { } else { FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false); } break;
                            default: FileReportWriter.AddWarning(node.Name.LocalName, attrName, FileReport.WarningType.ValueIgnored); break;
                        }
                    }
                    break;
                default:
                    // An unknown version is reported, yet Load returns true with the fields
                    // untouched.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                    break;
            }

            return true;
        }

        public override bool Parse(string text)
        {
            // Parse does not change the mode flags, so IsOff stays null if auto or transparent was
            // set.
            return bool.TryParse(text, out isOff);
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            var res = BaseIsEqual(this, other);
            if (res == CompareResult.CheckForDetails)
            {
                var o = (ControlDataYlc)other;
                // The flags are compared only when BaseIsEqual returns CheckForDetails.
                return isOff == o.isOff;
            }
            else { return res == CompareResult.Equal; }
        }


        #endregion
    }
}
