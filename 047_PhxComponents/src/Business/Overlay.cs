/*
 * Gives editable, per-row access to the needle data arrays of a pattern state, opening each row's
 * data only when first asked for and writing the edits back to the rows on Save. Reopen takes a
 * snapshot of the state's rows and size and clears every per-row cache. Most accessors load one
 * kind of data for a row, turn it into a writable object with GetWriteable, cache it, and return
 * its raw array from OpenDirectData. Save then walks the rows, closes direct access on each cached
 * writable object and stores it back into its row. Transparency and fade-out key are read through
 * TryGetInternalBuffer instead, and Save does not write them back.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
namespace Phx.Components.Business;

internal sealed class Overlay
{
    /// <summary>
    /// The state whose rows are edited, fixed for the life of the overlay.
    /// </summary>
    private readonly IStateDataBase targetState;
    /// <summary>
    /// Snapshot of the state's rows taken by Reopen, so rows added to the state later are not seen
    /// until Reopen runs again.
    /// </summary>
    private IRowData[] targetRows;
    /// <summary>
    /// Each cache below has one slot per row, indexed by row index. A null slot means that row's
    /// data of that kind has not been opened yet.
    /// </summary>
    private INeedleDataNeedleActionRw[] needleActionFront;
    private INeedleDataNeedleActionRw[] needleActionRear;
    private INeedleDataColorIndexFrontRw[] needleColorFront;
    private INeedleDataColorIndexRearRw[] needleColorRear;
    private INeedleDataSymbolIdRw[] needleSymbolId;
    private INeedleDataKeKeyRw[] needleKeKey;
    private INeedleDataKeOffsetXRw[] needleKeOffsetX;
    private INeedleDataKeOffsetYRw[] needleKeOffsetY;
    /// <summary>
    /// Read-only cache filled by RasterTransparency and never written back by Save.
    /// </summary>
    private INeedleDataTransparency[] transparency;
    /// <summary>
    /// Read-only cache filled by RasterReferenceKey and never written back by Save.
    /// </summary>
    private INeedleDataFormFadeoutKey[] rasterFadeoutKey;
    public Overlay(IStateDataBase targetState)
    {
        this.targetState = targetState;
        // Reopen runs here so the cache arrays exist before any accessor uses them.
        Reopen();
    }

    /// <summary>
    /// Throws away every cached writable object without saving it, so call Save first to keep
    /// pending edits.
    /// </summary>
    public void Reopen()
    {
        this.targetRows = this.targetState.Rows.ToArray();
        this.width = this.targetState.NrOfNeedles;
        this.height = this.targetState.NrOfRows;
        // The caches are sized by NrOfRows, but Save walks targetRows.Length. The two counts must
        // agree, or an index goes out of range.
        this.needleActionFront = new INeedleDataNeedleActionRw[height];
        this.needleActionRear = new INeedleDataNeedleActionRw[height];
        this.needleColorFront = new INeedleDataColorIndexFrontRw[height];
        this.needleColorRear = new INeedleDataColorIndexRearRw[height];
        this.needleSymbolId = new INeedleDataSymbolIdRw[height];
        this.needleKeKey = new INeedleDataKeKeyRw[height];
        this.needleKeOffsetX = new INeedleDataKeOffsetXRw[height];
        this.needleKeOffsetY = new INeedleDataKeOffsetYRw[height];
        this.rasterFadeoutKey = new INeedleDataFormFadeoutKey[height];
        this.transparency = new INeedleDataTransparency[height];
    }

    /// <summary>
    /// Returns the snapshot row object directly and opens no cache slot for it.
    /// </summary>
    public IRowData GetRowByIndexForControlData(int rowIndex)
    {
        return this.targetRows[rowIndex];
    }

    /// <summary>
    /// Writes back only the slots an accessor has opened. For example, if only NeedleSymbolId(3)
    /// was called, row 3 gets a single SymbolId Set and every other row is untouched. Slots stay
    /// filled after Save, so later accessor calls reuse the same objects.
    /// </summary>
    public void Save()
    {
        for (int i = 0; i < this.targetRows.Length; i++)
        {
            var row = this.targetRows[i];
            if (this.needleActionFront[i] != null)
            {
                // Direct array access opened by the accessor is closed before the writable object
                // goes back to the row. Every kind below follows the same close-then-Set order.
                this.needleActionFront[i].CloseDirectData(true);
                row.Set(NeedleDataKind.NeedleActionFront, this.needleActionFront[i]);
            }

            if (this.needleActionRear[i] != null)
            {
                this.needleActionRear[i].CloseDirectData(true);
                row.Set(NeedleDataKind.NeedleActionRear, this.needleActionRear[i]);
            }

            if (this.needleColorFront[i] != null)
            {
                this.needleColorFront[i].CloseDirectData(true);
                row.Set(NeedleDataKind.ColorIndexFront, this.needleColorFront[i]);
            }

            if (this.needleColorRear[i] != null)
            {
                this.needleColorRear[i].CloseDirectData(true);
                row.Set(NeedleDataKind.ColorIndexRear, this.needleColorRear[i]);
            }

            if (this.needleSymbolId[i] != null)
            {
                this.needleSymbolId[i].CloseDirectData(true);
                row.Set(NeedleDataKind.SymbolId, this.needleSymbolId[i]);
            }

            if (this.needleKeKey[i] != null)
            {
                this.needleKeKey[i].CloseDirectData(true);
                row.Set(NeedleDataKind.KeKey, this.needleKeKey[i]);
            }

            if (this.needleKeOffsetX[i] != null)
            {
                this.needleKeOffsetX[i].CloseDirectData(true);
                row.Set(NeedleDataKind.KeOffsetX, this.needleKeOffsetX[i]);
            }

            if (this.needleKeOffsetY[i] != null)
            {
                this.needleKeOffsetY[i].CloseDirectData(true);
                row.Set(NeedleDataKind.KeOffsetY, this.needleKeOffsetY[i]);
            }
        }
    }

    /// <summary>
    /// On the first call for a row, loads that row's SymbolId data, makes it writable and caches
    /// it. Every call then returns OpenDirectData of the cached object, so writes into the returned
    /// array end up in what Save stores. rowIndex must lie in [0, Height).
    /// </summary>
    public SymbolId[] NeedleSymbolId(int rowIndex)
    {
        if (this.needleSymbolId[rowIndex] == null)
        {
            this.needleSymbolId[rowIndex] =
                this.targetRows[rowIndex].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
        }

        return this.needleSymbolId[rowIndex].OpenDirectData();
    }

    /// <summary>
    /// Follows the same load-once, cache and return-direct-array pattern as NeedleSymbolId, for
    /// front needle actions.
    /// </summary>
    public NeedleActionId[] NeedleActionFront(int rowIndex)
    {
        if (this.needleActionFront[rowIndex] == null)
        {
            this.needleActionFront[rowIndex] = this.targetRows[rowIndex]
                .GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
        }

        return this.needleActionFront[rowIndex].OpenDirectData();
    }
        
    public Key16[] NeedleColorFront(int rowIndex)
    {
        if (this.needleColorFront[rowIndex] == null)
        {
            this.needleColorFront[rowIndex] =
                this.targetRows[rowIndex]
                    .GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
        }

        return this.needleColorFront[rowIndex].OpenDirectData();
    }
        
    public Key16[] NeedleColorRear(int rowIndex)
    {
        if (this.needleColorRear[rowIndex] == null)
        {
            this.needleColorRear[rowIndex] =
                this.targetRows[rowIndex]
                    .GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
        }

        return this.needleColorRear[rowIndex].OpenDirectData();
    }

    /// <summary>
    /// The rear actions go into the needleActionRear cache, which Save writes back under
    /// NeedleActionRear.
    /// </summary>
    public NeedleActionId[] NeedleActionRear(int rowIndex)
    {
        if (this.needleActionRear[rowIndex] == null)
        {
            this.needleActionRear[rowIndex] = this.targetRows[rowIndex]
                .GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
        }

        return this.needleActionRear[rowIndex].OpenDirectData();
    }
        
    public KeKey16[] NeedleKeKey(int rowIndex)
    {
        if (this.needleKeKey[rowIndex] == null)
        {
            this.needleKeKey[rowIndex] =
                this.targetRows[rowIndex].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
        }

        return this.needleKeKey[rowIndex].OpenDirectData();
    }

    /// <summary>
    /// KeOffsetX and KeOffsetY are plain ushort arrays but are cached and saved like the other
    /// writable kinds.
    /// </summary>
    public ushort[] NeedleKeOffsetX(int rowIndex)
    {
        if (this.needleKeOffsetX[rowIndex] == null)
        {
            this.needleKeOffsetX[rowIndex] =
                this.targetRows[rowIndex].GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                    .GetWriteable();
        }

        return this.needleKeOffsetX[rowIndex].OpenDirectData();
    }

    public ushort[] NeedleKeOffsetY(int rowIndex)
    {
        if (this.needleKeOffsetY[rowIndex] == null)
        {
            this.needleKeOffsetY[rowIndex] =
                this.targetRows[rowIndex].GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                    .GetWriteable();
        }

        return this.needleKeOffsetY[rowIndex].OpenDirectData();
    }

    /// <summary>
    /// Fade-out key data is cached as loaded, with no GetWriteable. The returned array comes from
    /// TryGetInternalBuffer, whose bool result is not checked, so on failure the caller gets
    /// whatever the out value was set to.
    /// </summary>
    public Key16[] RasterReferenceKey(int rowIndex)
    {
        if (this.rasterFadeoutKey[rowIndex] == null)
        {
            this.rasterFadeoutKey[rowIndex] =
                this.targetRows[rowIndex]
                    .GetOrDefault<INeedleDataFormFadeoutKey>(NeedleDataKind.FormFadeoutKey);
        }

        this.rasterFadeoutKey[rowIndex].TryGetInternalBuffer(out Key16[] rasterReferenceKey);
        return rasterReferenceKey;
    }

    /// <summary>
    /// Same read-only path as RasterReferenceKey, applied to transparency data.
    /// </summary>
    public NeedleTransparency[] RasterTransparency(int rowIndex)
    {
        if (this.transparency[rowIndex] == null)
        {
            this.transparency[rowIndex] =
                this.targetRows[rowIndex]
                    .GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
        }

        this.transparency[rowIndex].TryGetInternalBuffer(out NeedleTransparency[] rasterReferenceKey);
        return rasterReferenceKey;
    }

    /// <summary>
    /// Needle count per row, as captured by the last Reopen.
    /// </summary>
    public int Width
    {
        get
        {
            return this.width;
        }
    }

    private int width;

    /// <summary>
    /// Row count captured by the last Reopen, which is also the length of every cache array.
    /// </summary>
    public int Height
    {
        get
        {
            return this.height;
        }
    }

    private int height;
}
