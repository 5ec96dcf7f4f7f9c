/*
 * Small value structs that bundle collected settings, overrun values and an error status with its
 * message kind for technical processing.
 */
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    internal struct AdditionalRackingValues
    {
        /// <summary>
        /// Nullable, so null (no additional value) stays distinct from 0; in
        /// default(AdditionalRackingValues) both fields are null.
        /// </summary>
        public int? RackingAdditionalFrontValue;
        public int? RackingAdditionalRearValue;
    }

    // ReSharper disable once InconsistentNaming
    public struct CollectedYC
    {
        public short Ka;
        public short Kb;
        // ReSharper disable once InconsistentNaming
        public short KIa;
        // ReSharper disable once InconsistentNaming
        public short KIb;
        public short InsertPositionOffset;
        public bool BorderTrackingDisabled;
    }

    // ReSharper disable once InconsistentNaming
    public struct CollectedYD
    {
        public ushort LeftDeziNic;
        public ushort RightDeziNic;
    }

    public struct DefaultOverrunValues
    {
        /// <summary>
        /// Both fields are 0.0 in default(DefaultOverrunValues).
        /// </summary>
        public double NotSwiveledNic;
        public double SwiveledNic;
    }

    public struct ErrorState
    {
        public ProcessingAndErrorState.ProcessingStatus Status;
        public ProcessUnitStrokeGenerationMessageKind ErrorNumber;
    }
}
