using System;
using System.Data;
using Phx.Extensions;

namespace Phx.Components.Data.PatternData.State
{
    ///<summary>
    /// This class contains all information to present, edit and generate a field in SINTRAL of a pattern the user can
    /// edit.
    ///</summary>
    internal class ControlDataYpi : ControlDataBase, IControlDataYpi, IControlDataYpiRw
    {
        /// <summary>
        /// The key is only meaningful while the instruction kind is UseKey and neither auto nor
        /// transparent mode is set; the Key accessor hides it otherwise.
        /// </summary>
        private Key16 key;
        private YpiInstructionKind ypiInstruction;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ControlDataYpi()
        {
            // nothing to do here.
        }

        /// <summary>
        /// Constructor. To be used to create initial data.
        /// </summary>
        /// <param name="value">Value to store.</param>
        public ControlDataYpi(Key16 value)
            : base (false)
        {
            // A field built from a key starts in explicit UseKey mode, so both the key and the
            // instruction kind are visible through the accessors immediately.
            key = value;
            ypiInstruction = YpiInstructionKind.Key;
            isAuto = false;
            isTransparent = false;
        }

        public new IControlDataYpiRw GetWriteable()
        {
            // With undo enabled the caller must get a clone, so edits land on a copy and this
            // instance stays intact as the undo state.
            if (IsUndoAbility)
            {
                return (IControlDataYpiRw) PhxClone();
            }
            else
            {
                // Without undo the caller edits this very instance, so changes take effect at
                // once.
                return this;
            }
        }

        /// <summary>
        /// Data kind accessor
        /// </summary>
        public override ControlDataKind Kind => ControlDataKind.Ypi;

        /// <summary>
        /// Reset of content
        /// </summary>
        public override void Reset()
        {
            // Auto and transparent flags are left as they are; only the key and instruction kind
            // go back to their defaults.
            key = Key16.Empty;
            ypiInstruction = YpiInstructionKind.Key;
        }

        ///<summary>
        /// The instruction kind that can be called in SINTRAL with a YPI command or instruction, null otherwise.
        /// In case of nothing to call, physical address is needed, for example when supplied via YCI.
        ///</summary>
        public YpiInstructionKind? YpiInstruction =>
            ((!isAuto) && (!isTransparent)) ? ypiInstruction : null;

        /// <summary>
        /// Sets the instruction kind.
        /// </summary>
        /// <param name="kind">The new value.</param>
        public void SetYpiInstruction(YpiInstructionKind kind)
        {
            // Setting the same kind still counts as a change while auto or transparent is on,
            // because the call also switches the field back to explicit mode.
            if ((ypiInstruction != kind) || isAuto || isTransparent)
            {
                ypiInstruction = kind;
                // An explicit instruction always clears both modes; otherwise the stored kind
                // would stay hidden by the YpiInstruction accessor.
                isAuto = false;
                isTransparent = false;
            }
        }

        /// <summary>
        /// Accessor of key to call
        /// </summary>
        public Key16? Key =>
            ((!isAuto) && (!isTransparent) && (ypiInstruction == YpiInstructionKind.Key))
                    ? key
                    : null;

        /// <summary>
        /// Sets the key value.
        /// </summary>
        /// <param name="newKey">The new value.</param>
        public void SetKey(Key16 newKey)
        {
            // Keys are compared by their numeric Key value only; a key equal in value is not
            // stored again unless a mode flag has to be cleared.
            if ((key.Key != newKey.Key) || isAuto || isTransparent)
            {
                key = newKey;
                // Choosing a key makes the field explicit, the same way SetYpiInstruction does.
                isAuto = false;
                isTransparent = false;
            }
        }

        /// <summary>
        /// Method to save data to xml.
        /// </summary>
        /// <param name="schema">The schema to use.</param>
        /// <param name="targetNode">The target node.</param>
        /// <returns>The stored node.</returns>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema decides which format version is written for this data set; NotSupported
            // means nothing is saved and null is returned.
            int version = schema[StorageDataIdentifier.dataset155 /* YpiDataSet: chosen, the first free number after the Yci control data's 154 */];

            if (version != (int)DataVersionState.Missing /* XmlStorageSchemaIndex.NotSupported */)
            {
                switch (version)
                {
                    case 3: // XmlStorageSchemaIndex.V3 (other version's holder)
                        // Base data is written first, so the shared attributes precede the key and
                        // type attributes in the node.
                        Save(version, targetNode);
                        // Key and type are written only in explicit mode; on load, a node without
                        // them keeps the defaults, which matches what the accessors report in auto
                        // or transparent mode.
                        if ((!isAuto) && (!isTransparent))
                        {
                            // The key is stored as its integer value, whereas the instruction kind
                            // is written as the enum itself and read back by name on load.
                            targetNode.SetAttributeValue("Key" /* AttributeSt.key: the name Load reads */, (int)key.Key);
                            targetNode.SetAttributeValue("Type" /* AttributeSt.type: the name Load reads */, ypiInstruction);
                        }
                        break;
                    default:
                        // Only V3 can be written; any other supported version the schema returns
                        // is treated as a programming error, not as a data problem.
                        throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
                }
                // A node carrying nothing but its version attribute is dropped by returning null,
                // so empty fields add no XML.
                return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
            }
            return null;
        }

        /// <summary>
        /// Method to load the data from xml.
        /// </summary>
        /// <param name="node">The node to load from.</param>
        /// <returns>true if the loading was successful.</returns>
        public override bool Load(YElement node)
        {
            // Unknown versions are reported, but loading still returns true; only a node marked
            // NotSupported makes Load fail.
            switch (node.VersionAttribute())
            {
                case (int)DataVersionState.Missing: // XmlStorageSchemaIndex.NotSupported
                    FileReportWriter.AddError(
                        node.Name.LocalName, node.Name.ToString(),
                        FileReport.ErrorType.WrongNode, true);
                    return false;

                case 1: // XmlStorageSchemaIndex.V1 (other version's holder)
                    // V1 files have no type attribute, so a key read from them also sets the
                    // instruction kind to UseKey.
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst();
                         xmlKind != XmlKind.None;
                         xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            // These attributes are accepted and skipped silently, so they raise no
                            // warning.
                            case XmlKind.Version:
                            case XmlKind.Rev:
                            case XmlKind.Hotkey:
                            case XmlKind.Help:
                            case XmlKind.Coconut:
                            case XmlKind.Inch:
                            case XmlKind.CangeNr:
                            case XmlKind.AnlieferungschwNr:
                            case XmlKind.WarningAA:
                            case XmlKind.Vendor:
                                break;

                            case XmlKind.Key:
                                // On a failed key parse the instruction kind is left as it was,
                                // and the error is reported with the attribute kind.
                                if (node.AttribIteratorValue(out key))
                                {
                                    ypiInstruction = YpiInstructionKind.Key;
                                }
                                else
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName, xmlKind,
                                        FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            case XmlKind.Auto:
                                // Errors for auto and transparent report the node name in place of
                                // the attribute kind, unlike the key and type errors.
                                if (!node.AttribIteratorValue(out isAuto))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName, node.Name.LocalName,
                                        FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            case XmlKind.Transparent:
                                if (!node.AttribIteratorValue(out isTransparent))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName, node.Name.LocalName,
                                        FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            // Attributes this field does not know are only warned about, so newer
                            // files still load.
                            default:
                                FileReportWriter.AddWarning(
                                    node.Name.LocalName, xmlKind,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;

                case 2: // XmlStorageSchemaIndex.V2 (other version's holder)
                case 3: // XmlStorageSchemaIndex.V3
                    // V2 and V3 share one reader; unlike V1, reading a key here leaves the
                    // instruction kind untouched, which comes from the type attribute instead.
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst();
                         xmlKind != XmlKind.None;
                         xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.Version:
                            case XmlKind.Rev:
                            case XmlKind.Hotkey:
                            case XmlKind.Help:
                            case XmlKind.Coconut:
                            case XmlKind.Inch:
                            case XmlKind.CangeNr:
                            case XmlKind.AnlieferungschwNr:
                            case XmlKind.WarningAA:
                            case XmlKind.Vendor:
                                break;

                            case XmlKind.Key:
                                if (!node.AttribIteratorValue(out key))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName, xmlKind,
                                        FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            case XmlKind.Type:
                                string sKind;
                                // The type must be the enum name as Save writes it; Enum.TryParse
                                // also accepts a numeric string.
                                if (!node.AttribIteratorValue(out sKind) ||
                                    !Enum.TryParse(sKind, out ypiInstruction))

                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName, xmlKind,
                                        FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            case XmlKind.b0: // Auto, the name the base Save writes
                                if (!node.AttribIteratorValue(out isAuto))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName, node.Name.LocalName,
                                        FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            case XmlKind.b1: // Transparent, the name the base Save writes
                                if (!node.AttribIteratorValue(out isTransparent))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName, node.Name.LocalName,
                                        FileReport.ErrorType.InvalidValue);
                                }
                                break;

                            default:
                                FileReportWriter.AddWarning(
                                    node.Name.LocalName, xmlKind,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;

                default:
                    FileReportWriter.AddError(
                        node.Name.LocalName, "VersionAttribute",
                        FileReport.ErrorType.InvalidValue);
                    break;
            }

            // The result is true even after reported errors; callers read the file report to learn
            // about bad values.
            return true;
        }

        /// <summary>
        /// Method to prepare data fo the storing to sintral.
        /// </summary>
        /// <param name="text">The parsed value.</param>
        /// <returns>true if the parsing was successful.</returns>
        public override bool Parse(string text)
        {
            // Only the key is parsed; the instruction kind and the mode flags are left unchanged.
            return Key16.TryParse(text, out key);
        }

        /// <summary>
        ///  IsEqual method for derived class tests.
        /// </summary>
        /// <param name="other">Class to comper with.</param>
        /// <returns>true if both classes contains the same type of data in the same content.</returns>
        internal override bool IsEqual(ControlDataBase other)
        {
            // The base comparison settles null, reference and kind differences, and the shared
            // state; only CheckForDetails reaches the field-specific check.
            CompareResult compareResult = BaseIsEqual(this, other);
            if (compareResult != CompareResult.CheckForDetails)
            {
                return (compareResult == CompareResult.Equal);
            }

            // derived class
            ControlDataYpi otherCasted = (ControlDataYpi)other;

            // Keys are compared by numeric value, matching how SetKey detects a change.
            return (key.Key == otherCasted.key.Key) &&
                   (ypiInstruction == otherCasted.ypiInstruction);
        }
    }
}
