/*
 * Stores the pin back-references of an evidence message in two lists: pin positions with unsigned
 * coordinates and pin offsets with signed ones. Each entry is an optional x, a required y and an
 * optional control data kind. The interface exposes the lists as IList and code inside the
 * assembly sees them as List; both return the same list instances. Save writes every entry as a
 * "x;y;kind" text child, and Load parses such children back and appends them to the existing
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq.Extensions;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData
{
    internal class EvidenceMessageDataBackReferencePins : IEvidenceMessageDataBackReferencePins
    {
        private readonly List<(uint? x, uint y, ControlDataKind? Kind)> pinPositions;
        private readonly List<(int? x, int y, ControlDataKind? Kind)> pinOffsets;

        public EvidenceMessageDataBackReferencePins()
        {
            this.pinPositions = new List<(uint? x, uint y, ControlDataKind? Kind)>();
            this.pinOffsets = new List<(int? x, int y, ControlDataKind? Kind)>();
        }

        /// <summary>
        /// Copies the given positions into a new list, and offsets start empty; the next
        /// constructor does the reverse for offsets.
        /// </summary>
        public EvidenceMessageDataBackReferencePins([NotNull] IEnumerable<(uint? x, uint y, ControlDataKind? Kind)> pinPositions)
        {
            this.pinPositions = new List<(uint? x, uint y, ControlDataKind? Kind)>(pinPositions);
            this.pinOffsets = new List<(int? x, int y, ControlDataKind? Kind)>();
        }

        public EvidenceMessageDataBackReferencePins([NotNull] IEnumerable<(int? x, int y, ControlDataKind? Kind)> pinOffsets)
        {
            this.pinPositions = new List<(uint? x, uint y, ControlDataKind? Kind)>();
            this.pinOffsets = new List<(int? x, int y, ControlDataKind? Kind)>(pinOffsets);
        }

        #region IEvidenceMessageDataBackReferencePins Members

        IList<(int? x, int y, ControlDataKind? Kind)> IEvidenceMessageDataBackReferencePins.PinOffsets
        {
            get { return this.pinOffsets; }
        }

        IList<(uint? x, uint y, ControlDataKind? Kind)> IEvidenceMessageDataBackReferencePins.PinPositions
        {
            get { return this.pinPositions; }
        }
        #endregion

        #region Internal Properties

        internal List<(int? x, int y, ControlDataKind? Kind)> PinOffsets
        {
            get { return this.pinOffsets; }
        }

        [NotNull]
        internal List<(uint? x, uint y, ControlDataKind? Kind)> PinPositions
        {
            get { return this.pinPositions; }
        }

        #endregion

        #region Storage

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int schemaPro = schema[StorageDataIdentifier.dataset332];

            if (schemaPro == -1)
                return null;

            switch (schemaPro)
            {
            case 1:
                // Each entry is written as x;y;kind, and a null x or kind gives an empty field.
                // For example, (null, 4, null) is saved as ";4;" and (12, 4, null) as "12;4;". A
                // kind is written as its enum text.
                foreach (var pos in this.pinPositions)
                {
                    targetNode.Add(new YElement("n0", $"{pos.Item1};{pos.Item2};{pos.Item3}"));
                }

                foreach (var pos in this.pinOffsets)
                {
                    targetNode.Add(new YElement("n1", $"{pos.Item1};{pos.Item2};{pos.Item3}"));
                }

                // The version attribute is set only when at least one entry was written. With both
                // lists empty and a fresh node, the node has no attributes and null is returned.
                if (targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", schemaPro);
                }

                break;
            default:
                // Any schema version other than -1 and 1 throws, naming this type and the version.
                throw new VersionNotFoundException(GetType().FullName + ": " + schemaPro);
            }

            return targetNode.HasAttributes
                ? targetNode
                : null;
        }

        /// <summary>
        /// Adds entries to the current lists without clearing them. An entry that fails to parse is
        /// reported and skipped while the other entries still load, and an unsupported version is
        /// reported but returns true.
        /// </summary>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
            case YElement.VersionError:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;

            case 1:
                foreach (var subNode in node.ElementIterator())
                {
                    switch (subNode.XmlKind)
                    {
                    case XmlKind.Evidence_Back_Reference_PinPosition:
                        // The text must split on ';' into exactly three fields, so a missing or
                        // extra separator rejects the entry. "12;5;" gives three fields, the third
                        // of them empty.
                        var partsPosition = subNode.Value.Split(";".ToCharArray());
                        if (partsPosition.Length != 3)
                        {
                            FileReportWriter.AddError(node.Name.LocalName, subNode.Name.LocalName, FileReport.ErrorType.InvalidValue);
                            continue;
                        }

                        uint? x = null;
                        // An empty first field means x is null; otherwise it must parse as an
                        // unsigned number, so "-3" is rejected.
                        if (!string.IsNullOrEmpty(partsPosition[0]))
                        {
                            var tmpX = 0u;
                            if (!uint.TryParse(partsPosition[0], out tmpX))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, subNode.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                continue;
                            }

                            x = tmpX;
                        }

                        // y is required: an empty second field fails to parse and rejects the
                        // whole entry.
                        var y = 0u;
                        if (!uint.TryParse(partsPosition[1], out y))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, subNode.Name.LocalName, FileReport.ErrorType.InvalidValue);
                            continue;
                        }

                        ControlDataKind? kind = null;
                        // An empty third field means no kind; otherwise Enum.TryParse accepts a
                        // member name or a numeric string.
                        if (!string.IsNullOrEmpty(partsPosition[2]))
                        {
                            var k = (ControlDataKind)0 /* ControlDataKind.NoData: other version; no member holds 0 */;
                            if (!Enum.TryParse(partsPosition[2], out k))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, subNode.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                continue;
                            }

                            kind = k;
                        }

                        this.pinPositions.Add((x, y, kind));
                        continue;

                    case XmlKind.Evidence_Back_Reference_PinOffset:
                        var partsOffset = subNode.Value.Split(";".ToCharArray());
                        if (partsOffset.Length != 3)
                        {
                            FileReportWriter.AddError(node.Name.LocalName, subNode.Name.LocalName, FileReport.ErrorType.InvalidValue);
                            continue;
                        }

                        // Offsets follow the same rules with signed numbers, so ";-2;" loads as
                        // (null, -2, null).
                        int? xo = null;
                        if (!string.IsNullOrEmpty(partsOffset[0]))
                        {
                            var tmpXo = 0;
                            if (!int.TryParse(partsOffset[0], out tmpXo))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, subNode.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                continue;
                            }

                            xo = tmpXo;
                        }

                        int yo = 0;
                        if (!int.TryParse(partsOffset[1], out yo))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, subNode.Name.LocalName, FileReport.ErrorType.InvalidValue);
                            continue;
                        }

                        ControlDataKind? ko = null;
                        if (!string.IsNullOrEmpty(partsOffset[2]))
                        {
                            var k = (ControlDataKind)0 /* ControlDataKind.NoData: other version; no member holds 0 */;
                            if (!Enum.TryParse(partsOffset[2], out k))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, subNode.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                continue;
                            }

                            ko = k;
                        }

                        this.pinOffsets.Add((xo, yo, ko));
                        continue;

                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        continue;
                    }
                }
                break;

            default:
                FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
                break;
            }

            return true;
        }
        #endregion
    }
}
