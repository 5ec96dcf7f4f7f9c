/*
 * Holds one needle-bed-distance setting as a Key16 on top of ControlDataBase's isAuto and
 * isTransparent flags, and the getter hides the key as null while either flag is set. The key's
 * Key part is what counts: SetKey, IsEqual and Save all use key.Key. Save and Load map the item to
 * a YElement node under storage version 1. GetWriteable returns a PhxClone copy to edit when
 * IsUndoAbility is set.
 */
using Phx.Components.Data;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    class ControlDataNeedleBedDistance : ControlDataBase, IControlDataNeedleBedDistance, IControlDataNeedleBedDistanceRw
    {
        /// <summary>
        /// Stored key, kept while the item is auto or transparent so it can show again once the
        /// flags are cleared.
        /// </summary>
        Key16 key;

        public ControlDataNeedleBedDistance()
        {
        }

        public ControlDataNeedleBedDistance(Key16 key)
            : base(false)
        {
            this.key = key;
        }

        public IControlDataNeedleBedDistanceRw GetWriteable()
        {
            // With IsUndoAbility set, changes go to the PhxClone result and this instance stays as
            // it was; otherwise this object itself is returned.
            return IsUndoAbility ? (IControlDataNeedleBedDistanceRw)PhxClone() : this;
        }

        public override ControlDataKind Kind
        {
            get { return ControlDataKind.NeedleBedDistance; }
        }

        public override void Reset()
        {
            // Only the key goes back to Key16.Empty; isAuto and isTransparent are not touched
            // here.
            key = Key16.Empty;
        }

        public Key16? Key
        {
            // Null whenever isAuto or isTransparent is set, even though the field still holds a
            // key.
            get
            {
                if (isAuto || isTransparent)
                    return null;
                return key;
            }
        }
        public void SetKey(Key16 newKey)
        {
            // Only key.Key is compared, so a newKey whose Key part is equal does not replace the
            // stored Key16 unless a flag is set; when a flag is set the whole newKey is stored and
            // both flags are cleared.
            if ((key.Key != newKey.Key) || isAuto || isTransparent)
            {
                key = newKey;
                isAuto = false;
                isTransparent = false;
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // dataset362 in the schema picks the version: -1 skips the item with null, 1 writes
            // base data plus the key, and other numbers throw VersionNotFoundException.
            switch (schema[StorageDataIdentifier.dataset362])
            {
                case -1:
                    return null;

                case 1:
                    {
                        Save(1, targetNode);
                        if (!isAuto && !isTransparent)
                        {
                            // Only key.Key is written, cast to int, and only for a plain item.
                            targetNode.SetAttributeValue("c0", (int)key.Key);
                        }
                        break;
                    }
                default: throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset362]);
            }

            // A node holding nothing beyond its version, per HasElementsOrAttributesExceptV, is
            // returned as null.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            int version = node.VersionAttribute();
            switch (version)
            {
                case 1:
                    {
                        // The loop reads attribute kinds until XmlKind.None, and a bad value only
                        // logs an error, so version 1 always ends with true.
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

                                case XmlKind.NeedleBedDistanceKey:
                                    // If the key cannot be read, an InvalidValue error is logged
                                    // with the kind and reading goes on.
                                    if (!node.AttribIteratorValue(out key))
                                        FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                // Older flag kinds are read straight into isAuto and
                                // isTransparent.
                                case XmlKind.IsAuto_OLD:
                                    if (!node.AttribIteratorValue(out isAuto))
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                case XmlKind.IsTransparent_OLD:
                                    if (!node.AttribIteratorValue(out isTransparent))
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                    break;

                                // Unknown kinds are skipped with a ValueIgnored warning.
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;
                    }
                // Only here does Load return false, after logging WrongNode with true.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // Unknown versions log an error, read no attributes and still return true.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                    break;
            }

            return true;
        }

        public override bool Parse(string text)
        {
            // Fills key from text through Key16.TryParse; the flags stay as they were, so the
            // getter may still return null afterwards.
            return Key16.TryParse(text, out key);
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            // BaseIsEqual settles the result unless it answers CheckForDetails; only then are the
            // Key parts compared, and the cast throws if other is of another type.
            var result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
                return result == CompareResult.Equal;

            ControlDataNeedleBedDistance controlData = (ControlDataNeedleBedDistance)other;
            return key.Key == controlData.key.Key;
        }
    }
}
