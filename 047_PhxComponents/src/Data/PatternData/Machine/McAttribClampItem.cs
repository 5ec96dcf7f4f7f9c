using System;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// An item containing information of a possible clamp for one specific machine.
    /// It is used within <see cref="McAttribClamp"/>.
    /// This class is used to store static machine data which is provided by DalranixSetupTool.
    /// </summary>
    internal class McAttribClampItem : IMcAttribClampItem, IPhxCloneable<McAttribClampItem>
    {
        /// <summary>
        /// Gets or sets the ID of the configuration.
        /// </summary>
        public int ConfigID { get; set; }

        /// <summary>
        /// Gets or sets the amount of Yc tracks which can be used for clamping.
        /// The Yc tracks are switched between the standard value and <see cref="MaxCountYcPerTrack"/>.
        /// </summary>
        public int CountYcTracks { get; set; }

        /// <summary>
        /// Gets or sets the maximum amount of needles which can be selected in one track.
        /// </summary>
        public int MaxCountYcPerTrack { get; set; }

        /// <summary>
        /// Gets or sets the count of possible clamps on the left hand side.
        /// </summary>
        public int CountClampPosLeft { get; set; }
        /// <summary>
        /// Each excluded position is one token in ExcludedPosLeft, split on spaces, commas or
        /// semicolons with empty tokens dropped. Example: "3, 7" with a count of 10 gives 10 - 2 =
        /// 8. A null string throws NullReferenceException.
        /// </summary>
        public int CountClampPosLeftWithoutSupportedClamps()
        {
            string[] s = ExcludedPosLeft.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            return CountClampPosLeft - s.Length;
        }

        /// <summary>
        /// Gets or sets the count of possible clamps on the right hand side.
        /// </summary>
        public int CountClampPosRight { get; set; }
        /// <summary>
        /// Same rule as the left side: "1;2;5" with a count of 12 gives 12 - 3 = 9. A null
        /// ExcludedPosRight throws.
        /// </summary>
        public int CountClampPosRightWithoutSupportedClamps()
        {
            string[] s = ExcludedPosRight.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            return CountClampPosRight - s.Length;
        }

        /// <summary>
        /// Gets or sets the motor used for clamping on the left hand side.
        /// </summary>
        public int MotorClampPosLeft { get; set; }

        /// <summary>
        /// Gets or sets the motor used for clamping on the right hand side.
        /// </summary>
        public int MotorClampPosRight { get; set; }

        /// <summary>
        /// Gets a value indicating whether a motor is used for clamping on either the right or left side.
        /// </summary>
        public bool IsMotorDrivenClamp => MotorClampPosLeft > 0 || MotorClampPosRight > 0;

        /// <summary>
        /// Gets or sets a value indicating whether a design should be split in two tracks, each to support every second needle.
        /// Using this feature, independent of each other, it is possible to specify clamp positions for the left or right side of the design.
        /// </summary>
        public bool UseOnlyEverySecondClamp { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a clamp can be used to collect needles when used.
        /// </summary>
        public bool CollectionClamp { get; set; }

        /// <summary>
        /// Gets or sets the distance between clamp positions in 1/1000 inch.
        /// </summary>
        public double DistanceBetweenClampPos { get; set; }

        /// <summary>
        /// Gets or sets the data for <see cref="IMcAttribClampItem.StrokeClampSettingsID"/> distance and count.
        /// </summary>
        public StrokeClampType StrokeClampSettingsID { get; set; }

        /// <summary>
        /// Gets or sets the distance in 1/1000 inch from outer needle to clamp position.
        /// </summary>
        public double DistanceClampToOuterNeedle { get; set; }

        /// <summary>
        /// Gets or sets the distance in 1/1000 inch from Catchhook 1 to clamp 1 position.
        /// </summary>
        public double DistanceCatchhook1Clamp1 { get; set; }

        /// <summary>
        /// Gets or sets the outer needle track in which catchhook 2 shall be positioned when using clamps.
        /// </summary>
        public int PositionCatchhook2 { get; set; }

        /// <summary>
        /// Gets or sets the comment of the clamp configuration.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets the excludes as string.
        /// </summary>
        public string ExcludedPosLeft { get; set; }

        /// <summary>
        /// Gets the excludes as string.
        /// </summary>
        public string ExcludedPosRight { get; set; }

        /// <summary>
        /// Makes a copy of this instance into a specified adressed machine attribute.
        /// </summary>
        /// <param name="destination">The destination item to copy to.</param>
        public void CopyTo(IMcAttribClampItem destination)
        {
            if (destination == null) return;
            // The cast throws InvalidCastException when the destination is a different
            // implementation of the interface.
            var castDestination = (McAttribClampItem)destination;

            castDestination.ConfigID = ConfigID;
            castDestination.CountYcTracks = CountYcTracks;
            castDestination.MaxCountYcPerTrack = MaxCountYcPerTrack;
            castDestination.CountClampPosLeft = CountClampPosLeft;
            castDestination.CountClampPosRight = CountClampPosRight;
            castDestination.MotorClampPosLeft = MotorClampPosLeft;
            castDestination.MotorClampPosRight = MotorClampPosRight;
            castDestination.UseOnlyEverySecondClamp = UseOnlyEverySecondClamp;
            castDestination.CollectionClamp = CollectionClamp;
            castDestination.DistanceBetweenClampPos = DistanceBetweenClampPos;
            castDestination.StrokeClampSettingsID = StrokeClampSettingsID;
            castDestination.StrokeClampSettingsID = StrokeClampSettingsID;
            castDestination.DistanceClampToOuterNeedle = DistanceClampToOuterNeedle;
            castDestination.DistanceCatchhook1Clamp1 = DistanceCatchhook1Clamp1;
            castDestination.PositionCatchhook2 = PositionCatchhook2;
            castDestination.Comment = Comment;
            castDestination.ExcludedPosLeft = ExcludedPosLeft;
            castDestination.ExcludedPosRight = ExcludedPosRight;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>The duplicated instance.</returns>
        public McAttribClampItem PhxClone()
        {
            // A shallow copy is enough because every field is a value type or an immutable string.
            return (McAttribClampItem)MemberwiseClone();
        }

        /// <summary>
        /// Saves the object values to the specific XML node.
        /// </summary>
        /// <param name="schema">Provides data set versions</param>
        /// <param name="targetNode">XML node to fill</param>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Clamp items are never written to XML; they are rebuilt from the machine data each
            // time.
            return null;
        }
        
        /// <summary>
        /// Read stored data from xml node.
        /// </summary>
        /// <param name="node">Node to read XML attributes from.</param>
        /// <returns>Returns <c>true</c> if data was successfully loaded, otherwise <c>false</c></returns>
        public bool Load(YElement node)
        {
            // Loading accepts any node and reads nothing, so an a1 element in the parent node
            // always succeeds.
            return true;
        }
    }
}
