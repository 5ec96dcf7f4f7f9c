/*
 * Control data of kind CA whose explicit payload is a Key16 key and a start flag. The Key property
 * yields null in auto or transparent mode, and SetKey moves the object into explicit mode. Save
 * writes the base version and mode attributes, then c0 and c1 only in explicit mode, while Load
 * reads them back attribute by attribute and reports problems through FileReportWriter instead of
 * throwing. Equality defers to BaseIsEqual and compares key and start flag only when both sides
 * are explicit.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    #region ControlDataCA
    internal class ControlDataCA :
        ControlDataBase,
        IControlDataCA,
        IControlDataCARw
    {
        #region Members
        private Key16 key;
        private Boolean isStart;
        #endregion
        #region Properties
        public override ControlDataKind Kind { get { return ControlDataKind.CA; } }
        #endregion
        #region Constructors
        public ControlDataCA() { }
        /// <summary>
        /// Passing a key chooses explicit mode through base(false); the parameterless constructor
        /// leaves the object in auto mode with the key at its default value.
        /// </summary>
        public ControlDataCA(Key16 value) : base(false)
        {
            key = value;
        }
        #endregion
        /// <summary>
        /// Called by the base IsAuto and IsTransparent setters before a mode change, so the start
        /// flag is cleared as well as the key.
        /// </summary>
        public override void Reset()
        {
            key = Key16.Empty;
            isStart = false;
        }

        /// <summary>
        /// Hides the base GetWriteable with a typed result; it clones on IsUndoAbility alone and
        /// does not look at IsDefaultBuffer as the base version does.
        /// </summary>
        public IControlDataCARw GetWriteable()
        {
            if (IsUndoAbility)
            {
                return (IControlDataCARw)PhxClone();
            }
            return this;
        }

        public Key16? Key
        {
            get { return isAuto || isTransparent ? new Key16?() : new Key16?(key); }
        }

        public void SetKey(Key16 newKey)
        {
            // The mode test makes a call with an unchanged key still leave auto or transparent
            // mode. Reset is not called, so isStart keeps whatever value it had.
            if (key.Key != newKey.Key || isAuto || isTransparent)
            {
                key = newKey;
                isAuto = false;
                isTransparent = false;
            }
        }

        public Boolean IsStart
        {
            get { return isStart; }
            set { isStart = value; }
        }

        public override string ToString()
        {
            return $"ControlDataCA: A:{IsAuto} T:{IsTransparent} Key:{Key} IsStart: {IsStart}";
        }
        #region Save / Load
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema decides the format: -1 means this data is not stored and no node is
            // returned, 1 is the only written format, and any other value throws.
            int version = schema[StorageDataIdentifier.dataset099];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    Save(version, targetNode);
                    if (!isAuto && !isTransparent)
                    {
                        // Only the numeric part key.Key is written, cast to UInt16; c1 appears
                        // only when the start flag is true.
                        targetNode.SetAttributeValue("c0", (UInt16)key.Key);
                        if (isStart)
                            targetNode.SetAttributeValue("c1", isStart);
                    }
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            // Drops nodes carrying nothing beyond v. For example, an auto-mode object writes only
            // v, so null is returned; a transparent one writes b0 and b1 and its node is kept.
            if (!targetNode.HasElementsOrAttributesExceptV)
            {
                return null;
            }
            return targetNode;
        }
        public override bool Load(YElement node)
        {
            // A -1 version is treated as a wrong node and fails the load; an unknown version is
            // reported but the load still returns true, leaving all fields untouched.
            int version = node.VersionAttribute();

            switch (version)
            {
                case 1:
                    break;
                case -1:
                    FileReportWriter.AddError(
                        node.Name.LocalName,
                        node.Name.ToString(),
                        FileReport.ErrorType.WrongNode,
                        true);
                    return false;
                default:
                    FileReportWriter.AddError(
                        node.Name.LocalName,
                        "VersionAttribute",
                        FileReport.ErrorType.InvalidValue,
                        false);
                    return true;
            }

            // Attributes are matched by kind; descriptive metadata is skipped silently and
            // anything unrecognised gets a ValueIgnored warning. Absent attributes leave their
            // fields unchanged, and the mode flags are assigned directly, so Reset is not called
            // and the two flags are not checked against each other.
            for (var xmlInfo = node.AttribIteratorXmlKindFirst(); xmlInfo != XmlKind.XmlEnd; xmlInfo = node.AttribIteratorXmlKindNext())
            {
                switch (xmlInfo)
                {
                    case XmlKind.XmlDataDescription:
                        continue;
                    case XmlKind.XmlHelp:
                        continue;
                    case XmlKind.XmlName:
                        continue;
                    case XmlKind.XmlCategory1:
                        continue;
                    case XmlKind.XmlCategory2:
                        continue;
                    case XmlKind.XmlCategory3:
                        continue;
                    case XmlKind.XmlCategory4:
                        continue;
                    case XmlKind.XmlCategory5:
                        continue;
                    case XmlKind.XmlVersionNumber:
                        continue;
                    case XmlKind.XmlTypeName:
                        continue;
                    case XmlKind.XmlCaKeyNext:
                        if (!node.AttribIteratorValue(out key))
                        {
                            FileReportWriter.AddError(
                                node.Name.LocalName,
                                node.Name.LocalName,
                                FileReport.ErrorType.InvalidValue,
                                false);
                        }
                        continue;
                    case XmlKind.XmlCaIsStart:
                        if (!node.AttribIteratorValue(out isStart))
                        {
                            FileReportWriter.AddError(
                                node.Name.LocalName,
                                node.Name.LocalName,
                                FileReport.ErrorType.InvalidValue,
                                false);
                        }
                        continue;
                    case XmlKind.XmlIsAuto:
                        if (!node.AttribIteratorValue(out isAuto))
                        {
                            FileReportWriter.AddError(
                                node.Name.LocalName,
                                node.Name.LocalName,
                                FileReport.ErrorType.InvalidValue,
                                false);
                        }
                        continue;
                    case XmlKind.XmlIsTransparent:
                        if (!node.AttribIteratorValue(out isTransparent))
                        {
                            FileReportWriter.AddError(
                                node.Name.LocalName,
                                node.Name.LocalName,
                                FileReport.ErrorType.InvalidValue,
                                false);
                        }
                        continue;
                }
                FileReportWriter.AddWarning(
                    node.Name.LocalName,
                    node.Name.LocalName,
                    FileReport.WarningType.ValueIgnored);
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Replaces only the key; mode and start flag are unchanged, so in auto or transparent mode
        /// the parsed key stays hidden from Key.
        /// </summary>
        public override bool Parse(string text)
        {
            return Key16.TryParse(text, out key);
        }
        internal override bool IsEqual(ControlDataBase other)
        {
            CompareResult result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
            {
                return result == CompareResult.Equal;
            }
            // BaseIsEqual has already matched Kind and found both sides explicit, so the payloads
            // decide: keys by their Key value, plus the start flag.
            ControlDataCA otherObject = (ControlDataCA)other;
            return key.Key == otherObject.key.Key && isStart == otherObject.isStart;
        }
    }
    #endregion // ControlDataCA
}
