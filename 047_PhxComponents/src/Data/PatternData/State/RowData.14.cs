/*
 * Saves and loads one row's state as an element tree. Save writes the row's scalar fields as short
 * attributes, then its control data entries under a child "n0" and its needle data buffers under a
 * child "n1"; each buffer is LZ4-compressed and Base64-encoded. Load reads the attributes straight
 * into the fields, then passes "n0" to LoadControlData and "n1" to LoadNeedleData. Those rebuild
 * each entry from its element tag and store it with SetDirect, and CreateNeedleData maps a needle
 * kind to its typed builder. Both directions share the tag names, NeedleDataCompression and
 * NeedleDataKindsNotSaved, so a change on one side has to be matched on the other.
 */
namespace Phx.Components.Data.PatternData.State
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// The data contract of a row (<see cref="IDataContract" />): its own attributes, its control data
    /// under "n0" and its needle data under "n1", in the short-tag layout of the other State classes
    /// (<see cref="ColumnData" />). Version 17 of this data set named the control and needle data of
    /// another version's kinds by short tags; from version 18 each child is named by its
    /// <see cref="ControlDataKind" /> or <see cref="NeedleDataKind" />.
    /// </summary>
    internal partial class RowData
    {
        /// <summary>
        /// The tag of a control data entry that only holds the place of its kind
        /// (<see cref="IDefaultDummyControlData" />); the kind is written inside it.
        /// </summary>
        private const string DefaultDummyControlDataTag = "d8X";

        /// <summary>
        /// The compression of the needle data buffers in the file.
        /// </summary>
        private const CompressionKind NeedleDataCompression = CompressionKind.Lz4;

        /// <summary>
        /// Needle data that is not stored with the row: the selections (saved apart by
        /// <see cref="StateDataBase.SaveSelection" />) and the visual symbols, which the row builds
        /// again from its needle data.
        /// </summary>
        private static readonly HashSet<NeedleDataKind> NeedleDataKindsNotSaved = new HashSet<NeedleDataKind>
        {
            NeedleDataKind.VisualSymbol,
            NeedleDataKind.Selection,
            NeedleDataKind.SelectionSearchResult,
            NeedleDataKind.SelectionSearchHit
        };

        /// <inheritdoc />
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The version comes from the storage schema, not from the row. With -1 the schema does
            // not store this data set, so nothing is written and null is returned. Only 18 has a
            // layout; any other number throws VersionNotFoundException.
            int version = schema[StorageDataIdentifier.dataset091];
            switch (version)
            {
                case -1:
                    return null;
                case 18:
                    // "v" is what Load reads back through VersionAttribute to choose the layout,
                    // and Load also accepts only 18.
                    targetNode.SetAttributeValue("v", version);
                    targetNode.SetAttributeValue("t0", this.rowNumber);
                    targetNode.SetAttributeValue("t1", this.rowId);
                    targetNode.SetAttributeValue("t2", this.visualRowNumber);
                    // A zero key is left out of the file. Load then never visits t4, so the field
                    // keeps whatever value the row already held.
                    if (this.regionOrSinglePatternKey.Key != 0)
                    {
                        // The key is written as an int, but Load reads it back as a ushort, so
                        // only values from 0 to 65535 round-trip.
                        targetNode.SetAttributeValue("t4", (int)this.regionOrSinglePatternKey.Key);
                    }

                    // The row kind is always written: a new row of a raw state starts as a design
                    // row, so a missing value could not be told from the default.
                    targetNode.SetAttributeValue("t5", this.rowKind);
                    // Only a non-default workflow value is written. An absent t6 leaves the field
                    // unchanged on load.
                    if (this.jacWorkFlowYc != default(JacWorkFlowYcKind))
                    {
                        targetNode.SetAttributeValue("t6", this.jacWorkFlowYc);
                    }

                    // Only true is written. Absence stands for false, as long as the field starts
                    // out false.
                    if (this.isInsertedForStartInPendingForm)
                    {
                        targetNode.SetAttributeValue("t7", true);
                    }

                    // Each control data entry becomes a child named after its kind's ToString
                    // text, which LoadControlData parses back. Placeholder entries that implement
                    // IDefaultDummyControlData go under the fixed DefaultDummyControlDataTag
                    // instead, and their kind is handed to them so it can be written inside the
                    // element.
                    var controlDataNode = new YElement("n0");
                    foreach (KeyValuePair<ControlDataKind, ControlDataBase> entry in this.usedControlData)
                    {
                        YElement saved = entry.Value is IDefaultDummyControlData defaultDummyControlData
                            ? defaultDummyControlData.Save(schema, new YElement(DefaultDummyControlDataTag), entry.Key)
                            : entry.Value.Save(schema, new YElement(entry.Key.ToString()));
                        // An entry whose own Save returns null is dropped from the file. For
                        // example, its own data set version may be -1.
                        if (saved != null)
                        {
                            controlDataNode.Add(saved);
                        }
                    }

                    // "n0" is appended only when it holds at least one child, so Load simply finds
                    // no "n0" on a row without stored control data.
                    if (controlDataNode.HasElements)
                    {
                        targetNode.Add(controlDataNode);
                    }

                    var needleDataNode = new YElement("n1");
                    foreach (KeyValuePair<NeedleDataKind, NeedleDataBase> entry in this.usedNeedleData)
                    {
                        // Kinds that are rebuilt or stored elsewhere are left out of the file, and
                        // so are null and zero-length buffers. These kinds are then absent on
                        // load, and LoadNeedleData would reject the not-saved kinds anyway.
                        if (NeedleDataKindsNotSaved.Contains(entry.Key) || entry.Value == null || entry.Value.Length == 0)
                        {
                            continue;
                        }

                        // The buffer's stream, compressed with NeedleDataCompression, is stored as
                        // Base64 element text. LoadNeedleData decodes it and hands it to
                        // CreateNeedleData with the same compression.
                        needleDataNode.Add(new YElement(entry.Key.ToString(), Convert.ToBase64String(entry.Value.ToStream(NeedleDataCompression))));
                    }

                    // Unlike "n0", "n1" is appended even when it is empty. An empty "n1" loads as
                    // a no-op.
                    targetNode.Add(needleDataNode);
                    break;
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            return targetNode;
        }

        /// <inheritdoc />
        public bool Load(YElement node)
        {
            // -1 is treated as a wrong node, which is a fatal error, and the load fails. Any
            // version other than 18 is reported as unsupported but still returns true, so the row
            // keeps its current values and the caller carries on.
            int version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 18:
                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    return true;
            }

            // The attributes are read straight into the fields, so loading records no undo task
            // and sends no change report.
            for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
            {
                // A failed read is reported as a non-fatal InvalidValue error, and the loop goes
                // on with the next attribute.
                bool isRead;
                switch (kind)
                {
                    // The version was already checked by the switch above, so "v" is accepted
                    // without reading it again.
                    case XmlKind.v:
                        isRead = true;
                        break;
                    case XmlKind.t0:
                        isRead = node.AttribIteratorValue(out this.rowNumber);
                        break;
                    case XmlKind.t1:
                        isRead = node.AttribIteratorValue(out this.rowId);
                        break;
                    case XmlKind.t2:
                        isRead = node.AttribIteratorValue(out this.visualRowNumber);
                        break;
                    case XmlKind.t4:
                        // The key is read into a local first, so a failed read leaves
                        // regionOrSinglePatternKey untouched. The other attributes are read
                        // straight into their fields through out parameters.
                        isRead = node.AttribIteratorValue(out ushort regionKey);
                        if (isRead)
                        {
                            this.regionOrSinglePatternKey = new Key16(regionKey);
                        }

                        break;
                    case XmlKind.t5:
                        isRead = node.AttribIteratorValue(out this.rowKind);
                        break;
                    case XmlKind.t6:
                        isRead = node.AttribIteratorValue(out this.jacWorkFlowYc);
                        break;
                    case XmlKind.t7:
                        isRead = node.AttribIteratorValue(out this.isInsertedForStartInPendingForm);
                        break;
                    // An unknown attribute only gets a warning. The continue skips the isRead
                    // check below, so no error is added for it.
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                        continue;
                }

                if (!isRead)
                {
                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                }
            }

            // Only "n0" and "n1" are read. A failure in either one ends the load with false, and
            // any entries already stored with SetDirect stay on the row.
            for (XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
            {
                switch (elementKind)
                {
                    case XmlKind.n0:
                        if (!this.LoadControlData(element))
                        {
                            return false;
                        }

                        break;
                    case XmlKind.n1:
                        if (!this.LoadNeedleData(element))
                        {
                            return false;
                        }

                        break;
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            // Visual symbols are never stored, because they are in NeedleDataKindsNotSaved. The
            // buffer is therefore flagged so that it is built again from the needle data just
            // loaded.
            this.isVisualSymbolBufferDirty = true;
            return true;
        }

        /// <summary>
        /// Reads the control data entries, each named by its kind; a kind this version does not know
        /// is reported and skipped.
        /// </summary>
        private bool LoadControlData(YElement controlDataNode)
        {
            // Elements are handled in file order, and each one is stored with SetDirect as soon as
            // it has loaded.
            foreach (YElement element in controlDataNode.Elements())
            {
                string tag = element.Name.LocalName;
                // A placeholder entry carries its kind inside the element rather than in its tag.
                if (tag == DefaultDummyControlDataTag)
                {
                    var defaultDummyControlData = new DefaultDummyControlData();
                    // A placeholder that fails to load aborts the whole control data load with
                    // false.
                    if (!defaultDummyControlData.Load(element, out ControlDataKind dummyKind))
                    {
                        return false;
                    }

                    // A kind read from a placeholder that has no named member is dropped silently.
                    // This differs from unknown tags below, which get a warning.
                    if (Enum.IsDefined(typeof(ControlDataKind), dummyKind))
                    {
                        this.SetDirect(dummyKind, DefaultControlDataWrapper.Default);
                    }

                    continue;
                }

                // The parse is case-sensitive, because the ignoreCase argument is false. The tag
                // must therefore match the ToString text that Save wrote, letter for letter; any
                // other tag is warned about and skipped.
                if (!Enum.TryParse(tag, false, out ControlDataKind kind) || !Enum.IsDefined(typeof(ControlDataKind), kind))
                {
                    FileReportWriter.AddWarning(controlDataNode.Name.LocalName, tag, FileReport.WarningType.ValueIgnored);
                    continue;
                }

                // A fresh instance is created for the kind and loads itself. If it fails, the
                // whole load fails.
                ControlDataBase controlData = ControlDataCreator.CreateInstance(kind);
                if (!controlData.Load(element))
                {
                    return false;
                }

                this.SetDirect(kind, (IControlDataBaseRw)controlData);
            }

            return true;
        }

        /// <summary>
        /// Reads the needle data buffers, each named by its kind and held as Base64 text of its
        /// compressed stream; the buffers take the state's default value of their kind.
        /// </summary>
        private bool LoadNeedleData(YElement needleDataNode)
        {
            foreach (YElement element in needleDataNode.Elements())
            {
                string tag = element.Name.LocalName;
                // Kinds in NeedleDataKindsNotSaved are refused with a warning even when they are
                // present, which mirrors how Save leaves them out.
                if (!Enum.TryParse(tag, false, out NeedleDataKind kind) || !Enum.IsDefined(typeof(NeedleDataKind), kind) || NeedleDataKindsNotSaved.Contains(kind))
                {
                    FileReportWriter.AddWarning(needleDataNode.Name.LocalName, tag, FileReport.WarningType.ValueIgnored);
                    continue;
                }

                byte[] buffer;
                // Text that is not valid Base64 is a fatal InvalidValue error and ends the load
                // with false. Buffers already read stay set on the row.
                try
                {
                    buffer = Convert.FromBase64String(element.Value);
                }
                catch (FormatException)
                {
                    FileReportWriter.AddError(needleDataNode.Name.LocalName, tag, FileReport.ErrorType.InvalidValue, true);
                    return false;
                }

                // The fallback value for the kind comes from the parent state's DefaultNeedleData.
                // It is passed as a boxed object and unboxed inside CreateNeedleData.
                this.SetDirect(kind, CreateNeedleData(kind, buffer, NeedleDataCompression, this.parentState.DefaultNeedleData.GetDefaultValue(kind)));
            }

            return true;
        }

        /// <summary>
        /// Builds the needle data of one kind from the stream its <see cref="NeedleDataBase.ToStream" /> wrote.
        /// </summary>
        private static NeedleDataBase CreateNeedleData(NeedleDataKind kind, byte[] buffer, CompressionKind compressKind, object defaultValue)
        {
            // Each case unboxes the default value to the exact type its builder takes. Unboxing to
            // a different type throws InvalidCastException, so for KeOffsetX, for example,
            // DefaultNeedleData must supply a boxed ushort and not a boxed int.
            switch (kind)
            {
                case NeedleDataKind.ExpandFlags: return NeedleDataExpandFlag.Create(buffer, compressKind, (ExpandFlags)defaultValue);
                case NeedleDataKind.FormPieceSeparation: return NeedleDataFormPieceSeparation.Create(buffer, compressKind, (FormPieceSeparationFlags)defaultValue);
                case NeedleDataKind.ColorIndexFront: return NeedleDataColorIndexFront.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.ColorIndexRear: return NeedleDataColorIndexRear.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.FormBorderColorKey: return NeedleDataFormFormBorderColorKey.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.FormMarkKey: return NeedleDataFormMarkKey.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.KeKey: return NeedleDataKeKey.Create(buffer, compressKind, (KeKey16)defaultValue);
                case NeedleDataKind.KeOffsetX: return NeedleDataKeOffsetX.Create(buffer, compressKind, (ushort)defaultValue);
                case NeedleDataKind.KeOffsetY: return NeedleDataKeOffsetY.Create(buffer, compressKind, (ushort)defaultValue);
                case NeedleDataKind.CaOffsetX: return NeedleDataCaOffsetX.Create(buffer, compressKind, (ushort)defaultValue);
                case NeedleDataKind.CaOffsetY: return NeedleDataCaOffsetY.Create(buffer, compressKind, (ushort)defaultValue);
                case NeedleDataKind.NeedleActionFront: return NeedleDataNeedleActionFront.Create(buffer, compressKind, (NeedleActionId)defaultValue);
                case NeedleDataKind.NeedleActionRear: return NeedleDataNeedleActionRear.Create(buffer, compressKind, (NeedleActionId)defaultValue);
                case NeedleDataKind.NeedleAllocationFront: return NeedleDataNeedleAllocationFront.Create(buffer, compressKind, (NeedleAllocationId)defaultValue);
                case NeedleDataKind.NeedleAllocationRear: return NeedleDataNeedleAllocationRear.Create(buffer, compressKind, (NeedleAllocationId)defaultValue);
                case NeedleDataKind.NeedleAllocationAuxFront: return NeedleDataNeedleAllocationAuxFront.Create(buffer, compressKind, (NeedleAllocationId)defaultValue);
                case NeedleDataKind.NeedleAllocationAuxRear: return NeedleDataNeedleAllocationAuxRear.Create(buffer, compressKind, (NeedleAllocationId)defaultValue);
                case NeedleDataKind.FormModuleKey: return NeedleDataFormModuleKey.Create(buffer, compressKind, (KeKey16)defaultValue);
                case NeedleDataKind.FormModuleKeyL1: return NeedleDataFormModuleKeyL1.Create(buffer, compressKind, (KeKey16)defaultValue);
                case NeedleDataKind.FormFlags: return NeedleDataFormFlags.Create(buffer, compressKind, (FormFlags)defaultValue);
                case NeedleDataKind.FormFlagsL1: return NeedleDataFormFlagsL1.Create(buffer, compressKind, (FormFlags)defaultValue);
                case NeedleDataKind.StitchLengthIndexFront: return NeedleDataStitchLengthIndexFront.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.StitchLengthIndexRear: return NeedleDataStitchLengthIndexRear.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.StitchLengthSecondFront: return NeedleDataStitchLengthSecondFront.Create(buffer, compressKind, (StitchLengthSecondKind)defaultValue);
                case NeedleDataKind.StitchLengthSecondRear: return NeedleDataStitchLengthSecondRear.Create(buffer, compressKind, (StitchLengthSecondKind)defaultValue);
                case NeedleDataKind.SymbolId: return NeedleDataSymbolId.Create(buffer, compressKind, (SymbolId)defaultValue);
                case NeedleDataKind.TechnicInsertion: return NeedleDataTechnicInsertion.Create(buffer, compressKind, (byte)defaultValue);
                case NeedleDataKind.TransferBlocking: return NeedleDataTransferBlocking.Create(buffer, compressKind, (byte)defaultValue);
                case NeedleDataKind.SourceRow: return NeedleDataSourceRow.Create(buffer, compressKind, (uint)defaultValue);
                case NeedleDataKind.SourceNeedle: return NeedleDataSourceNeedle.Create(buffer, compressKind, (ushort)defaultValue);
                case NeedleDataKind.Transparency: return NeedleDataTransparency.Create(buffer, compressKind, (NeedleTransparency)defaultValue);
                case NeedleDataKind.ShapeLineKeyLeft: return NeedleDataShapeLineKeyLeft.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.ShapeLineKeyRight: return NeedleDataShapeLineKeyRight.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.ShapeLineKeyTop: return NeedleDataShapeLineKeyTop.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.ShapeLineKeyBottom: return NeedleDataShapeLineKeyBottom.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.YarnArea: return NeedleDataYarnArea.Create(buffer, compressKind, (UInt32)defaultValue);
                case NeedleDataKind.DesignVisualRow: return NeedleDataDesignVisualRow.Create(buffer, compressKind, (Int32)defaultValue);
                case NeedleDataKind.NeedleRangeMarks: return NeedleDataRangeMarks.Create(buffer, compressKind, (NeedleRangeMark)defaultValue);
                case NeedleDataKind.FormFadeoutKey: return NeedleDataFormFadeoutKey.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.ProtectionFlag: return NeedleDataProtectionFlag.Create(buffer, compressKind, (byte)defaultValue);
                case NeedleDataKind.ChangedFlag: return NeedleDataChangedFlag.Create(buffer, compressKind, (byte)defaultValue);
                case NeedleDataKind.JacquardKey: return NeedleDataJacquardKey.Create(buffer, compressKind, (JKey16)defaultValue);
                case NeedleDataKind.YcDefinitionColorKeyFront: return NeedleDataYcDefinitionColorKeyFront.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.YcDefinitionColorKeyRear: return NeedleDataYcDefinitionColorKeyRear.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.FormReferenceKey: return NeedleDataFormReferenceReferenceKey.Create(buffer, compressKind, (FKey32)defaultValue);
                case NeedleDataKind.WarpYcColorKey: return NeedleDataWarpYcColorKey.Create(buffer, compressKind, (Key16)defaultValue);
                case NeedleDataKind.WarpRotation: return NeedleDataWarpRotation.Create(buffer, compressKind, (WarpRotationKind)defaultValue);
                case NeedleDataKind.DeleteFlags: return NeedleDataDeleteFlags.Create(buffer, compressKind, (DeleteFlags)defaultValue);
                case NeedleDataKind.SystemModificationFront: return NeedleDataSystemModificationFront.Create(buffer, compressKind, (SystemModificationKind)defaultValue);
                case NeedleDataKind.SystemModificationRear: return NeedleDataSystemModificationRear.Create(buffer, compressKind, (SystemModificationKind)defaultValue);
                case NeedleDataKind.RowLayer: return NeedleDataRowLayer.Create(buffer, compressKind, (KwLayer)defaultValue);
                case NeedleDataKind.Distortions: return NeedleDataDistortions.Create(buffer, compressKind, (UInt32)defaultValue);
            }

            // A kind with no case here returns null. This includes every kind in
            // NeedleDataKindsNotSaved.
            return null;
        }
    }
}
