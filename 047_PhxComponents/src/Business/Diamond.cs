/*
 * Holds the diamond pattern state for one pattern element and decides whether the fancy module at
 * a given row and needle may be swapped. Init stores the element and, when it has diamond data
 * with positive repeat counts in both directions, hooks data-change and transaction events,
 * snapshots the element and its base colours, and calculates the diamond. Setting HasIgnoreUpDate
 * back to false recalculates when drawing is on. CanSwapFancyModule maps a row and needle to a
 * cell kind and repeat indices, then judges from colour keys or fancy stitch ids of the diamonds
 * involved.
 */
#nullable enable

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;

namespace Phx.Components.Business
{
  internal partial class Diamond : IDiamond
  {
    /// <summary>
    /// Services are fetched from the dependency injection factory once, when the object is built,
    /// and kept for its lifetime.
    /// </summary>
    private readonly IKEInsert ik = DependencyInjectionFactory.GetInstance<IKEInsert>();
    private readonly ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
    private readonly IProcessUnitSharedMethods sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();

    /// <summary>
    /// Must run before the other members, since they read DiamondPatternElement and the state it
    /// sets up.
    /// </summary>
    public void Init(IPatternElementData diamondPatternElement)
    {
      // Drawing is switched on and the element stored before the validity check, so both hold even
      // when Init returns early.
      drawDiamond = true;
      DiamondPatternElement = diamondPatternElement;
      // A missing element, missing diamond data or a repeat count of zero or less ends setup here,
      // with no event handlers attached and no calculation done.
      if (diamondPatternElement?.DiamondData == null ||
          diamondPatternElement.DiamondData.RepeatCountHorizontal <= 0 || diamondPatternElement.DiamondData.RepeatCountVertical <= 0)
      {
        return;
      }

      // Edits to the diamond data are reported through this handler from now on.
      diamondPatternElement.DiamondData.Changed += DiamondData_Changed;
      var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
      // Both transaction handlers are attached so work can be held back while a transaction is
      // open and done when it closes.
      transactionManager.TransactionStarted += OnTransactionStarted;
      transactionManager.TransactionClosed += OnTransactionClosed;
      // The copy and the base colours become the previous state that later changes are compared
      // against.
      prevPatternElementDiamondData = diamondPatternElement.CreateCopy();
      prevBaseColors = diamondPatternElement.DiamondData.SingleDiamondDataList.CreateSingleDiamondData();
      // The first calculation runs with true; the HasIgnoreUpDate setter passes false for
      // recalculations.
      CalculateDiamond(diamondPatternElement, true);
    }

    internal IPatternElementData DiamondPatternElement { get; set; }

    public bool HasIgnoreUpDate
    {
      get
      {
        return hasIgnoreUpDate;
      }

      // Clearing the flag while drawing is on recalculates at once; setting it to true only stores
      // it.
      set
      {
        hasIgnoreUpDate = value;
        if (!HasIgnoreUpDate && drawDiamond)
        {
          CalculateDiamond(DiamondPatternElement, false);
        }
      }
    }

    public ushort RepeatHeightInStitches
    {
      get
      {
        return repeatHeightInStitches;
      }
    }

    /// <summary>
    /// With isCompleteHeight true, any fancy-centre cell that passes the edge and kind checks may
    /// be swapped. Otherwise the answer depends on the neighbouring diamonds.
    /// </summary>
    public bool CanSwapFancyModule(IRowData row, int needleIndex, bool isCompleteHeight)
    {
      if (DiamondPatternElement?.DiamondData == null)
      {
        return false;
      }

      (int verticalIndex, int horizontalIndex, DiamondDataArray value) diamondDataArrayValue = GetDiamondDataArrayValue(row, needleIndex);
      // A left-centre cell in the first horizontal repeat has no diamond to its left, and a
      // right-centre cell in the last repeat has none to its right, so neither can swap. For
      // example, with RepeatCountHorizontal 3, a right-centre cell at horizontal index 2 returns
      // false.
      switch (diamondDataArrayValue.value)
      {
        case DiamondDataArray.FancyCenterLeftFirst or DiamondDataArray.FancyCenterLeftSecond when diamondDataArrayValue.horizontalIndex == 0:
        case DiamondDataArray.FancyCenterRightFirst or DiamondDataArray.FancyCenterRightSecond when diamondDataArrayValue.horizontalIndex == DiamondPatternElement.DiamondData.RepeatCountHorizontal - 1:
          return false;
      }

      // Only the six fancy-centre kinds go on; every other cell kind returns false.
      if (diamondDataArrayValue.value is not DiamondDataArray.FancyCenterFirst and not DiamondDataArray.FancyCenterSecond and not DiamondDataArray.FancyCenterLeftFirst and not DiamondDataArray.FancyCenterLeftSecond and not DiamondDataArray.FancyCenterRightFirst and not DiamondDataArray.FancyCenterRightSecond)
      {
        return false;
      }

      var horizontalDiamondIndex = diamondDataArrayValue.horizontalIndex;
      var verticalDiamondIndex = diamondDataArrayValue.verticalIndex;
      var result = false;

      if (!isCompleteHeight)
      {
        ISingleDiamondDataList singleDiamondDataList = DiamondPatternElement.DiamondData.SingleDiamondDataList;
        ISingleDiamondData? centerSingleDiamondData = singleDiamondDataList.GetSingleDiamond(horizontalDiamondIndex, verticalDiamondIndex);
        ISingleDiamondData? leftSingleDiamondData = null;
        ISingleDiamondData? leftPrevSingleDiamondData = null;
        ISingleDiamondData? rightSingleDiamondData = null;
        ISingleDiamondData? rightPrevSingleDiamondData = null;

        // For a centre cell only the diamond's own colour keys are compared. Because && binds
        // tighter than ||, each side is "filled" when both lower keys or both upper keys are
        // non-zero, and "empty" when both lower or both upper keys are zero.
        if (diamondDataArrayValue.value is DiamondDataArray.FancyCenterFirst or DiamondDataArray.FancyCenterSecond)
        {
          // If the centre colour matches a left colour, the result is true only when the right
          // side is filled.
          if (centerSingleDiamondData.ColorCenterFirst.Key == centerSingleDiamondData.ColorLeftLowerFirst.Key ||
              centerSingleDiamondData.ColorCenterSecond.Key == centerSingleDiamondData.ColorLeftLowerSecond.Key ||
              centerSingleDiamondData.ColorCenterFirst.Key == centerSingleDiamondData.ColorLeftUpperFirst.Key ||
              centerSingleDiamondData.ColorCenterSecond.Key == centerSingleDiamondData.ColorLeftUpperSecond.Key)
          {
            if (centerSingleDiamondData.ColorRightLowerFirst.Key != 0 && centerSingleDiamondData.ColorRightLowerSecond.Key != 0 || centerSingleDiamondData.ColorRightUpperFirst.Key != 0 && centerSingleDiamondData.ColorRightUpperSecond.Key != 0)
            {
              result = true;
            }
          }
          else
          {
            // If the centre colour matches a right colour instead, the result is true only when
            // the left side is filled.
            if (centerSingleDiamondData.ColorCenterFirst.Key == centerSingleDiamondData.ColorRightLowerFirst.Key ||
                centerSingleDiamondData.ColorCenterSecond.Key == centerSingleDiamondData.ColorRightLowerSecond.Key ||
                centerSingleDiamondData.ColorCenterFirst.Key == centerSingleDiamondData.ColorRightUpperFirst.Key ||
                centerSingleDiamondData.ColorCenterSecond.Key == centerSingleDiamondData.ColorRightUpperSecond.Key)
            {
              if (centerSingleDiamondData.ColorLeftLowerFirst.Key != 0 && centerSingleDiamondData.ColorLeftLowerSecond.Key != 0 || centerSingleDiamondData.ColorLeftUpperFirst.Key != 0 && centerSingleDiamondData.ColorLeftUpperSecond.Key != 0)
              {
                result = true;
              }
            }
            else
            {
              // With no match on either side and the right side empty, the result is true when the
              // left side is filled.
              if (centerSingleDiamondData.ColorRightLowerFirst.Key == 0 && centerSingleDiamondData.ColorRightLowerSecond.Key == 0 || centerSingleDiamondData.ColorRightUpperFirst.Key == 0 && centerSingleDiamondData.ColorRightUpperSecond.Key == 0)
              {
                if (centerSingleDiamondData.ColorLeftLowerFirst.Key != 0 && centerSingleDiamondData.ColorLeftLowerSecond.Key != 0 || centerSingleDiamondData.ColorLeftUpperFirst.Key != 0 && centerSingleDiamondData.ColorLeftUpperSecond.Key != 0)
                {
                  result = true;
                }
              }
              else
              {
                // With no match and the right side not empty, the result is true only when the
                // left side is empty and the right side is filled.
                if ((centerSingleDiamondData.ColorLeftLowerFirst.Key == 0 && centerSingleDiamondData.ColorLeftLowerSecond.Key == 0 || centerSingleDiamondData.ColorLeftUpperFirst.Key == 0 && centerSingleDiamondData.ColorLeftUpperSecond.Key == 0) && (centerSingleDiamondData.ColorRightLowerFirst.Key != 0 && centerSingleDiamondData.ColorRightLowerSecond.Key != 0 || centerSingleDiamondData.ColorRightUpperFirst.Key != 0 && centerSingleDiamondData.ColorRightUpperSecond.Key != 0))
                {
                  result = true;
                }
              }
            }
          }
        }
        else if (diamondDataArrayValue.value is DiamondDataArray.FancyCenterLeftFirst or DiamondDataArray.FancyCenterLeftSecond)
        {
          // A left-centre cell lies on the border with the diamond one repeat to the left. That
          // diamond is read in this row and in the previous vertical repeat.
          leftSingleDiamondData = singleDiamondDataList.GetSingleDiamond(horizontalDiamondIndex - 1, verticalDiamondIndex);
          leftPrevSingleDiamondData = singleDiamondDataList.GetSingleDiamond(horizontalDiamondIndex - 1, verticalDiamondIndex - 1);
          rightSingleDiamondData = singleDiamondDataList.GetSingleDiamond(horizontalDiamondIndex, verticalDiamondIndex);
          rightPrevSingleDiamondData = singleDiamondDataList.GetSingleDiamond(horizontalDiamondIndex, verticalDiamondIndex - 1);

          // A null lookup is skipped. A non-zero right-lower fancy stitch id in the left
          // neighbour, or a non-zero right-upper id in its predecessor, allows the swap.
          if (leftSingleDiamondData != null)
          {
            if (leftSingleDiamondData.FancyStitchIdRightLowerFirst.Key.Key != 0 || leftSingleDiamondData.FancyStitchIdRightLowerSecond.Key.Key != 0)
            {
              result = true;
            }
          }

          if (leftPrevSingleDiamondData != null)
          {
            if (leftPrevSingleDiamondData.FancyStitchIdRightUpperFirst.Key.Key != 0 || leftPrevSingleDiamondData.FancyStitchIdRightUpperSecond.Key.Key != 0)
            {
              result = true;
            }
          }
        }
        else if (diamondDataArrayValue.value is DiamondDataArray.FancyCenterRightFirst or DiamondDataArray.FancyCenterRightSecond)
        {
          // A right-centre cell mirrors the left case. The diamond one repeat to the right, in
          // this row and in the previous vertical repeat, is checked through its left-side fancy
          // stitch ids.
          leftSingleDiamondData = singleDiamondDataList.GetSingleDiamond(horizontalDiamondIndex, verticalDiamondIndex);
          leftPrevSingleDiamondData = singleDiamondDataList.GetSingleDiamond(horizontalDiamondIndex, verticalDiamondIndex - 1);
          rightSingleDiamondData = singleDiamondDataList.GetSingleDiamond(horizontalDiamondIndex + 1, verticalDiamondIndex);
          rightPrevSingleDiamondData = singleDiamondDataList.GetSingleDiamond(horizontalDiamondIndex + 1, verticalDiamondIndex - 1);

          if (rightSingleDiamondData != null)
          {
            if (rightSingleDiamondData.FancyStitchIdLeftLowerFirst.Key.Key != 0 || rightSingleDiamondData.FancyStitchIdLeftLowerSecond.Key.Key != 0)
            {
              result = true;
            }
          }

          if (rightPrevSingleDiamondData != null)
          {
            if (rightPrevSingleDiamondData.FancyStitchIdLeftUpperFirst.Key.Key != 0 || rightPrevSingleDiamondData.FancyStitchIdLeftUpperSecond.Key.Key != 0)
            {
              result = true;
            }
          }
        }
      }
      else
      {
        // A complete-height swap needs no neighbour check.
        result = true;
      }

      return result;
    }

    /// <summary>
    /// This is the set of needle data kinds handled by the KE design insert, built from an integer
    /// by casting.
    /// </summary>
    public const NeedleDataKind KEDesignInsertDataKinds = (NeedleDataKind)3135;

    /// <summary>
    /// Maps Guids to fancy modules for this diamond.
    /// </summary>
    private readonly Dictionary<Guid, FancyModule> dictGuidModuleDatas = new();

    /// <summary>
    /// These three collections are keyed by KE key: a set of known keys, a colour list per key and
    /// a Guid per key.
    /// </summary>
    private readonly HashSet<KeKey16> hashSetKeModule = new();
    private readonly Dictionary<KeKey16, List<ColorStruct>> dictKeColorList = new();
    private readonly Dictionary<KeKey16, Guid> dictKe = new();
    private DiamondDataUtils diamondDataUtils;
    /// <summary>
    /// Set in Init. Recalculation from the HasIgnoreUpDate setter happens only while this is true.
    /// </summary>
    private bool drawDiamond;
    private int theStepWidth;
    private int theStepHeight;
    // The eight kinds of KEDesignInsertDataKinds (3135), the kinds the additional range copies.
    private readonly NeedleDataKind[] NeedleDatasToCopy =
    {
      NeedleDataKind.SymbolId, NeedleDataKind.ColorIndexFront, NeedleDataKind.ColorIndexRear, NeedleDataKind.NeedleActionFront,
      NeedleDataKind.NeedleActionRear, NeedleDataKind.KeKey, NeedleDataKind.KeOffsetX, NeedleDataKind.KeOffsetY
    };
    private IPatternElementData patternElementAdditional;
    /// <summary>
    /// Base colours captured from the single-diamond list in Init.
    /// </summary>
    private ISingleDiamondData prevBaseColors;
    /// <summary>
    /// Copy of the pattern element taken in Init, before the first calculation.
    /// </summary>
    private IPatternElementData prevPatternElementDiamondData;
    /// <summary>
    /// Backing value for RepeatHeightInStitches, which has no public setter.
    /// </summary>
    private ushort repeatHeightInStitches;
    private bool hasIgnoreUpDate;
    /// <summary>
    /// Flag tied to the transaction handlers, for drawing the diamond when a transaction closes.
    /// </summary>
    private bool doDrawDiamondOnTransactionClosed;
    private DiamondDataArray[][] diamondArray;
    private Key16[][] diamondColorArray;
  }
}
