/*
 * Enumerates configuration groups with explicit values 0 through 34, each number used once and
 * contiguous, grouped by regions into Sintral, knit area, comb/clamp, yarn carrier, KW and
 * global-only sets. Because every member has an explicit number, reordering members keeps their
 * integer values, while changing a number changes what any cast to or from an integer yields.
 */
namespace Phx.Components.UI.VmControls.Pattern.Configuration.Helper
{
    public enum ConfigurationGroup
    {
        /// <summary>
        /// Zero is the default of an uninitialized ConfigurationGroup value.
        /// </summary>
        Undefined               = 0,
       
        #region Sintral settings

        YcBasePosition          = 1,
        SintralAndSetup         = 2,
        SintralFunctions        = 3,

        #endregion

        #region Knit area settings

        SenStartPosition        = 4,
        SenSettings             = 5,
        MultiPartKnitting       = 6,
        ProtectionRow           = 7,
        FloatJacquard           = 8,
        JacquardModul           = 9,

        #endregion
        
        #region Comb/Clamp settings

        Clamp                   = 10,
        Comb                    = 11,

        #endregion

        #region YC settings

        KnitInStart             = 12,
        KnitInGap               = 13,

        #endregion

        /// <summary>
        /// Members from here to InversePlating sit outside any region yet continue the numbering at
        /// 14.
        /// </summary>
        SeparateKnitAreas       = 14,
        Npj                     = 15,
        TakeDownMainEmptyRows   = 16,
        CombineYc               = 17,
        LockBorderFixation      = 18,
        Ylc                     = 19,
        FabriceSensor           = 20,
        OptimizeRacking         = 21,
        OptimizeStroke          = 22,
        OptimizeYd              = 23,
        InversePlating          = 24,

        #region KW

        KwPatternKnittingRangeOption    = 25,
        KnitInYarnCarrierKw             = 26,
        OpenTakeDownKw                  = 27,

        #endregion KW

        #region Global Only

        /// <summary>
        ///  Cut off the shape and start at Reference line, usefull for multiple parts (SH).
        /// </summary>
        CuttedModule                    = 28,
       
        SintralWarp                     = 29,
        SintralSize                     = 30,

        #endregion

        /// <summary>
        /// These follow the global-only region and continue the numbering at 31 without a region of
        /// their own.
        /// </summary>
        TakeDown                        = 31,
        Further                         = 32,
        YarnCarrierFurther              = 33,
        YarnCarrierBorderFixation       = 34
    }
}
