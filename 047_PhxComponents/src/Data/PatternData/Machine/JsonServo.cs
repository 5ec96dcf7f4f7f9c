/*
 * Reads the servo section: ramp lengths, speed factors and integer settings such as ramp type and
 * end switches. Each depth-2 value is routed first by token kind (integer or float) and then by
 * property name, and reading stops at the depth-1 closing brace. Other token kinds are ignored.
 */
namespace Phx.Components.Data.PatternData.Machine;

using MachineDbCryptTool;
using System;

internal class JsonServo
{
    public double RampLengthStart         { get; protected set; }
    public double RampLengthStopp         { get; protected set; }
    public double VRef                    { get; protected set; }
    public double VFactor                 { get; protected set; }
    public double DistanceRotationFactor  { get; protected set; }
    public int    RampType                { get; protected set; }
    public int    ServoType               { get; protected set; }
    public int    FastTurningBack         { get; protected set; }
    public int    EndSwitchLeft           { get; protected set; }
    public int    EndSwitchRight          { get; protected set; }

    /// <summary>
    /// Returns true whenever it finishes without throwing; properties absent from the section stay
    /// 0.
    /// </summary>
    public bool Read(YElementJsonTextReader reader)
    {
        string tag = null;

        while (reader.Read()) {
            if (reader.TokenType == JsonToken.PropertyName) {
                tag = Convert.ToString(reader.Value);
                continue;
            }

            if (reader.Depth == 1 && reader.TokenType == JsonToken.EndObject)
                break;

            if (reader.Depth != 2)
                continue;

            switch (reader.TokenType) {
                case JsonToken.Integer:
                    // The value is converted before the name is checked. An integer outside Int32
                    // range therefore throws OverflowException from Convert even for an unknown
                    // tag, before the ArgumentException would be raised.
                    int value = Convert.ToInt32(reader.Value);
                    switch (tag) {
                        case "RampType":
                            RampType = value;
                            break;

                        case "ServoType":
                            ServoType = value;
                            break;

                        case "FastTurningBack":
                            FastTurningBack = value;
                            break;

                        case "EndSwitchLeft":
                            EndSwitchLeft = value;
                            break;

                        case "EndSwitchRight":
                            EndSwitchRight = value;
                            break;

                        default:
                            throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");

                    }
                    break;

                case JsonToken.Float:
                    // This value is also converted up front. A float under an integer tag, such as
                    // "RampType": 1.5, misses the integer switch and throws in this switch's
                    // default.
                    double valued = Convert.ToDouble(reader.Value);
                    switch (tag) {
                        case "RampLengthStart":
                            RampLengthStart = valued;
                            break;

                        case "RampLengthStopp":
                            RampLengthStopp = valued;
                            break;

                        case "VRef":
                            VRef = valued;
                            break;

                        case "VFactor":
                            VFactor = valued;
                            break;

                        case "DistanceRotationFactor":
                            DistanceRotationFactor = valued;
                            break;

                        default:
                            throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");

                    }
                    break;

            }

        }

        return true;
    }
}
