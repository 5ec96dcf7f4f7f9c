/*
 * Carries per-row flags and W/E presser foot settings that describe a technic row together with
 * its previous stroke row; it is a plain value with no logic beyond its reset.
 */
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
  public struct PresserFootInputRowData
  {
    public bool isTransferCastOffLoopSinkingCurrentRow;
    public bool isSplitCurrentRow;
    public bool isKnitCurrentRow;
    public bool isTransferCastOffLoopSinkingPrevStrokeRow;
    public bool isSplitPrevStrokeRow;
    public bool isKnitPrevStrokeRow;
    public bool IsPresserFootW;
    public bool IsPresserFootE;
    public PresserFootSystemSide systemSideOfRowW;
    public PresserFootSystemSide systemSideOfRowE;
    public bool isInlayFunctionOfRow;
    public PresserFootTypeKind wTypeOfRow;
    public PresserFootTypeKind eTypeOfRow;

    /// <summary>
    /// Sets all thirteen fields to false or the enum default, the same state as
    /// default(PresserFootInputRowData); call it before an instance is reused for another row.
    /// </summary>
    public void Init()
    {
      isTransferCastOffLoopSinkingCurrentRow = false;
      isSplitCurrentRow = false;
      isKnitCurrentRow = false;
      isTransferCastOffLoopSinkingPrevStrokeRow = false;
      isSplitPrevStrokeRow = false;
      isKnitPrevStrokeRow = false;
      IsPresserFootW = false;
      IsPresserFootE = false;
      systemSideOfRowW = default(PresserFootSystemSide);
      systemSideOfRowE = default(PresserFootSystemSide);
      isInlayFunctionOfRow = false;
      wTypeOfRow = default(PresserFootTypeKind);
      eTypeOfRow = default(PresserFootTypeKind);
    }
  }
}
