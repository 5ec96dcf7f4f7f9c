#region using directives
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.Business;
using Phx.Translation;
using Phx.Components.Data.PatternData.Config;
#endregion

namespace Phx.Components.Technic
{
  public class CAFromSelection : ICAFromSelection
  {
    // Another version's "no layer" mark (KwLayer.Undefined): a value no row layer holds.
    private const KwLayer NoLayer = (KwLayer)0xFE;
    #region fields
    /// <summary>
    /// The source state to read all data that are required to build the CA, like the selected rows
    /// </summary>
    private IStateDataBase srcState;

    /// <summary>
    /// The absolute row indexes of all selected rows of the source state
    /// </summary>
    private IEnumerable<int> selectedRows;

    /// <summary>
    /// The layer of the first row of the current CA
    /// </summary>
    private KwLayer startKwLayer;

    /// <summary>
    /// The MC-Jac module and its symbol per module key
    /// </summary>
    private mcJacData[] mcJacArray;

    /// <summary>
    /// An array holding one list of spans inside the rows pre layer and knit area 
    /// </summary>
    private readonly List<(PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)>[] usedKnitAreaSpans = new List<(PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)>[2];

    /// <summary>
    /// A dictionary contains the color relevant information for each MC-Jac module, the key of the dictionary is the key of the module 
    /// </summary>
    private readonly Dictionary<KeKey16, KeInfo> allKeColorInfos = new Dictionary<KeKey16, KeInfo>();

    /// <summary>
    /// A dictionary containing two lists of colors (for first and second visual Jac row) per jacquard table, the jacquard keys are used as dictionary key
    /// </summary>
    private readonly Dictionary<JKey16, KeInfo> allJacColorInfos = new Dictionary<JKey16, KeInfo>();

    /// <summary>
    /// A list containing all allowed color, area and jacquard combinations that are needed to manage color arrangement creation from it
    /// </summary>
    private readonly List<CaSearchColorInfo> searchColorList = new List<CaSearchColorInfo>();

    /// <summary>
    /// a list of absolute row indexes of all rows, that were processed and contains CA free colors
    /// </summary>
    private readonly List<int> usedRowIndices = new List<int>();

    /// <summary>
    /// A list containing one tuple for created CA and used row indices, for all processed rows
    /// </summary>
    private readonly List<(IColorArrangementData, int[])> caRowList = new List<(IColorArrangementData, int[])>();
    #endregion

    #region properties
    private readonly IProcessUnitSharedMethods sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
    #endregion

    #region methods

    /// <summary>
    /// start creating the color Arrangement from the actual selected rows of the source state 
    /// </summary>
    public (IColorArrangementData colorArrangement, int[] usedRowIndices)[] Create(IDesignStateData sourceState)
    {
      selectedRows = sourceState.Rows.Where(row => row.IsRowSelected).Select(row => row.RowIndex).ToList();
      if (!selectedRows.Any())
      {
        return null;
      }
      else
      {
        IPatternElementStateData mergedState = DependencyInjectionFactory.GetInstance<IStateLayerMerger>().CreateMergedState(sourceState.SinglePattern, true, true, true, true);
        ISetShapePartData setShapePart = DependencyInjectionFactory.GetInstance<ISetShapePartData>();
        if (mergedState.IsStateKw)
        {
          setShapePart.SetDataForPatternElementKw(sourceState.SinglePattern, mergedState);
        }
        else
        {
          setShapePart.SetData(mergedState);
        }
        return CreateCaInternal(mergedState);
      }
    }

    /// <summary>
    /// start creating the color Arrangement from the actual selected rows of the source state 
    /// </summary>
    public (IColorArrangementData colorArrangement, int[] usedRowIndices)[] Create(IPatternElementStateData sourceState)
    {
      selectedRows = sourceState.Rows.Where(row => row.IsRowSelected).Select(row => row.RowIndex).ToList();
      if (!selectedRows.Any())
      {
        return null;
      }
      else
      {
        return CreateCaInternal(sourceState);
      }
    }

    private (IColorArrangementData colorArrangement, int[] usedRowIndices)[] CreateCaInternal(IStateDataBase sourceState)
    {
      this.srcState = sourceState;
      sharedMethods.State = sourceState;
      FindAndSaveMcJacModules();
      bool endOfCa = false;
      ushort kwPieceNumber = 0;
      int lastIndex = int.MinValue;
      usedKnitAreaSpans[0] = new List<(PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)>();
      usedKnitAreaSpans[1] = new List<(PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)>();
      startKwLayer = NoLayer;
      foreach (int rowId in selectedRows)
      {
        #region kw handling
        // Consecutive selected rows alternate the piece number 1, 0, 1, ...; a gap in the
        // selection resets it to 0.
        if (rowId == lastIndex + 1)
        {
          kwPieceNumber = (ushort) (kwPieceNumber == 0 ? 1 : 0);
        }
        else
        {
          kwPieceNumber = 0;
          startKwLayer = NoLayer;
          // A gap in the selection ends the current CA only if colors were already collected, so
          // leading gaps never create an empty CA.
          endOfCa = searchColorList.Count > 0;
        }
        #endregion

        IRowData row = srcState.GetRowByIndex(rowId);
        KwLayer currentLayer = srcState.IsStateKw && row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == KwLayer.L1 ? KwLayer.L1 : KwLayer.L0;
        if (startKwLayer == NoLayer)
        {
          startKwLayer = currentLayer;
        }
        //skip row without visual knit areas, remember last index to avoid color duplications in created ca from two separated row parts
        List<(PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)> knitAreaRanges = row.GetInsideShapeSpansWithPieceNumbers().ToList();
        // A row without inside knit areas is skipped but still moves lastIndex, so the following
        // row still counts as consecutive and does not split the CA.
        if (knitAreaRanges.Count == 0)
        {
          lastIndex = row.RowIndex;
          continue;
        }

        #region check whether to create a new CA end evaluate first pattern direction
        // A change in the number of knit areas or pieces on the same layer closes the CA, but only
        // if that layer already holds colors.
        if (!endOfCa)
        {
          if (knitAreaRanges.Count != usedKnitAreaSpans[(byte) currentLayer].Count)
          {
            endOfCa = searchColorList.Any(searchColorInfo => searchColorInfo.Layer == currentLayer);
          }
          else
          {
            List<IGrouping<byte, (PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)>> actGroupByMultiPiece = usedKnitAreaSpans[(byte) currentLayer].GroupBy(span => span.layer).ToList();
            List<IGrouping<byte, (PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)>> newGroupByMultiPiece = knitAreaRanges.GroupBy(span => span.layer).ToList();
            if (newGroupByMultiPiece.Count != actGroupByMultiPiece.Count)
            {
              endOfCa = searchColorList.Any(searchColorInfo => searchColorInfo.Layer == currentLayer);
            }
            else
            {
              for (int i = 0; i < newGroupByMultiPiece.Count; i++)
              {
                if (newGroupByMultiPiece[i].Count() != actGroupByMultiPiece[i].Count())
                {
                  endOfCa = searchColorList.Any(searchColorInfo => searchColorInfo.Layer == currentLayer);
                  break;
                }
              }
            }
          }
        }

        if (endOfCa)
        {
          // The direction is taken from the first row of the CA being closed; usedRowIndices is
          // never empty here because endOfCa is only set while colors exist.
          IControlDataCarriageDirection actCarriageDirectionInstruction = srcState.GetRowByIndex(usedRowIndices.First()).GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
          // The first direction is back to front for a manual back-to-front instruction or for a
          // contrary instruction; every other case starts front to back.
          CarriageDirection firstDirection = (!actCarriageDirectionInstruction.IsAuto && actCarriageDirectionInstruction.CarriageDirectionInstruction == CarriageDirection.BackToFront) || actCarriageDirectionInstruction.CarriageDirectionInstruction == CarriageDirection.Contrary ? CarriageDirection.BackToFront : CarriageDirection.FrontToBack;
          CreateNewCa(firstDirection);
          searchColorList.Clear();
          usedRowIndices.Clear();
          endOfCa = false;
        }
        #endregion

        lastIndex = rowId;
        // Kept per layer, so each layer compares against its own last knit areas.
        usedKnitAreaSpans[(byte) currentLayer] = knitAreaRanges;
        GetColorsInCurrentRow(row, currentLayer, kwPieceNumber);
        usedRowIndices.Add(row.RowIndex);
      }

      //remove all CaColors, that end not on a MC knitarea 
      if (searchColorList.Any(searchColor => searchColor.SearchColor.Key != Key16.Empty.Key))
      {
        //if at least one color key is not empty
        searchColorList.RemoveAll(searchColor => searchColor.SearchColor.Key == Key16.Empty.Key);
      }
      //create CA for the last index
      if (searchColorList.Count > 0)
      {
        IControlDataCarriageDirection actCarriageDirectionInstruction = srcState.GetRowByIndex(usedRowIndices.First()).GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
        CarriageDirection firstDirection = (!actCarriageDirectionInstruction.IsAuto && actCarriageDirectionInstruction.CarriageDirectionInstruction == CarriageDirection.BackToFront) || actCarriageDirectionInstruction.CarriageDirectionInstruction == CarriageDirection.Contrary ? CarriageDirection.BackToFront : CarriageDirection.FrontToBack;
        CreateNewCa(firstDirection);
      }
      return caRowList.ToArray();
    }

    private void CreateNewCa(CarriageDirection firstDirection)
    {
      int actualNrOfSearchColors = searchColorList.Count;
      // A kw state needs two columns per color (one per layer), otherwise one.
      int actualNrOfCaRows = srcState.IsStateKw ? 2 : 1;
      int actualMaxNeedleRows = srcState.IsStateKw ? Math.Max(usedKnitAreaSpans[0].Count, usedKnitAreaSpans[1].Count) : usedKnitAreaSpans[0].Count;
      // Width is one start column, per search color one empty column plus one column per CA row,
      // two columns per needle row (open and close), and the closing column. Example: knitted (kw)
      // state, 3 colors, 2 areas: (2+1)*3 + 2*2 + 2 = 15.
      int newCaWidth = ((actualNrOfCaRows + 1) * actualNrOfSearchColors) + (actualMaxNeedleRows * 2) + 2;
      IColorArrangementCollection actCollection = srcState.PatternProject.ColorArrangementCollection;
      IColorArrangementData newCA = actCollection.CreateColorArrangement();
      newCA.Create(Guid.NewGuid(), newCaWidth, 2);
      newCA.MetaData.Name = GetNewCaNameFor(actCollection, TranslationManager.Translation["ColorArrangementShortName"].ToString());
      newCA.MetaData.FabricType = srcState.IsStateKw ? FabricType.Kw : FabricType.FullyFashion;

      SymbolId[] defaultDefaultSymbols = new SymbolId[newCaWidth];
      NeedleActionId[] defaultNeedleActions = new NeedleActionId[newCaWidth];

      int caPos = 0;
      //fill code row
      IRowData caRow1 = newCA.StateData.GetRowByIndex(0);
      caRow1.VisualRowNumber = 1;
      IRowData caRow2 = newCA.StateData.GetRowByIndex(1);
      caRow2.VisualRowNumber = 2;

      //symbol ids will be set without fillRange function because we need the writeable object later anyway
      INeedleDataSymbolIdRw caRow1DefaultSymbols = caRow1.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
      caRow1DefaultSymbols.Fill(0, newCaWidth, SymbolId.ReturnLeftCode);

      //fill need actions on both rows with no actions
      INeedleDataNeedleActionFrontRw caRow1DefaultNa = caRow1.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
      caRow1DefaultNa.Fill(0, newCaWidth, NeedleActionId.Not);

      INeedleDataNeedleActionRearRw caRow1DefaultNaRear = caRow1.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
      caRow1DefaultNaRear.Fill(0, newCaWidth, NeedleActionId.Not);

      INeedleDataSymbolIdRw caRow2DefaultSymbols = caRow2.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
      caRow2DefaultSymbols.Fill(0, newCaWidth, SymbolId.ReturnLeftCode);

      INeedleDataNeedleActionFrontRw caRow2DefaultNa = caRow2.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
      caRow2DefaultNa.Fill(0, newCaWidth, NeedleActionId.Not);

      INeedleDataNeedleActionRearRw caRow2DefaultNaRear = caRow2.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
      caRow2DefaultNaRear.Fill(0, newCaWidth, NeedleActionId.Not);

      INeedleDataColorIndexFrontRw caRow2Colors = caRow2.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
      INeedleDataColorIndexRearRw caRow2CfrColors = caRow2.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
      INeedleDataJacquardKeyRw caRow2Jac = caRow2.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
      INeedleDataKeKeyRw caRow2KeKey = caRow2.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
      caRow2KeKey.Fill(0, newCaWidth, KeKey16.Empty);
      INeedleDataKeOffsetXRw caRow2KeOffsetX = caRow2.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
      INeedleDataKeOffsetYRw caRow2KeOffsetY = caRow2.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
      bool foundMcJac = false;

      defaultDefaultSymbols[caPos] = SymbolId.ReturnLeftCode;
      defaultNeedleActions[caPos] = NeedleActionId.Not;
      caRow1DefaultSymbols[caPos] = SymbolId.ReturnCodeManualStart;
      caRow2DefaultSymbols[caPos++] = SymbolId.ReturnCodeManualEnd;

      //select areas with identical Start- and length during multi piece patterns
      List<IGrouping<byte, (PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)>> groupByMultiPieceKs = usedKnitAreaSpans[0].GroupBy(span => span.layer).ToList();

      List<IGrouping<byte, (PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)>> groupByMultiPiecePr = new List<IGrouping<byte, (PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)>>();
      if (srcState.IsStateKw)
      {
        groupByMultiPiecePr = usedKnitAreaSpans[1].GroupBy(span => span.layer).ToList();
        // If the two layers have a different number of pieces, the method returns before the CA is
        // added to the collection and before an entry is added to caRowList, so this block yields
        // no CA.
        if (groupByMultiPiecePr.Count != groupByMultiPieceKs.Count)
        {
          return;
        }
      }

      int areaIdInRow = 0;

      foreach (IGrouping<byte, (PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)> groupByMultiPieceL0 in groupByMultiPieceKs)
      {
        //always get the knit area of the FK layer, if a pattern has both, pr area is optional
        List<(PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)> knitAreaKS = groupByMultiPieceL0.Select(knitAreas => knitAreas).ToList();
        IGrouping<byte, (PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)> foundPrKnitAreas = groupByMultiPiecePr.FirstOrDefault(knitArea => knitArea.Key == groupByMultiPieceL0.Key);
        List<(PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)> knitAreaPr = !srcState.IsStateKw || foundPrKnitAreas == null ? new List<(PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)>() : foundPrKnitAreas.Select(knitArea => knitArea).ToList();
        // Each piece number present on either layer gets its own group of needle rows in the code
        // row.
        foreach (byte tmpKwPieceNumber in knitAreaKS.Union(knitAreaPr).Select(knitArea => knitArea.kwPieceNumber).ToHashSet())
        {
          //first and last kw ca rows normally contain the knit areas of the back or back and front pr areas, only for multipiece patterns two arrows with a short number for not self part or a counter part are added
          List<(PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)> tmpKsArea = knitAreaKS.Where(knitArea => knitArea.kwPieceNumber == tmpKwPieceNumber).ToList();
          List<(PhxSpan<int> knitArea, byte layer, byte kwPieceNumber)> tmpPrArea = knitAreaPr.Where(knitArea => knitArea.kwPieceNumber == tmpKwPieceNumber).ToList();
          // One CA needle row for each area of the layer that has more areas; the shorter layer
          // gets not-selected arrows on the extra rows.
          int nrOfCaKwRows = Math.Max(tmpKsArea.Count(), tmpPrArea.Count());
          for (int i = 0; i < nrOfCaKwRows; i++)
          {
            defaultDefaultSymbols[caPos] = SymbolId.ReturnCodeDesign;
            defaultNeedleActions[caPos] = NeedleActionId.Not;
            caRow1DefaultSymbols[caPos] = (SymbolId) (i == 0 ? 1341 : 1348);
            //select symbol
            SymbolId actNeedleSymbol = SymbolId.ReturnLeftCode;
            if (srcState.IsStateKw)
            {
              if (i == 0)
              {
                // The piece number is added to the symbol base, so piece 0 and piece 1 give two
                // consecutive symbol values.
                actNeedleSymbol = (SymbolId) (4200 + tmpKwPieceNumber);
              }
              else if (i >= tmpKsArea.Count && i < tmpPrArea.Count)
              {
                actNeedleSymbol = SymbolId.CaBackNotSelectedArrowLeft;
              }
              else if (i >= tmpPrArea.Count && i < tmpKsArea.Count)
              {
                actNeedleSymbol = SymbolId.CaFrontNotSelectedArrowLeft;
              }
            }
            caRow2DefaultSymbols[caPos++] = actNeedleSymbol;
            // Colors are matched to needle rows by areaIdInRow, which counts needle rows over all
            // pieces and layers; it must stay in step with the Area value given when the colors
            // were collected.
            List<CaSearchColorInfo> caColorInfoInRow = searchColorList.Where(searchColorInfo => searchColorInfo.Area == areaIdInRow).ToList();
            for (int m = 0; m < caColorInfoInRow.Count; m++)
            {
              defaultDefaultSymbols[caPos] = SymbolId.ReturnCodeDesign;
              defaultNeedleActions[caPos] = NeedleActionId.Not;
              caRow1DefaultSymbols[caPos++] = SymbolId.CaEmptyNeedle;

              CaSearchColorInfo caColor = caColorInfoInRow[m];
              // The span records the color columns so FillCa and the merge checks in EvaluateOrder
              // can address them; the next line does not write into it.
              caColor.SpanInCa = new PhxSpan<int>(caPos, actualNrOfCaRows);
              for (int n = 0; n < actualNrOfCaRows; n++)
              {
                defaultDefaultSymbols[caPos] = SymbolId.ReturnLeftCode;
                defaultNeedleActions[caPos] = NeedleActionId.Not;
                caRow1DefaultSymbols[caPos] = SymbolId.CaColorSelection;
                caRow2Colors[caPos] = caColor.SearchColor;
                caRow2CfrColors[caPos] = caColor.SearchColor;
                if (caColor.JacKey.Key != JKey16.Empty.Key)
                {
                  caRow2Jac[caPos] = caColor.JacKey;
                  caRow2DefaultSymbols[caPos] = SymbolId.CaJacAtPos;
                }
                else if (caColor.McJacKeKey.HasValue)
                {
                  caRow2KeKey[caPos] = caColor.McJacKeKey!.Value;
                  caRow2KeOffsetX[caPos] = 0;
                  caRow2KeOffsetY[caPos] = 0;
                  // Assumes mcJacArray covers this module key; FindAndSaveMcJacModules sizes the
                  // array to the largest module key plus one.
                  caRow2DefaultSymbols[caPos] = mcJacArray[caColor.McJacKeKey!.Value.UnFlaggedKey.Key].mcJacSymbol;
                  foundMcJac = true;
                }

                caPos++;
              }
            }
            defaultDefaultSymbols[caPos] = SymbolId.ReturnCodeDesign;
            defaultNeedleActions[caPos] = NeedleActionId.Not;
            caRow1DefaultSymbols[caPos] = (SymbolId) (i == nrOfCaKwRows - 1 ? 1342 : 1349);
            //select symbol
            actNeedleSymbol = SymbolId.ReturnLeftCode;
            if (srcState.IsStateKw)
            {
              if (i >= tmpKsArea.Count - 1 && i < tmpPrArea.Count - 1)
              {
                actNeedleSymbol = SymbolId.CaBackNotSelectedArrowLeft;
              }
              else if (i >= tmpPrArea.Count - 1 && i < tmpKsArea.Count - 1)
              {
                actNeedleSymbol = SymbolId.CaFrontNotSelectedArrowLeft;
              }
            }
            caRow2DefaultSymbols[caPos++] = actNeedleSymbol;

            ++areaIdInRow;
          }
        }
      }

      defaultDefaultSymbols[caPos] = SymbolId.ReturnCodeDesign;
      defaultNeedleActions[caPos] = NeedleActionId.Not;
      caRow1DefaultSymbols[caPos] = SymbolId.ReturnRightCode;

      //set back the modified symbols
      caRow1.Set(NeedleDataKind.SymbolId, caRow1DefaultSymbols);
      caRow1.Set(NeedleDataKind.NeedleActionFront, caRow1DefaultNa);
      caRow1.Set(NeedleDataKind.NeedleActionRear, caRow1DefaultNaRear);
      caRow2.Set(NeedleDataKind.SymbolId, caRow2DefaultSymbols);
      caRow2.Set(NeedleDataKind.NeedleActionFront, caRow2DefaultNa);
      caRow2.Set(NeedleDataKind.NeedleActionRear, caRow2DefaultNaRear);
      caRow2.Set(NeedleDataKind.ColorIndexFront, caRow2Colors);
      caRow2.Set(NeedleDataKind.ColorIndexRear, caRow2CfrColors);
      caRow2.Set(NeedleDataKind.JacquardKey, caRow2Jac);
      // KeKey data is written only when at least one module color was placed, so plain CAs carry
      // no key columns.
      if (foundMcJac)
      {
        caRow2.Set(NeedleDataKind.KeKey, caRow2KeKey);
        caRow2.Set(NeedleDataKind.KeOffsetX, caRow2KeOffsetX);
        caRow2.Set(NeedleDataKind.KeOffsetY, caRow2KeOffsetY);
      }

      #region resort search colors
      //fill CA rows until all colors are back at their start position
      //if the pattern has two separated knit areas, the CA rows are filled for both areas alternately
      bool createNextCaRow = true;
      // Alternating filling only applies to a non-kw state with exactly two knit areas and the
      // standard separate pattern areas setting.
      bool caWithSeparatedPrKsPattern = !srcState.IsStateKw && usedKnitAreaSpans[0].Count == 2 && srcState.FindConfigurationData()?.SeparatePatternAreasInstruction == SeparatePatternAreasInstruction.Standard;

      int ksCaPos = 0;
      int prCaPos = 0;
      // Visual row numbers of the filled rows start at 3, after the two code rows.
      int ksIndex = 3;
      int currentIndex = 1;
      CarriageDirection actDirection = firstDirection;
      CarriageDirection actMgDirection = firstDirection;
      int ksPrOffset;
      CarriageDirection firstDirKs, currDirKs, firstDirPr, currDirPr;
      if (caWithSeparatedPrKsPattern)
      {
        // ksPrOffset holds the area id filled first: area 0 if the first direction is back to
        // front, else the last area (1).
        ksPrOffset = firstDirection == CarriageDirection.BackToFront ? 0 : usedKnitAreaSpans[0].Count - 1;
        firstDirKs = CarriageDirection.BackToFront;
        currDirKs = CarriageDirection.BackToFront;
        firstDirPr = CarriageDirection.FrontToBack;
        currDirPr = CarriageDirection.FrontToBack;
        if (ksPrOffset == 0) //ks
        {
          ksCaPos++;
          currentIndex = ksCaPos;
        }
        else //pr
        {
          prCaPos++;
          currentIndex = prCaPos;
        }
      }
      else
      {
        ksPrOffset = -1;
        firstDirKs = firstDirection;
        currDirKs = firstDirection;
        firstDirPr = firstDirection;
        currDirPr = firstDirection;
      }
      ushort caVisRowOffset = 0;

      // The loop ends only when every color is back at its start side; a color whose side never
      // comes back would keep it running.
      while (createNextCaRow)
      {
        //fill one CA row for each FK and PR area and switch between ks and pr (ks, pr, ks, ...) until only ks areas are left
        (ushort funcColor, ushort knitArea, CarriageDirection trDirection, List<(CaSearchColorInfo caColor, Key16 colorKey, int orderPos)> allColorsPerPosition)[] lefOrder = EvaluateOrder(actDirection, actMgDirection, caVisRowOffset, ksPrOffset).ToArray();
        FillCa(ref newCA, lefOrder, ksIndex, currentIndex, defaultDefaultSymbols, defaultNeedleActions);

        if (caWithSeparatedPrKsPattern)
        {
          //switch between pr and ks areas
          if (IsAllColorsAtStartPos(ksPrOffset))
          {
            if (ksCaPos == prCaPos)
            {
              createNextCaRow = false;
            }
            else
            {
              if (ksCaPos < prCaPos)
              {
                actDirection = firstDirKs;
                actMgDirection = currDirKs;
                ksPrOffset = 0;
                ksCaPos++;
                currentIndex = ksCaPos;
              }
              else
              {
                actDirection = firstDirPr;
                actMgDirection = currDirPr;
                ksPrOffset = 1;
                prCaPos++;
                currentIndex = prCaPos;
              }
              caVisRowOffset = 0;
            }
          }
          else
          {
            //change ks/pr area but not CA row
            if (ksPrOffset == 0)
            {
              ksCaPos++;
            }
            else
            {
              prCaPos++;
            }

            actDirection = actDirection switch
            {
              CarriageDirection.BackToFront => CarriageDirection.FrontToBack,
              CarriageDirection.FrontToBack => CarriageDirection.BackToFront,
              _ => actDirection
            };
            // The multigauge direction changes only every second row, while the normal direction
            // changes every row.
            if (caVisRowOffset == 1)
            {
              actMgDirection = actMgDirection switch
              {
                CarriageDirection.BackToFront => CarriageDirection.FrontToBack,
                CarriageDirection.FrontToBack => CarriageDirection.BackToFront,
                _ => actMgDirection
              };
            }
            // The visual row offset alternates 0, 1, 0, ..., selecting which AdditionalColors list
            // EvaluateOrder reads.
            caVisRowOffset = caVisRowOffset == 0 ? (ushort) 1 : (ushort) 0;
            currentIndex++;
          }

          ksIndex++;
        }
        else
        {
          if (IsAllColorsAtStartPos())
          {
            createNextCaRow = false;
          }
          else
          {
            actDirection = actDirection switch
            {
              CarriageDirection.BackToFront => CarriageDirection.FrontToBack,
              CarriageDirection.FrontToBack => CarriageDirection.BackToFront,
              _ => actDirection
            };
            if (caVisRowOffset == 1)
            {
              actMgDirection = actMgDirection switch
              {
                CarriageDirection.BackToFront => CarriageDirection.FrontToBack,
                CarriageDirection.FrontToBack => CarriageDirection.BackToFront,
                _ => actMgDirection
              };
            }
            currentIndex++;
            caVisRowOffset = caVisRowOffset == 0 ? (ushort) 1 : (ushort) 0;
            ksIndex++;
          }
        }
      }

      #endregion
      //create the calculation object
      ICACheck caCheck = DependencyInjectionFactory.GetInstance<ICACheck>();
      caCheck.ColorArrangement = newCA;
      caCheck.Check(true);
      using (new TaskBlock(true)) actCollection.AddColorArrangement(newCA);
      EventAggregator.Publish(new CreateCAFromSelectionMessage {CA = newCA, Result = CreateCAFromSelectionResult.Ok});
      newCA.StateData.UpdateTransactionClient();

      (IColorArrangementData, int[]) caRow = (newCA, usedRowIndices.ToArray());
      caRowList.Add(caRow);
    }

    /// <summary>
    /// check whether all start colors are at the start position
    /// </summary>
    /// <param name="knitAreaId">filter the range by a FKKsKey actual only 0 or 1 posible</param>
    /// <returns></returns>
    public bool IsAllColorsAtStartPos(int knitAreaId = -1)
    {
      // -1 checks all colors; any other value checks only colors of that area.
      IEnumerable<CaSearchColorInfo> allPosColors = knitAreaId == -1 ? searchColorList : searchColorList.Where(searchColorInfo => searchColorInfo.Area == knitAreaId);
      foreach (CaSearchColorInfo searchColor in allPosColors)
      {
        // A color that was never placed counts as not at its start, so the loop keeps adding rows
        // until it has been placed.
        if (searchColor.ActColorPos == ColorSide.Undefined || searchColor.ActColorPos != searchColor.StartColorPos)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// check whether the search position is in the search range
    /// </summary>
    /// <param name="rangeId"></param>
    /// <param name="cntRanges"></param>
    /// <returns></returns>
    public static bool IsValidSearchRange(int rangeId, int cntRanges) => rangeId >= 0 && rangeId < cntRanges;

    /// <summary>
    /// set range id  to the next index depending on direction
    /// </summary>
    /// <returns></returns>
    public static void GetNextRangeId(CarriageDirection actCarriageDirection, ref int rangeId) => rangeId = actCarriageDirection == CarriageDirection.FrontToBack ? ++rangeId : --rangeId;

    /// <summary>
    /// Appends the lowest free counter starting at 1, e.g. names "CA1" and "CA2" taken gives "CA3".
    /// A null collection gives an empty string.
    /// </summary>
    internal static string GetNewCaNameFor(IColorArrangementCollection caCollection, string originalName)
    {
      if (caCollection != null)
      {
        int count = 1;
        string tmpName = $"{originalName}{count}";
        List<string> existingNames = caCollection.ColorArrangements.Select(itm => itm.MetaData.Name).ToList();
        while (existingNames.Contains(tmpName))
        {
          count++;
          tmpName = $"{originalName}{count}";
        }
        return tmpName;
      }
      return string.Empty;
    }

    /// <summary>
    /// insert an new searchColorInfo at the right Position in the list
    /// </summary>
    /// <param name="colorKey">the current key, if the key is an jacquard key reconvert it to the right color key before inserting the searchColorInfo</param>
    /// <param name="jacKey"></param>
    /// <param name="mcJacKeKey"></param>
    /// <param name="knitArea"></param>
    /// <param name="isMultigauge"></param>
    /// <param name="rowIndex"></param>
    /// <param name="currentLayer"></param>
    private CaSearchColorInfo InsertSearchColorInfo(Key16 colorKey, JKey16 jacKey, KeKey16? mcJacKeKey, ushort knitArea, bool isMultigauge, int rowIndex, KwLayer currentLayer)
    {
      CaSearchColorInfo newObjectToInsert = new CaSearchColorInfo(colorKey, jacKey, mcJacKeKey, knitArea, currentLayer, isMultigauge, rowIndex);
      if (searchColorList.Count == 0)
      {
        searchColorList.Add(newObjectToInsert);
      }
      else
      {
        //a new color of an existing knitArea was inserted, insert it before the next color of an other knitArea, if there are no more colors insert it at the end
        CaSearchColorInfo insertBefore = null;
        // Colors are grouped by main color number, so flagged variants of one color share a group.
        ushort mainColorKey = colorKey.GetColorKeyMainNumber();
        List<CaSearchColorInfo> searchListInSameArea = searchColorList.Where(searchColor => searchColor.Area == knitArea && searchColor.SearchColor.GetColorKeyMainNumber() == mainColorKey).ToList();
        if (searchListInSameArea.Any()) //there are already colors in the same area inserted
        {
          // A key equal to its main number goes before its variants; a variant goes after the last
          // entry of its group.
          if (mainColorKey == colorKey.Key) //the new color has a hole inside, insert it before the existing one
          {
            insertBefore = searchListInSameArea.First();
          }
          else if (searchListInSameArea.Last() != searchColorList.Last()) //insert it after all already existing colors of the same area if it is not the last area 
          {
            insertBefore = searchColorList[searchColorList.IndexOf(searchListInSameArea.Last()) + 1];
          }
          //insert it at the end of the list if searchListInSameArea.Last() == searchColorList.Last() 
        }
        else
        {
          //find the next knitArea that is greater than insert knitArea, then insert the new color before the first color of the found area
          insertBefore = searchColorList.FirstOrDefault(searchColor => searchColor.Area > knitArea);
        }

        if (insertBefore == null)
        {
          searchColorList.Add(newObjectToInsert);
        }
        else
        {
          searchColorList.Insert(searchColorList.IndexOf(insertBefore), newObjectToInsert);
        }
      }

      newObjectToInsert.UsedInRows.Add(rowIndex);
      return newObjectToInsert;
    }

    private CaSearchColorInfo GetSearchColorInfo(Key16 colorKey, JKey16 jacKey, KeKey16? mcJacKeKey, ushort knitArea, int rowIndex, KwLayer currentLayer)
    {
      CaSearchColorInfo caSearchColorInfo;
      if (jacKey.Key != JKey16.Empty.Key)
      {
        // Jacquard matches use the unflagged key, so flagged and unflagged forms of one jacquard
        // share one entry per area.
        caSearchColorInfo = searchColorList.FirstOrDefault(info => info.JacKey.UnFlaggedKey.Key == jacKey.UnFlaggedKey.Key && info.Area == knitArea);
      }
      else
      {
        caSearchColorInfo = searchColorList.FirstOrDefault(info => info.SearchColor.Key == colorKey.Key && info.Area == knitArea);
        //if the color exists without keKey and the current needle has one, set it now in the search color info
        if (caSearchColorInfo != null)
        {
          // The first module key found for a color stays; later different keys for the same color
          // are not stored.
          if (!caSearchColorInfo.McJacKeKey.HasValue && mcJacKeKey.HasValue)
          {
            caSearchColorInfo.McJacKeKey = mcJacKeKey;
          }
        }
      }

      //maybe the Jac Color is not visible in a row completely, therefore save the row index for jac colors separated
      //e.g. green jac has only green on a needle in a row while the cfr color is white or if the jac has colors that are not exiting 
      //for mc Jac there are more than two colors, if only one of them gets a non-contrare color it must use the contrare direction
      //therefore the used row indices are required to check the strange behavior
      if (caSearchColorInfo != null && !caSearchColorInfo.UsedInRows.Contains(rowIndex))
      {
        caSearchColorInfo.UsedInRows.Add(rowIndex);
      }
      return caSearchColorInfo;
    }

    /// <summary>
    /// Iterate through the current row and search for MC jacquards and MK modules, insert for each used jacquard both jac colors at the right position,
    /// insert the modules only once per CA, but also at the right position.
    /// Reorder existing CA search color objects according to the new participants because the may influence the sinker position in existing rows.
    /// Let be do the other functions calculate the right order for the current row, based on search colors and sinker positions
    /// Because of the swing of multi gauge modules there are only two pair of colors as maximum per NA=1 needle, there we have to order them maybe ono beside the other one
    /// </summary>
    private void GetColorsInCurrentRow(IRowData row, KwLayer currentLayer, ushort rowCounter)
    {
      INeedleDataNeedleActionFront rowNa = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
      INeedleDataKeKey needleKeKeys = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
      INeedleDataColorIndexFront needleColors = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
      INeedleDataSymbolId needleSymbols = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
      INeedleDataKeOffsetY needleKeOffsetY = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
      INeedleDataJacquardKey needleJacs = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);

      // ksIndex is the area index in this layer and becomes the Area of each color found.
      for (ushort ksIndex = 0; ksIndex < usedKnitAreaSpans[(byte) currentLayer].Count; ksIndex++)
      {
        int actCurrIndStart = usedKnitAreaSpans[(byte) currentLayer][ksIndex].knitArea.Start;
        // Inclusive end. Example: Start 10, Count 5 gives needles 10 to 14.
        int actCurrIndStop = usedKnitAreaSpans[(byte) currentLayer][ksIndex].knitArea.Start + usedKnitAreaSpans[(byte) currentLayer][ksIndex].knitArea.Count - 1;

        for (int actCurPos = actCurrIndStart; actCurPos <= actCurrIndStop; actCurPos++)
        {
          if (rowNa[actCurPos] == NeedleActionId.Not)
          {
            //skip deactivated needles
            continue;
          }

          // Needles with both a symbol and a module key take the jacquard or module path; all
          // others are plain colors.
          if (!needleSymbols.IsEmptyAt(actCurPos) && !needleKeKeys.IsEmptyAt(actCurPos))
          {
            //ColorIndeIn{C}Front and ColorIndeIn{C}Rear can be used interchangeably for jacquards and mc needles 
            CaSearchColorInfo caSearchColorInfo;
            //don't call GetColorKeyMainNumber it will reduce the modifyer flag, a netNeedle and a cut off needle, will not have the same key anymore
            JKey16 actJacKey = needleJacs[actCurPos];
            if (actJacKey.Key != Key16.Empty.Key)
            {
              //jac actual cut you don't save keke keys for jac
              caSearchColorInfo = GetSearchColorInfo(Key16.Empty, actJacKey, null, ksIndex, row.RowIndex, currentLayer);
              if (caSearchColorInfo == null)
              {
                GetColorsOfJac(actJacKey, out Key16 jacColorKey, out IEnumerable<Key16> colorsFirstJacRow, out IEnumerable<Key16> colorsSecondJacRow);

                caSearchColorInfo = InsertSearchColorInfo(jacColorKey, actJacKey, null, ksIndex, false, row.RowIndex, currentLayer);
                //check whether one color row is empty      
                List<Key16> firstVisJacRow = colorsFirstJacRow.ToList();
                List<Key16> secondVisJacRow = colorsSecondJacRow.ToList();
                // A jacquard with only one color row uses it for both visual rows.
                if (!secondVisJacRow.Any())
                {
                  caSearchColorInfo.AddAdditionalColors(0, firstVisJacRow);
                  caSearchColorInfo.AddAdditionalColors(1, firstVisJacRow);
                }
                else if ((srcState!.Rows.Count(tmpRow => tmpRow.RowIndex < row.RowIndex && tmpRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Contains(actJacKey))) % 2 == 0)
                {
                  caSearchColorInfo.AddAdditionalColors(rowCounter, firstVisJacRow);
                  caSearchColorInfo.AddAdditionalColors((ushort) (rowCounter == 0 ? 1 : 0), secondVisJacRow);
                }
                else
                {
                  caSearchColorInfo.AddAdditionalColors(rowCounter, secondVisJacRow);
                  caSearchColorInfo.AddAdditionalColors((ushort) (rowCounter == 0 ? 1 : 0), firstVisJacRow);
                }
              }
            }
            else
            {
              //mc jac
              //check whether the searchColor has already a McJacKeKey assigned
              KeKey16? searchColorKeKey = mcJacArray[needleKeKeys[actCurPos].UnFlaggedKey.Key].mcJacKe != null ? needleKeKeys[actCurPos] : null;
              IEnumerable<Key16> colorsMcJacVisRow = GetColorsOfVisRow(needleKeKeys[actCurPos], needleKeOffsetY[actCurPos], out bool isMultigauge, out int visRows);
              List<Key16> colorsMcRowAsList = colorsMcJacVisRow?.ToList() ?? new List<Key16>();

              caSearchColorInfo = GetSearchColorInfo(needleColors[actCurPos], JKey16.Empty, searchColorKeKey, ksIndex, row.RowIndex, currentLayer);

              if (caSearchColorInfo == null)
              {
                caSearchColorInfo = InsertSearchColorInfo(needleColors[actCurPos], JKey16.Empty, searchColorKeKey, ksIndex, isMultigauge, row.RowIndex, currentLayer);
              }

              // visRows of 0 (no design rows, or module not found) adds no colors.
              switch (visRows)
              {
                //only one color in else if row spans more than two visual rows there is some old code from keke development remaining
                case 1:
                  //if each visual row contains the same colors the multigauge module can be swinged and no 3step turn is required, colors will be inserted in both visual rows
                  caSearchColorInfo.AddAdditionalColors(0, colorsMcRowAsList);
                  caSearchColorInfo.AddAdditionalColors(1, colorsMcRowAsList);
                  break;
                case > 1:
                  //otherwise the additional colors must be added in the right visual row
                  if (caSearchColorInfo.IsMultiGauge)
                  {
                    // For multigauge modules with more than one visual row, only the row matching
                    // the piece number gets the colors, so both rows must be filled by alternating
                    // rows.
                    caSearchColorInfo.AddAdditionalColors(rowCounter, colorsMcRowAsList);
                  }
                  else
                  {
                    caSearchColorInfo.AddAdditionalColors(0, colorsMcRowAsList);
                    caSearchColorInfo.AddAdditionalColors(1, colorsMcRowAsList);
                  }
                  break;
              }
            }
          }
          else
          {
            //standard needle with color in colorIndexIn{c}Front
            List<Key16> colorKeyAsList = new List<Key16> {needleColors[actCurPos]};
            CaSearchColorInfo caSearchColorInfo = GetSearchColorInfo(needleColors[actCurPos], JKey16.Empty, null, ksIndex, row.RowIndex, currentLayer);
            if (caSearchColorInfo == null)
            {
              //don't mind the current layer here, because the other layer may be an mc module or a standard pattern 
              caSearchColorInfo = InsertSearchColorInfo(needleColors[actCurPos], JKey16.Empty, null, ksIndex, false, row.RowIndex, currentLayer);
              caSearchColorInfo.AddAdditionalColors(0, colorKeyAsList);
              caSearchColorInfo.AddAdditionalColors(1, colorKeyAsList);
            }
            else if (caSearchColorInfo.Layer != currentLayer)
            {
              //if the layer is different, there may be an mc module also set this flags cause the standard needle is a normal needle here
              caSearchColorInfo.Layer = NoLayer;
            }
          }
        }
      }
    }

    /// <summary>
    /// Check whether the jacquard key is already known.
    /// If not, save only the color per visual jac row, with regard to the color in the mc key color column, remove it from the list if it appears in the middle of any visual jac row.
    /// Otherwise, take the finding color order colors speaking, the first key always the front color of a cfr pair and the second one the rear color
    /// </summary>
    private void GetColorsOfJac(JKey16 jacKey, out Key16 jacColorKey, out IEnumerable<Key16> colorsFirstJacRow, out IEnumerable<Key16> colorsSecondJacRow)
    {
      ITableItemRefJacquard jacItem = srcState.PatternProject.TableJacquard[jacKey.UnFlaggedKey];
      jacColorKey = jacItem.ColorTableColorKey;
      if (!allJacColorInfos.ContainsKey(jacKey))
      {
        KeInfo keInfo = new KeInfo();

        List<IJacquardColorItemRef> firstColorList = new List<IJacquardColorItemRef>();
        // A relief color index at or above 0 is dropped from both color sequences.
        if (jacItem.IndexOfReliefColor >= 0)
        {
          IJacquardColorItemRef[] tmpArray = jacItem.ColorSequence1Items.ToArray();
          for (int i = 0; i < tmpArray.Length; i++)
          {
            if (i != jacItem.IndexOfReliefColor)
            {
              firstColorList.Add(tmpArray[i]);
            }
          }
        }
        else
        {
          firstColorList = jacItem.ColorSequence1Items.ToList();
        }

        keInfo.AddColorsOfVisualRow(0, firstColorList.Select(jacColorItem => jacColorItem.ColorKey));

        if (jacItem.ColorSequence2Items.Any())
        {
          List<IJacquardColorItemRef> secondColorList = new List<IJacquardColorItemRef>();
          if (jacItem.IndexOfReliefColor >= 0)
          {
            IJacquardColorItemRef[] tmpArray = jacItem.ColorSequence2Items.ToArray();
            for (int i = 0; i < tmpArray.Length; i++)
            {
              if (i != jacItem.IndexOfReliefColor)
              {
                secondColorList.Add(tmpArray[i]);
              }
            }
          }
          else
          {
            secondColorList = jacItem.ColorSequence2Items.ToList();
          }

          keInfo.AddColorsOfVisualRow(1, secondColorList.Select(jacColorItem => jacColorItem.ColorKey));
        }
        else
        {
          // An empty list for row 1 lets the caller test for a one-row jacquard.
          keInfo.AddColorsOfVisualRow(1, new List<Key16>());
        }

        allJacColorInfos.Add(jacKey, keInfo);
      }

      colorsFirstJacRow = allJacColorInfos[jacKey].GetColorsKeysOfVisualRow(0);
      colorsSecondJacRow = allJacColorInfos[jacKey].GetColorsKeysOfVisualRow(1);
    }

    /// <summary>
    /// Check whether the KeKey is already known. If not, save the modules of the color rows listed by visual row no in a dictionary with ke-key as dictionary key. Return the colors per visual row as list of colors per visual row.
    /// </summary>
    /// <returns></returns>
    private IEnumerable<Key16> GetColorsOfVisRow(KeKey16 keKey, ushort keOffsetY, out bool isMultigauge, out int keVisRowCnt)
    {
      isMultigauge = false;
      keVisRowCnt = 0;
      if (!allKeColorInfos.ContainsKey(keKey))
      {
        // Unknown module keys return null and are not cached, so a later needle with the same key
        // searches again.
        IRegionizedModuleData regionizedModuleData = srcState.FindModulesDataPresenter().GetRegionizedModule(keKey);
        if (regionizedModuleData == null)
        {
          return null; //there is no module with such a key in the module modulesData
        }

        KeInfo keInfo = new KeInfo {ModuleData = regionizedModuleData};
        int nrOfModuleNeedles = regionizedModuleData.StateData.NrOfNeedles;
        FilterCollection<IRowData> returnRowsFilter = new FilterCollection<IRowData>();
        returnRowsFilter.ResetFilter();
        returnRowsFilter.AddFilter(new Filter<IRowData>(keRow => keRow.IsKnitRow || keRow.IsDesignRow, FilterMode.Include));
        IRowData[] activeRowsInModule = regionizedModuleData.StateData.GetFilteredData(returnRowsFilter);
        int actualVisualRowNo = 0;
        INeedleDataColorIndexFront needleColors = null;
        foreach (IRowData keRow in activeRowsInModule)
        {
          if (keRow.IsDesignRow)
          {
            keInfo.CntVisRows++;
            // Colors are stored under the design row's own visual row number, which may not start
            // at 1.
            actualVisualRowNo = keRow.VisualRowNumber; //the first row is not always visualRow nr 1
            needleColors = keRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
            keInfo.AddColorsOfVisualRow(actualVisualRowNo, new List<Key16>());
          }
          else if (needleColors != null)
          {
            HashSet<Key16> colorsOfAllUsedNeedles = new HashSet<Key16>();
            INeedleDataColorIndexFront needleColorInFront = keRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
            INeedleDataColorIndexRear needleColorInRear = keRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
            INeedleDataNeedleActionFront needleNeedleActionFront = keRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            INeedleDataNeedleActionRear needleNeedleActionRear = keRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            for (int i = 0; i < nrOfModuleNeedles; i++)
            {
              if (!NeedleActionIdExtensionInData.IsEmptyOrNANot(needleNeedleActionFront[i]))
              {
                colorsOfAllUsedNeedles.Add(needleColorInFront[i]);
              }
              if (!NeedleActionIdExtensionInData.IsEmptyOrNANot(needleNeedleActionRear[i]))
              {
                colorsOfAllUsedNeedles.Add(needleColorInRear[i]);
              }
            }
            foreach (Key16 color in colorsOfAllUsedNeedles)
            {
              // Empty colors and colors already in the design row are stored as empty;
              // AddAdditionalColors later replaces the empty key with the search color.
              if (color.Key == Key16.Empty.Key || needleColors.Contains(color))
              {
                keInfo.AddColorsOfVisualRow(actualVisualRowNo, new List<Key16> {Key16.Empty});
              }
              else
              {
                keInfo.AddColorsOfVisualRow(actualVisualRowNo, new List<Key16> {color});
              }
            }
          }
        }

        allKeColorInfos.Add(keKey, keInfo);
      }

      isMultigauge = allKeColorInfos[keKey].ModuleData.ModuleSubType == ModuleSubTypes.MultiGauge;
      keVisRowCnt = allKeColorInfos[keKey].CntVisRows;
      // KeOffsetY is zero-based, visual row numbers are one-based, so offset 0 reads visual row 1.
      return allKeColorInfos[keKey].GetColorsKeysOfVisualRow(keOffsetY + 1);
    }

    /// <summary>
    /// find the next color of the required carriage direction
    /// switch color for circular selection
    /// find the next contrare color for circular selection
    /// adapt order index for the new colors of the current row
    /// </summary>
    private List<(ushort funcColor, ushort knitArea, CarriageDirection trDirection, List<(CaSearchColorInfo caColor, Key16 colorKey, int orderPos)> allColorsPerPosition)> EvaluateOrder
      (CarriageDirection actNormalDirection, CarriageDirection actMGDirection, ushort caVisRowOffset, int knitAreaId)
    {
      var result = new {order = new List<(ushort funcColor, ushort knitArea, CarriageDirection trDirection, List<(CaSearchColorInfo caColor, Key16 colorKey, int orderPos)> allColorsPerPosition)>()};

      // With any multigauge color, the first pass lists only multigauge colors in the multigauge
      // direction and the second pass the rest; otherwise there is only one pass.
      bool isMultiGauge = searchColorList.Any(searchColor => searchColor.IsMultiGauge);
      bool finished = false;

      while (!finished)
      {
        CarriageDirection actTrDirection = isMultiGauge ? actMGDirection : actNormalDirection;
        // Front to back walks the list from the start, back to front from the end.
        int actSearchPos = actTrDirection == CarriageDirection.FrontToBack ? 0 : searchColorList.Count - 1;
        while (IsValidSearchRange(actSearchPos, searchColorList.Count))
        {
          CaSearchColorInfo act = searchColorList[actSearchPos];
          //ignore all of the wrong pr/ks range
          if (knitAreaId >= 0 && act.Area != knitAreaId)
          {
            GetNextRangeId(actTrDirection, ref actSearchPos);
            continue;
          }

          //ignore all wrong multigauge settings
          if (act.IsMultiGauge != isMultiGauge)
          {
            GetNextRangeId(actTrDirection, ref actSearchPos);
            continue;
          }

          //ignore all colors which are not in the actual visual row
          if (!act.AdditionalColors[caVisRowOffset].Any())
          {
            GetNextRangeId(actTrDirection, ref actSearchPos);
            continue;
          }

          Dictionary<ushort, int> colorOrderPositions = new Dictionary<ushort, int>();
          foreach (Key16 colorInModule in act.AdditionalColors[caVisRowOffset])
          {
            ushort mainColorKey = colorInModule.GetColorKeyMainNumber();
            if (colorOrderPositions.ContainsKey(mainColorKey))
            {
              colorOrderPositions[mainColorKey] += 1;
            }
            else
            {
              colorOrderPositions.Add(mainColorKey, 1);
            }

            //switch the carriage direction for each second multigauge not inactive needle
            CarriageDirection colorTrDirection = actTrDirection;
            // Every second time the same main color appears in one color list, it uses the
            // contrary direction, if one exists.
            if (colorOrderPositions[mainColorKey] % 2 == 0)
            {
              colorTrDirection = sharedMethods.GetContrareDirection(actTrDirection) ?? colorTrDirection;
            }

            List<(CaSearchColorInfo, Key16, int)> order = new List<(CaSearchColorInfo, Key16, int)> {(act, colorInModule, colorOrderPositions[mainColorKey])};
            (ushort funcColor, ushort knitArea, CarriageDirection trDirection, List<(CaSearchColorInfo caColor, Key16 colorKey, int orderPos)> allColorsPerPosition) actOrder =
              (colorInModule.GetColorKeyMainNumber(), act.Area, colorTrDirection, order);
            result.order.Add(actOrder);
          }

          GetNextRangeId(actTrDirection, ref actSearchPos);
        }

        if (isMultiGauge) //if the second turn is done, then we have to look for the normal colors
        {
          isMultiGauge = false;
        }
        else //the normal colors are done, so quit the loop
        {
          finished = true;
        }
      }

      bool createActCa = true;
      bool recheck = false;
      finished = false;

      // Merging runs in passes: the first only merges entries that share a source row; each later
      // pass repeats without that rule. The first pass runs only when an entry was merged.
      while (!finished)
      {
        //for each order position
        for (int i = result.order.Count - 1; i >= 0; i--)
        {
          List<(ushort funcColor, ushort knitArea, CarriageDirection trDirection, List<(CaSearchColorInfo caColor, Key16 colorKey, int orderPos)> allColorsPerPosition)> removeColorList =
            new List<(ushort funcColor, ushort knitArea, CarriageDirection trDirection, List<(CaSearchColorInfo caColor, Key16 colorKey, int orderPos)> allColorsPerPosition)>();

          //check all previous entries
          int tmpOrderPos = i - 1;
          while (tmpOrderPos >= 0)
          {
            //             - if the function color differs from the previous entry
            if (result.order[i].funcColor != result.order[tmpOrderPos].funcColor)
            {
              removeColorList.Add(result.order[tmpOrderPos]);
            }
            //             - if transfer direction differs from previous entry
            else if (result.order[i].trDirection != result.order[tmpOrderPos].trDirection)
            {
              removeColorList.Add(result.order[tmpOrderPos]);
            }
            //             - if a column is already used by the previous entry
            else if (result.order[i].allColorsPerPosition.Any(actOrderInfo => result.order[tmpOrderPos].allColorsPerPosition.Any(tmpOrderInfo => tmpOrderInfo.caColor.SpanInCa.Start == actOrderInfo.caColor.SpanInCa.Start)))
            {
              removeColorList.Add(result.order[tmpOrderPos]);
            }
            //             - if knitArea differs from previous entry
            else if (result.order[i].knitArea != result.order[tmpOrderPos].knitArea)
            {
              removeColorList.Add(result.order[tmpOrderPos]);
            }
            else
            {
              //in the first pass only entries that are used in the same rows are merged
              if (createActCa)
              {
                HashSet<int> actUsedInRows = result.order[i].allColorsPerPosition.Select(searchColor => searchColor.caColor).SelectMany(searchInfo => searchInfo.UsedInRows).ToHashSet();
                HashSet<int> tmpUsedInRows = result.order[tmpOrderPos].allColorsPerPosition.Select(searchColor => searchColor.caColor).SelectMany(searchInfo => searchInfo.UsedInRows).ToHashSet();
                if (!actUsedInRows.Any(tmpRowIndex => tmpUsedInRows.Contains(tmpRowIndex)))
                {
                  removeColorList.Add(result.order[tmpOrderPos]);
                  tmpOrderPos--;
                  continue;
                }
              }

              int actMaxOrderPos = result.order[i].allColorsPerPosition.Max(searchColor => searchColor.orderPos);
              int tmpMaxOrderPos = result.order[tmpOrderPos].allColorsPerPosition.Max(searchColor => searchColor.orderPos);
              // Entries with a higher order position stay separate; equal positions merge
              // directly.
              if (actMaxOrderPos > tmpMaxOrderPos)
              {
                removeColorList.Add(result.order[tmpOrderPos]);
              }
              else
              {
                HashSet<int> tmpColumns = result.order[tmpOrderPos].allColorsPerPosition.Select(searchColor => searchColor.caColor.SpanInCa.Start).ToHashSet();
                //check whether the colum range overlaps an other entry before the prev entry, if it does, merge the colors of both prev entries
                if (removeColorList.Any(pc => tmpColumns.Any(column => pc.allColorsPerPosition.Select(searchColor => searchColor.caColor.SpanInCa.Start).ToList().Contains(column))))
                {
                  List<(ushort funcColor, ushort knitArea, CarriageDirection trDirection, List<(CaSearchColorInfo caColor, Key16 colorKey, int orderPos)> allColorsPerPosition)>
                    checkedOrderInfo = new List<(ushort funcColor, ushort knitArea, CarriageDirection trDirection, List<(CaSearchColorInfo caColor, Key16 colorKey, int orderPos)> allColorsPerPosition)>();
                  for (int x = tmpOrderPos + 1; x < i; x++)
                  {
                    HashSet<int> checkOrder = result.order[x].allColorsPerPosition.Select(searchColor => searchColor.caColor.SpanInCa.Start).ToHashSet();
                    if (!checkOrder.Any(column => tmpColumns.Contains(column)))
                    {
                      continue;
                    }

                    checkedOrderInfo.Add(result.order[x]);

                    foreach (int column in checkOrder)
                    {
                      tmpColumns.Add(column);
                    }
                  }

                  //there are still double columns, so we have nothing to do here
                  if (result.order[i].allColorsPerPosition.Select(searchColor => searchColor.caColor.SpanInCa.Start).ToHashSet().Any(column => tmpColumns.Contains(column)))
                  {
                    removeColorList.Add(result.order[tmpOrderPos]);
                  }
                  else
                  {
                    // If every blocker overlaps in columns, the earlier entry takes this one's
                    // colors and the scan restarts.
                    if (removeColorList.Count == checkedOrderInfo.Count) //if all other columns were removed there is nothing else to check
                    {
                      result.order[tmpOrderPos].allColorsPerPosition.AddRange(result.order[i].allColorsPerPosition);
                      result.order.RemoveAt(i);
                      recheck = true;
                      break;
                    }

                    //if there are some only previous columns not all, so we need the previous in the next line and remove all prev columns, which are not needed anymore
                    int insertPos = i + 1;
                    // Overlapping entries between the two are moved after the current one, so the
                    // merged entry keeps its order.
                    foreach ((ushort funcColor, ushort knitArea, CarriageDirection trDirection, List<(CaSearchColorInfo caColor, Key16 colorKey, int orderPos)> allColorsPerPosition) checkedOrder in checkedOrderInfo)
                    {
                      if (insertPos >= result.order.Count)
                      {
                        result.order.Add(checkedOrder);
                      }
                      else
                      {
                        result.order.Insert(insertPos, checkedOrder);
                      }

                      result.order.Remove(checkedOrder);
                      removeColorList.Remove(checkedOrder); //if one of the removed entries use a column which is used for the to remove color set, don't remove the color set
                      i--;
                    }

                    result.order[i].allColorsPerPosition.AddRange(result.order[tmpOrderPos].allColorsPerPosition);
                    result.order.RemoveAt(tmpOrderPos);
                    i--;
                  }
                }
                else if (actMaxOrderPos < tmpMaxOrderPos)
                {
                  removeColorList.Add(result.order[tmpOrderPos]);
                }
                else
                {
                  result.order[i].allColorsPerPosition.AddRange(result.order[tmpOrderPos].allColorsPerPosition);
                  result.order.RemoveAt(tmpOrderPos);
                  i--;
                  recheck = true;
                }
              }
            }

            tmpOrderPos--;
          }
        }

        if (createActCa)
        {
          createActCa = false;
        }
        else if (recheck)
        {
          recheck = false;
          createActCa = true;
        }
        else
        {
          finished = true;
        }
      }

      return result.order;
    }

    /// <summary>
    /// create the w1-portal row and fill the current ca with the current given needle symbols and colors, at this position. 
    /// </summary>
    private void FillCa(ref IColorArrangementData newCA, (ushort funcColor, ushort knitArea, CarriageDirection trDirection, List<(CaSearchColorInfo caColor, Key16 colorKey, int orderPos)> allColorsPerPosition)[] order, int visRowNumber, int caRowNumber, SymbolId[] defaultSymbols,
      NeedleActionId[] defaultNas)
    {
      // New rows are inserted before the last row, so the two code rows stay at the top and the
      // closing row stays at the bottom; the inserted rows are then the last order.Length rows
      // before it.
      newCA.StateData.InsertRows(newCA.StateData.NrOfRows - 1, order.Length, true, false, false);
      // Index of the first inserted row. Example: 5 rows after inserting 2 gives index 3 for the
      // first new row.
      int actCaLengthNoSpecialArrows = newCA.StateData.NrOfRows - order.Length;
      List<int> used = new List<int>();
      for (int i = 0; i < order.Length; i++)
      {
        IRowData caRow = newCA.StateData.GetRowByIndex(actCaLengthNoSpecialArrows + i);
        caRow.VisualRowNumber = visRowNumber;
        IControlDataCarriageDirectionRw direction = DependencyInjectionFactory.GetInstance<IControlDataCarriageDirectionRw>();
        direction.SetCarriageDirectionInstruction(order[i].trDirection);
        caRow.Set(ControlDataKind.CarriageDirection, direction);
        INeedleDataColorIndexFrontRw colorInFront = caRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
        INeedleDataColorIndexRearRw colorInRear = caRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
        INeedleDataSymbolIdRw symbols = caRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
        INeedleDataNeedleActionFrontRw nasInFront = caRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
        INeedleDataNeedleActionRearRw nasInRear = caRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

        SymbolId[] symbolsOfCaRow = (SymbolId[]) defaultSymbols.Clone();
        NeedleActionId[] nasInFrontOfCaRow = (NeedleActionId[]) defaultNas.Clone();
        NeedleActionId[] nasInRearOfCaRow = (NeedleActionId[]) defaultNas.Clone();
        foreach ((CaSearchColorInfo caColor, Key16 colorKey, int orderPos) in order[i].allColorsPerPosition)
        {
          // Colors that never got a column in the code row are skipped; this also keeps actCaPos -
          // 1 from pointing in front of the row.
          if (caColor.SpanInCa == PhxSpan<int>.Empty)
          {
            continue;
          }

          // A column seen for the first time in this FillCa call is a first appearance; a later
          // entry of the same column in the same call is a follow-up and gets the arrow symbol.
          bool colorAtStartPos = !used.Contains(caColor.SpanInCa.Start);
          if (colorAtStartPos)
          {
            if (order[i].trDirection == CarriageDirection.FrontToBack)
            {
              if (caColor.StartColorPos == ColorSide.Undefined)
              {
                caColor.StartColorPos = ColorSide.Right;
              }

              caColor.ActColorPos = ColorSide.Left;
            }
            else
            {
              if (caColor.StartColorPos == ColorSide.Undefined)
              {
                caColor.StartColorPos = ColorSide.Left;
              }

              caColor.ActColorPos = ColorSide.Right;
            }
          }

          int actCaPos = caColor.SpanInCa.Start;
          if (colorAtStartPos)
          {
            //set color more left symbol at left side of each first appeared color
            if (srcState.IsStateKw)
            {
              if (startKwLayer == KwLayer.L0)
              {
                symbolsOfCaRow[actCaPos - 1] = (SymbolId) (visRowNumber % 2 == 0 ? 6000 + visRowNumber - 2 : 5000 + visRowNumber - 2);
              }
              else if (startKwLayer == KwLayer.L1)
              {
                symbolsOfCaRow[actCaPos - 1] = (SymbolId) (visRowNumber % 2 == 0 ? 5000 + visRowNumber - 2 : 6000 + visRowNumber - 2);
              }
            }
            else
            {
              if (caColor.IsMultiGauge)
              {
                symbolsOfCaRow[actCaPos - 1] = caRowNumber <= 1 ? SymbolId.CaOneFollowingOneNotSelected : SymbolId.CaOneFollowingOneNotSelectedCotton;
              }
              else
              {
                symbolsOfCaRow[actCaPos - 1] = SymbolId.CaColorNotSelected;
              }
            }
          }
          else
          {
            symbolsOfCaRow[actCaPos - 1] = SymbolId.ArrowInCaWithNeedle;
            if (srcState.IsStateKw)
            {
              if (startKwLayer == KwLayer.L0)
              {
                symbolsOfCaRow[actCaPos - 1] = (SymbolId) (visRowNumber % 2 == 0 ? 10000 : 9000);
              }
              else if (startKwLayer == KwLayer.L1)
              {
                symbolsOfCaRow[actCaPos - 1] = (SymbolId) (visRowNumber % 2 == 0 ? 9000 : 10000);
              }
            }
          }

          nasInFrontOfCaRow[actCaPos - 1] = NeedleActionId.Not; //unnecessary, use by resetting from last use
          nasInRearOfCaRow[actCaPos - 1] = NeedleActionId.Not; //unnecessary, use by resetting from last use
          // Module colors (those with a KeKey) get a different front/rear needle action pair than
          // plain and jacquard colors.
          NeedleActionId action = (NeedleActionId) (caColor.McJacKeKey.HasValue ? 132 : 2);
          NeedleActionId naRear = (NeedleActionId) (caColor.McJacKeKey.HasValue ? 131 : 2);
          // Fills every CA row column of this color, SpanInCa.Count columns from SpanInCa.Start.
          for (; actCaPos < caColor.SpanInCa.Start + caColor.SpanInCa.Count; actCaPos++)
          {
            colorInFront[actCaPos] = colorKey;
            colorInRear[actCaPos] = colorKey;
            nasInFrontOfCaRow[actCaPos] = action;
            nasInRearOfCaRow[actCaPos] = naRear;
            symbolsOfCaRow[actCaPos] = SymbolId.UninitializedUnused;
          }

          caRow.Set(NeedleDataKind.ColorIndexFront, colorInFront);
          caRow.Set(NeedleDataKind.ColorIndexRear, colorInRear);
          Array.Copy(nasInFrontOfCaRow, 0, nasInFront.OpenDirectData(), 0, nasInFrontOfCaRow.Length);
          caRow.Set(NeedleDataKind.NeedleActionFront, nasInFront);
          Array.Copy(nasInRearOfCaRow, 0, nasInRear.OpenDirectData(), 0, nasInRearOfCaRow.Length);
          caRow.Set(NeedleDataKind.NeedleActionRear, nasInRear);
          Array.Copy(symbolsOfCaRow, 0, symbols.OpenDirectData(), 0, symbolsOfCaRow.Length);
          caRow.Set(NeedleDataKind.SymbolId, symbols);

          used.Add(caColor.SpanInCa.Start);
        }
      }
    }

    private void FindAndSaveMcJacModules()
    {
      Dictionary<int, IRegionizedModuleData> mcJacModulesWithKeSymbols = new Dictionary<int, IRegionizedModuleData>();
      int maxKeKey = 0;
      // Every module key gets a slot so later lookups by key stay in range; only sinker-jacquard
      // modules keep their module and symbol.
      foreach (IModuleRegionHost foundModule in srcState.FindModulesDataPresenter().ModuleRegionHosts)
      {
        maxKeKey = Math.Max(maxKeKey, (int) foundModule.Module.Key.Key);

        if (foundModule.Module.ModuleType == ModuleTypes.JacquardSymbol)
        {
          mcJacModulesWithKeSymbols.Add((int) foundModule.Module.Key.Key, foundModule.Module);
        }
        else
        {
          mcJacModulesWithKeSymbols.Add((int) foundModule.Module.Key.Key, null);
        }
      }

      mcJacArray = new mcJacData[maxKeKey + 1];

      foreach (KeyValuePair<int, IRegionizedModuleData> item in mcJacModulesWithKeSymbols)
      {
        mcJacArray[item.Key].mcJacKe = item.Value;
        // The symbol shown for a module color is the first needle symbol of the module's first
        // row.
        mcJacArray[item.Key].mcJacSymbol = item.Value != null ? item.Value.StateData.GetRowByIndex(0).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[0] : SymbolId.UninitializedUnused;
      }
    }

    internal class CaSearchColorInfo
    {
      #region constructors
      public CaSearchColorInfo()
      {
      }

      public CaSearchColorInfo(Key16 color, JKey16 jacKey, KeKey16? mcJacKeKey, ushort knitArea, KwLayer currentLayer, bool isMultiGauge, int rowIndex)
      {
        SearchColor = color;
        // A net-needle flag is cleared so jacquards compare only by main number.
        JacKey = jacKey.IsNetNeedle ? new JKey16(jacKey.UnFlaggedKey.Key, false) : jacKey; //to compare only based to the main number the flag must be set explicitly to false
        McJacKeKey = mcJacKeKey;
        Area = knitArea;
        Layer = currentLayer;
        IsMultiGauge = isMultiGauge;
        ActColorPos = ColorSide.Undefined;
        StartColorPos = ColorSide.Undefined;
        UsedInRows = new HashSet<int> {rowIndex};
        AdditionalColors[0] = new List<Key16>();
        AdditionalColors[1] = new List<Key16>();
      }
      #endregion

      #region properties
      /// <summary>
      /// In this ColorList, the single colors are saved for both ks/m3 modules, a 2D array is used, that saves the color per ks/m3 area range and the position of the ks/m3 area in the code row
      /// </summary>
      public List<Key16>[] AdditionalColors { get; } = new List<Key16>[2];
      #endregion

      #region methods
      /// <summary>
      /// save the additional color of the search color colored needles, in the list AdditionalColors.
      /// thereby check whether the color was inserted before.
      /// </summary>
      /// <param name="caVisRowOffset">the current visual row of the search color ColorIndexIn{c}Front column</param>
      /// <param name="colorKeys">the ColorIndexIn{c}Front column loop</param>
      public void AddAdditionalColors(ushort caVisRowOffset, List<Key16> colorKeys)
      {
        //save the index of the needle in current code row
        int index = 0;
        foreach (Key16 actColor in colorKeys)
        {
          bool alreadyAdded = false;
          Key16 actColorKey = actColor;

          // An empty key stands for the search color itself.
          if (actColor.Key == 0)
          {
            //if the added color is an empty color, insert the same color as in the search color
            actColorKey = SearchColor;
          }

          // The search starts after the last match, so a repeated color is added again only when
          // it appears before that position in the list.
          while (index < AdditionalColors[caVisRowOffset].Count)
          {
            if (AdditionalColors[caVisRowOffset][index].Key == actColorKey.Key)
            {
              alreadyAdded = true;
              break;
            }

            index++;
          }

          if (!alreadyAdded)
          {
            AdditionalColors[caVisRowOffset].Add(actColorKey);
          }

          index++;
        }
      }
      #endregion

      #region properties
      /// <summary>
      /// one found color
      /// </summary>
      public Key16 SearchColor { get; set; }

      /// <summary>
      /// one found jacquard key
      /// </summary>
      public JKey16 JacKey { get; set; }

      /// <summary>
      /// one found mc jacquard key, it may be not the main key if in one row more than one color for the module was found
      /// </summary>
      public KeKey16? McJacKeKey { get; set; }

      /// <summary>
      /// ks or m3 area
      /// </summary>
      public ushort Area { get; set; }

      public KwLayer Layer { get; set; }

      /// <summary>
      /// flag showing whether the color belongs to a jac or to a mg-mc module, usefull for individual order positions during each color at the same moment
      /// </summary>
      public bool IsMultiGauge { get; set; }

      /// <summary>
      /// start position of each color for fast updates
      /// </summary>
      public ColorSide StartColorPos { get; set; }

      /// <summary>
      /// actual position for the next creation process of the fly plate
      /// </summary>
      public ColorSide ActColorPos { get; set; }

      /// <summary>
      /// one set of color colors save the all rows, the color appeared in, like SearchColor,JacKey,McJacKeKey,m3Module,m3Row, n:1 there may be having the same color in both m3/ks areas
      /// like blue color of the m3/ks area, when the mc module was put in the code row as one needle instead of two
      /// </summary>
      public HashSet<int> UsedInRows { get; set; }

      /// <summary>
      /// one set of color colors save the all spans the setting appeared in, like SearchColor,JacKey,McJacKeKey,m3Module,m3Row, n:1 there may be having the same color in both m3/ks areas
      /// like blue color of the m3/ks area, when the mc module was put in the code row as one needle instead of two
      /// </summary>
      public PhxSpan<int> SpanInCa { get; set; }
      #endregion
    }

    internal class KeInfo
    {
      #region fields
      public readonly Dictionary<int, List<Key16>> ColorsPerVR = new Dictionary<int, List<Key16>>();
      #endregion

      #region methods

      /// <summary>
      /// Throws if the visual row was never added; callers only ask for rows added during
      /// collection.
      /// </summary>
      public IEnumerable<Key16> GetColorsKeysOfVisualRow(int visualRowNumber) => ColorsPerVR[visualRowNumber];

      public void AddColorsOfVisualRow(int visualRowNumber, IEnumerable<Key16> colorKeys)
      {
        if (!ColorsPerVR.ContainsKey(visualRowNumber))
        {
          ColorsPerVR.Add(visualRowNumber, new List<Key16>());
        }

        ColorsPerVR[visualRowNumber].AddRange(colorKeys);
      }
      #endregion

      #region properties
      public IRegionizedModuleData ModuleData;
      #endregion
      public int CntVisRows;
    }

    public enum ColorSide
    {
      /// <summary>
      /// position was not computed yet
      /// </summary>
      Undefined,
      /// <summary>
      /// color belongs at the left side
      /// </summary>
      Left,
      /// <summary>
      /// color belongs at the right side
      /// </summary>
      Right
    }

    private struct mcJacData
    {
      public IRegionizedModuleData mcJacKe;
      public SymbolId mcJacSymbol;
    }
    #endregion
  }
}
