/*
 * Builds a single pattern's technic state from its expanded state, as the first process unit of
 * its section. Start runs the whole sequence: it rejects a non-design project on a design machine,
 * validates or regenerates the yarn-carrier (yc) state, fixes the copy window, then copies needle,
 * column and control data and row metadata into State. ComputePatternWidthData or the full-width
 * path sets the window fields _startPosSrc, _startPosDest and _nrOfNeedles, and every copy step
 * reads them, so they must be set first. Each failure adds a message through AddMessage and ends
 * Start early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
  /// <summary>
  /// Besides Start, exposes IsYcStateValid, which the yc check sets during a run, and a static
  /// plating and multi-system color check that can be called without an instance.
  /// </summary>
  public class ProcessUnitInitTechnic : ProcessUnitTechnicBase, IProcessUnitInitTechnic
  {
    #region private memebers

    /// <summary>
    /// technic color key used for the interlock
    /// </summary>
    private const ushort InterlockTechnicColorKey = 208;

    /// <summary>
    /// technic color key used for the interlock at tandem mode
    /// </summary>
    private const ushort InterlockTandemTechnicColorKey = 211;

    /// <summary>
    /// first needle index of the expanded state that is copied
    /// </summary>
    private int _startPosSrc;

    /// <summary>
    /// first needle index of the technic state the data is copied to
    /// </summary>
    private int _startPosDest;

    /// <summary>
    /// first column of the max inside shape width
    /// </summary>
    private int firstColumnNotOutside;

    /// <summary>
    /// last column of the max inside shape width
    /// </summary>
    private int lastColumnNotOutside;

    /// <summary>
    /// number of needles that are copied
    /// </summary>
    private int _nrOfNeedles;

    /// <summary>
    /// the state for which the technical version should be generated
    /// </summary>
    private IStateDataBase _expandedState;

    /// <summary>
    /// The configuration data for the current single pattern.
    /// </summary>
    private IConfigurationData _configData;

    /// <summary>
    /// pointer to shared methods.
    /// </summary>
    private IProcessUnitSharedMethods _sharedMethods;
    #endregion

    #region UnitAbbreviation

    /// <summary>
    /// Gets the abbreviation of the unit.
    /// </summary>
    public override string UnitAbbreviation { get { return "ITC"; } }

    /// <summary>
    /// Gets a value indicating whether the YcState is valid or not.
    /// </summary>
    /// <value><c>true</c> if [the yc state valid] otherwise, <c>false</c>.</value>
    public bool IsYcStateValid { get; private set; }

    #endregion

    #region Start

    /// <summary>
    /// Runs the init technic process
    /// </summary>
    /// <param name="fromRowIndex"></param>
    /// <param name="toRowIndex"></param>
    public void Start(int fromRowIndex, int toRowIndex)
    {
      // Delegates to the parameterless Start, which always works over all rows of the expanded
      // state.
      Start();
    }

    /// <summary>
    /// Runs the init technic process
    /// </summary>
    public override void Start()
    {
      // Entering and at once leaving the read lock keeps nothing locked during the rest of the
      // run; its only effect is to wait while another thread holds the lock for writing.
      SinglePattern.Order.LockForExpandedStates.EnterReadLock();
      SinglePattern.Order.LockForExpandedStates.ExitReadLock();

      // Both offsets start at zero, so the full-width path copies expanded needle i to technic
      // needle i; ComputePatternWidthData overwrites them on the fixed-width path, and a Sen1
      // start position matching none of its branches keeps this zero.
      _startPosSrc = 0;
      _startPosDest = 0;

      _configData = Configuration;
      // _expandedState is the source for every copy below; State, filled after Init, is the
      // target.
      _expandedState = SinglePattern.ExpandedState;

      // True only when the order has no recolor slim state yet. CheckForValidOrTryToCreateYcState
      // may clear it when recoloring throws, and the flag decides which of the two methods adds
      // the recolor-required message.
      bool startRecolorViewIfErrorDetected = SinglePattern.Order.RecolorSlimState == null;

      IPatternCollection patternCollection = PatternCollection;

      #region ProcessData
      
      // One error message in the expanded state's evidence is enough, and the scan stops at the
      // first one. With an error, yc validation and yc color lookup are skipped, data is still
      // copied, and Start ends with the cannot-start message.
      bool isExpandError = false;

      foreach (IEvidenceMessageData evidenceMessage in _expandedState.EvidenceMessages)
      {
        if (evidenceMessage.IsError)
        {
          isExpandError = true;
          break;
        }
      }

      // validate pattern project kind
      if (State.SinglePattern.PatternProject.ProjectKind != Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.Design && MachineData.Attrib.BaseData.IsDesignMachine)
      {
        // A design machine accepts only design projects; any other project kind stops here before
        // any technic data is written.
        AddMessage(new ITC_InvalidMachineTypeDesignMachineMessage(null));
        return;
      }

      // Recolor
      if (!isExpandError)
      {
        // IsYcStateValid is updated only when the expanded state has no error; otherwise it keeps
        // its previous value and the yc check is skipped.
        IsYcStateValid = CheckForValidOrTryToCreateYcState(ref startRecolorViewIfErrorDetected);

        if (!IsYcStateValid)
        {
          // Before the early return, the technic state receives the expanded state's content,
          // passing true here, unlike the later copy into State, which passes false.
          _expandedState.CopyContent(SinglePattern.TechnicState, true);
          // CheckForValidOrTryToCreateYcState adds the recolor message itself while the flag is
          // still true, so adding it here only when the flag is false avoids a second copy of it.
          if (!startRecolorViewIfErrorDetected)
          {
            AddMessage(new ITC_RecolorRequiredMessage(null));
          }
          return;
        }
        else
        {
          if (SinglePattern.YcState != null)
          {
            // Reached only when the yc state was found valid or was regenerated; a null yc state
            // is simply skipped and is not treated as an error.
            SinglePattern.YcState.OptimizeMemoryOfNeedleData();
          }
        }
      }

      // The color parameter table is updated for the order after the yc check, so it sees a
      // regenerated yc state when one was created.
      DependencyInjectionFactory.GetInstance<IUpdateColorParameterTable>().Update(Order);

      // A new shared-methods instance bound to the expanded state; the width below measures the
      // expanded pattern, not the technic state.
      _sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
      _sharedMethods.State = SinglePattern.ExpandedState;

      // The span gives the widest inside-shape range. Example: Start 10 and Count 80 give first
      // column 10 and last column 89.
      Phx.Components.Data.PhxSpan<int> max1 = _sharedMethods.GetMaxInsideShapeWidthOfPattern();
      firstColumnNotOutside = max1.Start;
      lastColumnNotOutside = max1.Start + max1.Count - 1;

      
      // A pattern whose inside-shape width exceeds the machine's needle count is rejected and its
      // technic state unloaded. This keeps maxOffset in ComputePatternWidthData from being
      // negative. Example: 80 inside needles on a 60-needle machine stops here.
      if (patternCollection.MachineData.Attrib.Gauges.NeedleCount < max1.Count)
      {
        AddMessage(new ITC_PatternWidthMessage(null));
        SinglePattern.UnloadTechnicState();
        return;
      }

      // Init runs before the first access to State below; the width and center steps that follow
      // already write to State columns.
      Init(SinglePattern.TechnicState);

      // ComputePatternWidthData
      bool wasCreatedWithFixWidth =
        _configData.CombUsage != CombUsage.None ||
        _configData.UseClamp;

      // Comb usage or clamp means fixed width: only the inside-shape window is copied, placed on
      // the machine by the Sen1 start position settings. Otherwise the whole expanded width is
      // copied at offset zero.
      if (wasCreatedWithFixWidth)
      {
        // On failure a message has already been added, and the technic state keeps whatever Init
        // left in it.
        if (!ComputePatternWidthData())
        {
          return;
        }
      }
      else
      {
        // Full width: _nrOfNeedles is the expanded needle count, and both offsets are still zero
        // from above.
        _nrOfNeedles = _expandedState.NrOfNeedles;

        // The technic center is taken from the expanded state's center column; an out-of-range
        // center stops Start with a message.
        if (!SetNeedleBedCenterFromExpandedState())
        {
          return;
        }
      }

      // Order matters: the needle copy uses the offsets just computed, and CopyControlData later
      // shifts yc needle positions by the same _startPosDest.
      CopyNeedleDataToTechnicState(wasCreatedWithFixWidth, isExpandError);

      // copy some state data
      _expandedState.CopyContent(State, false);
      // CopyControlData runs after CopyContent, so the defaults and row control data it sets are
      // the last ones written to State.
      CopyControlData();
      CopyMetaDataOfRows();
      State.IsUndoAbility = false;

      // The technic state keeps the same evidence messages that Start scanned for errors above.
      State.EvidenceMessagesOfExpandedState = _expandedState.EvidenceMessages;

      // copy comments
      IStateCommentTransfer stateCommentTransfer = DependencyInjectionFactory.GetInstance<IStateCommentTransfer>();
      // Comments come from the design state, not the expanded state, and are copied after all row
      // data is in place.
      stateCommentTransfer.CopyComments(SinglePattern.DesignState, State);

      // The id is read from State.FirstRow after all rows have been filled; the key string must
      // match wherever this metadata is read.
      State.MetaData.SetCustomMetaData("UidOfFirstRowForTechnicalProcessing", new CustomMetaDataItem() { Value = State.FirstRow.RowId });

      // FirstNeedle records the destination offset: zero on the full-width path, or the placed
      // start needle on the fixed-width path (60 in the ComputePatternWidthData example).
      State.FirstNeedle = _startPosDest;
      State.MultiFabricPieceCount = _expandedState.MultiFabricPieceCount;

      #region Message and stop start process

      // An expand error does not undo the copy above; it only stops before the used-yc flags and
      // width limits are determined.
      if (isExpandError)
      {
        // add error
        AddMessage(new ITC_TechicProcessingCanNotStartMessage(null));
        return;
      }

      IUsedFlagChecker usedFlagChecker = DependencyInjectionFactory.GetInstance<IUsedFlagChecker>();
      // Marks used yarn carriers from the filled technic state; the earlier call in
      // CheckForValidOrTryToCreateYcState passes a null state and false instead.
      usedFlagChecker.DetermineUsedYcForTechnicState(State, Order.TableYc, true);
      // Min and max used-needle widths are stored only when no band take-down is available or the
      // comb is enabled; otherwise the initial width properties are left unchanged.
      if (!MachineData.Attrib.BandTakeDown.IsAvailable || MachineData.Attrib.Comb.IsEnabled)
      {
        ushort minWidth;
        ushort maxWidth;
        IProcessUnitTakeDown takeDown = DependencyInjectionFactory.GetInstance<IProcessUnitTakeDown>();
        takeDown.GetMinAndMaxCountOfUsedNeedles(State, out minWidth, out maxWidth);
        State.InitialPatternMinWidth = minWidth;
        State.InitialPatternMaxWidth = maxWidth;
      }

      // Single bed projects alternate column layers starting with Knit on even needles: 0 Knit, 1
      // Plain, 2 Knit. (other version: this version has no single bed project kind and no Knit/Plain
      // layers, so the block is commented out)
      // if (PatternProject.ProjectKind == PatternProject.PatternProjectKind.SingleBed)
      // {
      //   for (int needleIndex = 0; needleIndex < State.NrOfNeedles; ++needleIndex)
      //   {
      //     IColumnData column = State.GetColumnByIndex(needleIndex);
      //     if (column != null)
      //     {
      //       IControlDataColumnKwLayerRw controlDataColumnKwLayerRw = column.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).GetWriteable();
      //
      //       KwLayer kwLayer = needleIndex % 2 == 0 ? KwLayer.Knit : KwLayer.Plain;
      //       controlDataColumnKwLayerRw.SetKnittingLayer(kwLayer);
      //
      //       column.Set(ControlDataKind.ColumnKwLayer, controlDataColumnKwLayerRw);
      //     }
      //   }
      // }
      #endregion

      #endregion
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Gets a value indicating whether this instance is the first process unit of the technic section.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is the first process unit of the section; otherwise, <c>false</c>.
    /// </value>
    public override bool IsFirstUnitOfSection { get { return true; } }

    #region CopyNeedleDataToTechnicState
    /// <summary>
    /// Copies the needle data to technic state.
    /// </summary>
    /// <param name="patternIsOnMachineWidth"></param>
    /// <param name="isExpandError">if set to <c>true</c> [is expand error].</param>
    private void CopyNeedleDataToTechnicState(bool patternIsOnMachineWidth, bool isExpandError)
    {
      // Starts at minus one because the search loop increments before it reads, so the first knit
      // row looks at yc row zero. The index persists across rows and moves only for knit rows,
      // pairing each knit row with the next yc row that has a non-empty yc definition key.
      int yarnOffsetKf = -1;

      // Rows are paired by index: expanded row r goes to technic row r, so the technic state must
      // have at least as many rows as the expanded state.
      for (int rowIndex = 0; rowIndex < _expandedState.NrOfRows; rowIndex++)
      {
        IRowData expandRow = _expandedState.GetRowByIndex(rowIndex);
        IRowData technicRow = State.GetRowByIndex(rowIndex);

        // On the fixed-width path the window covers only part of the technic row, so both needle
        // action rows are first set to Not across the full width; needles outside the copied
        // window then read as Not.
        if (patternIsOnMachineWidth)
        {
          INeedleDataNeedleActionRw tempKf = technicRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
          tempKf.Fill(0, State.NrOfNeedles, NeedleActionId.Not);
          technicRow.Set(NeedleDataKind.NeedleActionFront, tempKf);

          tempKf = technicRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
          tempKf.Fill(0, State.NrOfNeedles, NeedleActionId.Not);
          technicRow.Set(NeedleDataKind.NeedleActionRear, tempKf);
        }

        NeedleDataKind kind = NeedleDataKind.NeedleActionFront;
        // Each copy follows the same steps: take a writable copy of the technic row's data, copy
        // _nrOfNeedles values from source index _startPosSrc to destination index _startPosDest
        // into its open buffer, close it, then set it on the row. Example: src 10, dest 60 and 80
        // needles move expanded needles 10..89 to technic needles 60..139. Array.Copy throws if
        // either range runs past its array.
        INeedleDataNeedleActionRw tempKfCopy = technicRow.GetOrDefault<INeedleDataNeedleActionFront>(kind).GetWriteable();
        NeedleActionId[] arrKf;
        ((IDangerousTryGetInternalNeedleDataBuffer<NeedleActionId>)expandRow.GetOrDefault(kind)).TryGetInternalBuffer(out arrKf);
        Array.Copy(arrKf, _startPosSrc, tempKfCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
        tempKfCopy.CloseDirectData(true);
        technicRow.Set(kind, tempKfCopy);

        kind = NeedleDataKind.NeedleActionRear;
        INeedleDataNeedleActionRw tempKrCopy = technicRow.GetOrDefault<INeedleDataNeedleActionRear>(kind).GetWriteable();
        NeedleActionId[] arrKr;
        ((IDangerousTryGetInternalNeedleDataBuffer<NeedleActionId>)expandRow.GetOrDefault(kind)).TryGetInternalBuffer(out arrKr);
        Array.Copy(arrKr, _startPosSrc, tempKrCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
        tempKrCopy.CloseDirectData(true);
        technicRow.Set(kind, tempKrCopy);

        // Yc definition keys and color indices are copied only for knit rows; other rows keep what
        // the technic row already holds for these kinds.
        if (expandRow.IsKnitRow)
        {
          // Load technic colors for the current row
          IRowData expandedCalculatedRow = null;

          // With an expand error no yc row is looked up, so expandedCalculatedRow stays null and
          // only the color indices below are copied.
          if (!isExpandError)
          {
            IList<Key16> useForYcCalc = new List<Key16>();
            IList<Key16> useForYcCalcKr = new List<Key16>();
            // Advances to the next yc row that has at least one non-empty yc definition key on the
            // front or rear, skipping rows whose keys are all empty. If the yc state has no
            // further row, the loop ends with a null row and this knit row gets no yc definition
            // keys.
            do
            {
              yarnOffsetKf += 1;
              expandedCalculatedRow = SinglePattern.YcState.GetRowByIndex(yarnOffsetKf);
              if (expandedCalculatedRow == null)
              {
                break;
              }
              else
              {
                useForYcCalc = expandedCalculatedRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).Occurrences.ToList();
                useForYcCalcKr = expandedCalculatedRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).Occurrences.ToList();
                if (useForYcCalc.Contains(Key16.Empty))
                {
                  useForYcCalc.Remove(Key16.Empty);
                }
                if (useForYcCalcKr.Contains(Key16.Empty))
                {
                  useForYcCalcKr.Remove(Key16.Empty);
                }
              }
            } while (!useForYcCalc.Any() && !useForYcCalcKr.Any());
          }

          // The yc definition keys come from the matched yc row but use the same source and
          // destination offsets as the expanded data, so both states must share the same needle
          // indexing.
          if (expandedCalculatedRow != null)
          {
            kind = NeedleDataKind.YcDefinitionColorKeyFront;
            INeedleDataYcDefinitionColorKeyFrontRw tempColorFrontCopy = technicRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(kind).GetWriteable();
            Key16[] arrColorFront;
            ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)expandedCalculatedRow.GetOrDefault(kind)).TryGetInternalBuffer(out arrColorFront);
            Array.Copy(arrColorFront, _startPosSrc, tempColorFrontCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
            tempColorFrontCopy.CloseDirectData(true);
            technicRow.Set(kind, tempColorFrontCopy);

            kind = NeedleDataKind.YcDefinitionColorKeyRear;
            INeedleDataYcDefinitionColorKeyRearRw tempColorRearCopy = technicRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(kind).GetWriteable();
            Key16[] arrColorRear;
            ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)expandedCalculatedRow.GetOrDefault(kind)).TryGetInternalBuffer(out arrColorRear);
            Array.Copy(arrColorRear, _startPosSrc, tempColorRearCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
            tempColorRearCopy.CloseDirectData(true);
            technicRow.Set(kind, tempColorRearCopy);
          }

          // Color indices come from the expanded row itself, so they are copied even when no yc
          // row was found.
          kind = NeedleDataKind.ColorIndexFront;
          INeedleDataColorIndexRw tempColorIndexFrontCopy = technicRow.GetOrDefault<INeedleDataColorIndexFront>(kind).GetWriteable();
          Key16[] arrColorIndexFront;
          ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)expandRow.GetOrDefault(kind)).TryGetInternalBuffer(out arrColorIndexFront);
          Array.Copy(arrColorIndexFront, _startPosSrc, tempColorIndexFrontCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
          tempColorIndexFrontCopy.CloseDirectData(true);
          technicRow.Set(kind, tempColorIndexFrontCopy);

          kind = NeedleDataKind.ColorIndexRear;
          INeedleDataColorIndexRw tempColorIndexRearCopy = technicRow.GetOrDefault<INeedleDataColorIndexRear>(kind).GetWriteable();
          Key16[] arrColorIndexRear;
          ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)expandRow.GetOrDefault(kind)).TryGetInternalBuffer(out arrColorIndexRear);
          Array.Copy(arrColorIndexRear, _startPosSrc, tempColorIndexRearCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
          tempColorIndexRearCopy.CloseDirectData(true);
          technicRow.Set(kind, tempColorIndexRearCopy);
        }

        // Only the kinds in the expanded row's used needle data that also appear in the switch are
        // transferred; each case repeats the copy steps described for the needle actions, with its
        // own element type.
        foreach (NeedleDataKind needleDataKind in expandRow.UsedNeedleData)
        {
          switch (needleDataKind)
          {
            case NeedleDataKind.NeedleAllocationFront:
              INeedleDataNeedleAllocationFrontRw tempNeedleAllocationFrontCopy = technicRow.GetOrDefault<INeedleDataNeedleAllocationFront>(needleDataKind).GetWriteable();
              NeedleAllocationId[] arrNeedleAllocationFront;
              ((IDangerousTryGetInternalNeedleDataBuffer<NeedleAllocationId>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrNeedleAllocationFront);
              Array.Copy(arrNeedleAllocationFront, _startPosSrc, tempNeedleAllocationFrontCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempNeedleAllocationFrontCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempNeedleAllocationFrontCopy);
              break;

            case NeedleDataKind.NeedleAllocationRear:
              INeedleDataNeedleAllocationRearRw tempNeedleAllocationRearCopy = technicRow.GetOrDefault<INeedleDataNeedleAllocationRear>(needleDataKind).GetWriteable();
              NeedleAllocationId[] arrNeedleAllocationRear;
              ((IDangerousTryGetInternalNeedleDataBuffer<NeedleAllocationId>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrNeedleAllocationRear);
              Array.Copy(arrNeedleAllocationRear, _startPosSrc, tempNeedleAllocationRearCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempNeedleAllocationRearCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempNeedleAllocationRearCopy);
              break;

            case NeedleDataKind.KeKey:
              INeedleDataKeKeyRw tempKeKeyCopy = technicRow.GetOrDefault<INeedleDataKeKey>(needleDataKind).GetWriteable();
              KeKey16[] arrKeKey;
              ((IDangerousTryGetInternalNeedleDataBuffer<KeKey16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrKeKey);
              Array.Copy(arrKeKey, _startPosSrc, tempKeKeyCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempKeKeyCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempKeKeyCopy);
              break;

            case NeedleDataKind.StitchLengthIndexFront:
              INeedleDataStitchLengthIndexRw tempStitchLengthIndexFrontCopy = technicRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(needleDataKind).GetWriteable();
              Key16[] arrStitchLengthIndexFront;
              ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrStitchLengthIndexFront);
              Array.Copy(arrStitchLengthIndexFront, _startPosSrc, tempStitchLengthIndexFrontCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempStitchLengthIndexFrontCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempStitchLengthIndexFrontCopy);
              break;

            case NeedleDataKind.StitchLengthIndexRear:
              INeedleDataStitchLengthIndexRw tempStitchLengthIndexRearCopy = technicRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(needleDataKind).GetWriteable();
              Key16[] arrStitchLengthIndexRear;
              ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrStitchLengthIndexRear);
              Array.Copy(arrStitchLengthIndexRear, _startPosSrc, tempStitchLengthIndexRearCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempStitchLengthIndexRearCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempStitchLengthIndexRearCopy);
              break;

            case NeedleDataKind.StitchLengthSecondFront:
              INeedleDataStitchLengthSecondRw tempStitchLengthSecondFrontCopy = technicRow.GetOrDefault<INeedleDataStitchLengthSecondFront>(needleDataKind).GetWriteable();
              StitchLengthSecondKind[] arrStitchLengthSecondFront;
              ((IDangerousTryGetInternalNeedleDataBuffer<StitchLengthSecondKind>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrStitchLengthSecondFront);
              Array.Copy(arrStitchLengthSecondFront, _startPosSrc, tempStitchLengthSecondFrontCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempStitchLengthSecondFrontCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempStitchLengthSecondFrontCopy);
              break;

            case NeedleDataKind.StitchLengthSecondRear:
              INeedleDataStitchLengthSecondRw tempStitchLengthSecondRearCopy = technicRow.GetOrDefault<INeedleDataStitchLengthSecondRear>(needleDataKind).GetWriteable();
              StitchLengthSecondKind[] arrStitchLengthSecondRear;
              ((IDangerousTryGetInternalNeedleDataBuffer<StitchLengthSecondKind>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrStitchLengthSecondRear);
              Array.Copy(arrStitchLengthSecondRear, _startPosSrc, tempStitchLengthSecondRearCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempStitchLengthSecondRearCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempStitchLengthSecondRearCopy);
              break;

            case NeedleDataKind.KeOffsetX:
              INeedleDataKeOffsetXRw tempKeOffsetXCopy = technicRow.GetOrDefault<INeedleDataKeOffsetX>(needleDataKind).GetWriteable();
              UInt16[] arrKeOffsetX;
              ((IDangerousTryGetInternalNeedleDataBuffer<UInt16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrKeOffsetX);
              Array.Copy(arrKeOffsetX, _startPosSrc, tempKeOffsetXCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempKeOffsetXCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempKeOffsetXCopy);
              break;

            case NeedleDataKind.KeOffsetY:
              INeedleDataKeOffsetYRw tempKeOffsetYCopy = technicRow.GetOrDefault<INeedleDataKeOffsetY>(needleDataKind).GetWriteable();
              UInt16[] arrKeOffsetY;
              ((IDangerousTryGetInternalNeedleDataBuffer<UInt16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrKeOffsetY);
              Array.Copy(arrKeOffsetY, _startPosSrc, tempKeOffsetYCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempKeOffsetYCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempKeOffsetYCopy);
              break;

            case NeedleDataKind.CaOffsetX:
              INeedleDataCaOffsetXRw tempCaOffsetXCopy = technicRow.GetOrDefault<INeedleDataCaOffsetX>(needleDataKind).GetWriteable();
              UInt16[] arrCaOffsetX;
              ((IDangerousTryGetInternalNeedleDataBuffer<UInt16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrCaOffsetX);
              Array.Copy(arrCaOffsetX, _startPosSrc, tempCaOffsetXCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempCaOffsetXCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempCaOffsetXCopy);
              break;

            case NeedleDataKind.CaOffsetY:
              INeedleDataCaOffsetYRw tempCaOffsetYCopy = technicRow.GetOrDefault<INeedleDataCaOffsetY>(needleDataKind).GetWriteable();
              UInt16[] arrCaOffsetY;
              ((IDangerousTryGetInternalNeedleDataBuffer<UInt16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrCaOffsetY);
              Array.Copy(arrCaOffsetY, _startPosSrc, tempCaOffsetYCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempCaOffsetYCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempCaOffsetYCopy);
              break;

            case NeedleDataKind.FormModuleKey:
              INeedleDataFormModuleKeyRw tempFormModuleKeyCopy = technicRow.GetOrDefault<INeedleDataFormModuleKey>(needleDataKind).GetWriteable();
              KeKey16[] arrFormModuleKey;
              ((IDangerousTryGetInternalNeedleDataBuffer<KeKey16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrFormModuleKey);
              Array.Copy(arrFormModuleKey, _startPosSrc, tempFormModuleKeyCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempFormModuleKeyCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempFormModuleKeyCopy);
              break;

            case NeedleDataKind.FormModuleKeyL1:
              INeedleDataFormModuleKeyL1Rw tempFormModuleKeyL1Copy = technicRow.GetOrDefault<INeedleDataFormModuleKeyL1>(needleDataKind).GetWriteable();
              KeKey16[] arrFormModuleKeyL1;
              ((IDangerousTryGetInternalNeedleDataBuffer<KeKey16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrFormModuleKeyL1);
              Array.Copy(arrFormModuleKeyL1, _startPosSrc, tempFormModuleKeyL1Copy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempFormModuleKeyL1Copy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempFormModuleKeyL1Copy);
              break;

            case NeedleDataKind.FormFlags:
              INeedleDataFormFlagsRw tempFormFlagsCopy = technicRow.GetOrDefault<INeedleDataFormFlags>(needleDataKind).GetWriteable();
              FormFlags[] arrFormFlags;
              ((IDangerousTryGetInternalNeedleDataBuffer<FormFlags>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrFormFlags);
              Array.Copy(arrFormFlags, _startPosSrc, tempFormFlagsCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempFormFlagsCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempFormFlagsCopy);
              break;

            case NeedleDataKind.FormFlagsL1:
              INeedleDataFormFlagsL1Rw tempFormFlagsL1Copy = technicRow.GetOrDefault<INeedleDataFormFlagsL1>(needleDataKind).GetWriteable();
              FormFlags[] arrFormFlagsL1;
              ((IDangerousTryGetInternalNeedleDataBuffer<FormFlags>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrFormFlagsL1);
              Array.Copy(arrFormFlagsL1, _startPosSrc, tempFormFlagsL1Copy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempFormFlagsL1Copy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempFormFlagsL1Copy);
              break;

            case NeedleDataKind.ShapeLineKeyLeft:
              INeedleDataShapeLineKeyLeftRw tempShapeLineKeyLeftCopy = technicRow.GetOrDefault<INeedleDataShapeLineKeyLeft>(needleDataKind).GetWriteable();
              Key16[] arrShapeLineKeyLeft;
              ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrShapeLineKeyLeft);
              Array.Copy(arrShapeLineKeyLeft, _startPosSrc, tempShapeLineKeyLeftCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempShapeLineKeyLeftCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempShapeLineKeyLeftCopy);
              break;

            case NeedleDataKind.ShapeLineKeyRight:
              INeedleDataShapeLineKeyRightRw tempShapeLineKeyRightCopy = technicRow.GetOrDefault<INeedleDataShapeLineKeyRight>(needleDataKind).GetWriteable();
              Key16[] arrShapeLineKeyRight;
              ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrShapeLineKeyRight);
              Array.Copy(arrShapeLineKeyRight, _startPosSrc, tempShapeLineKeyRightCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempShapeLineKeyRightCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempShapeLineKeyRightCopy);
              break;

            case NeedleDataKind.ShapeLineKeyTop:
              INeedleDataShapeLineKeyTopRw tempShapeLineKeyTopCopy = technicRow.GetOrDefault<INeedleDataShapeLineKeyTop>(needleDataKind).GetWriteable();
              Key16[] arrShapeLineKeyTop;
              ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrShapeLineKeyTop);
              Array.Copy(arrShapeLineKeyTop, _startPosSrc, tempShapeLineKeyTopCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempShapeLineKeyTopCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempShapeLineKeyTopCopy);
              break;

            case NeedleDataKind.ShapeLineKeyBottom:
              INeedleDataShapeLineKeyBottomRw tempShapeLineKeyBottomCopy = technicRow.GetOrDefault<INeedleDataShapeLineKeyBottom>(needleDataKind).GetWriteable();
              Key16[] arrShapeLineKeyBottom;
              ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrShapeLineKeyBottom);
              Array.Copy(arrShapeLineKeyBottom, _startPosSrc, tempShapeLineKeyBottomCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempShapeLineKeyBottomCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempShapeLineKeyBottomCopy);
              break;

            case NeedleDataKind.YarnArea:
              INeedleDataYarnAreaRw tempYarnAreaCopy = technicRow.GetOrDefault<INeedleDataYarnArea>(needleDataKind).GetWriteable();
              UInt32[] arrYarnArea;
              ((IDangerousTryGetInternalNeedleDataBuffer<UInt32>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrYarnArea);
              Array.Copy(arrYarnArea, _startPosSrc, tempYarnAreaCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempYarnAreaCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempYarnAreaCopy);
              break;

            case NeedleDataKind.DesignVisualRow:
              INeedleDataDesignVisualRowRw tempDesignVisualRowCopy = technicRow.GetOrDefault<INeedleDataDesignVisualRow>(needleDataKind).GetWriteable();
              Int32[] arrDesignVisualRow;
              ((IDangerousTryGetInternalNeedleDataBuffer<Int32>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrDesignVisualRow);
              Array.Copy(arrDesignVisualRow, _startPosSrc, tempDesignVisualRowCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempDesignVisualRowCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempDesignVisualRowCopy);
              break;

            case NeedleDataKind.SourceRow:
              INeedleDataSourceRowRw tempSourceRowCopy = technicRow.GetOrDefault<INeedleDataSourceRow>(needleDataKind).GetWriteable();
              UInt32[] arrSourceRow;
              ((IDangerousTryGetInternalNeedleDataBuffer<UInt32>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrSourceRow);
              Array.Copy(arrSourceRow, _startPosSrc, tempSourceRowCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempSourceRowCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempSourceRowCopy);
              break;

            case NeedleDataKind.SourceNeedle:
              INeedleDataSourceNeedleRw tempSourceNeedleCopy = technicRow.GetOrDefault<INeedleDataSourceNeedle>(needleDataKind).GetWriteable();
              UInt16[] arrSourceNeedle;
              ((IDangerousTryGetInternalNeedleDataBuffer<UInt16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrSourceNeedle);
              Array.Copy(arrSourceNeedle, _startPosSrc, tempSourceNeedleCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempSourceNeedleCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempSourceNeedleCopy);
              break;

            case NeedleDataKind.JacquardKey:
              INeedleDataJacquardKeyRw tempJacquardKeyCopy = technicRow.GetOrDefault<INeedleDataJacquardKey>(needleDataKind).GetWriteable();
              JKey16[] arrJacquardKey;
              ((IDangerousTryGetInternalNeedleDataBuffer<JKey16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrJacquardKey);
              Array.Copy(arrJacquardKey, _startPosSrc, tempJacquardKeyCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempJacquardKeyCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempJacquardKeyCopy);
              break;

            case NeedleDataKind.ExpandFlags:
              INeedleDataExpandFlagRw tempExpandFlagCopy = technicRow.GetOrDefault<INeedleDataExpandFlag>(needleDataKind).GetWriteable();
              ExpandFlags[] arrExpandFlag;
              ((IDangerousTryGetInternalNeedleDataBuffer<ExpandFlags>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrExpandFlag);
              Array.Copy(arrExpandFlag, _startPosSrc, tempExpandFlagCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempExpandFlagCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempExpandFlagCopy);
              break;

            case NeedleDataKind.WarpYcColorKey:
              INeedleDataWarpYcColorKeyRw tempWarpYcColorKeyCopy = technicRow.GetOrDefault<INeedleDataWarpYcColorKey>(needleDataKind).GetWriteable();
              Key16[] arrWarpYcColorKey;
              ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrWarpYcColorKey);
              Array.Copy(arrWarpYcColorKey, _startPosSrc, tempWarpYcColorKeyCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempWarpYcColorKeyCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempWarpYcColorKeyCopy);
              break;

            case NeedleDataKind.WarpRotation:
              INeedleDataWarpRotationRw tempWarpRotationCopy = technicRow.GetOrDefault<INeedleDataWarpRotation>(needleDataKind).GetWriteable();
              WarpRotationKind[] arrWarpRotation;
              ((IDangerousTryGetInternalNeedleDataBuffer<WarpRotationKind>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrWarpRotation);
              Array.Copy(arrWarpRotation, _startPosSrc, tempWarpRotationCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempWarpRotationCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempWarpRotationCopy);
              break;

            case NeedleDataKind.SystemModificationFront:
              INeedleDataSystemModificationFrontRw tempSystemModificationFrontCopy = technicRow.GetOrDefault<INeedleDataSystemModificationFront>(needleDataKind).GetWriteable();
              SystemModificationKind[] arrSystemModificationFront;
              ((IDangerousTryGetInternalNeedleDataBuffer<SystemModificationKind>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrSystemModificationFront);
              Array.Copy(arrSystemModificationFront, _startPosSrc, tempSystemModificationFrontCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempSystemModificationFrontCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempSystemModificationFrontCopy);
              break;

            case NeedleDataKind.SystemModificationRear:
              INeedleDataSystemModificationRearRw tempSystemModificationRearCopy = technicRow.GetOrDefault<INeedleDataSystemModificationRear>(needleDataKind).GetWriteable();
              SystemModificationKind[] arrSystemModificationRear;
              ((IDangerousTryGetInternalNeedleDataBuffer<SystemModificationKind>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrSystemModificationRear);
              Array.Copy(arrSystemModificationRear, _startPosSrc, tempSystemModificationRearCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempSystemModificationRearCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempSystemModificationRearCopy);
              break;

            case NeedleDataKind.FormPieceSeparation:
              INeedleDataFormPieceSeparationRw tempFormPieceSeparationCopy = technicRow.GetOrDefault<INeedleDataFormPieceSeparation>(needleDataKind).GetWriteable();
              FormPieceSeparationFlags[] arrFormPieceSeparation;
              ((IDangerousTryGetInternalNeedleDataBuffer<FormPieceSeparationFlags>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrFormPieceSeparation);
              Array.Copy(arrFormPieceSeparation, _startPosSrc, tempFormPieceSeparationCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempFormPieceSeparationCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempFormPieceSeparationCopy);
              break;

            case NeedleDataKind.RowLayer:
              INeedleDataRowLayerRw tempRowLayerCopy = technicRow.GetOrDefault<INeedleDataRowLayer>(needleDataKind).GetWriteable();
              KwLayer[] arrRowLayer;
              ((IDangerousTryGetInternalNeedleDataBuffer<KwLayer>)expandRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out arrRowLayer);
              Array.Copy(arrRowLayer, _startPosSrc, tempRowLayerCopy.OpenDirectData(), _startPosDest, _nrOfNeedles);
              tempRowLayerCopy.CloseDirectData(true);
              technicRow.Set(needleDataKind, tempRowLayerCopy);
              break;

            default:
              // other special needle data are ignored for the technic state
              break;
          }
        }
      }


      // Copy columns used control data:
      for (int i = 0; i < _nrOfNeedles; i++)
      {
        // Columns are shifted like the needle data: expanded column i + _startPosSrc goes to
        // technic column i + _startPosDest. Only the column cycles are transferred, and only when
        // the column has some control data and its cycles hold at least one key.
        IColumnData column = _expandedState.GetColumnByIndex(i + _startPosSrc);
        IControlDataBaseRw controlDataColumn;
        if (column.UsedControlData.Length > 0)
        {
          IControlDataColumnCycles columnData = column.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles);
          if (columnData.Keys.Length > 0)
          {
            // The writable instance comes straight from the expanded column's cycles and is set on
            // the technic column unchanged.
            controlDataColumn = columnData.GetWriteable();
            State.GetColumnByIndex(i + _startPosDest).Set(ControlDataKind.ColumnCycles, controlDataColumn);
          }
        }
      }
    }
    #endregion

    #region CopyControlData

    /// <summary>
    /// Transfers default and per-row control data from the expanded state to the technic state,
    /// keeping only row kinds the machine supports. Yc needle positions are shifted by
    /// _startPosDest because needles move by that offset while rows keep their index. Collection
    /// clamp commands pass through only in the manual clamp with control data mode; in automatic
    /// mode they are dropped, and one message is added if any row carried clamp items.
    /// </summary>
    private void CopyControlData()
    {
      // The two flags exclude each other, and both are false when the machine's clamp
      // configuration has no collection clamp; collection clamp data is then dropped without a
      // message.
      bool useClampViaMachineControlData = MachineData.Attrib.Clamp.UsedConfig.CollectionClamp &&
        _configData.AutomaticClampAndCutMode == ClampAndCutMode.ManualClampWithControlData;

      bool automaticClampingPerInverseCollectionClamp = MachineData.Attrib.Clamp.UsedConfig.CollectionClamp &&
        !(_configData.AutomaticClampAndCutMode == ClampAndCutMode.ManualClampWithControlData);

      IDefaultControlDataOfState defaultControlData = _expandedState.DefaultControlData;

      // Switch all of technic defaults to ignored
      foreach (ControlDataKind controlDataKind in Enum.GetValues(typeof(ControlDataKind)))
      {
        // Every ControlDataKind value gets a writable copy of the expanded state's default for
        // that kind, whether or not the machine supports it; only the per-row data below is
        // filtered.
        IControlDataBaseRw controlDataDefaultData = defaultControlData.Get(controlDataKind).GetWriteable();
        State.DefaultControlData.Set(controlDataDefaultData);
      }

      // Machine support is checked once per kind here rather than once per row and kind.
      HashSet<ControlDataKind> supportedControlDataKinds = new HashSet<ControlDataKind>();
      foreach (ControlDataKind kind in Enum.GetValues(typeof(ControlDataKind)))
      {
        if (MachineData.IsControlDataAvailable(kind))
        {
          supportedControlDataKinds.Add(kind);
        }
      }

      bool containsAnyActivateManualClampCommands = false;

      // for all rows
      for (int rowIndex = 0; rowIndex < _expandedState.NrOfRows; rowIndex++)
      {
        // get rows
        IRowData expandRow = _expandedState.GetRowByIndex(rowIndex);
        IRowData technicRow = State.GetRowByIndex(rowIndex);

        // get the control data of the row
        foreach (ControlDataKind kind in expandRow.UsedControlData)
        {
          if (supportedControlDataKinds.Contains(kind))
          {
            // A copy of the source row instance is adjusted and set on the technic row.
            IControlDataBaseRw writeableCopy = (IControlDataBaseRw)expandRow.GetOrDefault(kind).PhxClone();
            // Yc positions are absolute needle indices, so they move with the pattern: a left
            // position of 5 with _startPosDest 60 becomes 65. The sum is cast to UInt16, so it
            // must stay below 65536.
            if (kind == ControlDataKind.Ycs)
            {
              foreach (IControlDataYcRw controlData in (IControlDataYcsRw)writeableCopy)
              {
                controlData.ColorPosLeftNeedle = (UInt16)(controlData.ColorPosLeftNeedle + _startPosDest);
                controlData.ColorPosRightNeedle = (UInt16)(controlData.ColorPosRightNeedle + _startPosDest);
              }
            }

            if (kind == ControlDataKind.CollectionClamp)
            {
              if (!useClampViaMachineControlData)
              {
                // ignore commands  for automatic clamping
                if (automaticClampingPerInverseCollectionClamp)
                {
                  // Only rows that actually carry clamp items set the flag; an empty clamp entry
                  // is dropped silently.
                  if (((IControlDataCollectionClamp)expandRow.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp)).Items.Any())
                  {
                    containsAnyActivateManualClampCommands = true;
                  }
                }
              }
              else
              {
                technicRow.Set(kind, writeableCopy);
              }
            }
            else
            {
              technicRow.Set(kind, writeableCopy);
            }
          }
        }

        // some special stuff
        technicRow.VisualRowNumber = expandRow.VisualRowNumber;
        // Visual row number and region key are copied for every row, including rows without
        // control data.
        technicRow.RegionOrSinglePatternKey = expandRow.RegionOrSinglePatternKey;
      }

      // The ignored-commands message is added at most once per run, after all rows have been
      // checked.
      if (containsAnyActivateManualClampCommands)
      {
        AddMessage(new ITC_CollectionClampCommandsIgnoredAtAutomaticClampProcessMessage(null));
      }
    }

    #endregion

    #region CopyMetaDataOfRows

    /// <summary>
    /// Carries the DoSuppressKnitIn row marker over by row index. Only its presence is checked, the
    /// technic row always receives the value true, and rows without the marker get nothing set.
    /// </summary>
    private void CopyMetaDataOfRows()
    {
      for (int rowIndex = 0; rowIndex < _expandedState.NrOfRows; rowIndex++)
      {
        // get rows
        IRowData expandRow = _expandedState.GetRowByIndex(rowIndex);
        if (expandRow.MetaData.GetCustomMetaData("DoSuppressKnitIn") != null)
        {
          State.GetRowByIndex(rowIndex).MetaData.SetCustomMetaData("DoSuppressKnitIn", new CustomMetaDataItem() { Value = true });
        }
      }
    }

    #endregion

    #region ComputePatternWidthData
    /// <summary>
    /// Computes the pattern width data.
    /// </summary>
    private bool ComputePatternWidthData()
    {
      // This first value is replaced by the inside-shape width below; the copied window then spans
      // firstColumnNotOutside to lastColumnNotOutside.
      _nrOfNeedles = _expandedState.NrOfNeedles;

      IMachineData machineData = MachineData;
      bool isMelcomat = false /* _expandedState.PatternProject.ProjectKind == PatternProject.PatternProjectKind.SingleBed: other version */;

      // Example: first column 10 and last column 89 give 80 needles; on a 200-needle machine
      // maxOffset is 120, the highest start needle that still fits. Start has already rejected
      // patterns wider than the machine, so maxOffset is not negative.
      _nrOfNeedles = lastColumnNotOutside - firstColumnNotOutside + 1;
      int maxOffset = machineData.Attrib.Gauges.NeedleCount - _nrOfNeedles;
      this._startPosSrc = firstColumnNotOutside;

      // AtLastNeedle pushes the window to the high end: dest 120 in the example, so the last
      // copied needle lands on machine needle 199.
      if (_configData.Sen1StartPosition == Sen1StartPosition.AtLastNeedle)
      {
        this._startPosDest = maxOffset;
      }
      else if (_configData.Sen1StartPosition == Sen1StartPosition.AtNeedle)
      {
        // A requested start needle past maxOffset is clamped: 150 becomes 120 in the example. The
        // value passes through a ushort cast on the way.
        int nr = (ushort)_configData.Sen1StartAtNeedleIndex;
        if (nr > maxOffset)
        {
          nr = (ushort)maxOffset;
        }
        this._startPosDest = nr;
      }
      else if (_configData.Sen1StartPosition == Sen1StartPosition.AtNeedleBedCenter)
      {
        int needleCount = machineData.Attrib.Gauges.NeedleCount;
        // Calculate State Bed Center Needle Index from the center of the machine
        int needleBedCenterNeedleIndex = (needleCount + 1) / 2;
        needleBedCenterNeedleIndex--;

        // Get needle bed center position from expanded state
        // Max inside shape width of expanded state don't have to start at index zero
        // => Subtract start index of max inside shape width from state bed center
        int centerPosition = GetNeedleBedCenterNeedleIndex(_expandedState) - firstColumnNotOutside;

        // Aligns the expanded state's center with the machine center. Example: expanded center 49
        // and first column 10 put the center 39 needles into the window, so dest = 99 - 39 = 60.
        this._startPosDest = needleBedCenterNeedleIndex - centerPosition;
        if (isMelcomat && this._startPosDest % 2 != 0)
        {
          this._startPosDest++;
        }
      }

      // For the two comb types listed, and when the configuration allows reduced comb hooks, the
      // start needle is shifted so the pattern's first working needle lines up with the comb hook
      // repeat.
      if (machineData.Attrib.Comb.TypeId == CombType.CombSpecialClass || machineData.Attrib.Comb.TypeId == CombType.CombForBeltTakeDown)
      {
        if (_configData.CanReducedCombHooks)
        {
          int repeatWidth = 0;
          int positionNeedleIndex = 0;

          int correction = 0;
          // ownStartPos becomes the machine needle of the first front needle in expanded row zero
          // that is not Not, measured from the window start. Example: dest 60, first active needle
          // 11 and first column 10 give 61. Without such a needle it stays at dest.
          int ownStartPos = this._startPosDest;

          IExpandedStateData expandedState = this.SinglePattern.ExpandedState;
          IRowData firstRow = expandedState?.GetRowByIndex(0);

          if (firstRow != null)
          {
            INeedleDataNeedleAction action = firstRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            for (int i = 0; i < expandedState.NrOfNeedles; i++)
            {
              if (action[i] != NeedleActionId.Not)
              {
                ownStartPos += i - firstColumnNotOutside;
                break;
              }
            }
          }

          // The shared method fills repeatWidth and positionNeedleIndex by ref for the machine's
          // gauge and bed width; if it returns false or reports a repeat width of zero, no
          // correction is applied.
          if (DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>().GetCombRepeatWidthReducedHook(machineData.Attrib.Gauges.GaugeId, machineData.Attrib.NeedleBed.Width, ref repeatWidth, ref positionNeedleIndex))
          {
            if (repeatWidth != 0)
            {
              // Startposition auf den Nadelindex legen, der der zufälligen Anstrick-Startposition nach der Champfer-CorrectionPosition am nächsten ist.
              // vorzeichenbehafteter Anstrick-Offset
              if (ownStartPos == 0 || _configData.Sen1StartPosition == default(Sen1StartPosition))
              {
                // At start needle zero, or with the enum's default start position, the correction
                // is minus positionNeedleIndex, which moves the start up by that many needles.
                correction = -positionNeedleIndex;
              }
              else
              {
                // tempOffset is the signed distance from ownStartPos to the hook position of its
                // repeat. Example: repeat 8, hook position 2, ownStartPos 61: 61 / 8 * 8 + 2 = 58,
                // so tempOffset is 3 and the start later moves down by 3, to needle 58.
                int tempOffset = ownStartPos - (ownStartPos / repeatWidth * repeatWidth + positionNeedleIndex);
                if (_configData.Sen1StartPosition == Sen1StartPosition.AtLastNeedle)
                {
                  // At last needle the correction never moves the start up, because the window
                  // already sits at the highest start: with ownStartPos 57 the offset -1 becomes
                  // 7, moving down to the hook at 50.
                  if (tempOffset < 0)
                  {
                    tempOffset += repeatWidth;
                  }
                }
                else
                {
                  // Otherwise the nearest hook position wins: an offset larger than half a repeat
                  // is wrapped by one repeat, so with repeat 8 an offset of 5 becomes -3 and the
                  // start moves up by 3.
                  if (Math.Abs(tempOffset) > (repeatWidth / 2))
                  {
                    if (tempOffset < 0)
                    {
                      tempOffset += repeatWidth;
                    }
                    else
                    {
                      tempOffset -= repeatWidth;
                    }
                  }
                  else
                  {
                    // An exact half-repeat tie, -4 with repeat 8, is flipped to +4 so the start
                    // moves down instead of up, but only when ownStartPos lies past
                    // positionNeedleIndex.
                    if (tempOffset < 0 && Math.Abs(tempOffset) == (repeatWidth / 2) && ownStartPos > positionNeedleIndex)
                    {
                      tempOffset = -tempOffset;
                    }
                  }
                }
                correction = tempOffset;
              }
            }
          }
          // Subtracting applies the correction; the range check below catches a correction that
          // pushes the window off the bed.
          this._startPosDest -= correction;
        }
      }

      // With maxOffset zero the pattern fills the machine exactly, so the start is forced to zero
      // whatever the settings and correction gave. Otherwise a window starting below zero or
      // ending past the last needle stops processing with the pattern center message.
      if (maxOffset == 0)
      {
        this._startPosDest = 0;
      }
      else if (this._startPosDest < 0 || this._startPosDest + _nrOfNeedles > machineData.Attrib.Gauges.NeedleCount)
      {
        AddMessage(new ITC_PatternCenterMessage(null));
        return false;
      }

      IColumnData[] allColumns = State.Columns.ToArray();
      // Marks the column at half the technic state's needle count as bed center, for example
      // column 100 of 200; on this path the mark does not follow the expanded state's center
      // column.
      allColumns[State.NrOfNeedles / 2].IsNeedleBedCenter = true;
      return true;
    }
    #endregion

    #region Check YcState usage

    /// <summary>
    /// Check for valid yc-state and try to create new yc-state if neccessary.
    /// </summary>
    /// <param name="startRecolorViewIfErrorDetected"></param>
    /// <returns>true, if the yc-state is valid or can be validated </returns>
    private bool CheckForValidOrTryToCreateYcState(ref bool startRecolorViewIfErrorDetected)
    {
      // A null expanded state counts as valid: nothing is checked and true is returned.
      IExpandedStateData expandedState = SinglePattern.ExpandedState;

      if (expandedState != null)
      {
        int fromRowIndex = 0;
        int toRowIndex = expandedState.NrOfRows - 1;

        // The yc state content is loaded on demand, so the row comparison below can read its rows.
        if (SinglePattern.IsYcStateExisting && !SinglePattern.YcState.IsContentLoaded)
        {
          SinglePattern.YcState.LoadContent();
        }

        // Binds shared methods to the expanded state here too; Start replaces this instance after
        // the check.
        _sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
        _sharedMethods.State = expandedState;
        IUsedFlagChecker usedFlagChecker = DependencyInjectionFactory.GetInstance<IUsedFlagChecker>();

        // The used-flag check runs with a null target state and false; only if it reports the yc
        // state valid is the detailed row comparison done.
        bool isYcStateOfPatternValid = usedFlagChecker.DetermineUsedYcForTechnicState(null, Order.TableYc, false);

        if (isYcStateOfPatternValid)
        {
          isYcStateOfPatternValid = IsYcStateCheckIsValid(fromRowIndex, toRowIndex, SinglePattern.YcState, expandedState);
        }

        if (!isYcStateOfPatternValid)
        {
          // When a recolor slim state already exists, no automatic recolor is tried and no message
          // is added here; Start adds the recolor-required message because its flag was false.
          if (SinglePattern.Order.RecolorSlimState != null)
          {
            return false;
          }

          // Each other single pattern of the order registers its expanded state, and the call
          // waits for each registration before recoloring. Tokens are kept in the map so the
          // finally block can dispose them, including a partial set when a registration throws.
          Dictionary<ISinglePatternData, IUpdateExpandedStateRegisterToken> usedTokenMap = new Dictionary<ISinglePatternData, IUpdateExpandedStateRegisterToken>();

          IUpdateExpandedStateService expandedStateService = DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>();

          try
          {
          foreach (ISinglePatternData singlePattern in this.Order.SinglePatterns)
          {
            if (singlePattern != this.SinglePattern)
            {
              Task<IUpdateExpandedStateRegisterToken> runner = expandedStateService.RegisterExpandedState(singlePattern);
              runner.Wait();
              usedTokenMap[singlePattern] = runner.Result;
            }
          }
          try
          {
            using (var allRegionsRecolor = DependencyInjectionFactory.GetInstance<IAllRegionsRecolor>())
            {
              // After recoloring, validity rests only on the returned status being Ok; the row
              // comparison is not repeated.
              isYcStateOfPatternValid =
                (
                  allRegionsRecolor.CalculateYcAndGenerateYcState(Order) == RecolorStatus.Ok
                );

              // Yc assignment problems found by the recolor become this unit's messages, whether
              // or not the status was Ok.
              var invalidAssignedmessages = allRegionsRecolor.CheckYcAssignment();
              if (invalidAssignedmessages != null && invalidAssignedmessages.Any())
              {
                foreach (var message in invalidAssignedmessages)
                {
                  this.AddMessage(message);
                }
              }
            }
          }
          catch (Exception ex)
          {
            // A thread abort counts as cancellation and returns at once.
            if (ex is System.Threading.ThreadAbortException)
            {
              // cancel was requested.
              return false;
            }

            // Any other failure gives an invalid yc state and clears the flag, so Start, not this
            // method, adds the recolor-required message.
            startRecolorViewIfErrorDetected = false;
            isYcStateOfPatternValid = false;
          }

          }
          finally
          {
            // The finally block disposes every acquired token, including after the early return on
            // a thread abort; that return skips removing the recolor slim state and adds no
            // message.
            foreach (IUpdateExpandedStateRegisterToken token in usedTokenMap.Values)
            {
              token.Dispose();
            }
          }

          // After a recolor attempt, whether it succeeded or not, the order's recolor slim state
          // is removed.
          SinglePattern.Order.RemoveRecolorSlimState();
        }

        if (!isYcStateOfPatternValid)
        {
          // The message is added here only while the flag is still true; a failed recolor clears
          // the flag so the message comes from Start instead.
          if (startRecolorViewIfErrorDetected)
          {
            AddMessage(new ITC_RecolorRequiredMessage(null));
          }

          return false;
        }
      }
      return true;
    }

    #region IsYcStateCheckIsValid
    /// <summary>
    /// Determines whether [is yc state check is valid] [the specified from row nr].
    /// </summary>
    /// <param name="fromRowIndex">From row nr.</param>
    /// <param name="toRowIndex">To row nr.</param>
    /// <param name="ycState">YC colors state</param>
    /// <param name="expandedState">Pattern data state</param>
    /// <returns></returns>
    private bool IsYcStateCheckIsValid(int fromRowIndex, int toRowIndex, IYcStateData ycState, IExpandedStateData expandedState)
    {
      Key16 clearColor = Key16.Empty;
      // Null states or different needle counts make the yc state invalid at once, because the
      // per-needle comparison below indexes both rows with the same index.
      if (ycState == null || expandedState == null)
      {
        return false;
      }

      if (ycState.NrOfNeedles != expandedState.NrOfNeedles)
      {
        return false;
      }

      int nrOfNeedles = ycState.NrOfNeedles;

      IList<Key16> usedColors = new List<Key16>();

      // Each knit row of the expanded state takes the next yc row with non-empty color indices;
      // non-knit rows take none. Example: expanded rows 0 knit, 1 not, 2 knit with yc rows 0
      // filled, 1 empty, 2 filled pair 0 with 0 and 2 with 2.
      int yarnOffset = fromRowIndex;

      for (int patternRowNumber = fromRowIndex; patternRowNumber <= toRowIndex; patternRowNumber++)
      {
        IRowData expandRow = expandedState.GetRowByIndex(patternRowNumber);
        if (expandRow.IsKnitRow)
        {
          IRowData yarnRow;
          IList<Key16> columnColorKeyListKf;
          IList<Key16> columnColorKeyListKr;
          INeedleDataColorIndexFront columnColorKeyFront;
          INeedleDataColorIndexRear columnColorKeyRear;

          {
            // Get next expand and ycstate row
            do
            {
              // Running out of yc rows before the last knit row in the range has a match means the
              // yc state does not fit the expanded state.
              if (yarnOffset >= ycState.NrOfRows)
              {
                return false;
              }

              yarnRow = ycState.GetRowByIndex(yarnOffset);
              if (yarnRow == null)
              {
                return false;
              }
              yarnOffset++;

              // Yc rows whose color indices are empty on both sides are skipped; unlike the copy
              // loop, this test uses color indices rather than yc definition keys.
              columnColorKeyFront = yarnRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
              columnColorKeyRear = yarnRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);

              columnColorKeyListKf = columnColorKeyFront.Occurrences.ToList();
              columnColorKeyListKr = columnColorKeyRear.Occurrences.ToList();

              if (columnColorKeyListKf.Contains(Key16.Empty))
              {
                columnColorKeyListKf.Remove(Key16.Empty);
              }

              if (columnColorKeyListKr.Contains(Key16.Empty))
              {
                columnColorKeyListKr.Remove(Key16.Empty);
              }
            } while (!columnColorKeyListKf.Any() && !columnColorKeyListKr.Any());
          }

          // Compare RowYcState inverse state
          if (expandRow.JacWorkFlowYc != yarnRow.JacWorkFlowYc)
          {
            return false;
          }

          // Compare RowYcState columns
          Key16[] colorKeysRowCheckFront;
          // Per-needle data is read as arrays from the expanded row and compared with the yc row's
          // color indices, yc definition keys and form flags.
          expandRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out colorKeysRowCheckFront);
          Key16[] colorKeysRowCheckRear;
          expandRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out colorKeysRowCheckRear);
          FormFlags[] formFlagCheckRow;
          expandRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out formFlagCheckRow);

          INeedleDataYcDefinitionColorKey colorKeysRowFrontBuffer = yarnRow.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyFront);
          INeedleDataYcDefinitionColorKey colorKeysRowRearBuffer = yarnRow.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyRear);
          FormFlags[] formFlagRow;
          yarnRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out formFlagRow);

          IReadOnlyCollection<Key16> colorKeyOccurrencesFront = colorKeysRowFrontBuffer.Occurrences;
          IReadOnlyCollection<Key16> colorKeyOccurrencesRear = colorKeysRowRearBuffer.Occurrences;

          // Collects each distinct yc definition key, front and rear, of all matched rows for the
          // table checks after the row loop; the empty key may be collected and is skipped there.
          foreach (Key16 occurrence in colorKeyOccurrencesFront)
          {
            if (!usedColors.Contains(occurrence))
            {
              usedColors.Add(occurrence);
            }
          }
          foreach (Key16 occurrence in colorKeyOccurrencesRear)
          {
            if (!usedColors.Contains(occurrence))
            {
              usedColors.Add(occurrence);
            }
          }

          // Compare RowYcState columns
          for (int i = 0; i < nrOfNeedles; i++)
          {
            // At every needle the color indices and form flags must match exactly, and a yc
            // definition key must be empty exactly where the color index is empty. Example: a set
            // color index with an empty yc key leaves that needle without a carrier, so the state
            // is invalid.
            if (colorKeysRowCheckFront[i].Key != columnColorKeyFront[i].Key)
            {
              return false;
            }

            if (colorKeysRowCheckRear[i].Key != columnColorKeyRear[i].Key)
            {
              return false;
            }

            if ((columnColorKeyFront[i].Key != clearColor.Key && colorKeysRowFrontBuffer[i].Key == clearColor.Key) ||
                 (columnColorKeyFront[i].Key == clearColor.Key && colorKeysRowFrontBuffer[i].Key != clearColor.Key))
            {
              return false;
            }

            if ((columnColorKeyRear[i].Key != clearColor.Key && colorKeysRowRearBuffer[i].Key == clearColor.Key) ||
                 (columnColorKeyRear[i].Key == clearColor.Key && colorKeysRowRearBuffer[i].Key != clearColor.Key))
            {
              return false;
            }

            if (formFlagCheckRow[i] != formFlagRow[i])
            {
              return false;
            }
          }

          // Compare YpiInstructions
          IControlDataYpi rowYpiYc = expandRow.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);
          IControlDataYpi rowYpiYcExpand = yarnRow.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);
          bool ycFront = false;
          bool frontMinus1 = false;
          bool frontPlus1 = false;
          bool rear = false;
          bool rearMinus1 = false;

          if (!rowYpiYc.IsAuto)
          {
            if ((rowYpiYc.YpiInstruction != null)
            && false /* rowYpiYc.YpiInstruction.Value == YpiInstructionKind.YcFront: other version */)
            {
              ycFront = true;
            }
            else
            {
              if ((rowYpiYc.YpiInstruction != null)
                  && false /* rowYpiYc.YpiInstruction.Value == YpiInstructionKind.YcFrontMinusOne: other version */)
              {
                frontMinus1 = true;
              }
              else
              {
                if ((rowYpiYc.YpiInstruction != null)
                    && false /* rowYpiYc.YpiInstruction.Value == YpiInstructionKind.YcFrontPlusOne: other version */)
                {
                  frontPlus1 = true;
                }
                else if ((rowYpiYc.YpiInstruction != null)
                  && false /* rowYpiYc.YpiInstruction.Value == YpiInstructionKind.YcRear: other version */)
                {
                  rear = true;
                }
                else if ((rowYpiYc.YpiInstruction != null)
                    && false /* rowYpiYc.YpiInstruction.Value == YpiInstructionKind.YcRearMinusOne: other version */)
                {
                  rearMinus1 = true;
                }
              }
            }
          }
          bool ycFrontExpand = false;
          bool frontMinus1Expand = false;
          bool frontPlus1Expand = false;
          bool rearExpand = false;
          bool rearMinus1Expand = false;
          if (!rowYpiYcExpand.IsAuto)
          {
            if ((rowYpiYcExpand.YpiInstruction != null)
             && false /* rowYpiYcExpand.YpiInstruction.Value == YpiInstructionKind.YcFront: other version */)
            {
              ycFrontExpand = true;
            }
            else
            {
              if ((rowYpiYcExpand.YpiInstruction != null)
                  && false /* rowYpiYcExpand.YpiInstruction.Value == YpiInstructionKind.YcFrontMinusOne: other version */)
              {
                frontMinus1Expand = true;
              }
              else
              {
                if ((rowYpiYcExpand.YpiInstruction != null)
                    && false /* rowYpiYcExpand.YpiInstruction.Value == YpiInstructionKind.YcFrontPlusOne: other version */)
                {
                  frontPlus1Expand = true;
                }
                else if ((rowYpiYcExpand.YpiInstruction != null)
                  && false /* rowYpiYcExpand.YpiInstruction.Value == YpiInstructionKind.YcRear: other version */)
                {
                  rearExpand = true;
                }
                else if ((rowYpiYcExpand.YpiInstruction != null)
                  && false /* rowYpiYcExpand.YpiInstruction.Value == YpiInstructionKind.YcRearMinusOne: other version */)
                {
                  rearMinus1Expand = true;
                }
              }
            }
          }
          if (ycFront != ycFrontExpand || frontMinus1 != frontMinus1Expand || frontPlus1 != frontPlus1Expand || rear != rearExpand || rearMinus1 != rearMinus1Expand)
          {
            return false;
          }
        }
      }

      // Each collected non-empty color is checked by its table type: magazine, multi-system,
      // plating and yarn colors must not appear in a yc state and make it invalid at once.
      foreach (Key16 color in usedColors)
      {
        if (color.Key != clearColor.Key)
        {
          TableColorTypes tableColorType = color.GetTableColorType();

          switch (tableColorType)
          {
            case TableColorTypes.MagazinColor:
            case TableColorTypes.MultiSystemColor:
            case TableColorTypes.PlatingColor:
            case TableColorTypes.YarnColor:
              return false;
          }

          if (tableColorType == TableColorTypes.PlatingYcColor || tableColorType == TableColorTypes.MultiSystemYcColor)
          {
            // Plating and multi-system yc colors must still match their design source colors,
            // checked by the static helper.
            if (!IsSameDesignSourceColorForPlatingOrMsColor(color, ycState.SinglePattern.Order))
            {
              return false;
            }
          }
          else if (tableColorType == TableColorTypes.YarnCarrierColor)
          {
            // A yarn carrier color is invalid when its table entry is not valid for the current
            // machine or not marked as used.
            if (ycState.SinglePattern.Order.TableYc.ContainsKey(color)
              && !ycState.SinglePattern.Order.TableYc[color].IsValidForCurrentMachine)
            {
              return false;
            }
            else if (!ycState.SinglePattern.Order.TableYc[color].IsUsed)
            {
              return false;
            }
          }
          else if (tableColorType == TableColorTypes.TechnicColor)
          {
            ITableItemRefYc yc = null;
            // A technic color is looked up by its main number and needs an assigned carrier
            // present in the yc table and must be used by a technical color.
            ITableItemRefTechnicColor color2 = ycState.SinglePattern.Order.TableTechnicColor[(Key16)color.GetColorKeyMainNumber()];
            if (color2.AssignedYarnCarrierKey.Key != Key16.Empty.Key)
            {
              yc = ycState.SinglePattern.Order.TableYc[color2.AssignedYarnCarrierKey];
            }
            if (yc == null || !color2.IsUsedByTechnicalColor)
            {
              return false;
            }
          }
        }
      }

      ITableRefTechnicColor technicColorsTable = State.SinglePattern.Order.TableYc.TableTechnicColor;

      // With the comb in use, the interlock technic color needs an assigned carrier and must be in
      // use; when tandem is available and enabled, the tandem interlock color must meet the same
      // test.
      if (State.SinglePattern.Configuration.CombUsage == CombUsage.Comb)
      {
        ITableItemRefTechnicColor technicColor = technicColorsTable[(Key16)InterlockTechnicColorKey];
        if (technicColor.AssignedYarnCarrierKey.Key == Key16.Empty.Key ||
            !technicColor.IsUsedByTechnicalColor)
        {
          return false;
        }

        if (State.SinglePattern != null)
        {
          if (State.SinglePattern.PatternProject.PatternCollection != null)
          {
            IMachineData machine = State.SinglePattern.PatternProject.PatternCollection.MachineData;
            if (machine.Attrib.Tandem.IsAvailable && machine.Attrib.Tandem.IsEnabled)
            {
              technicColor = technicColorsTable[(Key16)InterlockTandemTechnicColorKey];
              if (technicColor.AssignedYarnCarrierKey.Key == Key16.Empty.Key ||
                  !technicColor.IsUsedByTechnicalColor)
              {
                return false;
              }
            }
          }
        }
      }
      IUsedFlagChecker usedFlagChecker = DependencyInjectionFactory.GetInstance<IUsedFlagChecker>();

      // Finally every yc color and technic yarn the configuration uses must lead to a used
      // carrier; a technic color without an assigned carrier fails.
      IEnumerable<Key16> colorKeys = usedFlagChecker.GetUsedConfigurationYcColorsAndTechnicYarns(State.PatternProject, Order, true);

      ITableRefYc tableRefYc = State.SinglePattern.Order.TableYc;

      foreach (Key16 colorKey in colorKeys)
      {
        if (colorKey.GetTableColorType() == TableColorTypes.TechnicColor)
        {
          ITableItemRefTechnicColor technicColor = tableRefYc.TableTechnicColor[colorKey];
          if (technicColor.AssignedYarnCarrierKey.Key == Key16.Empty.Key)
          {
            return false;
          }

          if (!tableRefYc[technicColor.AssignedYarnCarrierKey].IsUsed)
          {
            return false;
          }
        }
        else if (colorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
        {
          if (!tableRefYc[colorKey].IsUsed)
          {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// checks that the plating color and the yarn carrier color has the same underlaying designer color
    /// in other words: it checks, that the YC color table is updated, when the plating or technical color table has been changed!
    /// </summary>
    /// <param name="platingOrMsYcColor"></param>
    /// <param name="order"></param>
    /// <returns></returns>
    public bool IsSameDesignSourceColorForPlatingOrMsColor(Key16 platingOrMsYcColor, IOrderData order)
    {
      // Instance wrapper around the static check, called by IsYcStateCheckIsValid.
      return IsSameDesignSourceColorForPlatingOrMsColor_Static(platingOrMsYcColor, order);
    }

    /// <summary>
    /// Returns true unless a check fails, so colors that are neither plating yc nor multi-system yc
    /// pass unchecked. For a plating yc color each weft is checked, and for a multi-system yc color
    /// each system: the stored design color must match the source table, and a set carrier color
    /// must be a valid, used yarn carrier (for wefts, of the required inlay type) or a technic
    /// color with an assigned, used carrier.
    /// </summary>
    public static bool IsSameDesignSourceColorForPlatingOrMsColor_Static(Key16 platingOrMsYcColor, IOrderData order)
    {
      TableColorTypes tableColorType = platingOrMsYcColor.GetTableColorType();

      if (tableColorType == TableColorTypes.PlatingYcColor)
      {
        // get data from tables
        ITableItemRefPlatingYarnCarrier platingYarnCarrier = order.TablePlatingYarnCarrier[platingOrMsYcColor];
        Key16 platingColorKey = platingYarnCarrier.PlatingColorKey;

        // An empty plating key, or one absent from the project's plating color table, means the yc
        // table no longer matches the design.
        if (platingColorKey.Equals(Key16.Empty))
        {
          return false;
        }

        if (!order.PatternProject.TablePlatingColor.ContainsKey(platingColorKey))
        {
          return false;
        }

        ITableItemRefPlatingColor platingColor = order.PatternProject.TablePlatingColor[platingColorKey];

        // compare each weft
        for (int numberOfWefts = 0; numberOfWefts < platingColor.NumberOfColors; numberOfWefts++)
        {
          WeftYarnFlags yarnFlags = platingColor.GetWeftYarnFlags(numberOfWefts);

          // check that the designer yarn color is the same in both tables
          if (platingYarnCarrier.GetDesignColorForYcCalculationOnly(numberOfWefts).Key != platingColor.GetColorKey(numberOfWefts).Key)
          {
            return false;
          }

          Key16 realYarnCarrierColor = platingYarnCarrier.GetYcColorKey(numberOfWefts);
          // An empty carrier color for a weft is accepted without further checks.
          if (realYarnCarrierColor.Key != Key16.Empty.Key)
          {

            // get type of yarn carrier 
            TableColorTypes realYarnCarrierColorType = realYarnCarrierColor.GetTableColorType();

            // check
            if (realYarnCarrierColorType == TableColorTypes.YarnCarrierColor)
            {
              if (order.TableYc.ContainsKey(realYarnCarrierColor) && !order.TableYc[realYarnCarrierColor].IsValidForCurrentMachine)
              {
                return false;
              }
              if (!order.TableYc[realYarnCarrierColor].IsUsed)
              {
                return false;
              }

              // Weft flags require a matching inlay carrier type: Qt1, Qt2, Qt3 and Qw each need
              // their own inlay type, and Q accepts plain inlay or autarkic; other flags add no
              // type check.
              switch (yarnFlags)
              {
                case WeftYarnFlags.Qt1:
                  if (order.TableYc[realYarnCarrierColor].YarnCarrierType != YcType.InlayThreadQt1)
                  {
                    return false;
                  }
                  break;

                case WeftYarnFlags.Qt2:
                  if (order.TableYc[realYarnCarrierColor].YarnCarrierType != YcType.InlayThreadQt2)
                  {
                    return false;
                  }
                  break;

                case WeftYarnFlags.Qt3:
                  if (order.TableYc[realYarnCarrierColor].YarnCarrierType != YcType.InlayThreadQt3)
                  {
                    return false;
                  }
                  break;

                case WeftYarnFlags.Qw:
                  if (order.TableYc[realYarnCarrierColor].YarnCarrierType != YcType.InlayThreadQw)
                  {
                    return false;
                  }
                  break;

                case WeftYarnFlags.Q:
                  if (order.TableYc[realYarnCarrierColor].YarnCarrierType !=
                    YcType.InlayThread && order.TableYc[realYarnCarrierColor].YarnCarrierType != YcType.Autarkic)
                  {
                    return false;
                  }
                  break;
              }
            }
            else if (realYarnCarrierColorType == TableColorTypes.TechnicColor)
            {
              ITableItemRefTechnicColor technicColor = order.TableYc.TableTechnicColor[(Key16)realYarnCarrierColor.GetColorKeyMainNumber()];

              if (technicColor.AssignedYarnCarrierKey.Key == Key16.Empty.Key)
              {
                return false;
              }
              if (!technicColor.IsUsedByTechnicalColor)
              {
                return false;
              }
            }
          }

        }
      }
      else if (tableColorType == TableColorTypes.MultiSystemYcColor)
      {
        // Unlike the plating branch, the multi-system branch first checks that the key exists in
        // its yarn carrier table.
        if (!order.TableMultiSystemYarnCarrier.ContainsKey(platingOrMsYcColor))
        {
          return false;
        }
        ITableItemRefMultiSystemYarnCarrier multiSystemYarnCarrierColor = order.TableMultiSystemYarnCarrier[platingOrMsYcColor];
        Key16 multiSystemColorKey = multiSystemYarnCarrierColor.MultiSystemColorKey;

        if (multiSystemColorKey.Equals(Key16.Empty))
        {
          return false;
        }

        if (!order.PatternProject.TableMultiSystemColor.ContainsKey(multiSystemColorKey))
        {
          return false;
        }

        ITableItemRefMultiSystemColor tableMsColor = order.PatternProject.TableMultiSystemColor[multiSystemColorKey];

        for (int numberOfSystems = 0; numberOfSystems < tableMsColor.NumberOfColors; numberOfSystems++)
        {
          if (multiSystemYarnCarrierColor.GetDesignColorForYcCalculationOnly(numberOfSystems).Key != tableMsColor.GetColorKey(numberOfSystems).Key)
          {
            return false;
          }

          if (multiSystemYarnCarrierColor.GetDesignColorForYcCalculationOnly(numberOfSystems).Key != Key16.Empty.Key &&
            multiSystemYarnCarrierColor.GetDesignColorForYcCalculationOnly(numberOfSystems).GetTableColorType() == TableColorTypes.PlatingColor)
          {
            // A plating design color leads into the plating branch with that system's plating key;
            // the recursion goes only one level, since the plating branch makes no further call.
            if (!IsSameDesignSourceColorForPlatingOrMsColor_Static(multiSystemYarnCarrierColor.GetYcOrPlatingColorKey(numberOfSystems), order))
            {
              return false;
            }
          }
          else
          {
            Key16 ycColor = multiSystemYarnCarrierColor.GetYcOrPlatingColorKey(numberOfSystems);
            if (ycColor.Key != Key16.Empty.Key)
            {
              // Every other non-empty system color must be valid for the machine; yarn carrier
              // colors must also be used, and technic colors need an assigned, used carrier.
              if (order.TableYc.ContainsKey(ycColor) && !order.TableYc[ycColor].IsValidForCurrentMachine)
              {
                return false;
              }

              TableColorTypes realYarnCarrierColorType = ycColor.GetTableColorType();
              if (realYarnCarrierColorType == TableColorTypes.YarnCarrierColor)
              {
                if (order.TableYc.ContainsKey(ycColor) && !order.TableYc[ycColor].IsValidForCurrentMachine)
                {
                  return false;
                }

                if (!order.TableYc[ycColor].IsUsed)
                {
                  return false;
                }
              }
              else if (realYarnCarrierColorType == TableColorTypes.TechnicColor)
              {
                ITableItemRefTechnicColor technicColor = order.TableYc.TableTechnicColor[(Key16)ycColor.GetColorKeyMainNumber()];

                if (technicColor.AssignedYarnCarrierKey.Key == Key16.Empty.Key)
                {
                  return false;
                }
                if (!technicColor.IsUsedByTechnicalColor)
                {
                  return false;
                }
              }
            }

          }
        }
      }

      return true;
    }
    #endregion

    #region GetIndexOfNeedleBedCenter

    /// <summary>
    /// Gets the index of the needle bed center.
    /// </summary>
    /// <param name="state">The state.</param>
    /// <returns></returns>
    private static int GetNeedleBedCenterNeedleIndex(IStateDataBase state)
    {
      // Returns the index of the first column flagged as needle bed center. Without such a column
      // it falls back to NrOfNeedles / 2 - 1: 100 needles give 49, and 101 needles also give 49.
      bool hasNeedleBedCenterBeenProcessed = false;
      int needleBedCenterNeedleIndex = 0;

      foreach (IColumnData col in state.Columns)
      {
        if (col.IsNeedleBedCenter)
        {
          hasNeedleBedCenterBeenProcessed = true;
          break;
        }
        needleBedCenterNeedleIndex++;
      }
      if (!hasNeedleBedCenterBeenProcessed)
      {
        needleBedCenterNeedleIndex = state.NrOfNeedles / 2;
        needleBedCenterNeedleIndex--;
      }

      return needleBedCenterNeedleIndex;
    }
    #endregion

    /// <summary>
    /// Marks the technic column at the expanded center plus _startPosDest as needle bed center. On
    /// this path _startPosDest is zero, so the index is unchanged; an index at or past the
    /// machine's needle count adds the invalid-middle-position message and makes Start stop.
    /// </summary>
    private bool SetNeedleBedCenterFromExpandedState()
    {
      int needleBedCenterNeedleIndex = ProcessUnitInitTechnic.GetNeedleBedCenterNeedleIndex(_expandedState);

      if ((needleBedCenterNeedleIndex + _startPosDest) < PatternCollection.MachineData.Attrib.Gauges.NeedleCount)
      {
        State.Columns[needleBedCenterNeedleIndex + _startPosDest].IsNeedleBedCenter = true;
      }
      else
      {
        AddMessage(new ITC_NeedleBedMiddlePositionInvalidMessage(null));
        return false;
      }

      return true;
    }
    #endregion

    #endregion
  }
}
