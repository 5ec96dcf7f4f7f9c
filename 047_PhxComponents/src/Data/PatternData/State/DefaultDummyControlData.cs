/*
 * Control data without a payload of its own, used to load and save a ControlDataKind together with
 * the shared auto and transparent flags. Load with an out kind accepts version 1 or 2 nodes, reads
 * the kind and flags, and reports problems through FileReportWriter. Save with an explicit kind
 * writes the base version and flag attributes plus the kind as a0. The kind is not stored in the
 * object, so the caller must keep what Load returns and pass it back into Save.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    internal class DefaultDummyControlData : ControlDataBase, IDefaultDummyControlData
    {
        #region Properties
        /// <summary>
        /// Reports the enum's zero value rather than a loaded kind; the kind read by Load reaches
        /// the caller only through its out parameter.
        /// </summary>
        public override ControlDataKind Kind { get { return (ControlDataKind)0 /* other version: ControlDataKind.Undefined (no such kind here) */; } }
        #endregion

        /// <summary>
        /// These properties hide the base IsAuto and IsTransparent. They read and write the
        /// isAuto and isTransparent fields that Load fills, so reads through this type see
        /// loaded values.
        /// </summary>
        public bool IsAuto { get { return isAuto; } set { isAuto = value; } }
        public bool IsTransparent { get { return isTransparent; } set { isTransparent = value; } }

        #region Functions
        public override void Reset()
        {
            throw new NotImplementedException();
        }
        public bool IsEqual(IControlDataBase other)
        {
            throw new NotImplementedException();
        }
        public bool IsEqual(IControlDataBaseRw other)
        {
            throw new NotImplementedException();
        }
        internal override bool IsEqual(ControlDataBase other)
        {
            throw new NotImplementedException();
        }
        public IControlDataBaseRw GetWriteable()
        {
            throw new NotImplementedException();
        }
        IControlDataBaseRw IPhxCloneable<IControlDataBaseRw>.PhxClone()
        {
            throw new NotImplementedException();
        }
        public IControlDataBase PhxClone()
        {
            throw new NotImplementedException();
        }
        public override bool Parse(string text)
        {
            throw new NotImplementedException();
        }
        public override bool Load(YElement node)
        {
            throw new NotImplementedException();
        }
        #endregion
        /// <summary>
        /// kind starts at the enum's zero value, so every early return and a missing or unreadable
        /// kind attribute leave it there.
        /// </summary>
        public bool Load(YElement node, out ControlDataKind kind)
        {
            kind = (ControlDataKind)0 /* other version: ControlDataKind.Undefined (no such kind here) */;

            int version = node.VersionAttribute();

            // Versions 1 and 2 are read identically; -1 fails with WrongNode, and any other
            // version is reported but returns true with kind at zero and flags unchanged.
            switch (version)
            {
                case 1:
                case 2:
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
                    case XmlKind.XmlControlDataKind:
                        string controlDataKind;
                        // Enum.TryParse runs only after the text was read; on failure it sets kind
                        // to the zero value, and the error names the attribute kind.
                        if (!(node.AttribIteratorValue(out controlDataKind)
                            && Enum.TryParse(controlDataKind, out kind)))
                        {
                            FileReportWriter.AddError(
                                node.Name.LocalName,
                                xmlInfo,
                                FileReport.ErrorType.InvalidValue,
                                false);
                        }
                        continue;
                    case XmlKind.XmlIsAuto:
                        // Absent flag attributes leave the fields as they were, such as auto mode
                        // from the implicit parameterless base constructor.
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
                // Any other attribute is reported as ignored, with its kind as detail, and the
                // loop continues.
                FileReportWriter.AddWarning(
                    node.Name.LocalName,
                    xmlInfo,
                    FileReport.WarningType.ValueIgnored);
            }
            return true;
        }
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            throw new NotImplementedException();
        }
        public YElement Save(IStorageSchema schema, YElement targetNode, ControlDataKind controlDataKind)
        {
            // dataset338 picks the format: -1 skips saving and returns null, 1 writes, any other
            // value throws.
            int version = schema[StorageDataIdentifier.dataset338];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    // Resolves to the base Save(int, YElement), which writes v and the non-auto
                    // flags b0 and b1.
                    Save(version, targetNode);
                    // The kind is supplied by the caller and written on every version-1 save.
                    targetNode.SetAttributeValue("a0", controlDataKind);
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            // Tests HasAttributes instead of HasElementsOrAttributesExceptV, so with a0 just set
            // the node is returned even in auto mode, where no flag attribute is written.
            if (!targetNode.HasAttributes)
            {
                return null;
            }
            return targetNode;
        }
    }
}
