/*
 * Caches writable per-row needle data for one design state and hands out the raw arrays behind
 * them for direct editing. Reopen snapshots the state's rows, maps each RowId to its RowIndex, and
 * allocates one empty slot per row for each of the 23 data kinds; the constructor runs it once.
 * Each getter, whether by row position or by RowId, fetches and caches the writable for its kind
 * on first use, then returns the array from OpenDirectData. Save walks the snapshot rows and, for
 * every kind that was fetched, closes the direct data and stores the writable back into the row
 * with Set. Reopen discards all cached writables, so call Save before Reopen if the changes should
 * be written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;

namespace Phx.Components.Native
{
#pragma warning disable // Hide nonsene warnings

  /// <summary>Provides 2D "C"-arrays for high speed access to state data in a design.</summary>
  /// <remarks><p>Because the strict puristic PhoenixMC3 component based double indexing approach is too slow for
  /// larger applications we have to provide fast 2D access methods. This <c>StateDataBuffer</c> is for the slower
  /// operations of setting data. Normally you should close this object provided by the system by calling a
  /// corresponding <c>Save()</c> method if you changed something (for example in a filter method). To read the rows
  /// of the design state again call <see cref="StateDataBuffer.Reopen">StateDataBuffer.Reopen()</see>.</p>
  /// </remarks>
  public sealed class StateDataBuffer
  {
    /// <summary>
    /// The design state that every row, getter and count refers to. It is set once by the
    /// constructor and read again by Reopen, GetRowByIndex and GetRowById.
    /// </summary>
    private IDesignStateData targetDesignState;
    /// <summary>
    /// Array copy of the state's Rows, taken by Reopen. The getters and Save index this array, not
    /// the live collection, so rows added or removed later are not seen until the next Reopen.
    /// </summary>
    private IRowData[] targetRows;
    /// <summary>
    /// Maps each snapshot row's RowId to its RowIndex. Every ById getter uses it to choose the slot
    /// in targetRows and in the per-kind cache.
    /// </summary>
    private Dictionary<uint, ushort> rowIndexesById;
    /// <summary>
    /// First of the per-kind caches; all of them follow the same pattern. Each array has one slot
    /// per row, stays null until a getter first runs for that row and kind, and then holds the
    /// writable that Save closes and stores back.
    /// </summary>
    private INeedleDataSelectionRw[] selection;
    private INeedleDataColorIndexRw[] colorFront;
    private INeedleDataColorIndexRw[] colorRear;
    private INeedleDataNeedleActionRw[] needleActionFront;
    private INeedleDataNeedleActionRw[] needleActionRear;
    private INeedleDataSystemModificationFrontRw[] systemModificationFront;
    private INeedleDataSystemModificationRearRw[] systemModificationRear;
    private INeedleDataSymbolIdRw[] needleSymbolId;
    private INeedleDataKeKeyRw[] needleKeKey;
    private INeedleDataKeOffsetXRw[] needleKeOffsetX;
    private INeedleDataKeOffsetYRw[] needleKeOffsetY;
    private INeedleDataStitchLengthIndexFrontRw[] stitchLengthFront;
    private INeedleDataStitchLengthIndexRearRw[] stitchLengthRear;
    private INeedleDataStitchLengthSecondFrontRw[] stitchLengthSecondFront;
    private INeedleDataStitchLengthSecondRearRw[] stitchLengthSecondRear;
    /// <summary>
    /// Writables of kind FormModuleKey, exposed as KeKey16 arrays like needleKeKey. The two are
    /// kept in separate caches and saved under different kinds.
    /// </summary>
    private INeedleDataFormModuleKeyRw[] formModuleKey;
    private INeedleDataFormModuleKeyL1Rw[] formModuleKeyL1;
    /// <summary>
    /// Writables of kind FormFlags. GetShapeFlags fills this cache and Save writes it back under
    /// FormFlags.
    /// </summary>
    private INeedleDataFormFlagsRw[] shapeFlags;
    /// <summary>
    /// Writables of kind FormFlagsL1, returned as FormFlags arrays, the same element type as
    /// shapeFlags.
    /// </summary>
    private INeedleDataFormFlagsL1Rw[] shapeFlagsL1;
    private INeedleDataJacquardKeyRw[] jacquard;
    private INeedleDataTransparencyRw[] transparency;
    private INeedleDataFormBorderColorKeyRw[] formBorderColor;
    private INeedleDataFormMarkKeyRw[] formMark;
    
    /// <summary>
    /// Needle count of the state as read at the last Reopen.
    /// </summary>
    private int width;
    /// <summary>
    /// Row count of the state as read at the last Reopen. It is also the length of every per-kind
    /// cache.
    /// </summary>
    private int height;

    /// <summary>
    /// Stores the state and runs Reopen at once, so every getter can be used right after
    /// construction. A null state makes Reopen throw when it reads Rows.
    /// </summary>
    public StateDataBuffer(IDesignStateData targetDesignState)
    {
      this.targetDesignState = targetDesignState;
      // Must come after the assignment above, because Reopen reads targetDesignState.
      this.Reopen();
    }

    /// <summary>
    /// Rebuilds the whole buffer from the state's current rows. Any writable fetched before this
    /// call is dropped without being closed or stored, so a later Save does not write its edits.
    /// </summary>
    public void Reopen()
    {
      int nrRows;
      
      // ToArray copies the row references at this moment. Positions in this array are the rowIndex
      // values that the positional getters and Save use.
      targetRows = targetDesignState.Rows.ToArray();
      
      // A new map is built each time, so ids of rows that are gone since the last Reopen do not
      // remain. If two rows share a RowId, the later row in Rows wins.
      rowIndexesById = new Dictionary<uint, ushort>();
      // The RowIndex is stored as a ushort. For example, a row with RowId 900 at RowIndex 3 gives
      // the entry 900 → 3, and GetColorIndexFrontById(900) then works on slot 3 of targetRows and
      // colorFront.
      foreach (IRowData row in targetRows)
        rowIndexesById[row.RowId] = (ushort)row.RowIndex;
      
      width = targetDesignState.NrOfNeedles;
      // nrRows sizes every cache below. Save loops over targetRows.Length and indexes the caches
      // with the same counter, so NrOfRows is expected to be at least the number of rows in the
      // snapshot.
      height = nrRows = targetDesignState.NrOfRows;
      
      // A newly created array has every slot null, and null is what marks a row and kind as not
      // yet fetched.
      selection = new INeedleDataSelectionRw[nrRows];
      colorFront = new INeedleDataColorIndexRw[nrRows];
      colorRear = new INeedleDataColorIndexRw[nrRows];
      needleActionFront = new INeedleDataNeedleActionRw[nrRows];
      needleActionRear = new INeedleDataNeedleActionRw[nrRows];
      systemModificationFront = new INeedleDataSystemModificationFrontRw[nrRows];
      systemModificationRear = new INeedleDataSystemModificationRearRw[nrRows];
      needleSymbolId = new INeedleDataSymbolIdRw[nrRows];
      needleKeKey = new INeedleDataKeKeyRw[nrRows];
      needleKeOffsetX = new INeedleDataKeOffsetXRw[nrRows];
      needleKeOffsetY = new INeedleDataKeOffsetYRw[nrRows];
      stitchLengthFront = new INeedleDataStitchLengthIndexFrontRw[nrRows];
      stitchLengthRear = new INeedleDataStitchLengthIndexRearRw[nrRows];
      stitchLengthSecondFront = new INeedleDataStitchLengthSecondFrontRw[nrRows];
      stitchLengthSecondRear = new INeedleDataStitchLengthSecondRearRw[nrRows];
      formModuleKey = new INeedleDataFormModuleKeyRw[nrRows];
      formModuleKeyL1 = new INeedleDataFormModuleKeyL1Rw[nrRows];
      shapeFlags = new INeedleDataFormFlagsRw[nrRows];
      shapeFlagsL1 = new INeedleDataFormFlagsL1Rw[nrRows];
      jacquard = new INeedleDataJacquardKeyRw[nrRows];
      transparency = new INeedleDataTransparencyRw[nrRows];
      formBorderColor = new INeedleDataFormBorderColorKeyRw[nrRows];
      formMark = new INeedleDataFormMarkKeyRw[nrRows];
    }
    
    /// <summary>
    /// Reads the row from the state's live Rows, not from the snapshot. It can therefore return a
    /// row added after the last Reopen, and rowIndex is a position in that live collection.
    /// </summary>
    public IRowData GetRowByIndex(int rowIndex)
    {
      IRowData res = targetDesignState.Rows[rowIndex];
      // GC.KeepAlive keeps this instance reachable at least until this point in the call. Every
      // getter and Save ends with the same call.
      GC.KeepAlive(this);
      return res;
    }

    /// <summary>
    /// Looks the row up through the state's GetRowByUid and does not consult the rowIndexesById map
    /// built by Reopen.
    /// </summary>
    public IRowData GetRowById(uint rowId)
    {
      IRowData res = targetDesignState.GetRowByUid(rowId);
      GC.KeepAlive(this);
      return res;
    }

    /// <summary>
    /// rowIndex must be a valid position in both targetRows and the cache, or an
    /// IndexOutOfRangeException follows. The first call for a row creates the writable through
    /// GetOrDefault and GetWriteable and caches it. Later calls reuse it, so repeated calls work on
    /// one writable that Save stores once.
    /// </summary>
    public SelectionKind[] GetSelection(int rowIndex)
    {
      if (selection[rowIndex] == null)
        selection[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)
                                                  .GetWriteable();
      // OpenDirectData runs on every call, even when the writable was already cached. The caller
      // edits the returned array, and Save later closes it.
      SelectionKind[] res = selection[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Looks the index up in rowIndexesById, so an id missing from the map throws
    /// KeyNotFoundException. The row's RowIndex then serves as the slot, which addresses the same
    /// row as GetSelection only when that RowIndex equals the row's position in Rows.
    /// </summary>
    public SelectionKind[] GetSelectionById(uint rowId)
    {
      // The stored ushort widens back to int. It shares the selection cache with GetSelection, so
      // a row fetched both ways is cached and saved once.
      int rowIndex = rowIndexesById[rowId];
      if (selection[rowIndex] == null)
        selection[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)
                                                  .GetWriteable();
      SelectionKind[] res = selection[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind ColorIndexFront into colorFront on first use. Save writes that slot back under
    /// ColorIndexFront.
    /// </summary>
    public Key16[] GetColorIndexFront(int rowIndex)
    {
      if (colorFront[rowIndex] == null)
        colorFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                                                  .GetWriteable();
      Key16[] res = colorFront[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Uses the same colorFront cache as GetColorIndexFront, so the index-based and id-based calls
    /// for one row return data from a single writable.
    /// </summary>
    public Key16[] GetColorIndexFrontById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (colorFront[rowIndex] == null)
        colorFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                                                  .GetWriteable();
      Key16[] res = colorFront[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind ColorIndexRear into its own cache, separate from the front side, even though
    /// both return Key16 arrays.
    /// </summary>
    public Key16[] GetColorIndexRear(int rowIndex)
    {
      if (colorRear[rowIndex] == null)
        colorRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                                                  .GetWriteable();
      Key16[] res = colorRear[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public Key16[] GetColorIndexRearById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (colorRear[rowIndex] == null)
        colorRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                                                  .GetWriteable();
      Key16[] res = colorRear[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind NeedleActionFront into needleActionFront. The rear variant below uses
    /// NeedleActionRear and its own cache.
    /// </summary>
    public NeedleActionId[] GetNeedleActionFront(int rowIndex)
    {
      if (needleActionFront[rowIndex] == null)
        needleActionFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                                                  .GetWriteable();
      NeedleActionId[] res = needleActionFront[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public NeedleActionId[] GetNeedleActionFrontById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (needleActionFront[rowIndex] == null)
        needleActionFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                                                  .GetWriteable();
      NeedleActionId[] res = needleActionFront[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public NeedleActionId[] GetNeedleActionRear(int rowIndex)
    {
      if (needleActionRear[rowIndex] == null)
        needleActionRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                                                  .GetWriteable();
      NeedleActionId[] res = needleActionRear[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public NeedleActionId[] GetNeedleActionRearById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (needleActionRear[rowIndex] == null)
        needleActionRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                                                  .GetWriteable();
      NeedleActionId[] res = needleActionRear[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind SystemModificationFront. The writable type is specific to the front side, and
    /// the rear getter below uses the rear type and kind.
    /// </summary>
    public SystemModificationKind[] GetSystemModificationFront(int rowIndex)
    {
      if (systemModificationFront[rowIndex] == null)
        systemModificationFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront)
                                                  .GetWriteable();
      SystemModificationKind[] res = systemModificationFront[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public SystemModificationKind[] GetSystemModificationFrontById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (systemModificationFront[rowIndex] == null)
        systemModificationFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront)
                                                  .GetWriteable();
      SystemModificationKind[] res = systemModificationFront[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public SystemModificationKind[] GetSystemModificationRear(int rowIndex)
    {
      if (systemModificationRear[rowIndex] == null)
        systemModificationRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear)
                                                  .GetWriteable();
      SystemModificationKind[] res = systemModificationRear[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public SystemModificationKind[] GetSystemModificationRearById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (systemModificationRear[rowIndex] == null)
        systemModificationRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear)
                                                  .GetWriteable();
      SystemModificationKind[] res = systemModificationRear[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind SymbolId into needleSymbolId and returns SymbolId values per needle.
    /// </summary>
    public SymbolId[] GetNeedleSymbolId(int rowIndex)
    {
      if (needleSymbolId[rowIndex] == null)
        needleSymbolId[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                                                  .GetWriteable();
      SymbolId[] res = needleSymbolId[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public SymbolId[] GetNeedleSymbolIdById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (needleSymbolId[rowIndex] == null)
        needleSymbolId[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                                                  .GetWriteable();
      SymbolId[] res = needleSymbolId[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind KeKey into needleKeKey. GetFormModuleKey returns the same element type from a
    /// different kind and cache.
    /// </summary>
    public KeKey16[] GetNeedleKeKey(int rowIndex)
    {
      if (needleKeKey[rowIndex] == null)
        needleKeKey[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                                                  .GetWriteable();
      KeKey16[] res = needleKeKey[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public KeKey16[] GetNeedleKeKeyById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (needleKeKey[rowIndex] == null)
        needleKeKey[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                                                  .GetWriteable();
      KeKey16[] res = needleKeKey[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }

    /// <summary>
    /// Fetches kind KeOffsetX and returns plain UInt16 values. The Y offsets below follow the same
    /// pattern with KeOffsetY.
    /// </summary>
    public UInt16[] GetNeedleKeOffsetX(int rowIndex)
    {
      if (needleKeOffsetX[rowIndex] == null)
        needleKeOffsetX[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                                                  .GetWriteable();
      UInt16[] res = needleKeOffsetX[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public UInt16[] GetNeedleKeOffsetXById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (needleKeOffsetX[rowIndex] == null)
        needleKeOffsetX[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                                                  .GetWriteable();
      UInt16[] res = needleKeOffsetX[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public UInt16[] GetNeedleKeOffsetY(int rowIndex)
    {
      if (needleKeOffsetY[rowIndex] == null)
        needleKeOffsetY[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                                                  .GetWriteable();
      UInt16[] res = needleKeOffsetY[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public UInt16[] GetNeedleKeOffsetYById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (needleKeOffsetY[rowIndex] == null)
        needleKeOffsetY[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                                                  .GetWriteable();
      UInt16[] res = needleKeOffsetY[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind StitchLengthIndexFront into stitchLengthFront, which Save writes back under
    /// that kind.
    /// </summary>
    public Key16[] GetStitchLengthIndexFront(int rowIndex)
    {
      if (stitchLengthFront[rowIndex] == null)
        stitchLengthFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)
                                                  .GetWriteable();
      Key16[] res = stitchLengthFront[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public Key16[] GetStitchLengthIndexFrontById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (stitchLengthFront[rowIndex] == null)
        stitchLengthFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)
                                                  .GetWriteable();
      Key16[] res = stitchLengthFront[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public Key16[] GetStitchLengthIndexRear(int rowIndex)
    {
      if (stitchLengthRear[rowIndex] == null)
        stitchLengthRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear)
                                                  .GetWriteable();
      Key16[] res = stitchLengthRear[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public Key16[] GetStitchLengthIndexRearById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (stitchLengthRear[rowIndex] == null)
        stitchLengthRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear)
                                                  .GetWriteable();
      Key16[] res = stitchLengthRear[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind StitchLengthSecondFront into stitchLengthSecondFront. It is separate from the
    /// index data of StitchLengthIndexFront above.
    /// </summary>
    public StitchLengthSecondKind[] GetStitchLengthSecondFront(int rowIndex)
    {
      if (stitchLengthSecondFront[rowIndex] == null)
        stitchLengthSecondFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront)
                                                  .GetWriteable();
      StitchLengthSecondKind[] res = stitchLengthSecondFront[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public StitchLengthSecondKind[] GetStitchLengthSecondFrontById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (stitchLengthSecondFront[rowIndex] == null)
        stitchLengthSecondFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront)
                                                  .GetWriteable();
      StitchLengthSecondKind[] res = stitchLengthSecondFront[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public StitchLengthSecondKind[] GetStitchLengthSecondRear(int rowIndex)
    {
      if (stitchLengthSecondRear[rowIndex] == null)
        stitchLengthSecondRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear)
                                                  .GetWriteable();
      StitchLengthSecondKind[] res = stitchLengthSecondRear[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public StitchLengthSecondKind[] GetStitchLengthSecondRearById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (stitchLengthSecondRear[rowIndex] == null)
        stitchLengthSecondRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear)
                                                  .GetWriteable();
      StitchLengthSecondKind[] res = stitchLengthSecondRear[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind FormModuleKey into formModuleKey. Its L1 variant below uses FormModuleKeyL1 and
    /// a cache of its own.
    /// </summary>
    public KeKey16[] GetFormModuleKey(int rowIndex)
    {
      if (formModuleKey[rowIndex] == null)
        formModuleKey[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey)
                                                  .GetWriteable();
      KeKey16[] res = formModuleKey[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public KeKey16[] GetFormModuleKeyById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (formModuleKey[rowIndex] == null)
        formModuleKey[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey)
                                                  .GetWriteable();
      KeKey16[] res = formModuleKey[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public KeKey16[] GetFormModuleKeyL1(int rowIndex)
    {
      if (formModuleKeyL1[rowIndex] == null)
        formModuleKeyL1[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1)
                                                  .GetWriteable();
      KeKey16[] res = formModuleKeyL1[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public KeKey16[] GetFormModuleKeyL1ById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (formModuleKeyL1[rowIndex] == null)
        formModuleKeyL1[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1)
                                                  .GetWriteable();
      KeKey16[] res = formModuleKeyL1[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Requests kind FormFlags and caches it in shapeFlags. The method name and the kind name
    /// differ, but Save pairs the same slot with FormFlags.
    /// </summary>
    public FormFlags[] GetShapeFlags(int rowIndex)
    {
      if (shapeFlags[rowIndex] == null)
        shapeFlags[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags)
                                                  .GetWriteable();
      FormFlags[] res = shapeFlags[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public FormFlags[] GetShapeFlagsById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (shapeFlags[rowIndex] == null)
        shapeFlags[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags)
                                                  .GetWriteable();
      FormFlags[] res = shapeFlags[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Requests kind FormFlagsL1 and caches it in shapeFlagsL1. Save pairs it back with
    /// FormFlagsL1.
    /// </summary>
    public FormFlags[] GetShapeFlagsL1(int rowIndex)
    {
      if (shapeFlagsL1[rowIndex] == null)
        shapeFlagsL1[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1)
                                                  .GetWriteable();
      FormFlags[] res = shapeFlagsL1[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public FormFlags[] GetShapeFlagsL1ById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (shapeFlagsL1[rowIndex] == null)
        shapeFlagsL1[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1)
                                                  .GetWriteable();
      FormFlags[] res = shapeFlagsL1[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind JacquardKey into jacquard and returns JKey16 values.
    /// </summary>
    public JKey16[] GetJacquard(int rowIndex)
    {
      if (jacquard[rowIndex] == null)
        jacquard[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)
                                                  .GetWriteable();
      JKey16[] res = jacquard[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public JKey16[] GetJacquardById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (jacquard[rowIndex] == null)
        jacquard[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)
                                                  .GetWriteable();
      JKey16[] res = jacquard[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind Transparency into transparency and returns NeedleTransparency values.
    /// </summary>
    public NeedleTransparency[] GetTransparency(int rowIndex)
    {
      if (transparency[rowIndex] == null)
        transparency[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)
                                                  .GetWriteable();
      NeedleTransparency[] res = transparency[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public NeedleTransparency[] GetTransparencyById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (transparency[rowIndex] == null)
        transparency[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)
                                                  .GetWriteable();
      NeedleTransparency[] res = transparency[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind FormBorderColorKey into formBorderColor and returns Key16 values.
    /// </summary>
    public Key16[] GetFormBorderColor(int rowIndex)
    {
      if (formBorderColor[rowIndex] == null)
        formBorderColor[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey)
                                                  .GetWriteable();
      Key16[] res = formBorderColor[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    public Key16[] GetFormBorderColorById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (formBorderColor[rowIndex] == null)
        formBorderColor[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey)
                                                  .GetWriteable();
      Key16[] res = formBorderColor[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Fetches kind FormMarkKey into formMark. It is the last of the 23 kinds that Save handles.
    /// </summary>
    public Key16[] GetFormMark(int rowIndex)
    {
      if (formMark[rowIndex] == null)
        formMark[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey)
                                                  .GetWriteable();
      Key16[] res = formMark[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Same id lookup as the other ById getters: an id missing from the map throws
    /// KeyNotFoundException, and the slot is shared with GetFormMark.
    /// </summary>
    public Key16[] GetFormMarkById(uint rowId)
    {
      int rowIndex = rowIndexesById[rowId];
      if (formMark[rowIndex] == null)
        formMark[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey)
                                                  .GetWriteable();
      Key16[] res = formMark[rowIndex].OpenDirectData();
      GC.KeepAlive(this);
      return res;
    }
    
    /// <summary>
    /// Rows and kinds that were never fetched are left untouched. The caches are not cleared, so a
    /// getter called after Save reuses the same writable, and a second Save closes and stores it
    /// again.
    /// </summary>
    public void Save()
    {
      // The bound comes from the snapshot, not from NrOfRows, and i is both the row position and
      // the cache slot.
      for (int i = 0, max = targetRows.Length; i < max; i++)
      {
        // The snapshot row receives the writables for slot i, which is the row the positional
        // getters opened at that position.
        IRowData row = targetRows[i];
        // A null slot means no getter ran for this row and kind since the last Reopen, so nothing
        // is closed or stored.
        if (selection[i] != null)
        { 
          // The direct data opened by the getter is closed before the writable goes back to the
          // row. Every kind below follows this order.
          selection[i].CloseDirectData(true);
          // The writable is stored under the same kind it was fetched with in GetSelection.
          row.Set(NeedleDataKind.Selection, selection[i]);
        }
        if (colorFront[i] != null)
        { 
          colorFront[i].CloseDirectData(true);
          // Stored under ColorIndexFront, the kind that GetColorIndexFront fetched.
          row.Set(NeedleDataKind.ColorIndexFront, colorFront[i]);
        }
        if (colorRear[i] != null)
        { 
          colorRear[i].CloseDirectData(true);
          // Stored under ColorIndexRear, keeping the front and rear colour data apart.
          row.Set(NeedleDataKind.ColorIndexRear, colorRear[i]);
        }
        if (needleActionFront[i] != null)
        { 
          needleActionFront[i].CloseDirectData(true);
          row.Set(NeedleDataKind.NeedleActionFront, needleActionFront[i]);
        }
        if (needleActionRear[i] != null)
        { 
          needleActionRear[i].CloseDirectData(true);
          row.Set(NeedleDataKind.NeedleActionRear, needleActionRear[i]);
        }
        if (systemModificationFront[i] != null)
        { 
          systemModificationFront[i].CloseDirectData(true);
          row.Set(NeedleDataKind.SystemModificationFront, systemModificationFront[i]);
        }
        if (systemModificationRear[i] != null)
        { 
          systemModificationRear[i].CloseDirectData(true);
          row.Set(NeedleDataKind.SystemModificationRear, systemModificationRear[i]);
        }
        if (needleSymbolId[i] != null)
        { 
          needleSymbolId[i].CloseDirectData(true);
          // Stored under SymbolId, matching GetNeedleSymbolId.
          row.Set(NeedleDataKind.SymbolId, needleSymbolId[i]);
        }
        if (needleKeKey[i] != null)
        { 
          needleKeKey[i].CloseDirectData(true);
          row.Set(NeedleDataKind.KeKey, needleKeKey[i]);
        }
        if (needleKeOffsetX[i] != null)
        { 
          needleKeOffsetX[i].CloseDirectData(true);
          // Stored under KeOffsetX, matching GetNeedleKeOffsetX.
          row.Set(NeedleDataKind.KeOffsetX, needleKeOffsetX[i]);
        }
        if (needleKeOffsetY[i] != null)
        { 
          needleKeOffsetY[i].CloseDirectData(true);
          row.Set(NeedleDataKind.KeOffsetY, needleKeOffsetY[i]);
        }
        if (stitchLengthFront[i] != null)
        { 
          stitchLengthFront[i].CloseDirectData(true);
          // Stored under StitchLengthIndexFront, the kind cached in stitchLengthFront.
          row.Set(NeedleDataKind.StitchLengthIndexFront, stitchLengthFront[i]);
        }
        if (stitchLengthRear[i] != null)
        { 
          stitchLengthRear[i].CloseDirectData(true);
          row.Set(NeedleDataKind.StitchLengthIndexRear, stitchLengthRear[i]);
        }
        if (stitchLengthSecondFront[i] != null)
        { 
          stitchLengthSecondFront[i].CloseDirectData(true);
          row.Set(NeedleDataKind.StitchLengthSecondFront, stitchLengthSecondFront[i]);
        }
        if (stitchLengthSecondRear[i] != null)
        { 
          stitchLengthSecondRear[i].CloseDirectData(true);
          row.Set(NeedleDataKind.StitchLengthSecondRear, stitchLengthSecondRear[i]);
        }
        if (formModuleKey[i] != null)
        { 
          formModuleKey[i].CloseDirectData(true);
          // Stored under FormModuleKey, separate from the KeKey data stored above.
          row.Set(NeedleDataKind.FormModuleKey, formModuleKey[i]);
        }
        if (formModuleKeyL1[i] != null)
        { 
          formModuleKeyL1[i].CloseDirectData(true);
          row.Set(NeedleDataKind.FormModuleKeyL1, formModuleKeyL1[i]);
        }
        if (shapeFlags[i] != null)
        { 
          shapeFlags[i].CloseDirectData(true);
          // The shapeFlags slot goes back under FormFlags, matching the kind GetShapeFlags
          // requested.
          row.Set(NeedleDataKind.FormFlags, shapeFlags[i]);
        }
        if (shapeFlagsL1[i] != null)
        { 
          shapeFlagsL1[i].CloseDirectData(true);
          // The shapeFlagsL1 slot goes back under FormFlagsL1.
          row.Set(NeedleDataKind.FormFlagsL1, shapeFlagsL1[i]);
        }
        if (jacquard[i] != null)
        { 
          jacquard[i].CloseDirectData(true);
          // Stored under JacquardKey, matching GetJacquard.
          row.Set(NeedleDataKind.JacquardKey, jacquard[i]);
        }
        if (transparency[i] != null)
        { 
          transparency[i].CloseDirectData(true);
          row.Set(NeedleDataKind.Transparency, transparency[i]);
        }
        if (formBorderColor[i] != null)
        { 
          formBorderColor[i].CloseDirectData(true);
          row.Set(NeedleDataKind.FormBorderColorKey, formBorderColor[i]);
        }
        if (formMark[i] != null)
        { 
          formMark[i].CloseDirectData(true);
          // Stored under FormMarkKey. This is the last kind for each row before the loop moves on.
          row.Set(NeedleDataKind.FormMarkKey, formMark[i]);
        }
      }
      // Keeps this instance reachable until the loop over all rows has finished.
      GC.KeepAlive(this);
    }
  }
}
