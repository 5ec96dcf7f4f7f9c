/*
 * Maps each JacquardErrorState onto the HitPointApplyResult member with the same error name, so a
 * Jacquard check can report through the apply-result type. Callers use it as an extension method,
 * as error.Convert().
 */
using Phx.Components.Business;

namespace Phx.Components.Native
{
    public static class HitPointApplyResultExtension
    {
        public static HitPointApplyResult Convert(this JacquardErrorState jacquardError)
        {
            switch (jacquardError)
            {
                case JacquardErrorState.NoKnittingElement: { return HitPointApplyResult.JacquardError_NoKnittingElement; }
                case JacquardErrorState.MinimumColors: { return HitPointApplyResult.JacquardError_MinimumColors; }
                case JacquardErrorState.MaximumColors: { return HitPointApplyResult.JacquardError_MaximumColors; }
                case JacquardErrorState.AnyMultiSystemColor: { return HitPointApplyResult.JacquardError_AnyMultiSystemColor; }
                case JacquardErrorState.MainAndSubColors: { return HitPointApplyResult.JacquardError_MainAndSubColors; }
                case JacquardErrorState.NoWorkingArea: { return HitPointApplyResult.JacquardError_NoWorkingArea; }
                case JacquardErrorState.WorkingAreaInMultipleRegions: { return HitPointApplyResult.JacquardError_WorkingAreaInMultipleRegions; }
                case JacquardErrorState.UndefinedError: { return HitPointApplyResult.JacquardError_UndefinedError; }
                // Any value not listed above maps to Sucessfull, so a JacquardErrorState member
                // without its own case reads as success.
                default: { return HitPointApplyResult.Sucessfull; }
            }
        }
    }
}
