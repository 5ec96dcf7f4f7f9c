/*
 * Restores a row's control data from an XML byte array, copies front and rear needle ranges of one
 * needle data kind from this row into a target row, and clears obsolete bits from form-flag arrays
 * read from old files. Each needle copy gets a writeable buffer from the target row, copies into
 * its opened direct data with Array.Copy, closes it as changed and stores it back with Set.
 * RowMetaData keeps the row it was built with and writes parsed knit in/out information into it
 * during Load.
 */
namespace Phx.Components.Data.PatternData.State {
    using System;
    using System.IO;
    using System.Xml.Linq;
    using Exception = System.Exception;
    using JetBrains.Annotations;
    using Phx.Components.Data.PatternData.CustomMeta;

    internal partial class RowData : IRowData, IDataContractRef, IDataContract
    {
        /// <summary>
        /// Mask of form-flag bits that CleanFormFlagsAfterLoadingOldFiles clears from every needle
        /// entry.
        /// </summary>
        private const FormFlags ObsoleteFormFlags = (FormFlags)0xF0040;

        #region Load

        /// <summary>
        /// Returns false on the first element whose load fails or on any exception, and true
        /// otherwise. Elements loaded before a failure stay set in the row.
        /// </summary>
        public bool LoadFromNative(Byte[] xmlArr)
        {
            try
            {
                var ms = new MemoryStream(xmlArr); ms.Position = 0;
                foreach (var element in YElement.Load(ms).Elements())
                {
                    // Drops the first 11 characters of the element name to get the kind name. A
                    // name shorter than that makes Substring throw, which the catch turns into
                    // false.
                    var row = element.Name.LocalName.Substring(11);
                    // Elements whose remaining name is not a ControlDataKind are skipped without
                    // error.
                    if (Enum.TryParse(row, out ControlDataKind kind))
                    {
                        // Load runs on the PhxClone result of the stored or default entry, and
                        // only a successful load is written back with Set.
                        ControlDataBase controlData = (ControlDataBase)this.GetOrDefault(kind).PhxClone();
                        if (!controlData.Load(element))
                        {
                            return false;
                        }
                        // Stored under the Kind the loaded data reports, not the kind parsed from
                        // the element name.
                        Set(controlData.Kind, (IControlDataBaseRw)controlData);
                    }
                }
            }
            catch (Exception)
            {
                // Malformed XML, a short element name or a failed cast all end here as false.
                return false;
            }
            return true;
        }
        #endregion

        #region Private methodes

        /// <summary>
        /// Copies the front needle data of the given kind into the target row.
        /// </summary>
        /// <param name="a"><see cref="NeedleCopyContext"/></param>
        /// <param name="b"><see cref="NeedleKindContext"/></param>
        /// <typeparam name="T">NeedleData of type T</typeparam>
        private void CopyFrontNeedles<T>(ref NeedleCopyContext a, ref NeedleKindContext b)
            where T : struct
        {
            NeedleDataBase<T> Read;
            

            if (false /* a.targetRow.State.StateKind == StateKind.trans: other version, no such member here */ || false /* a.targetRow.State.StateKind == StateKind.undoRedo: other version, no such member here */)
            {
                var O1 = this.GetOrDefault<NeedleDataBase<T>>(b.kind);


                var writeable = CopyAreaHelper<T>(O1, a.fromNeedle, a.countNeedle);
                T dv = (T)a.targetRow.State.DefaultNeedleData.GetDefaultValue(b.kind);
                Read = NeedleDataBase<T>.Create(b.kind, writeable, dv);
            }
            else
            {
                // Takes a writeable form of the target row's current or default data for this
                // kind, so needles outside the copied range keep the target's values.
                Read = (NeedleDataBase<T>)a.targetRow.GetOrDefault(b.kind).GetWriteable();
            }

            ((NeedleDataBase<T>)this.GetOrDefault(b.kind)).TryGetInternalBuffer(out T[] source);
            // Copies countNeedle entries from this row starting at fromNeedle into the target
            // starting at toNeedle; for example from 10, to 0, count 5 moves source[10..14] into
            // target[0..4]. Both ranges must fit their arrays or Array.Copy throws.
            Array.Copy(source, a.fromNeedle, Read.OpenDirectData(), a.toNeedle, a.countNeedle);
            // Closing with true marks the buffer as changed before it is stored in the target row.
            Read.CloseDirectData(true);
            a.targetRow.Set(b.kind, Read);
        }

        /// <summary>
        /// Copies the rear needle data of the given kind into the target row.
        /// </summary>
        /// <param name="a"><see cref="NeedleCopyContext"/></param>
        /// <param name="b"><see cref="NeedleKindContext"/></param>
        /// <typeparam name="T">NeedleData of type T</typeparam>
        private void CopyRearNeedles<T>(ref NeedleCopyContext a, ref NeedleKindContext b)
            where T : struct
        {
            NeedleDataBase<T> Read;
            

            if (false /* a.targetRow.State.StateKind == StateKind.trans: other version, no such member here */ || false /* a.targetRow.State.StateKind == StateKind.undoRedo: other version, no such member here */)
            {
                var O1 = this.GetOrDefault<NeedleDataBase<T>>(b.kind);


                var writeable = CopyAreaHelper<T>(O1, a.fromNeedleRear, a.countNeedleRear);
                T dv = (T)a.targetRow.State.DefaultNeedleData.GetDefaultValue(b.kind);
                Read = NeedleDataBase<T>.Create(b.kind, writeable, dv);
            }
            else
            {
                Read = (NeedleDataBase<T>)a.targetRow.GetOrDefault(b.kind).GetWriteable();
            }

            ((NeedleDataBase<T>)this.GetOrDefault(b.kind)).TryGetInternalBuffer(out T[] source);
            // Same copy as the front case but driven by the rear fields, so front and rear ranges
            // can differ in start, destination and length.
            Array.Copy(source, a.fromNeedleRear, Read.OpenDirectData(), a.toNeedleRear, a.countNeedleRear);
            Read.CloseDirectData(true);
            a.targetRow.Set(b.kind, Read);
        }

        /// <summary>
        /// Is used to maintain compatibility when loading files containing a form flag that is no longer required
        /// </summary>
        /// <param name="formFlags"></param>
        private void CleanFormFlagsAfterLoadingOldFiles(NeedleDataFormFlags formFlags)
        {
            // Necessary form flags were moved because we ran out of space, the following removes old form flags...
            var formFlagsArrayOrg = formFlags.OpenDirectData();
            // Tracks whether any entry changed, so CloseDirectData is told about a change only
            // when bits were actually cleared.
            bool wasDirty = false;
            for (int needleCounter = 0; needleCounter < formFlagsArrayOrg.Length; needleCounter++)
            {
                // Only entries carrying at least one obsolete bit are rewritten; all other bits of
                // the entry are kept by the AND with the inverted mask.
                if ((formFlagsArrayOrg[needleCounter] & ObsoleteFormFlags) != 0)
                {
                    formFlagsArrayOrg[needleCounter] = formFlagsArrayOrg[needleCounter] & ~ObsoleteFormFlags; // Set all old bits to 0
                    wasDirty = true;
                }
            }
            formFlags.CloseDirectData(wasDirty);
        }

        /// <summary>
        /// Same cleanup as the overload above, for the L1 form-flag type.
        /// </summary>
        private void CleanFormFlagsAfterLoadingOldFiles(NeedleDataFormFlagsL1 formFlags)
        {
            // Necessary form flags were moved because we ran out of space, the following removes old form flags...
            var formFlagsArrayOrg = formFlags.OpenDirectData();
            bool wasDirty = false;
            for (int needleCounter = 0; needleCounter < formFlagsArrayOrg.Length; needleCounter++)
            {
                if ((formFlagsArrayOrg[needleCounter] & ObsoleteFormFlags) != 0)
                {
                    formFlagsArrayOrg[needleCounter] = formFlagsArrayOrg[needleCounter] & ~ObsoleteFormFlags;
                    wasDirty = true;
                }
            }
            formFlags.CloseDirectData(wasDirty);
        }
        #endregion

        #region Structures(Private)

        /// <summary>
        /// Describes one copy call: the target row plus separate start, destination and count
        /// values for the front and the rear needle ranges.
        /// </summary>
        private struct NeedleCopyContext
        {
            public IRowData targetRow;

            public RowData sourceRow;

            public int fromNeedle;

            public int countNeedle;

            public int toNeedle;

            public int fromNeedleRear;

            public int toNeedleRear;

            public int countNeedleRear;
        }

        /// <summary>
        /// Carries the needle data kind that selects which data both rows read and write.
        /// </summary>
        private struct NeedleKindContext
        {
            public NeedleDataKind kind;
        }
        #endregion
    }

    internal class RowMetaData : CustomMetaDataBase
    {
        /// <summary>
        /// Row that receives values parsed from metadata; set once by the constructor.
        /// </summary>
        private readonly RowData row;

        public RowMetaData([NotNull] RowData row)
        {
            this.row = row;
        }


        public bool Load(YElement node)
        {
            // Version 1 is parsed; -1 means the node is the wrong node and fails the load; any
            // other version is reported as unsupported but still returns true.
            switch (node.VersionAttribute())
            {
                case 1:
                    // Walks the node's attributes until the iterator yields XmlKind.Default.
                    for (var attrib = node.AttribIteratorXmlKindFirst(); attrib != XmlKind.Default; attrib = node.AttribIteratorXmlKindNext())
                    {
                        switch (attrib)
                        {
                            case XmlKind.Version1:
                            // Version and row id attributes are accepted here without further
                            // handling.
                            case XmlKind.RowId:
                                break;
                            case XmlKind.KnitInAndOutInfo:
                                // The value is read as a comma-separated list of KnitInAndOutInfo;
                                // if reading or parsing fails, an error is recorded and the row
                                // keeps its previous KnitOutInfos.
                                if (!node.AttribIteratorValue(out string tmp) || !tmp.TryParse(',', out KnitInAndOutInfo[] knitOutInfos))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue);
                                    // Continues with the next attribute rather than stopping the
                                    // load, so one bad value does not fail the node.
                                    continue;
                                }
                                row.KnitOutInfos = knitOutInfos;
                                break;
                            default:
                                // Attributes not handled above are reported as ignored and
                                // skipped.
                                FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
            }

            return true;
        }
    }
}
