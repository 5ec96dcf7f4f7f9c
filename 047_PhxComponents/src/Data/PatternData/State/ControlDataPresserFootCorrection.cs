/*
 * Holds one presser-foot-correction setting as a Key16 on top of ControlDataBase's isAuto and
 * isTransparent flags. While either flag is set, the getter returns null instead of the key.
 * SetKey and IsEqual compare only key.Key, and Save writes only that part. Load reads it back from
 * a version 1 YElement node. With IsUndoAbility set, GetWriteable gives a PhxClone copy to change
 * in place of this instance.
 */
using Phx.Components.Data;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    class ControlDataPresserFootCorrection : ControlDataBase, IControlDataPresserFootCorrection, IControlDataPresserFootCorrectionRw
    {
        /// <summary>
        /// Kept while the item is auto or transparent; both Key and Save check the flags before
        /// exposing it.
        /// </summary>
        Key16 key;

        public ControlDataPresserFootCorrection()
        {
        }

        public ControlDataPresserFootCorrection(Key16 key)
            : base(false)
        {
            this.key = key;
        }

        public IControlDataPresserFootCorrectionRw GetWriteable()
        {
            // Returns the PhxClone result when IsUndoAbility is true, else this instance, so
            // callers must write through the returned object.
            return IsUndoAbility ? (IControlDataPresserFootCorrectionRw)PhxClone() : this;
        }

        public override ControlDataKind Kind
        {
            get { return ControlDataKind.PresserFootCorrection; }
        }

        public override void Reset()
        {
            // Resets the key to Key16.Empty but leaves both flags as they are.
            key = Key16.Empty;
        }

        public Key16? Key
        {
            // Hides the key as null for auto or transparent items; the field is not cleared.
            get
            {
                if (isAuto || isTransparent)
                    return null;
                return key;
            }
        }
        public void SetKey(Key16 newKey)
        {
            // Compares only the Key part: for a plain item, a newKey with an equal Key is ignored.
            // If a flag is set, newKey is always stored and both flags are cleared, which turns
            // the item plain.
            if ((key.Key != newKey.Key) || isAuto || isTransparent)
            {
                key = newKey;
                isAuto = false;
                isTransparent = false;
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The version comes from dataset294: -1 writes nothing and returns null, 1 writes base
            // data and the key, and any other number throws VersionNotFoundException with the type
            // name and the number.
            switch (schema[StorageDataIdentifier.dataset294])
            {
                case -1:
                    return null;

                case 1:
                    {
                        Save(1, targetNode);
                        if (!isAuto && !isTransparent)
                        {
                            // Written as (int)key.Key and only when neither flag is set, so an
                            // auto or transparent item saves no key.
                            targetNode.SetAttributeValue("c0", (int)key.Key);
                        }
                        break;
                    }
                default: throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset294]);
            }

            // When HasElementsOrAttributesExceptV says the node holds nothing but the version,
            // null is returned instead of the node.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            int version = node.VersionAttribute();
            switch (version)
            {
                case 1:
                    {
                        // Attributes are read one at a time until XmlKind.None; errors in values
                        // are logged and do not stop the loop or change the true result.
                        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                case XmlKind.Version:
                                case XmlKind.IsAuto:
                                case XmlKind.IsTransparent:
                                case XmlKind.BaseReserved4:
                                case XmlKind.BaseReserved5:
                                case XmlKind.BaseReserved6:
                                case XmlKind.BaseReserved7:
                                case XmlKind.BaseReserved8:
                                case XmlKind.BaseReserved9:
                                case XmlKind.TypeMarker:
                                    break;

                                case XmlKind.PresserFootCorrectionKey:
                                    // A key that cannot be read logs InvalidValue with the kind;
                                    // the remaining attributes are still read.
                                    if (!node.AttribIteratorValue(out key))
                                        FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                // Older flag kinds write straight into the base flags, so a loaded
                                // item can come back auto or transparent.
                                case XmlKind.IsAuto_OLD:
                                    if (!node.AttribIteratorValue(out isAuto))
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                case XmlKind.IsTransparent_OLD:
                                    if (!node.AttribIteratorValue(out isTransparent))
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                    break;

                                // Any kind not handled above is ignored with a ValueIgnored
                                // warning.
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;
                    }
                // The only false result: a version of -1 logs WrongNode with true.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // Other versions log an error, skip every attribute and return true.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                    break;
            }

            return true;
        }

        public override bool Parse(string text)
        {
            // Sets key from text through Key16.TryParse and does not touch the flags.
            return Key16.TryParse(text, out key);
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            // Returns BaseIsEqual's answer unless it is CheckForDetails; then the Key parts
            // decide, after a cast that throws if other is another type.
            var result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
                return result == CompareResult.Equal;

            ControlDataPresserFootCorrection controlData = (ControlDataPresserFootCorrection)other;
            return key.Key == controlData.key.Key;
        }
    }
}
