/*
 * Pairs a front and a rear value, as bytes or as floats, in mutable structs whose Equals compares
 * both parts.
 */
using System;

namespace Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion
{
    public struct FrontRearByte
    {
        public FrontRearByte(byte front, byte rear)
        {
            Front = front;
            Rear = rear;
        }

        public readonly bool Equals(FrontRearByte second) => Front.Equals(second.Front) && Rear.Equals(second.Rear);

        public byte Front { get; set; }

        public byte Rear { get; set; }
    }

    public struct FrontRearFloat
    {
        public FrontRearFloat(float front, float rear)
        {
            Front = front;
            Rear = rear;
        }

        /// <summary>
        /// float.Equals treats two NaN values as equal, unlike the == operator, so two pairs
        /// holding NaN in the same slots compare equal.
        /// </summary>
        public readonly bool Equals(FrontRearFloat second) => Front.Equals(second.Front) && Rear.Equals(second.Rear);

        public float Front { get; set; }

        public float Rear { get; set; }
    }
}
