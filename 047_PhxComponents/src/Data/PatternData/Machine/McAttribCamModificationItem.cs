using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// SystemFunction settings for one specific needle bed and carriage direction combination.
    /// </summary>
    internal class McAttribCamModificationItem : IMcAttribCamModificationItem, IPhxCloneable<McAttribCamModificationItem>, IEquatable<McAttribCamModificationItem>
    {
        private KnittingSystem systemNumber;
        private NeedleBed needleBed;
        private CarriageDirection carriageDirection;

        /// <summary>
        /// BitArray to store all configured cam modifications.
        /// </summary>
        private BitArray camModifications = new BitArray(32);

        /// <summary>
        /// Gets or sets the key to assign the data to a specific position knitting system.
        /// This method converts <see cref="SystemNumber"/>,<see cref="NeedleBed"/> and <see cref="CarriageDirection"/> to the ke or vice versa.
        /// </summary>
        public int Key //int 231 representing KnittingSystem 2, NeedleBed 3 and CarriageDirection 1
        {
            get
            {
                // The key packs the three values as hundreds, tens and units, so system 2, bed 3,
                // direction 1 gives 231. This needs each enum value to stay within 0..9 for bed
                // and direction; CreateKey returns -1 when any part is outside its allowed set.
                return CreateKey(systemNumber, needleBed, carriageDirection);
            }
            set
            {
                // Decoding goes through the validating property setters, so a key with an unknown
                // digit throws ArgumentException. Fields decoded before the failing one keep their
                // new values.
                SystemNumber = (KnittingSystem)(value / 100);
                NeedleBed = (NeedleBed)((value % 100) / 10);
                CarriageDirection = (CarriageDirection)(value % 10);
            }
        }

        /// <summary>
        /// Gets or sets the system number to which the cam modifications are assigned.
        /// </summary>
        /// <exception cref="ArgumentException">Thrown if input is out of range. (Input value = 0 or > AmountOfKnittingSystems)</exception>
        public KnittingSystem SystemNumber
        {
            get
            {
                return systemNumber;
            }
            set
            {
                // Only systems One to Six are accepted; any other value, including the default of
                // the enum, throws.
                switch (value)
                {
                    case KnittingSystem.S1:
                    case KnittingSystem.S2:
                    case KnittingSystem.S3:
                    case KnittingSystem.S4:
                    case KnittingSystem.S5:
                    case KnittingSystem.S6:
                        break;
                    default:
                        throw new ArgumentException($"SystemNumber {value} out of range.");
                }
                systemNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the needle bed for which the cam modifications are assigned.
        /// </summary>
        /// <exception cref="ArgumentException">Thrown if input is out of range.</exception>
        public NeedleBed NeedleBed
        {
            get
            {
                return needleBed;
            }
            set
            {
                switch (value)
                {
                    case NeedleBed.Front:
                    case NeedleBed.Rear:
                    case NeedleBed.AuxFront:
                    case NeedleBed.AuxRear:
                        break;
                    default:
                        throw new ArgumentException($"NeedleBed {value} out of range.");
                }
                needleBed = value;
            }
        }

        /// <summary>
        /// Gets or sets the carriage direction for which the cam modifications are assigned.
        /// </summary>
        /// <exception cref="ArgumentException">Thrown if input is out of range.</exception>
        public CarriageDirection CarriageDirection
        {
            get
            {
                return carriageDirection;
            }
            set
            {
                switch (value)
                {
                    case CarriageDirection.RightToLeft:
                    case CarriageDirection.LeftToRight:
                        break;
                    default:
                        throw new ArgumentException($"CarriageDirection {value} out of range.");
                }
                carriageDirection = value;
            }
        }

        /// <summary>
        /// Adds the specified <see cref="CamModification"/> to the item.
        /// </summary>
        /// <param name="camModification">One specific cam modification which should be added.</param>
        /// <returns></returns>
        public bool AddCamModification(CamModification camModification)
        {
            // Returns false when the flag is already set, so callers can tell a real change from a
            // duplicate add. An enum value of 32 or more is outside the 32 bits and throws from
            // BitArray.
            if (camModifications[(int)camModification]) return false;
            camModifications[(int)camModification] = true;
            return true;
        }

        /// <summary>
        /// Removes the specified <see cref="CamModification"/> from the item.
        /// </summary>
        /// <param name="camModification">One specific cam modification which should be removed.</param>
        /// <returns></returns>
        public bool RemoveCamModification(CamModification camModification)
        {
            // Returns false when the flag was not set, so removing twice reports no change the
            // second time.
            if (!camModifications[(int)camModification]) return false;
            camModifications[(int)camModification] = false;
            return true;
        }

        /// <summary>
        /// Removes all cam modifications from this item.
        /// </summary>
        public void ResetAllCamModifications()
        {
            for (int i = 0; i < camModifications.Count; i++)
            {
                camModifications[i] = false;
            }
        }

        /// <summary>
        /// Returns a value indicating whether the specified <see cref="CamModification"/> has been added to the item.
        /// </summary>
        /// <param name="camModification">One specific cam modification.</param>
        /// <returns>True if cam modification has been added; Otherwise false.</returns>
        public bool HasCamModification(CamModification camModification)
        {
            // Values beyond the 32 stored bits count as absent here instead of throwing, unlike
            // Add and Remove.
            if ((int)camModification >= camModifications.Count) return false;
            return camModifications[(int)camModification];
        }

        /// <summary>
        /// Returns a value indicating whether at least one cam modification has been added to the item.
        /// </summary>
        /// <returns>True if a cam modification has been added; Otherwise false.</returns>
        public bool HasCamModification()
        {
            for (int i = 0; i < camModifications.Count; i++)
            {
                if (camModifications[i]) return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a bitbuffer that represents the <see cref="CamModification"/>s in definition order.
        /// </summary>
        public IReadOnlyList<CamModification> CamModifications
        {
            get
            {
                // A new list is built on every read, so callers get a snapshot that later adds or
                // removes do not affect. The order follows the bit index, which is the enum's
                // numeric order.
                var ret = new List<CamModification>();
                for (int i = 0; i < camModifications.Count; i++)
                {
                    if (camModifications[i])
                    {
                        ret.Add((CamModification)i);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public McAttribCamModificationItem PhxClone()
        {
            var clone = (McAttribCamModificationItem)this.MemberwiseClone();
            // MemberwiseClone would share the BitArray between original and clone; a new array
            // keeps their cam modifications independent.
            clone.camModifications = new BitArray(camModifications);
            return clone;
        }

        /// <summary>
        /// Creates a key from the specified parameter
        /// </summary>
        /// <param name="systemNumber">The specified <see cref="KnittingSystem"/></param>
        /// <param name="needleBed">The specified <see cref="NeedleBed"/></param>
        /// <param name="carriageDirection">The specified <see cref="CarriageDirection"/></param>
        /// <returns>Key from specified parameters</returns>
        public static int CreateKey(KnittingSystem systemNumber, NeedleBed needleBed, CarriageDirection carriageDirection)
        {
            if (systemNumber != KnittingSystem.S1 &&
                systemNumber != KnittingSystem.S2 &&
                systemNumber != KnittingSystem.S3 &&
                systemNumber != KnittingSystem.S4 &&
                systemNumber != KnittingSystem.S5 &&
                systemNumber != KnittingSystem.S6)
            {
                return -1;
            }
            if (needleBed != NeedleBed.Front &&
                needleBed != NeedleBed.Rear &&
                needleBed != NeedleBed.AuxFront &&
                needleBed != NeedleBed.AuxRear)
            {
                return -1;
            }
            if (carriageDirection != CarriageDirection.RightToLeft &&
                carriageDirection != CarriageDirection.LeftToRight)
            {
                return -1;
            }
            // Example: Three, Back and Right with numeric values 3, 1 and 1 give 300 + 10 + 1 =
            // 311.
            return 100 * (int)systemNumber + 10 * (int)needleBed + (int)carriageDirection;
        }

        /// <summary>
        /// Makes a copy of this instance into a specified adressed machine attribute.
        /// </summary>
        /// <param name="destination">The destination item to copy to.</param>
        public void CopyTo(IMcAttribCamModificationItem destination)
        {
            if (destination == null) return;
            // The cast throws InvalidCastException for any other implementation of the interface.
            var castDestination = (McAttribCamModificationItem)destination;

            // The fields are written directly, skipping the setter range checks, so invalid values
            // in the source are copied as they are.
            castDestination.systemNumber = systemNumber;
            castDestination.needleBed = needleBed;
            castDestination.carriageDirection = carriageDirection;

            castDestination.camModifications = new BitArray(camModifications);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An <see cref="McAttribCamModificationItem"/> object to compare with this object.</param>
        /// <returns>true if the current object is equal to the other parameter; otherwise, false</returns>
        public bool Equals(McAttribCamModificationItem other)
        {
            if (other == null) return false;
            if (systemNumber != other.systemNumber ||
                needleBed != other.needleBed ||
                carriageDirection != other.carriageDirection)
            {
                return false;
            }

            // Equality walks SysFunction values, not CamModification, and indexes the same bit
            // array with them. GiveSplitt, NonLoopSunkenTuck and DividedCam are left out of the
            // comparison.
            foreach (SysFunction camMod in Enum.GetValues(typeof(SysFunction)))
            {
                switch (camMod)
                {
                    case SysFunction.GiveSplitt:
                    case SysFunction.NonLoopSunkenTuck:
                    case SysFunction.DividedCam:
                        continue;
                    default:
                        if (camModifications[(int)camMod] != other.camModifications[(int)camMod])
                        {
                            return false;
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// XML tag node names for serialization.
        /// In alphabetical order.
        /// </summary>
        private enum XTagNames
        {
            a0, //SystemNumber
            a1, //NeedleBed
            a2, //CarriageDirection
            a3, //CamModifications
            a4, //CamModification
            /// <summary>
            /// Attribute tag with version number. Range 0=unknown;[1...]=version number
            /// </summary>
            v
        }

        /// <summary>
        /// Saves the object values to the specific XML node.
        /// </summary>
        /// <param name="schema">Provides data set versions</param>
        /// <param name="targetNode">XML node to fill</param>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int datasetversion = schema[StorageDataIdentifier.dataset311];
            // A version of -1 means this dataset is not to be written, so nothing is saved.
            if (datasetversion == -1) return null;
            if (datasetversion == 1)
            {
                targetNode.SetAttributeValue(XTagNames.v, datasetversion);
                targetNode.SetAttributeValue(XTagNames.a0, SystemNumber);
                targetNode.SetAttributeValue(XTagNames.a1, NeedleBed);
                targetNode.SetAttributeValue(XTagNames.a2, CarriageDirection);
                // Every set cam modification becomes an a4 child element holding the enum name
                // inside one a3 container; an empty set still writes an empty a3.
                var camModificationElements = new YElement(XTagNames.a3.ToString());
                foreach (var camMod in CamModifications)
                {
                    camModificationElements.Add(new YElement(XTagNames.a4.ToString(), camMod.ToString()));
                }
                targetNode.Add(camModificationElements);
            }
            else
            {
                // Only version 1 is written; any other requested version throws.
                throw new System.Data.VersionNotFoundException($"{GetType().FullName}: {datasetversion.ToString()}");
            }

            return (targetNode.HasAttributes || targetNode.HasElements) ? targetNode : null;
        }

        /// <summary>
        /// Read stored data from xml node.
        /// </summary>
        /// <param name="node">Node to read XML attributes from.</param>
        /// <returns>Returns <c>true</c> if data was successfully loaded, otherwise <c>false</c></returns>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case 1:
                    LoadVersion1(node);
                    break;
                // -1 marks a node without a version attribute; it is reported as the wrong node
                // and loading fails.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // Unsupported versions are reported but still return true, leaving this item
                // unchanged.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Loads the version 1.
        /// </summary>
        /// <param name="node">Node to read XML attributes from.</param>
        /// <returns>Returns <c>true</c></returns>
        public bool LoadVersion1(YElement node)
        {
            foreach (var attribute in node.Attributes())
            {
                XTagNames xTagName;
                if (!Enum.TryParse(attribute.Name.LocalName, out xTagName))
                {
                    FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                    continue;
                }
                switch (xTagName)
                {
                    case XTagNames.v:
                        break;
                    case XTagNames.a0:
                        KnittingSystem sN;
                        // Values are stored by enum name, so renaming an enum member breaks files
                        // already saved.
                        if (!Enum.TryParse(attribute.Value, out sN))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xTagName.ToString(), FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        SystemNumber = sN;
                        break;
                    case XTagNames.a1:
                        NeedleBed nB;
                        if (!Enum.TryParse(attribute.Value, out nB))
                        {
                            // These names are still accepted as alternate spellings for bed values
                            // that do not parse directly; "AuxBack" maps to AuxRear.
                            switch (attribute.Value)
                            {
                                case "Back":
                                    NeedleBed = NeedleBed.Rear;
                                    break;
                                case "AuxBack":
                                    NeedleBed = NeedleBed.AuxRear;
                                    break;
                                default:
                                    FileReportWriter.AddError(node.Name.LocalName, xTagName.ToString(), FileReport.ErrorType.InvalidValue);
                                    break;
                            }

                            break;
                        }
                        NeedleBed = nB;
                        break;
                    case XTagNames.a2:
                        CarriageDirection cD;
                        if (!Enum.TryParse(attribute.Value, out cD))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xTagName.ToString(), FileReport.ErrorType.InvalidValue);
                            break;
                        }
                        CarriageDirection = cD;
                        break;
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, attribute.Name, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            // All bits are cleared before reading children, so a node without an a3 element loads
            // with no cam modifications.
            camModifications.SetAll(false);
            foreach (YElement element in node.Elements())
            {
                XTagNames xTagName;
                if (!Enum.TryParse(element.Name.LocalName, out xTagName))
                {
                    FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                    continue;
                }
                if (xTagName != XTagNames.a3)
                {
                    FileReportWriter.AddWarning(node.Name.LocalName, xTagName.ToString(), FileReport.WarningType.ValueIgnored);
                    continue;
                }
                foreach (YElement camModificationNode in element.Elements())
                {
                    XTagNames xTagNameCamModification;
                    if (!Enum.TryParse(camModificationNode.Name.LocalName, out xTagNameCamModification))
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, camModificationNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        continue;
                    }
                    if (xTagNameCamModification != XTagNames.a4)
                    {
                        FileReportWriter.AddWarning(camModificationNode.Name.LocalName, xTagName.ToString(), FileReport.WarningType.ValueIgnored);
                        continue;
                    }
                    CamModification cM;
                    // Unknown cam modification names are skipped with a warning, so the rest of
                    // the list still loads.
                    if (!Enum.TryParse(camModificationNode.Value, out cM))
                    {
                        FileReportWriter.AddWarning(node.Name.LocalName, camModificationNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        continue;
                    }
                    AddCamModification(cM);
                }
            }
            return true;
        }
    }
}
