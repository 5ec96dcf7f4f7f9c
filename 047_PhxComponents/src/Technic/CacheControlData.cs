using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
  /// <summary>
  /// This class contains original row object and caches of control data.
  /// </summary>
  public class CacheControlData
  {
    #region Fields

    /// <summary>
    /// Original row that was used to create this cache.
    /// </summary>
    public IRowData OriginalRow;

    /// <summary>
    /// Visual row number cache element.
    /// </summary>
    public int RowNumberVisualCache;

    /// <summary>
    /// Flag if the visual row number has changed in the expandca process.
    /// </summary>
    private readonly bool isRowNumberVisualCacheChanged;

    /// <summary>
    /// Cache for Car datakinds.
    /// </summary>
    public IControlDataBaseRw[] ControlDataBaseRws = new IControlDataBaseRw[68];

    public HashSet<ControlDataKind> AvailableControlData;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CacheControlData"/> class.
    /// </summary>
    /// <param name="row">IRow to copy information from.</param>
    /// <param name="availableControlData">List with available control data</param>
    public CacheControlData(IRowData row, HashSet<ControlDataKind> availableControlData)
    {
      this.OriginalRow = row;
      this.AvailableControlData = availableControlData;

      // int.MaxValue marks the visual row number as not read yet; FillCacheData replaces it with
      // the row's value on first use.
      this.RowNumberVisualCache = int.MaxValue;

      for (var controlDataIndex = 0; controlDataIndex < this.ControlDataBaseRws.Length; controlDataIndex++)
      {
        // Every slot starts as null, which means the kind has not been cached yet.
        this.ControlDataBaseRws[controlDataIndex] = null;
      }

      this.isRowNumberVisualCacheChanged = false;
    }

    #endregion

    #region Methods

    public void Init()
    {
    }

    /// <summary>
    /// Fill CacheData for next ProcessUnit
    /// </summary>
    /// <param name="dataKinds">List of control data kinds for cache obtain.</param>
    public void FillCacheData(ControlDataKind[] dataKinds)
    {
      // A cache without a row has nothing to read, so its slots stay null.
      if (this.OriginalRow == null)
      {
        return;
      }

      if (this.RowNumberVisualCache == int.MaxValue)
      {
        this.RowNumberVisualCache = this.OriginalRow.VisualRowNumber;
      }

      foreach (var controlDataKind in dataKinds)
      {
        // A filled slot is never read again, so changes already made to the cache survive later
        // fills.
        if (this.ControlDataBaseRws[(int)controlDataKind] == null)
        {
          // The row value is cloned before it is made writeable so that edits in the cache do not
          // alter the original row.
          this.ControlDataBaseRws[(int)controlDataKind] = this.OriginalRow.GetOrDefault(controlDataKind).PhxClone().GetWriteable();
        }
      }
    }

    /// <summary>
    /// Copies data from specified sourcecache using the datakind.
    /// Only changes the datakinds in the cache of this object, the cache of the source object will not be changed.
    /// </summary>
    /// <param name="srcCacheData">Source cache.</param>
    /// <param name="controlDataKinds">Specified datakinds.</param>
    /// <param name="doCopyOnlyUsedData">If true, only
    /// used(non-transparant) caches will be written to this cache.</param>
    /// <param name="tableCycleOfPattern">Cycle-table of the target pattern to remove reference to existing cycles.</param>
    /// <remarks>If you copy data using datakinds not included in the availablecontroldata,
    /// the data will be copied, but never written in the caches.</remarks>
    public void CopyDirectData(
      CacheControlData srcCacheData,
      ControlDataKind[] controlDataKinds,
      bool doCopyOnlyUsedData,
      ITableRefCycle tableCycleOfPattern = null)
    {
      if (srcCacheData.OriginalRow != null)
      {
        // The source is filled first so that the kinds requested are present there before copying.
        srcCacheData.FillCacheData(controlDataKinds);
      }

      foreach (var controlDataKind in controlDataKinds)
      {
        switch (controlDataKind)
        {
          // These kinds are never copied between caches.
          // other version: case ControlDataKind.WaleCardNr:
          // other version: case ControlDataKind.Annotation:
          //   continue;

          case ControlDataKind.MachineStop:
            continue;
        }

        {
            // A null source slot, or a transparent one when copying used data alone, leaves the
            // target slot unchanged.
            if ((srcCacheData.ControlDataBaseRws[(int)controlDataKind] == null) ||
                (doCopyOnlyUsedData &&
                 srcCacheData.ControlDataBaseRws[(int)controlDataKind].IsTransparent))
            {
                continue;
            }

            // Sintral print and cycle data are merged into an existing target value instead of
            // replacing it.
            if ((controlDataKind == ControlDataKind.SintralPrint) || (controlDataKind == ControlDataKind.Cycles))
            {
                if (this.ControlDataBaseRws[(int)controlDataKind] == null)
                {
                    this.ControlDataBaseRws[(int)controlDataKind] =
                        srcCacheData.ControlDataBaseRws[(int)controlDataKind].PhxClone();
                }
                else
                {
                    if (controlDataKind == ControlDataKind.SintralPrint)
                    {
                        var sintralKePr = (IControlDataSintralPrintRw)srcCacheData.ControlDataBaseRws[(int)controlDataKind];
                        var targetKePr = (IControlDataSintralPrintRw)this.ControlDataBaseRws[(int)controlDataKind];
                        foreach (var cKey in sintralKePr.Keys)
                        {
                            targetKePr.Add(cKey);
                        }
                    }
                    else
                    {
                        // Holds each cycle key in the target together with its RS index, so a
                        // source cycle with the same RS can replace the target one.
                        var cycleCheckList = new HashSet<(Key16 CycleKey, ushort? OriginalRsIndex)>();
                        //cycles from the pattern-cycletable
                        var targetCycleKePr = (IControlDataCyclesRw)this.ControlDataBaseRws[(int)controlDataKind];
                        if (tableCycleOfPattern != null)
                        {
                            //Copy all cycles from the pattern of target, to ensure that the cycle-indexes are correct.
                            for (var i = 0; i < targetCycleKePr.Count(); i++)
                            {
                                // Assumes every target cycle key is found in the pattern cycle
                                // table.
                                var rsIndex = tableCycleOfPattern[targetCycleKePr.Keys[i]].RSIndex;
                                cycleCheckList.Add((tableCycleOfPattern[targetCycleKePr.Keys[i]].Key, rsIndex));
                            }
                        }

                        //cycles from the sourcecache
                        var sourceCycleKePr = srcCacheData.ControlDataBaseRws[(int)controlDataKind];
                        var srcCycleKes = ((IControlDataCyclesRw)sourceCycleKePr).Keys;
                        //Loop over all cycle keys from the sourcerow
                        foreach (var srcCycleKey in srcCycleKes)
                        {
                            //Is there no cycle in the target saved with the same key
                            if (!cycleCheckList.Any(a => a.CycleKey.Key == srcCycleKey.Key))
                            {
                                //Get the RS for the cycle-key of the source-pattern
                                var keRS = tableCycleOfPattern == null ? null : tableCycleOfPattern[srcCycleKey].RSIndex;
                                {
                                    //Has the key no rs: nothing to check just add it.
                                    if (keRS == null)
                                    {
                                        // A cycle without an RS index cannot collide by RS and is
                                        // added as it is.
                                        targetCycleKePr.Add(srcCycleKey);
                                    }
                                    else
                                    {
                                        //Check if there is already a cyclekey with the same rs as the one to add
                                        if (cycleCheckList.Any(a => a.OriginalRsIndex == keRS))
                                        {
                                            //Remove the found cyclekey with the same rs from the targetpatterns
                                            //and saved cyclekeys
                                            var keyToRemove = cycleCheckList.First(a => a.OriginalRsIndex == keRS);
                                            // Only one target cycle with the same RS index is
                                            // replaced, keeping at most one cycle per RS index.
                                            targetCycleKePr.Remove(keyToRemove.CycleKey);
                                            cycleCheckList.Remove(keyToRemove);
                                        }

                                        //Add the key of cycles from the source pattern
                                        targetCycleKePr.Add(srcCycleKey);
                                        //Save key and rs to check against
                                        cycleCheckList.Add((srcCycleKey, keRS));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Other kinds overwrite the target with a clone of the source slot.
                this.ControlDataBaseRws[(int)controlDataKind] = srcCacheData.ControlDataBaseRws[(int)controlDataKind].PhxClone();
            }
        }
      }
    }

    /// <summary>
    /// Copies the data from the changed caches to the specified destination datarow.
    /// The changed state will not depend on actual comparison between the original datarow
    /// at the time of the creation of the cache, but depend on the state of the availablecontroldata-list.
    /// </summary>
    /// <param name="destRow">Destination datarow.</param>
    public void CopyChangedCachesToRow(IRowData destRow)
    {
      // The flag is only ever set false here, so the visual row number is not written back.
      if (this.isRowNumberVisualCacheChanged)
      {
        destRow.VisualRowNumber = this.RowNumberVisualCache;
      }

      foreach (var controlDataKind in this.AvailableControlData)
      {
        // Every available kind is written, even when unchanged; a null slot writes null to the
        // row.
        destRow.Set(controlDataKind, this.ControlDataBaseRws[(int)controlDataKind]?.PhxClone());
      }
    }

    #endregion
  }
}
