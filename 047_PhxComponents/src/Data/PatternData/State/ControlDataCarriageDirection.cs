/*
 * Control data of kind CarriageDirection whose explicit payload is one CarriageDirection value. It
 * shares the mode, copy-on-write and comparison rules of ControlDataBase:
 * CarriageDirectionInstruction is null unless explicit, and the setter method switches to explicit
 * mode. Save stores the value as c0 only in explicit mode, and Load accepts only version-1 nodes,
 * parsing the direction with Enum.TryParse.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    internal class ControlDataCarriageDirection :
        ControlDataBase,
        IControlDataCarriageDirection,
        IControlDataCarriageDirectionRw
    {
        #region Members
        private CarriageDirection carriageDirectionInstruction;
        #endregion
        #region Properties
        public override ControlDataKind Kind { get { return ControlDataKind.CarriageDirection; } }
        #endregion
        #region Constructors
        public ControlDataCarriageDirection() { }
        /// <summary>
        /// Supplying a direction starts the object in explicit mode; the parameterless constructor
        /// starts in auto mode.
        /// </summary>
        public ControlDataCarriageDirection(CarriageDirection carriageDirectionInstruction) : base(false)
        {
            this.carriageDirectionInstruction = carriageDirectionInstruction;
        }
        #endregion
        public override void Reset()
        {
            // The reset state is the positive direction (left to right), not Undefined, so an
            // explicit direction after a mode change defaults to it.
            carriageDirectionInstruction = CarriageDirection.LeftToRight;
        }
        /// <summary>
        /// Clones whenever IsUndoAbility is set and otherwise returns this; IsDefaultBuffer plays
        /// no part here.
        /// </summary>
        public IControlDataCarriageDirectionRw GetWriteable()
        {
            if (IsUndoAbility)
            {
                return (IControlDataCarriageDirectionRw)PhxClone();
            }
            return this;
        }

        public CarriageDirection? CarriageDirectionInstruction
        {
            get { return isAuto || isTransparent ? new CarriageDirection?() : new CarriageDirection?(carriageDirectionInstruction); }
        }

        public void SetCarriageDirectionInstruction(CarriageDirection value)
        {
            // Passing the current direction still takes effect while auto or transparent, so the
            // call always leaves the object explicit with value in force.
            if (this.carriageDirectionInstruction != value || isAuto || isTransparent)
            {
                this.carriageDirectionInstruction = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        #region Save / Load
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Version -1 from the schema skips the element and returns null; version 1 writes the
            // base attributes first; any other version throws VersionNotFoundException.
            int version = schema[StorageDataIdentifier.dataset100];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    Save(version, targetNode);
                    if (!isAuto && !isTransparent)
                    {
                        // The enum value is written directly; Load reads it back as text and
                        // parses it with Enum.TryParse.
                        targetNode.SetAttributeValue("c0", carriageDirectionInstruction);
                    }
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            // In auto mode only v is written, so null is returned and the caller receives no node;
            // explicit and transparent nodes carry b0 and are returned.
            if (!targetNode.HasElementsOrAttributesExceptV)
            {
                return null;
            }
            return targetNode;
        }
        public override bool Load(YElement node)
        {
            // Version -1 fails the load with a WrongNode error; any version other than 1 is
            // reported as invalid but still returns true without reading attributes.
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
                    case XmlKind.XmlCarriageDirectionInstruction:
                        string carriage_direction;
                        // When the text is read but does not parse, Enum.TryParse sets the field
                        // to the enum's zero value, so an invalid c0 both overwrites the current
                        // direction and is reported below.
                        if (node.AttribIteratorValue(out carriage_direction)
                            && Enum.TryParse(carriage_direction, out carriageDirectionInstruction))
                            continue;
                        else if (carriage_direction == "UndefinedYCA")
                        {
                            // other version: carriageDirectionInstruction = CarriageDirection.Undefined; (no such direction here)
                            // other version: continue;
                        }
                        // Reached for any value that cannot be read or parsed; the error is
                        // non-fatal and the loop moves on.
                        FileReportWriter.AddError(
                            node.Name.LocalName,
                            node.Name.LocalName,
                            FileReport.ErrorType.InvalidValue,
                            false);
                        continue;
                    case XmlKind.XmlIsAuto:
                        // Mode flags are assigned straight from the node, bypassing the IsAuto
                        // setter, so Reset does not run and the loaded direction is kept.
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
                // Attribute kinds not handled above are reported as ignored and do not stop the
                // load.
                FileReportWriter.AddWarning(
                    node.Name.LocalName,
                    node.Name.LocalName,
                    FileReport.WarningType.ValueIgnored);
            }
            return true;
        }
        #endregion
        public override bool Parse(string text)
        {
            // As in Load, a failed parse leaves the field at the enum's zero value and returns
            // false; the mode flags are not touched.
            return Enum.TryParse(text, out carriageDirectionInstruction);
        }
        internal override bool IsEqual(ControlDataBase other)
        {
            CompareResult result = BaseIsEqual(this, other);
            if (result != CompareResult.CheckForDetails)
            {
                return result == CompareResult.Equal;
            }
            // Only reached when both sides are explicit and of the same Kind, so the stored
            // directions alone decide equality.
            ControlDataCarriageDirection otherObject = (ControlDataCarriageDirection)other;
            return carriageDirectionInstruction == otherObject.carriageDirectionInstruction;
        }
    }

}
