/*
 * Holds two presser-foot values, a type kind and a system side, on top of ControlDataBase's isAuto
 * and isTransparent flags. Both getters return null while either flag is set, and each setter
 * clears both flags. Save writes version 2 or 3 as the schema asks, and Load reads versions 1, 2
 * and 3. Versions 1 and 2 carry the Type10 type as Type10A or Type10B text, and the load path
 * turns that text back into Type10, while version 3 keeps the plain enum text. GetWriteable gives
 * a PhxClone copy to edit when IsUndoAbility is set.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    class ControlDataPresserFootE : ControlDataBase, IControlDataPresserFootE, IControlDataPresserFootERw
    {
        /// <summary>
        /// Both fields share the same isAuto and isTransparent flags, so they are hidden or shown
        /// together.
        /// </summary>
        PresserFootTypeKind presserFootTypeKind;
        PresserFootSystemSide systemSide;
        public ControlDataPresserFootE()
        {
            // Runs Reset so that a new item starts at the Front side; the type kind stays at its
            // enum default.
            Reset();
        }

        public IControlDataPresserFootERw GetWriteable()
        {
            // When IsUndoAbility is true, edits must go to the returned PhxClone copy; otherwise
            // this instance is returned.
            return IsUndoAbility ? (IControlDataPresserFootERw)PhxClone() : this;
        }

        public override ControlDataKind Kind
        {
            get { return ControlDataKind.PresserFootE; }
        }

        /// <summary>
        /// Only systemSide is reset, to Front; presserFootTypeKind keeps its current value, and the
        /// flags are not touched.
        /// </summary>
        public override void Reset()
        {
            // presserFootTypeKind = PresserFootTypeKind.PresserFoot; (other version: PresserFootTypeKind holds no PresserFoot)
            systemSide = PresserFootSystemSide.Front;
        }

        public PresserFootTypeKind? PresserFootType
        {
            // Null for auto or transparent items even though a type kind is stored.
            get
            {
                if (isAuto || isTransparent)
                    return null;
                return presserFootTypeKind;
            }
        }
        public void SetPresserFootType(PresserFootTypeKind value)
        {
            // Changing the type also clears both flags, which unhides systemSide too: on an auto
            // item, SetPresserFootType sets the type, and both getters then return the stored
            // values.
            if ((presserFootTypeKind != value) || isAuto || isTransparent)
            {
                presserFootTypeKind = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        public PresserFootSystemSide? SystemSide
        {
            // Follows the same flag rule as PresserFootType, so both are null or both have values.
            get
            {
                if (isAuto || isTransparent)
                    return null;
                return systemSide;
            }
        }
        public void SetSystemSide(PresserFootSystemSide value)
        {
            // Like SetPresserFootType, this clears both flags even when the side is equal, which
            // can expose a type kind that was never set.
            if ((systemSide != value) || isAuto || isTransparent)
            {
                systemSide = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // dataset299 picks the format: -1 returns null without writing, 2 and 3 write base
            // data and, for a plain item, both values, and any other number throws
            // VersionNotFoundException.
            switch (schema[StorageDataIdentifier.dataset299])
            {
                case -1:
                    return null;

                // In version 2, Type10 is written as the text Type10A; every other kind and the
                // side are written as their enum values.
                case 2:
                    {
                        Save(2, targetNode);
                        if (!isAuto && !isTransparent)
                        {
                            targetNode.SetAttributeValue("c0", presserFootTypeKind == PresserFootTypeKind.Type10 ? "Type10A" : (object)presserFootTypeKind); // version 3 is new because Type10 contains Type10A and Type10B
                            targetNode.SetAttributeValue("c1", systemSide);
                        }
                        break;
                    }
                case 3:
                    {
                        Save(3, targetNode);
                        if (!isAuto && !isTransparent)
                        {
                            // Version 3 writes the type kind as it is, Type10 included.
                            targetNode.SetAttributeValue("c0", presserFootTypeKind);
                            targetNode.SetAttributeValue("c1", systemSide);
                        }
                        break;
                    }
                default: throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset299]);
            }

            // If HasElementsOrAttributesExceptV finds nothing beyond the version, null is returned
            // in place of the node.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            int version = node.VersionAttribute();
            switch (version)
            {
                // Versions 1 and 2 share one reading path that accepts the Type10A and Type10B
                // text written by older saves.
                case 1:
                case 2:
                    {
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

                                case XmlKind.PresserFootType:
                                    {
                                        string text;
                                        // First tries the text as it stands. If reading or parsing
                                        // fails, Type10A or Type10B is retried as Type10, so
                                        // "Type10B" loads as Type10. Other text that still fails
                                        // logs InvalidValue and leaves presserFootTypeKind at the
                                        // default Enum.TryParse gives on failure.
                                        if (!node.AttribIteratorValue(out text) || !Enum.TryParse<PresserFootTypeKind>(text, out presserFootTypeKind))
                                        {
                                            bool type10 = false;
                                            if (text == "Type10A" || text == "Type10B")
                                            {
                                                type10 = true;
                                            }
                                            if (type10)
                                            {
                                                text = "Type10";
                                            }
                                            if (!Enum.TryParse<PresserFootTypeKind>(text, out presserFootTypeKind))
                                            {
                                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                            }
                                        }
                                        break;
                                    }
                                case XmlKind.PresserFootSystemSide:
                                    {
                                        string text;
                                        // The side must be text that Enum.TryParse accepts for
                                        // PresserFootSystemSide; if not, an error is logged and
                                        // loading goes on.
                                        if (!node.AttribIteratorValue(out text) || !Enum.TryParse<PresserFootSystemSide>(text, out systemSide))
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }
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

                                // Kinds not handled here give a ValueIgnored warning and change
                                // nothing.
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;
                    }
                // Version 3 parses the type without the Type10A/Type10B mapping; text that
                // Enum.TryParse rejects is logged as InvalidValue.
                case 3:
                    {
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
                                case XmlKind.PresserFootType:
                                    {
                                        string text;
                                        if (!node.AttribIteratorValue(out text) || !Enum.TryParse<PresserFootTypeKind>(text, out presserFootTypeKind))
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }
                                case XmlKind.PresserFootSystemSide:
                                    {
                                        string text;
                                        if (!node.AttribIteratorValue(out text) || !Enum.TryParse<PresserFootSystemSide>(text, out systemSide))
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        break;
                                    }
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
                // A version of -1 is the only case that returns false, after a WrongNode error
                // flagged true.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // Unknown versions log an error, read nothing and still return true, so both
                // fields keep their earlier values.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                    break;
            }

            return true;
        }

        public override bool Parse(string text)
        {
            // Parses only the type kind; systemSide and the flags stay as they were. A failed
            // parse returns false and leaves the enum default in the field.
            return Enum.TryParse<PresserFootTypeKind>(text, out presserFootTypeKind);
        }

        internal override bool IsEqual(ControlDataBase other)
        {
            // Unless BaseIsEqual answers CheckForDetails, its answer decides. Otherwise both the
            // type kind and the side must match, and the cast throws if other is another type.
            var result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
                return result == CompareResult.Equal;

            ControlDataPresserFootE controlData = (ControlDataPresserFootE)other;
            return presserFootTypeKind == controlData.presserFootTypeKind && systemSide == controlData.systemSide;
        }
    }
}
