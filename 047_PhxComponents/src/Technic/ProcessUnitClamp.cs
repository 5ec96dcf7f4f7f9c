/*
 * Declares the private state of the clamp process unit: three row ranges and a list of cycles, the
 * last rows seen of several kinds, clamp offsets and side flags, two table references, a clamp row
 * list, and helper interfaces for shared methods, yarn carrier functions, overrun calculation and
 * Yd optimization; it contains only fields and no methods.
 */
namespace Phx.Components.Technic;

using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

public partial class ProcessUnitClamp : ProcessUnitTechnicBase, IProcessUnitClamp
{

    #region private Member Data's

    private RowRange section1;
    private RowRange section2;
    private RowRange section3;
    private List<RowRange> cycles;

    private IRowData lastLeftCutRow;
    private IRowData lastRightCutRow;
    private IRowData lastKnitRow;
    private IRowData lastStartRow;
    /// <summary>
    /// Starts at zero, and as a ushort it can never be negative, ranging from 0 to 65535.
    /// </summary>
    private ushort clampOpenOffset = 0;
    private ushort clampOffsetAfterStart;

    /// <summary>
    /// Both side flags start as false until something sets them.
    /// </summary>
    private bool ignoreClampOffsetLeft = false;
    private bool ignoreClampOffsetRight = false;

    /// <summary>
    /// Both table references are null until assigned.
    /// </summary>
    private ITableRefYc tableYc = null;
    private ITableRefColorParameter tableCp = null;

    private List<ClampRow> clampRowList;

    private IProcessUnitSharedMethods sharedMethods;
    private bool isCollectionClampMachine;

    private bool isDevoreOnFrontSystemOrFlexPly;
    private bool isDontUseS0YForClampAtPatternEnd;

    private IYarnCarrierCommonFunctions common;

    private IProcessUnitOverrunCalculator overrunCalculator;

    private IProcessUnitOptimizeYd optimizeYd;

    /// <summary>
    /// Declared nullable, so these rows may be absent and null.
    /// </summary>
    private IRowData? lastRowBeforeCastOff;
    private IMcAttrib mcAttrib;

    private IRowData? lastFloatAndLockRow;
    private IRowData? firstFloatAndLockRow;
    private IRowData? lastCombThreadRow;
    /// <summary>
    /// Starts as false.
    /// </summary>
    private bool isIsCombThread1AtOuterPosition = false;
    #endregion private Member Data's
}
