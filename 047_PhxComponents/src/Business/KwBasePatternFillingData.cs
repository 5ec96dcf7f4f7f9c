using Phx.Components.Data.PatternData.State;


namespace Phx.Components.Business
{
    /// <summary>
    /// Per-bed needle actions for a filled base pattern; all eight fields stay default until Init
    /// runs. Being a struct, copies are independent, so Init on a copy leaves the original
    /// unchanged.
    /// </summary>
    public struct KwBasePatternFillingData
    {
        public NeedleActionId naL0ColumnLayer0Front;
        public NeedleActionId naL0ColumnLayer0Rear;
        public NeedleActionId naL0ColumnLayer1Front;
        public NeedleActionId naL0ColumnLayer1Rear;

        public NeedleActionId naL1ColumnLayer0Front;
        public NeedleActionId naL1ColumnLayer0Rear;
        public NeedleActionId naL1ColumnLayer1Front;
        public NeedleActionId naL1ColumnLayer1Rear;

        public void Init(bool leftStitch)
        {
            // The KW needle actions (naLift, naGrip, naPickup, naRelease) are another version's;
            // NeedleActionId holds none of them, so the fields stay Undefined here.
            // Only layer-0 of column L0 and layer-1 of column L1 differ between the branches:
            // their front and rear actions swap. The naPickup slot and the naRelease slot are the
            // same for both leans.
            if (!leftStitch)
            {
                // naL0ColumnLayer0Front = NeedleActionId.naLift; (other version)
                // naL0ColumnLayer0Rear = NeedleActionId.naGrip; (other version)
                // naL0ColumnLayer1Front = NeedleActionId.naPickup; (other version)
                // naL0ColumnLayer1Rear = NeedleActionId.naGrip; (other version)

                // naL1ColumnLayer0Front = NeedleActionId.naGrip; (other version)
                // naL1ColumnLayer0Rear = NeedleActionId.naRelease; (other version)
                // naL1ColumnLayer1Front = NeedleActionId.naGrip; (other version)
                // naL1ColumnLayer1Rear = NeedleActionId.naLift; (other version)
            }
            else
            {
                // naL0ColumnLayer0Front = NeedleActionId.naGrip; (other version)
                // naL0ColumnLayer0Rear = NeedleActionId.naLift; (other version)
                // naL0ColumnLayer1Front = NeedleActionId.naPickup; (other version)
                // naL0ColumnLayer1Rear = NeedleActionId.naGrip; (other version)

                // naL1ColumnLayer0Front = NeedleActionId.naGrip; (other version)
                // naL1ColumnLayer0Rear = NeedleActionId.naRelease; (other version)
                // naL1ColumnLayer1Front = NeedleActionId.naLift; (other version)
                // naL1ColumnLayer1Rear = NeedleActionId.naGrip; (other version)
            }
        }
    }
}
