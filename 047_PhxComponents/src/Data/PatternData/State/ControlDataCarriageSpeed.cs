/*
 * Control data of kind CarriageSpeed whose explicit payload is a single Key16 key. It follows the
 * same pattern as the other control data types: Key is null outside explicit mode, SetKey forces
 * explicit mode, Save emits c0 with the numeric key only when explicit, and Load restores key and
 * mode flags from a version-1 node.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    #region ControlDataCarriageSpeed

    internal class ControlDataCarriageSpeed :
        ControlDataBase,
        IControlDataCarriageSpeed,
        IControlDataCarriageSpeedRw
    {
        #region Members
        private Key16 key;
        #endregion
        #region Properties
        public override ControlDataKind Kind { get { return ControlDataKind.CarriageSpeed; } }
        #endregion
        #region Constructors
        public ControlDataCarriageSpeed() { }
        /// <summary>
        /// A key argument yields explicit mode, so Key immediately returns it.
        /// </summary>
        public ControlDataCarriageSpeed(Key16 key) : base(false)
        {
            this.key = key;
            this.isAuto = false;
            this.isTransparent = false;
        }
        #endregion
        /// <summary>
        /// Returns a clone when IsUndoAbility is true, else this; callers must continue with the
        /// returned object.
        /// </summary>
        public IControlDataCarriageSpeedRw GetWriteable()
        {
            if (IsUndoAbility)
            {
                return (IControlDataCarriageSpeedRw)PhxClone();
            }
            return this;
        }

        public Key16? Key
        {
            get { return isAuto || isTransparent ? new Key16?() : new Key16?(key); }
        }

        /// <summary>
        /// Only the key is cleared, as it is the sole payload; the base setters call this before
        /// changing mode.
        /// </summary>
        public override void Reset()
        {
            key = Key16.Empty;
        }

        public void SetKey(Key16 newKey)
        {
            // For example, with a key whose Key is 5 stored in auto mode, SetKey with Key 5 still
            // runs the body and leaves explicit mode with that key; with the same key already
            // explicit it does nothing.
            if (key.Key != newKey.Key || isAuto || isTransparent)
            {
                key = newKey;
                isAuto = false;
                isTransparent = false;
            }
        }

        public override string ToString()
        {
            return $"ControlDataCarriageSpeed: A:{IsAuto} T:{IsTransparent} Key:{Key}";
        }

        #region Save / Load
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // dataset101 selects the format: -1 returns null without touching targetNode, 1
            // writes, anything else throws.
            int version = schema[StorageDataIdentifier.dataset101];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    Save(version, targetNode);
                    if (!isAuto && !isTransparent)
                    {
                        // Written only in explicit mode, so auto and transparent nodes never carry
                        // c0 and Load keeps the previous key for them.
                        targetNode.SetAttributeValue("c0", (UInt16)key.Key);
                    }
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            // An auto-mode object ends up with v alone and returns null; a transparent one keeps
            // b0 and b1.
            if (!targetNode.HasElementsOrAttributesExceptV)
            {
                return null;
            }
            return targetNode;
        }
        public override bool Load(YElement node)
        {
            // Only version 1 is read; -1 aborts with false, other versions are reported and
            // skipped with true.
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

            // Metadata kinds are skipped, the key and mode flags are read into the fields, and
            // errors are logged and passed over so the loop always reaches XmlEnd.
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
                    case XmlKind.XmlCarriageSpeedKeyNext:
                        // A failing key read is reported with the attribute kind rather than the
                        // node name as the second detail.
                        if (!node.AttribIteratorValue(out key))
                        {
                            FileReportWriter.AddError(
                                node.Name.LocalName,
                                xmlInfo,
                                FileReport.ErrorType.InvalidValue,
                                false);
                        }
                        continue;
                    case XmlKind.XmlIsAuto:
                        // Flags bypass the IsAuto and IsTransparent setters, so a loaded key is
                        // not wiped by Reset.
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
        /// Only the key is replaced; a parsed key stays hidden while auto or transparent.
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
            // Both sides are explicit here, so only the numeric key values are compared.
            ControlDataCarriageSpeed otherObject = (ControlDataCarriageSpeed)other;
            return key.Key == otherObject.key.Key;
        }
    }

    #endregion
}
