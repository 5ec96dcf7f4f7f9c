using Phx.Components.Infrastructure;
using System;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// Data transfer object for machine config attribute Servo.
    /// </summary>
    class McAttribServo : IMcAttribServo, IDataContract
    {
        /// <summary>
        /// The Dalranix-machine-related data.
        /// </summary>
        readonly DalranixMcData dalranixData = new DalranixMcData();

        /// <summary>
        /// Initializes a new instance of the <see cref="McAttribServo"/> class.
        /// </summary>
        public McAttribServo()
        {
        }

        /// <summary>
        /// Constructor for json-reader.
        /// </summary>
        /// <param name="jsonMcDb"></param>
        public McAttribServo(JsonMcDbReader jsonMcDb)
        {
            // Every servo value comes from the machine database; this object has no setter, so
            // these fields only change through this constructor or CopyTo.
            JsonServo servo = jsonMcDb.Stollmachine.Servo;
            dalranixData.RampLengthStart = servo.RampLengthStart;
            dalranixData.RampLengthStopp = servo.RampLengthStopp;
            dalranixData.VRef = servo.VRef;
            dalranixData.VFactor = servo.VFactor;
            dalranixData.DistanceRotationFactor = servo.DistanceRotationFactor;
            dalranixData.RampType = servo.RampType;
            dalranixData.ServoType = servo.ServoType;
            dalranixData.FastTurningBack = servo.FastTurningBack;
            // The JSON names EndSwitchLeft and EndSwitchRight map to the SW-prefixed fields here;
            // renaming either side must keep this pairing.
            dalranixData.SWEndSwitchLeft = servo.EndSwitchLeft;
            dalranixData.SWEndSwitchRight = servo.EndSwitchRight;
        }

        #region IMcAttribServo properties
        #region Dalranix-machine-related properties

        /// <summary>
        /// Gets the ramp length at the start.
        /// </summary>
        public double RampLengthStart
        {
            get { return dalranixData.RampLengthStart; }
        }

        /// <summary>
        /// Gets the ramp length at the stop.
        /// </summary>
        public double RampLengthStopp
        {
            get { return dalranixData.RampLengthStopp; }
        }

        /// <summary>
        /// Gets the VRef quotient.
        /// </summary>
        public double VRef
        {
            get { return dalranixData.VRef; }
        }

        /// <summary>
        /// Gets the VFactor quotient.
        /// </summary>
        public double VFactor
        {
            get { return dalranixData.VFactor; }
        }

        /// <summary>
        /// Gets the distance rotation factor.
        /// </summary>
        public double DistanceRotationFactor
        {
            get
            {
                return dalranixData.DistanceRotationFactor;
            }
        }

        /// <summary>
        /// Gets the ramp type.
        /// </summary>
        public int RampType
        {
            get { return dalranixData.RampType; }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public int Type
        {
            // Type is served from ServoType, so the interface name and the stored field name
            // differ.
            get { return dalranixData.ServoType; }
        }

        /// <summary>
        /// Gets if fast turning back is activated.
        /// </summary>
        public int FastTurningBack
        {
            get { return dalranixData.FastTurningBack; }
        }

        /// <summary>
        /// Gets the Carriage brushless sw end left.
        /// </summary>
        public int SWEndSwitchLeft
        {
            get { return dalranixData.SWEndSwitchLeft; }
        }

        /// <summary>
        /// Gets the Carriage brushless sw end right.
        /// </summary>
        public int SWEndSwitchRight
        {
            get { return dalranixData.SWEndSwitchRight; }
        }
        #endregion
        #endregion

        #region IMcAttribServo methods
        /// <summary>
        /// Copies content to IMcAttribServo target.
        /// </summary>
        /// <param name="destination"></param>
        public void CopyTo(IMcAttribServo destination)
        {
            if (destination == null)
                return;

            // The cast assumes the destination is a McAttribServo; any other IMcAttribServo
            // implementation throws InvalidCastException here.
            McAttribServo target = (McAttribServo)destination;
            // Values are copied into the target's own data object, so later changes to this
            // instance do not reach the target.
            dalranixData.CopyTo(target.dalranixData);
        }

        /// <summary>
        /// Loads Attribute or data-transfer objects from file or sql.
        /// </summary>
        /// <param Name="node">YElement from file or sql</param>
        /// <returns>false if some part was not saved or was not readable</returns>
        public bool Load(YElement node)
        {
            // Nothing is read from the node, so servo values stay as the machine database set them
            // and loading always reports success.
            return true;
        }

        /// <summary>
        /// Saves Attribute or data-transfer objects to file or sql database.
        /// </summary>
        /// <param name="schema">The target storage schema.</param>
        /// <param Name="targetNode">YElement to write</param>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Returning null writes nothing for this attribute; the servo data is never saved to
            // the pattern file.
            return null;
        }
        #endregion

        #region DalranixMcData class
        /// <summary>
        /// Dalranix machine data.
        /// </summary>
        internal class DalranixMcData
        {
            public double RampLengthStart;
            public double RampLengthStopp;
            public double VRef;
            public double VFactor;
            public double DistanceRotationFactor;
            public int RampType;
            public int ServoType;
            public int FastTurningBack;
            public int SWEndSwitchLeft;
            public int SWEndSwitchRight;

            /// <summary>
            /// All ten fields are copied one by one, so a field added to this class must also be
            /// added here or copies will lose it.
            /// </summary>
            public void CopyTo(McAttribServo.DalranixMcData target)
            {
                target.RampLengthStart = RampLengthStart;
                target.RampLengthStopp = RampLengthStopp;
                target.VRef = VRef;
                target.VFactor = VFactor;
                target.DistanceRotationFactor = DistanceRotationFactor;
                target.RampType = RampType;
                target.ServoType = ServoType;
                target.FastTurningBack = FastTurningBack;
                target.SWEndSwitchLeft = SWEndSwitchLeft;
                target.SWEndSwitchRight = SWEndSwitchRight;
            }
        }
        #endregion
    }
}
