/*
 * Holds one cam-function entry for a knitting machine, identified by a knitting system, a needle
 * bed and a carriage direction, with the set of SysFunction values active for that combination
 * kept as bits in a 32-bit BitArray. The three identifying values are range-checked by their
 * property setters and packed into a single integer key by CreateKey; the Key setter unpacks the
 * same layout. Add, Remove and Has read and write the bit array by the SysFunction's integer
 * value, and CamFunctions turns the set bits back into a list. Save writes version 1 XML with
 * short tag names, and Load dispatches on the version attribute to LoadVersion1, which reports
 * problems through FileReportWriter instead of throwing for unparseable text.
 */
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// Equality and hashing ignore three cam functions, and cloning or copying gives the target its
    /// own bit array, so later edits to one item never show in another.
    /// </summary>
    internal class McAttribCamFunctionItem :
        IMcAttribCamFunctionItem,
        IPhxCloneable<McAttribCamFunctionItem>,
        IEquatable<McAttribCamFunctionItem>
    {
        public int Key
        {
            get
            {
                // Returns -1 when any backing field holds a value outside the allowed sets, which
                // CreateKey checks.
                return CreateKey(systemNumber, needleBed, carriageDirection);
            }
            set
            {
                // Decodes the decimal layout written by CreateKey; for example 213 gives a system
                // cast from 2, a bed cast from 1 and a direction cast from 3. Each value goes
                // through its validating setter, so an undecodable key throws ArgumentException,
                // and because SystemNumber is assigned first a failure on the bed or direction
                // leaves the earlier fields already changed.
                SystemNumber = (IControlDataEnums.KnittingSystem)(value / 100);
                NeedleBed = (IControlDataEnums.NeedleBed)((value / 10) % 10);
                CarriageDirection = (CarriageDirection)(value % 10);
            }
        }

        IControlDataEnums.KnittingSystem systemNumber;

        public IControlDataEnums.KnittingSystem SystemNumber
        {
            get
            {
                return systemNumber;
            }

            set
            {
                // Only the six systems S1 to S6 are accepted; anything else throws, which also
                // applies to numeric values parsed from XML that match no named member.
                if (value == IControlDataEnums.KnittingSystem.S1 ||
                    value == IControlDataEnums.KnittingSystem.S2 ||
                    value == IControlDataEnums.KnittingSystem.S3 ||
                    value == IControlDataEnums.KnittingSystem.S4 ||
                    value == IControlDataEnums.KnittingSystem.S5 ||
                    value == IControlDataEnums.KnittingSystem.S6)
                {
                    systemNumber = value;
                }
                else
                {
                    throw new ArgumentException("SystemNumber " + value + " out of range.");
                }
            }
        }

        IControlDataEnums.NeedleBed needleBed;

        public IControlDataEnums.NeedleBed NeedleBed
        {
            get
            {
                return needleBed;
            }

            set
            {
                // Accepts the four named beds only; the XML loader maps the older spellings Back
                // and AuxBack onto Rear and AuxRear before reaching this check.
                if (value == IControlDataEnums.NeedleBed.Front ||
                    value == IControlDataEnums.NeedleBed.Rear ||
                    value == IControlDataEnums.NeedleBed.AuxFront ||
                    value == IControlDataEnums.NeedleBed.AuxRear)
                {
                    needleBed = value;
                }
                else
                {
                    throw new ArgumentException("NeedleBed " + value + " out of range.");
                }
            }
        }

        CarriageDirection carriageDirection;

        public CarriageDirection CarriageDirection
        {
            get
            {
                return carriageDirection;
            }

            set
            {
                if (value == CarriageDirection.LeftToRight ||
                    value == CarriageDirection.RightToLeft)
                {
                    carriageDirection = value;
                }
                else
                {
                    throw new ArgumentException("CarriageDirection " + value + " out of range.");
                }
            }
        }

        /// <summary>
        /// Bit i is set when the SysFunction whose integer value is i is active, so only values 0
        /// to 31 can be stored.
        /// </summary>
        BitArray camFunctions = new BitArray(32);

        public bool AddCamFunction(SysFunction camFunction)
        {
            // These four values are never stored and always report false, so they cannot enter the
            // set through the API or through LoadVersion1.
            switch (camFunction)
            {
                case SysFunction.InvalidSystemFunction:
                case SysFunction.Obsolete1:
                case SysFunction.Obsolete2:
                case SysFunction.TakeSplitt_OnlyInGuiValid:
                    return false;
            }

            // Returns true only when the bit actually changes from clear to set; adding a value
            // already present leaves the set unchanged and reports false.
            if (camFunctions[(int)camFunction])
            {
                return false;
            }

            // A SysFunction whose integer value is negative or 32 or more makes the BitArray
            // indexer throw ArgumentOutOfRangeException here.
            camFunctions[(int)camFunction] = true;

            return true;
        }

        public bool RemoveCamFunction(SysFunction camFunction)
        {
            switch (camFunction)
            {
                case SysFunction.InvalidSystemFunction:
                case SysFunction.Obsolete1:
                case SysFunction.Obsolete2:
                case SysFunction.TakeSplitt_OnlyInGuiValid:
                    return false;
            }

            // Mirrors AddCamFunction: true only when a set bit is cleared, false for a bit that
            // was already clear.
            if (!camFunctions[(int)camFunction])
            {
                return false;
            }

            camFunctions[(int)camFunction] = false;

            return true;
        }

        public bool HasCamFunction(SysFunction camFunction)
        {
            // Values at or beyond the 32 bits are reported as absent rather than indexing past the
            // end of the array.
            if ((int)camFunction >= camFunctions.Count)
            {
                return false;
            }

            return camFunctions[(int)camFunction];
        }

        public IReadOnlyList<SysFunction> CamFunctions
        {
            get
            {
                // Builds a fresh list on every call, ordered by ascending integer value, so
                // callers get a snapshot that does not follow later changes.
                var list = new List<SysFunction>();

                for (int i = 0; i < camFunctions.Count; i++)
                {
                    if (camFunctions[i])
                    {
                        list.Add((SysFunction)i);
                    }
                }

                return list;
            }
        }

        public McAttribCamFunctionItem PhxClone()
        {
            // MemberwiseClone copies the three enum fields but would share the same BitArray
            // reference, so the array is replaced by a copy to keep the clone independent.
            var clone = (McAttribCamFunctionItem)MemberwiseClone();

            clone.camFunctions = new BitArray(camFunctions);

            return clone;
        }

        public static int CreateKey(
            IControlDataEnums.KnittingSystem systemNumber,
            IControlDataEnums.NeedleBed needleBed,
            CarriageDirection carriageDirection)
        {
            // Validates the same ranges as the setters but returns -1 instead of throwing, so
            // callers can test a combination without exceptions.
            if (systemNumber != IControlDataEnums.KnittingSystem.S1 &&
                systemNumber != IControlDataEnums.KnittingSystem.S2 &&
                systemNumber != IControlDataEnums.KnittingSystem.S3 &&
                systemNumber != IControlDataEnums.KnittingSystem.S4 &&
                systemNumber != IControlDataEnums.KnittingSystem.S5 &&
                systemNumber != IControlDataEnums.KnittingSystem.S6)
            {
                return -1;
            }

            if (needleBed != IControlDataEnums.NeedleBed.Front &&
                needleBed != IControlDataEnums.NeedleBed.Rear &&
                needleBed != IControlDataEnums.NeedleBed.AuxFront &&
                needleBed != IControlDataEnums.NeedleBed.AuxRear)
            {
                return -1;
            }

            if (carriageDirection != CarriageDirection.LeftToRight &&
                carriageDirection != CarriageDirection.RightToLeft)
            {
                return -1;
            }

            // Packs the values as hundreds, tens and units; system 3, bed 2, direction 1 gives 300
            // + 20 + 1 = 321. The layout only round-trips through the Key setter when the bed and
            // direction integer values are single digits.
            return (100 * (int)systemNumber) + (10 * (int)needleBed) + (int)carriageDirection;
        }

        public void CopyTo(IMcAttribCamFunctionItem? destination)
        {
            // A null destination is a no-op.
            if (destination == null)
            {
                return;
            }

            // The cast throws InvalidCastException when the destination is a different
            // IMcAttribCamFunctionItem implementation.
            var copyDestination = (McAttribCamFunctionItem)destination;

            // Writes the backing fields directly, so the setter range checks are not run on the
            // copied values.
            copyDestination.systemNumber = systemNumber;
            copyDestination.needleBed = needleBed;
            copyDestination.carriageDirection = carriageDirection;
            copyDestination.camFunctions = new BitArray(camFunctions);
        }

        public bool Equals(McAttribCamFunctionItem other)
        {
            // An other argument of null throws NullReferenceException when its fields are read.
            if (systemNumber != other.systemNumber
                || needleBed != other.needleBed
                || carriageDirection != other.carriageDirection)
            {
                return false;
            }

            // Every defined SysFunction value is compared bit by bit except the three skipped
            // below, so two items that differ only in GiveSplitt, NonLoopSunkenTuck or DividedCam
            // are equal.
            foreach (SysFunction type in Enum.GetValues(typeof(SysFunction)))
            {
                switch (type)
                {
                    case SysFunction.GiveSplitt:
                    case SysFunction.NonLoopSunkenTuck:
                    case SysFunction.DividedCam:
                        break;

                    default:
                        if (camFunctions[(int)type] != other.camFunctions[(int)type])
                        {
                            return false;
                        }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Skips the same three functions as Equals so that items Equals treats as equal also get
        /// the same hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // Combines by bitwise OR: the three enum hash codes, then each counted bit contributes
            // 1 when set and 0 when clear, so the cam bits only decide whether the lowest bit is
            // forced on.
            int hash = 0;

            hash |= systemNumber.GetHashCode();
            hash |= needleBed.GetHashCode();
            hash |= carriageDirection.GetHashCode();

            foreach (SysFunction type in Enum.GetValues(typeof(SysFunction)))
            {
                switch (type)
                {
                    case SysFunction.GiveSplitt:
                    case SysFunction.NonLoopSunkenTuck:
                    case SysFunction.DividedCam:
                        break;

                    default:
                        hash |= camFunctions[(int)type].GetHashCode();
                        break;
                }
            }

            return hash;
        }

        /// <summary>
        /// Member names are the literal XML attribute and element names, so renaming a member
        /// breaks reading of previously saved files.
        /// </summary>
        private enum XTagNames
        {
            a0, // systemNumber
            a1, // needleBed
            a2, // carriageDirection
            a3, // camFunctions
            a4, // camFunction
            v,
        }

        /// <summary>
        /// Writes data to an XML node.
        /// </summary>
        /// <param name="schema">Validator for data writing.</param>
        /// <param name="targetNode">the node to which the data will be written</param>
        /// <returns>The created node. Null, if no node was created.</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema decides which format version to write; -1 means this dataset is not
            // stored at all.
            int currentVersion = schema[StorageDataIdentifier.dataset201];

            if (currentVersion == -1)
            {
                return null; // nothing to do
            }
            else if (currentVersion == 1)
            {
                targetNode.SetAttributeValue(XTagNames.v, currentVersion);

                // Enum values are written through SetAttributeValue and read back with
                // Enum.TryParse, which accepts both member names and numeric text.
                targetNode.SetAttributeValue(XTagNames.a0, SystemNumber);
                targetNode.SetAttributeValue(XTagNames.a1, NeedleBed);
                targetNode.SetAttributeValue(XTagNames.a2, CarriageDirection);

                // One a4 child per active cam function, grouped under a single a3 element; an
                // empty set still writes an empty a3.
                var camFunctionsNode = new YElement(XTagNames.a3.ToString());
                foreach (var camFunction in CamFunctions)
                {
                    camFunctionsNode.Add(new YElement(XTagNames.a4.ToString(), camFunction.ToString()));
                }
                targetNode.Add(camFunctionsNode);
            }
            else
            {
                // Any version other than -1 or 1 is treated as unsupported by this writer and
                // throws.
                throw new VersionNotFoundException(this.GetType().FullName + ": " + currentVersion);
            }

            if (targetNode.HasAttributes == false && targetNode.HasElements == false)
            {
                return null;
            }

            return targetNode;
        }

        /// <summary>
        /// Loads data from an XML node.
        /// </summary>
        /// <param name="node">XML node containing the data.</param>
        /// <returns>Success of the operation.</returns>
        public bool Load(YElement node)
        {
            // The version attribute selects the reader; -1 is reported as a wrong node and is the
            // only case returning false.
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                case 1:
                    LoadVersion1(node);
                    break;

                default:
                    // An unknown version is reported but still returns true, and the item keeps
                    // its current values because nothing is read.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Loads data from an XML node.
        /// </summary>
        /// <param name="node">XML node containing the data.</param>
        /// <returns>Success of the operation.</returns>
        public bool LoadVersion1(YElement node)
        {
            // Attributes may appear in any order; unknown names are warned about and skipped, and
            // a value that fails to parse is reported while the property keeps its previous value.
            foreach (var attribute in node.Attributes())
            {
                if (!Enum.TryParse(attribute.Name.LocalName, out XTagNames attributeTag))
                {
                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                    continue;
                }

                switch (attributeTag)
                {
                    case XTagNames.v: //version read before already
                        break;

                    case XTagNames.a0: // systemNumber
                        // Enum.TryParse also succeeds for numeric text, so a number matching no
                        // allowed system passes here and then throws ArgumentException in the
                        // setter.
                        if (!Enum.TryParse(attribute.Value, out IControlDataEnums.KnittingSystem systemNumber))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attributeTag.ToString(), FileReport.ErrorType.InvalidValue);
                        }
                        else
                        {
                            SystemNumber = systemNumber;
                        }
                        break;

                    case XTagNames.a1: // needleBed
                        if (!Enum.TryParse(attribute.Value, out IControlDataEnums.NeedleBed needleBed))
                        {
                            // Accepts the older bed names as aliases, so files written with Back
                            // or AuxBack still load.
                            if (attribute.Value == "Back")
                            {
                                NeedleBed = IControlDataEnums.NeedleBed.Rear;
                            }
                            else if (attribute.Value == "AuxBack")
                            {
                                NeedleBed = IControlDataEnums.NeedleBed.AuxRear;
                            }
                            else
                            {
                                FileReportWriter.AddError(node.Name.LocalName, attributeTag.ToString(), FileReport.ErrorType.InvalidValue);
                            }
                        }
                        else
                        {
                            NeedleBed = needleBed;
                        }
                        break;

                    case XTagNames.a2: // carriageDirection
                        if (!Enum.TryParse(attribute.Value, out CarriageDirection carriageDirection))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attributeTag.ToString(), FileReport.ErrorType.InvalidValue);
                        }
                        else
                        {
                            CarriageDirection = carriageDirection;
                        }
                        break;

                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            // Clears the set first so the loaded functions replace any existing ones instead of
            // merging with them.
            camFunctions.SetAll(false);
            XmlKind nodeType = node.ElementIteratorXmlKindFirst(out YElement nodeElements);
            while (nodeType != XmlKind.NoCurrentNode)
            {
                switch (nodeType)
                {
                    // The case label is one combined flag value, so only a child whose kind equals
                    // exactly that combination has its elements read; any other kind is warned
                    // about.
                    case XmlKind.XProcessingInstruction | XmlKind.XCData | XmlKind.XText | XmlKind.XElement:
                        // Reads the children of the current element without checking its name, so
                        // the a4 entries are found under the a3 wrapper written by Save.
                        foreach (var element in nodeElements.ElementsAsArray())
                        {
                            if (!Enum.TryParse(element.Name.LocalName, out XTagNames elementTag))
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                continue;
                            }

                            switch (elementTag)
                            {
                                case XTagNames.a4: // camFunction
                                    // Unparseable function names are warned about and skipped;
                                    // parsed values go through AddCamFunction, which silently
                                    // drops the four excluded functions and duplicates.
                                    if (!Enum.TryParse(element.Value, out SysFunction camFunction))
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                        continue;
                                    }
                                    AddCamFunction(camFunction);
                                    break;

                                default:
                                    FileReportWriter.AddWarning(element.Name.LocalName, nodeType.ToString(), FileReport.WarningType.ValueIgnored);
                                    // Inside the switch this continue moves on to the next child
                                    // element of the foreach.
                                    continue;
                            }
                        }
                        break;

                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, nodeType.ToString(), FileReport.WarningType.ValueIgnored);
                        break;
                }
                // Advances to the next child of the loaded node; the loop ends when the iterator
                // reports NoCurrentNode.
                nodeType = node.ElementIteratorXmlKindNext(nodeElements);
            }

            return true;
        }
    }
}
