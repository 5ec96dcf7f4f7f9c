using System;

namespace Phx.Components.TechnicStrokeGeneration
{
    #region Yc Parameters
    /// <summary>
    /// Represents a structure with general YC- and machine specific data
    /// </summary>
    internal struct YcParameter
    {
        #region YC Management Fields
        /// <summary>
        /// engaging width on left side of cargo / YC (for needle bed 1 < 0)
        /// </summary>
        public Int32 EngagingWidthLeftNic32;
        /// <summary>
        /// engaging width on right side of cargo / YC (for needle bed 1 > 0)
        /// </summary>
        public Int32 EngagingWidthRightNic32;
        /// <summary>
        /// offset size in regard to engaging width to DefaultEngagingWidthNic (for needle bed 1 < 0)
        /// </summary>
        public Int32 DifferenceToDefaultEngagingWidthLeftNic32;
        /// <summary>
        /// offset size in regard to engaging width to DefaultEngagingWidthNic (for needle bed 1 > 0)
        /// </summary>
        public Int32 DifferenceToDefaultEngagingWidthRightNic32;
        /// <summary>
        /// DynamicEngagingWidth calculations based on C2_BaseIsLeft
        /// </summary>
        public Boolean IsBasePositionIsLeft;
        /// <summary>
        /// DynamicEngagingWidth calculations based on C2_IsInnerYC
        /// </summary>
        public Boolean IsInnerPositionToNeedleBed;
        /// <summary>
        /// correction in mm, if yc is used a weft
        /// </summary>
        public Int32 CorrectionIfYcIsUsedAsWeftNic32;
        /// <summary>
        /// cabinet width in yc machine specific mesh in needle/track coodinates
        /// </summary>
        public Int32 CabinetWidthNic;
        /// <summary>
        /// cabinet width in yc machine specific mesh [mm]
        /// </summary>
        public Int32 CabinetWidthMM;
        /// <summary>
        /// state, if the yc is excluded for clamping, because this yc ranges over the track boundaries of another YC
        /// </summary>
        public Boolean IsExcludingYcForClamping;
        #endregion
    }
    #endregion
}
