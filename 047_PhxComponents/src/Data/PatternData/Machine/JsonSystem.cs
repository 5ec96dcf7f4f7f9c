/*
 * Reads the system section of a machine description, with some properties gated by a format
 * version fixed at construction. Read dispatches each depth-2 value first on its JSON token kind
 * and then on the property name, stops at the depth-1 closing brace, and ignores other kinds.
 * Names not listed for a kind throw ArgumentException. SinkerType, NoneLoopTuck, NoneLoopStitch
 * and VDefaultCarriageS0 also throw when the version is too old for them. SinkerTypeAsID turns the
 * stored sinker type text into a numeric ID after reading.
 */
namespace Phx.Components.Data.PatternData.Machine;

using MachineDbCryptTool;
using System;

internal class JsonSystem
{
    /// <summary>
    /// Every versioned tag in Read is compared against this version, and it cannot change after
    /// construction.
    /// </summary>
    private readonly Version _Version;

    public bool    SecondStitchLength        { get; protected set; }
    public bool    Reclaiming                { get; protected set; }
    public bool    SinkerControllable        { get; protected set; }
    public bool    Split                     { get; protected set; }
    public bool    SplitDoubleJersey         { get; protected set; }
    public bool    PowerTension              { get; protected set; }
    public OptionalAttrib NoneLoopTuck       { get; protected set; }
    public OptionalAttrib NoneLoopStitch     { get; protected set; }
    public int     Sys1TransferRuleNbID      { get; protected set; }
    public int     Sys2TransferRuleNbID      { get; protected set; }
    public int     Sys3TransferRuleNbID      { get; protected set; }
    public int     Sys4TransferRuleNbID      { get; protected set; }
    public int     Sys5TransferRuleNbID      { get; protected set; }
    public int     Sys6TransferRuleNbID      { get; protected set; }
    /// <summary>
    /// SysCount is stored as given; nothing here ties it to how many of the six transfer-rule IDs
    /// are set.
    /// </summary>
    public int     SysCount                  { get; protected set; }
    public int     SysMiddleRackingID        { get; protected set; }

    public int     FastTurningBack           { get; protected set; }
    public int     SWEndSwitchLeft           { get; protected set; }
    public int     SWEndSwitchRight          { get; protected set; }
    public double  SysDistance               { get; protected set; }
    public double  SysDistanceTandem         { get; protected set; }
    public double  SysMiddleRackingMinDistance { get; protected set; }
    public double  VMaxCarriage              { get; protected set; }
    public double  VMaxCarriageIntarsia      { get; protected set; }
    public double  VMaxCarriageS0            { get; protected set; }
    public double  VDefaultCarriageS0        { get; protected set; }
    public string  SinkerType                { get; protected set; }

    /// <summary>
    /// The version passed here alone decides which versioned tags Read accepts, so it is the
    /// version of the file being read.
    /// </summary>
    public JsonSystem(Version version)
    {
        _Version = version;
    }

    /// <summary>
    /// Maps the sinker type text to an ID; for example, "TypeWK" gives 3. An unlisted or null value
    /// gives 0, the same as "Undefined". It is only meaningful after Read, since SinkerType is
    /// filled only there.
    /// </summary>
    public int SinkerTypeAsID()
    {
        switch (SinkerType) {
            case "Undefined":
                return 0;

            case "TypeS":
                return 1;

            case "TypeW":
                return 2;

            case "TypeWK":
                return 3;
        }

        return 0;
    }

    /// <summary>
    /// Returns true whenever it finishes without throwing. Properties absent from the section keep
    /// their defaults, and the two NoneLoop settings then hold default(OptionalAttrib).
    /// </summary>
    public bool Read(YElementJsonTextReader reader)
    {
        // These are the thresholds compared with _Version: 1.0 for SinkerType, 1.1 for the
        // NoneLoop settings, and 1.3 (held in ver14) for VDefaultCarriageS0.
        var ver0  = new Version(1, 0);
        var ver1  = new Version(1, 1);
        var ver14 = new Version(1, 3);

        string tag = null;

        while (reader.Read()) {
            if (reader.TokenType == JsonToken.PropertyName) {
                tag = Convert.ToString(reader.Value);
                continue;
            }

            if (reader.Depth == 1 && reader.TokenType == JsonToken.EndObject)
                break;

            // Only depth-2 values are read; tokens inside nested arrays or objects are skipped.
            if (reader.Depth != 2)
                continue;

            switch (reader.TokenType) {
                case JsonToken.Boolean:
                    switch (tag) {
                        case "SecondStitchLength":
                            SecondStitchLength = Convert.ToBoolean(reader.Value);
                            break;

                        case "Reclaiming":
                            Reclaiming = Convert.ToBoolean(reader.Value);
                            break;

                        case "SinkerControllable":
                            SinkerControllable = Convert.ToBoolean(reader.Value);
                            break;

                        case "Split":
                            Split = Convert.ToBoolean(reader.Value);
                            break;

                        case "SplitDoubleJersey":
                            SplitDoubleJersey = Convert.ToBoolean(reader.Value);
                            break;

                        case "PowerTension":
                            PowerTension = Convert.ToBoolean(reader.Value);
                            break;

                        // Errors in the boolean, integer and float branches carry the tag name
                        // only, with no line number or version.
                        default:
                            throw new ArgumentException("JsonTag " + tag + " not valid!");
                    }
                    break;

                // Integer values cover transfer rules, counts and end switches. Conversion happens
                // inside each case, so an unknown tag throws before any conversion is tried.
                case JsonToken.Integer:
                    switch (tag) {
                        case "Sys1TransferRuleNbID":
                            Sys1TransferRuleNbID = Convert.ToInt32(reader.Value);
                            break;

                        case "Sys2TransferRuleNbID":
                            Sys2TransferRuleNbID = Convert.ToInt32(reader.Value);
                            break;

                        case "Sys3TransferRuleNbID":
                            Sys3TransferRuleNbID = Convert.ToInt32(reader.Value);
                            break;

                        case "Sys4TransferRuleNbID":
                            Sys4TransferRuleNbID = Convert.ToInt32(reader.Value);
                            break;

                        case "Sys5TransferRuleNbID":
                            Sys5TransferRuleNbID = Convert.ToInt32(reader.Value);
                            break;

                        case "Sys6TransferRuleNbID":
                            Sys6TransferRuleNbID = Convert.ToInt32(reader.Value);
                            break;

                        case "SysCount":
                            SysCount = Convert.ToInt32(reader.Value);
                            break;

                        case "SysMiddleRackingID":
                            SysMiddleRackingID = Convert.ToInt32(reader.Value);
                            break;

                        case "FastTurningBack":
                            FastTurningBack = Convert.ToInt32(reader.Value);
                            break;

                        case "SWEndSwitchLeft":
                            SWEndSwitchLeft = Convert.ToInt32(reader.Value);
                            break;

                        case "SWEndSwitchRight":
                            SWEndSwitchRight = Convert.ToInt32(reader.Value);
                            break;

                        default:
                            throw new ArgumentException("JsonTag " + tag + " not valid!");
                    }
                    break;

                // A speed written as an integer, such as "VMaxCarriage": 2, is an Integer token;
                // it misses this switch and throws in the integer switch's default.
                case JsonToken.Float:
                    switch (tag) {
                        case "SysDistance":
                            SysDistance = Convert.ToDouble(reader.Value);
                            break;

                        case "SysDistanceTandem":
                            SysDistanceTandem = Convert.ToDouble(reader.Value);
                            break;

                        case "SysMiddleRackingMinDistance":
                            SysMiddleRackingMinDistance = Convert.ToDouble(reader.Value);
                            break;

                        case "VMaxCarriage":
                            VMaxCarriage = Convert.ToDouble(reader.Value);
                            break;

                        case "VMaxCarriageIntarsia":
                            VMaxCarriageIntarsia = Convert.ToDouble(reader.Value);
                            break;

                        case "VMaxCarriageS0":
                            VMaxCarriageS0 = Convert.ToDouble(reader.Value);
                            break;

                        // This tag is accepted only from version 1.3 on. For a file at 1.2 it
                        // throws the same ArgumentException as an unknown name, while at 1.3 or
                        // 1.4 the value is stored.
                        case "VDefaultCarriageS0":
                            if (_Version >= ver14) {
                                VDefaultCarriageS0 = Convert.ToDouble(reader.Value);
                                break;
                            }

                            throw new ArgumentException("JsonTag " + tag + " not valid!");

                        default:
                            throw new ArgumentException("JsonTag " + tag + " not valid!");

                    }
                    break;

                case JsonToken.String:
                    switch (tag) {
                        case "SinkerType":
                            // With a version below 1.0, such as 0.9, this tag throws. At 1.0 or
                            // later the text is stored as is and only mapped later by
                            // SinkerTypeAsID.
                            if (_Version >= ver0)
                                SinkerType = Convert.ToString(reader.Value);
                            else
                                throw new ArgumentException($"JsonTag {tag} not valid in Version {_Version}!");
                            break;

                        case "NoneLoopTuck":
                            // This tag needs version 1.1 or later; at 1.0 it throws. The text is
                            // matched exactly, so "Yes" gives Yes, but "yes" or any other unlisted
                            // text falls to No instead of throwing.
                            if (_Version >= ver1) {
                                switch (Convert.ToString(reader.Value)) {
                                    case "No":
                                        NoneLoopTuck = OptionalAttrib.No;
                                        break;

                                    case "Yes":
                                        NoneLoopTuck = OptionalAttrib.Yes;
                                        break;

                                    case "Optional":

                                        NoneLoopTuck = OptionalAttrib.Optional;
                                        break;

                                    default:
                                        NoneLoopTuck = OptionalAttrib.No;
                                        break;
                                }
                            } else
                                throw new ArgumentException($"JsonTag {tag} not valid in Version {_Version}!");
                            break;

                        // NoneLoopStitch follows the same version gate and text mapping as
                        // NoneLoopTuck.
                        case "NoneLoopStitch":
                            if (_Version >= ver1) {
                                switch (Convert.ToString(reader.Value)) {
                                    case "No":
                                        NoneLoopStitch = OptionalAttrib.No;
                                        break;

                                    case "Yes":
                                        NoneLoopStitch = OptionalAttrib.Yes;
                                        break;

                                    case "Optional":

                                        NoneLoopStitch = OptionalAttrib.Optional;
                                        break;

                                    default:
                                        NoneLoopStitch = OptionalAttrib.No;
                                        break;
                                }
                            } else
                                throw new ArgumentException($"JsonTag {tag} not valid in Version {_Version}!");

                            break;

                        // Unknown string tags report the file version in the exception message.
                        default:
                            throw new ArgumentException($"JsonTag {tag} not valid in Version {_Version}!");
                    }
                    break;
            }
        }

        return true;
    }
}
