/*
 * Result codes for applying hit points and for checking the fabric view. Both enums add alias
 * names that reuse earlier values.
 */
namespace Phx.Components.Native
{
  public enum HitPointApplyResult
  {
    Sucessfull = 0,
    NotSucessfull,
    JacquardError_NoKnittingElement,
    JacquardError_MinimumColors,
    JacquardError_MaximumColors,
    JacquardError_AnyMultiSystemColor,
    JacquardError_MainAndSubColors,
    JacquardError_NoWorkingArea,
    JacquardError_WorkingAreaInMultipleRegions,
    JacquardError_UndefinedError,
    MoveTool_NotSuccessfull,
    InsertNeedle_Pattern_MaxNeedles,
    InsertNeedle_Racking,
    DeleteNeedle_Racking,
    NotSucessfull_CannotDrawInStartArea,
    NotSucessfull_CanOnlyDrawColorInStartAreaInDesignProject,
    /// <summary>
    /// This success case is 16, not 0, so a test for equality with Sucessfull alone misses it.
    /// </summary>
    Sucessfull_ColumnCyclesWithGapsWereFilled,
    NotSucessfull_InvalidSymbolIdNeedleActionIdCombination,
    // The names the hit point apply (014) gives these results.
    InternError = NotSucessfull,
    Applied = Sucessfull,
    CorrectWrongKey = NotSucessfull_InvalidSymbolIdNeedleActionIdCombination
  }

  public enum FabricViewCheckResult
  {
    Fail = 0,
    NoDirectXGraphicCard,
    CrashOnTestInit,
    Success,
    /// <summary>
    /// Failed is 0, OK is 3, NotSupportedByGraphicBoard is 1 and CrashOnTextureInit is 2, each
    /// equal to a member above.
    /// </summary>
    Failed = Fail,
    OK = Success,
    NotSupportedByGraphicBoard = NoDirectXGraphicCard,
    CrashOnTextureInit = CrashOnTestInit,
  }
}
