/*
 * Holds one machine-stop byte for pattern state data on top of ControlDataBase's isAuto and
 * isTransparent flags. While either flag is set, the public getter hides the byte as null, and the
 * setter clears both flags. Save and Load move the byte to and from a YElement node under storage
 * version 1, and IsEqual compares through BaseIsEqual before comparing the byte. GetWriteable
 * hands out a PhxClone copy when IsUndoAbility is set, so changes then land on the copy.
 */
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    class ControlDataMachineStop : ControlDataBase, IControlDataMachineStop, IControlDataMachineStopRw
    {
        /// <summary>
        /// Raw value, kept even while the item is auto or transparent; that is why reads go through
        /// McStopDeziSec and why Save checks the flags.
        /// </summary>
        byte mcStopDeziSec;

        public ControlDataMachineStop()
        {
        }

        public ControlDataMachineStop(byte value)
            : base(false)
        {
            this.mcStopDeziSec = value;
        }

        /// <summary>
        /// When IsUndoAbility is true the caller writes into the PhxClone result and this instance
        /// stays as it was; otherwise edits go straight to this object.
        /// </summary>
        public IControlDataMachineStopRw GetWriteable()
        {
            return IsUndoAbility ? (IControlDataMachineStopRw)PhxClone() : this;
        }

        public override ControlDataKind Kind
        {
            get { return ControlDataKind.MachineStop; }
        }

        public override void Reset()
        {
            mcStopDeziSec = 0;
        }

        /// <summary>
        /// Returns null, not the stored byte, whenever isAuto or isTransparent is set; the byte is
        /// still kept and shows again once both flags are cleared.
        /// </summary>
        public byte? McStopDeziSec
        {
            get
            {
                if (isAuto || isTransparent)
                    return null;
                return mcStopDeziSec;
            }
        }
        public void SetMcStopDeziSec(byte delay)
        {
            // Writes even when the value is unchanged if a flag is set, so the call also makes the
            // item plain: with isAuto true and the field at 5, SetMcStopDeziSec(5) keeps 5 but
            // clears isAuto, and the getter then gives 5 instead of null.
            if ((mcStopDeziSec != delay) || isAuto || isTransparent)
            {
                mcStopDeziSec = delay;
                isAuto = false;
                isTransparent = false;
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema picks the version for dataset118: -1 writes nothing and returns null, 1
            // writes the base part and the byte, and any other number throws
            // VersionNotFoundException naming the type and the number.
            switch (schema[StorageDataIdentifier.dataset118])
            {
                case -1:
                    return null;

                case 1:
                    {
                        Save(1, targetNode);
                        // The byte is left out for auto or transparent items, matching the getter
                        // that hides it.
                        if (!isAuto && !isTransparent)
                        {
                            targetNode.SetAttributeValue("c0", (int)mcStopDeziSec);
                        }
                        break;
                    }
                default: throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset118]);
            }

            // Gives null instead of the node when HasElementsOrAttributesExceptV finds nothing
            // written beyond the version.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            int version = node.VersionAttribute();
            // A bad attribute value only logs to FileReportWriter and reading goes on, so the
            // result is true in every case but a version of -1.
            switch (version)
            {
                case 1:
                    {
                        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                // These kinds are passed over without reading and without a
                                // warning.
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

                                case XmlKind.McStopDeziSec:
                                    if (!node.AttribIteratorValue(out this.mcStopDeziSec))
                                        FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                // The older kinds set the base flags directly, so such a file can
                                // load the item as auto or transparent.
                                case XmlKind.IsAuto_OLD:
                                    if (!node.AttribIteratorValue(out isAuto))
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                case XmlKind.IsTransparent_OLD:
                                    if (!node.AttribIteratorValue(out isTransparent))
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                    break;

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;
                    }
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // Any other version logs an error, reads no attributes and still returns true,
                // leaving the fields as they were.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                    break;
            }

            return true;
        }

        public override bool Parse(string text)
        {
            // Sets the field from text without touching the flags: "12" stores 12, while "300"
            // returns false and, as byte.TryParse does on failure, leaves 0.
            return byte.TryParse(text, out this.mcStopDeziSec);
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            var result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
                return result == CompareResult.Equal;

            // The cast throws InvalidCastException if other is not this type once BaseIsEqual has
            // answered CheckForDetails.
            ControlDataMachineStop controlData = (ControlDataMachineStop)other;
            return mcStopDeziSec == controlData.mcStopDeziSec;
        }
    }
}
