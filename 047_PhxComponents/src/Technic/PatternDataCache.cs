using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.TechnicStrokeGeneration;

namespace Phx.Components.Technic
{
  /// <summary>
  /// Cache structure for values which will be used frequently, i.e. for each stroke.
  /// The data is derived from pattern data. Changes in the pattern data should
  /// be reflected in the pattern data cache, because pattern data cache is NOT updated
  /// automatically!
  /// </summary>
  internal class PatternDataCache
  {
    /// <summary>
    /// Caches one pattern rows.
    /// </summary>
    internal readonly RowDataCache[] PatternRows;

    /// <summary>
    /// Not set by the constructor, so it stays null until assigned elsewhere.
    /// </summary>
    internal IDictionary<Key16, uint> RowsWithYcAfterSwitchableCycles;

    /// <summary>
    /// The rows which are created outside the context of a pattern (bottom/top knitting patterns,
    /// pm texts).
    /// </summary>
    private List<RowDataCache> additionalRows;

    private Dictionary<uint, int> rowIndexById = new Dictionary<uint, int>();

    private int numAdditionalRows;

    private Key16 carriageSpeedForS0StrokesKey;

    private float carriageSpeedForS0StrokesRows;

    private Key16 defaultCarriageSpeedKeyForTransferStrokes;

    private float defaultCarriageSpeedForTransferStrokes;

    private Key16 defaultCarriageSpeedKeyForKnittingStrokes;

    private float defaultCarriageSpeedForKnittingStrokes;

    /// <summary>
    /// Indexed by gauge id from 1 to 41. Entry 0 is never read, because
    /// GetMaxStitchLengthForDevidedCam only indexes ids in 1 to 41.
    /// </summary>
    private ushort[] MaxMlStitchCam = new ushort[]
    {
      0, 1500, 1500, 1500, 1500, 1500, 1500, 1500, 1180, 1260, 1300, 1500, 1500, 1500, 1180, 1260,
      1300, 1500, 1500, 1500, 1500, 1500, 1180, 1260, 1300, 1500, 1500, 1500, 1180, 1260, 1300, 1500,
      1500, 1500, 1500, 1500, 1500, 1500, 1500, 1500, 1500, 1500
    };

    /// <summary>
    /// Initializes a new instance of the <see cref="PatternDataCache"/> class.
    /// </summary>
    /// <param name="globAccessor">The accessor for the pattern and machine data.</param>
    /// <param name="ycStartPositions">The start positions of the yarn carriers.</param>
    internal PatternDataCache(
      StrokeGenGlobAccessor globAccessor,
      Dictionary<Key16, int> ycStartPositions)
    {
      Dictionary<Key16, IList<Key16>> platingColors =
        GetPlatingColorsWithQsAndChild(globAccessor);
      int nrRows = globAccessor.State.NrOfRows;

      // prepare a temp structure so that we can store the ychSt data
      // in the row cache data
      var ychSt = new Dictionary<Key16, int>();
      // The start positions are copied so the rows do not share the caller's dictionary.
      foreach (var kvp in ycStartPositions)
      {
        ychSt.Add(kvp.Key, kvp.Value);
      }

      // This dictionary starts empty and the same instance is shared by all pattern rows.
      Dictionary<Key16, YcInSystem> yciKeyWithModifiedInlayPositionsForAdf =
        new Dictionary<Key16, YcInSystem>();
      // This is null when no column is the needle bed center, and is passed on as null.
      IColumnData needleBedCenterColumn =
        globAccessor.State.Columns.FirstOrDefault(column => column.IsNeedleBedCenter);
      Dictionary<Key16, Dictionary<Key16, short>> inlayPositions = null;
      // Inlay positions are collected only for autarc carrier types. Otherwise the rows receive
      // null.
      if (globAccessor.McConfigData.MachineData.Attrib.SupportedYc.IsYcTypeAutarc)
      {
        inlayPositions = new Dictionary<Key16, Dictionary<Key16, short>>();
        // The method writes its results into inlayPositions, which it receives through its first
        // parameter.
        AnalizeYciTable(
          inlayPositions,
          globAccessor.YcTable,
          globAccessor.YciTable,
          globAccessor.State);
      }

      // This is computed once and shared by every row. It must be computed here because it depends
      // on refreshing the state's used information.
      var stitchLengthExceedingValueForCrossedColumnRange =
        this.GetStitchLengthExceedingValueForDevidedCam(globAccessor);
      this.PatternRows = new RowDataCache[nrRows];
      for (int i = 0; i < this.PatternRows.Length; i++)
      {
        this.PatternRows[i] = new RowDataCache(
         globAccessor.State.GetRowByIndex(i),
          ychSt,
          needleBedCenterColumn,
          globAccessor,
          inlayPositions,
          platingColors,
          yciKeyWithModifiedInlayPositionsForAdf,
          stitchLengthExceedingValueForCrossedColumnRange);
        // Dictionary.Add throws if two pattern rows share a RowId.
        this.rowIndexById.Add(this.PatternRows[i].Row.RowId, i);
      }

      // go backwards through all rows (as only this way the offset
      // of a row can be determined())
      for (int i = this.PatternRows.Length - 1; i >= 0; i--)
      {
        RowDataCache nextRow = null;
        if (i < (this.PatternRows.Length - 1))
        {
          nextRow = this.PatternRows[i + 1];
        }

        // determines ypos and index in disk file and needleActions
        this.PatternRows[i].CalculateRowRanges(globAccessor, nextRow);
        // This runs after CalculateRowRanges for the same row.
        this.PatternRows[i].CacheCarriageSpeedFromRow(globAccessor);
      }

      // initialize own carriage speed structures (needed in carriage paths).
      // The default speed is used by transfers and empty rows.
      this.carriageSpeedForS0StrokesKey.Key = 1;
      // Table speeds are stored scaled by 100. A stored value of 120 becomes 1.2f.
      this.carriageSpeedForS0StrokesRows =
        globAccessor.TableRefCarrSpeed[carriageSpeedForS0StrokesKey].GetSpeed(globAccessor.Region)
          / 100f;
      // A zero table speed would stall empty strokes, so 1.2 is used instead.
      if (carriageSpeedForS0StrokesRows.Equals(0f))
      {
        carriageSpeedForS0StrokesRows = 1.2f;
      }

      // used as default speed of carriage when knitting
      this.defaultCarriageSpeedKeyForKnittingStrokes.Key = 200;
      this.defaultCarriageSpeedForKnittingStrokes =
        globAccessor.TableRefCarrSpeed[defaultCarriageSpeedKeyForKnittingStrokes]
          .GetSpeed(globAccessor.Region)
          / 100f;
      // A zero knitting speed falls back to 1.
      if (defaultCarriageSpeedForKnittingStrokes.Equals(0f))
      {
        defaultCarriageSpeedForKnittingStrokes = 1;
      }

      // This must run after the knitting default is set, because a zero transfer speed falls back
      // to the knitting speed.
      this.defaultCarriageSpeedKeyForTransferStrokes.Key = 100;
      this.defaultCarriageSpeedForTransferStrokes =
        globAccessor.TableRefCarrSpeed[defaultCarriageSpeedKeyForTransferStrokes]
          .GetSpeed(globAccessor.Region)
          / 100f;
      if (defaultCarriageSpeedForTransferStrokes.Equals(0f))
      {
        defaultCarriageSpeedForTransferStrokes = defaultCarriageSpeedForKnittingStrokes;
      }

      // The additional row list starts empty for each new cache, so negative indices restart at
      // -1.
      this.additionalRows = new List<RowDataCache>();
      this.numAdditionalRows = 0;
    }

    /// <summary>
    /// Adds a specific row (like for top knitting/ bottom knitting/ note) to
    /// the present rows.
    /// </summary>
    /// <param name="row">The row.</param>
    /// <param name="od">The od (used for some data from the pattern regulator).</param>
    /// <returns>Returns the index of the added row.</returns>
    internal int AddAdditionalRow(IRowData row, OptimData od)
    {
      // create an emtpy row
      RowDataCache r = new RowDataCache(row, null, null, null, null, null, null, null);
      this.additionalRows.Add(r);
      this.numAdditionalRows++;
      // The index is returned negated so it cannot collide with a pattern row index. The first
      // added row returns -1, the second -2, matching Get(int).
      return -this.numAdditionalRows;
    }

    /// <summary>
    /// Gets the cached row at a specifc index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns>Returns the row at a specific index.</returns>
    internal RowDataCache Get(int index)
    {
      if (index >= 0)
      {
        return this.PatternRows[index];
      }
      else
      {
        // Additional rows carry no ids, so Get(uint) and GetRowIndex never find them; only this
        // index path reaches them.
        return this.additionalRows[-index - 1];
      }
    }

    /// <summary>
    /// Gets the cached row with the specified rowId.
    /// </summary>
    /// <param name="rowId">The rowId of the row.</param>
    /// <returns>Returns null if the id is not contained in the cache, otherwise the row.</returns>
    internal RowDataCache Get(uint rowId)
    {
      // Returns null for unknown ids and for additional rows.
      return this.rowIndexById.ContainsKey(rowId)
        ? this.PatternRows[this.rowIndexById[rowId]]
        : null;
    }

    /// <summary>
    /// Gets the index of a row identified with its id.
    /// </summary>
    /// <param name="rowId">The row identifier.</param>
    /// <returns>Returns <c>int.MinValue</c>, if rowId is not contained, otherwise the row index.</returns>
    internal int GetRowIndex(uint rowId)
    {
      // int.MinValue marks an unknown id and is kept apart from the -1, -2, ... indices of
      // additional rows.
      return this.rowIndexById.ContainsKey(rowId) ? this.rowIndexById[rowId] : int.MinValue;
    }

    /// <summary>
    /// Gets/ caches the carriage speed for empty strokes (i.e. basic transfers).
    /// </summary>
    /// <param name="carSpeedKey">Will be filled with the key.</param>
    /// <param name="carSpeedValue">Will be filled with the value.</param>
    internal void GetCarriageSpeedForEmptyStrokes(out Key16 carSpeedKey, out float carSpeedValue)
    {
      carSpeedKey = this.carriageSpeedForS0StrokesKey;
      carSpeedValue = this.carriageSpeedForS0StrokesRows;
    }

    /// <summary>
    /// Gets/ caches the default carriage speed (i.e. if one needs to transfer a stitch leg a
    /// that's the default transfer stroke).
    /// </summary>
    /// <param name="carSpeedKey">Will be filled with the key.</param>
    /// <param name="carSpeedValue">Will be filled with the value.</param>
    internal void GetDefaultCarriageSpeedForTransferStrokes(
      out Key16 carSpeedKey,
      out float carSpeedValue)
    {
      carSpeedKey = this.defaultCarriageSpeedKeyForTransferStrokes;
      carSpeedValue = this.defaultCarriageSpeedForTransferStrokes;
    }

    /// <summary>
    /// Gets/ caches the default carriage speed (i.e. if one wants to knit a
    /// stitch leg but the pattern data does not specify the speed explicitly).
    /// </summary>
    /// <param name="carSpeedKey">Will be filled with the key.</param>
    /// <param name="carSpeedValue">Will be filled with the value.</param>
    internal void GetDefaultCarriageSpeedForKnittingStrokes(
      out Key16 carSpeedKey,
      out float carSpeedValue)
    {
      carSpeedKey = this.defaultCarriageSpeedKeyForKnittingStrokes;
      carSpeedValue = this.defaultCarriageSpeedForKnittingStrokes;
    }

    private static void AnalizeYciTable(
      Dictionary<Key16, Dictionary<Key16, short>> yciKeyWithModifiedInlayPositionsForAdf,
      ITableRefYc ycTable,
      ITableRefYci yciTable,
      ISinglePatternStateDataBase state)
    {
      foreach (ITableItemRefYc configuredYc in ycTable)
      {
        // Carriers on track 0 or unused carriers get no system name and no inlay position.
        if (configuredYc.Track >= 1 && configuredYc.IsUsed)
        {
          byte track = configuredYc.Track;
          char startPositionLetter = 'A';
          int i;

          for (i = (int)'A'; i <= (int)'\u0080'; i++)
          {
            if (track == ycTable[(Key16)i].Track && ycTable[(Key16)i].IsUsed)
            {
              if ((ushort)i == configuredYc.Key.Key)
              {
                break;
              }

              startPositionLetter++;
            }
          }

          string sytemYcName = track.ToString() + startPositionLetter;

          // For this config Yc find corresponding Yci which has
          // Modified INlay position according to selected gauge
          foreach (ITableItemRefYci yci in yciTable)
          {
            // Carrier numbers 1 to 79 are checked against the system name built above.
            for (byte ycNo = 1; ycNo < (byte)80; ycNo++)
            {
              if (yci.IsYarnCarrierDefined(state.SinglePattern, ycNo) &&
                  yci.GetName(ycNo) == sytemYcName)
              {
                short? modifiedinlayPosition = yci.GetEngagingWidth(state.SinglePattern, ycNo);
                // Only a non-null, non-zero engaging width is stored. Carriers without one keep
                // their default inlay position.
                if (modifiedinlayPosition != null && modifiedinlayPosition != 0)
                {
                  // The outer key is the yci entry and the inner key is the configured carrier. An
                  // entry is created only when at least one width is stored for that yci.
                  if (!yciKeyWithModifiedInlayPositionsForAdf.ContainsKey(yci.Key))
                  {
                    yciKeyWithModifiedInlayPositionsForAdf.Add(
                      yci.Key,
                      new Dictionary<Key16, short>());
                  }

                  yciKeyWithModifiedInlayPositionsForAdf[yci.Key]
                    .Add(configuredYc.Key, (short)modifiedinlayPosition);
                }
              }
            }
          }
        }
      }
    }

    private Dictionary<Key16, IList<Key16>> GetPlatingColorsWithQsAndChild(
      StrokeGenGlobAccessor globAccessor)
    {
      // This stays null when no plating entry has a UnitedFC flag, so callers receive null rather
      // than an empty dictionary.
      Dictionary<Key16, IList<Key16>> platingColors = null;
      foreach (ITableItemRefPlatingYarnCarrier platingYC in globAccessor.TablePlatingYcColor)
      {
        Key16 platingYcColorKey = platingYC.PlatingColorKey;
        // Each of the eight flag slots adds its own colour key under the plating colour key. The
        // same colour can be appended more than once.
        if (false /* other version: platingYC.WeftYarnFlags1 == WeftYarnFlags.UnitedFC */)
        {
          if (platingColors == null)
          {
            platingColors = new Dictionary<Key16, IList<Key16>>();
          }

          if (platingColors.ContainsKey(platingYcColorKey))
          {
            platingColors[platingYcColorKey].Add(platingYC.YcColor1Key);
          }
          else
          {
            IList<Key16> colors = new List<Key16>();
            colors.Add(platingYC.YcColor1Key);
            platingColors.Add(platingYcColorKey, colors);
          }
        }

        if (false /* other version: platingYC.WeftYarnFlags2 == WeftYarnFlags.UnitedFC */)
        {
          if (platingColors == null)
          {
            platingColors = new Dictionary<Key16, IList<Key16>>();
          }

          if (platingColors.ContainsKey(platingYcColorKey))
          {
            platingColors[platingYcColorKey].Add(platingYC.YcColor2Key);
          }
          else
          {
            IList<Key16> colors = new List<Key16>();
            colors.Add(platingYC.YcColor2Key);
            platingColors.Add(platingYcColorKey, colors);
          }
        }

        if (false /* other version: platingYC.WeftYarnFlags3 == WeftYarnFlags.UnitedFC */)
        {
          if (platingColors == null)
          {
            platingColors = new Dictionary<Key16, IList<Key16>>();
          }

          if (platingColors.ContainsKey(platingYcColorKey))
          {
            platingColors[platingYcColorKey].Add(platingYC.YcColor3Key);
          }
          else
          {
            IList<Key16> colors = new List<Key16>();
            colors.Add(platingYC.YcColor3Key);
            platingColors.Add(platingYcColorKey, colors);
          }
        }

        if (false /* other version: platingYC.WeftYarnFlags4 == WeftYarnFlags.UnitedFC */)
        {
          if (platingColors == null)
          {
            platingColors = new Dictionary<Key16, IList<Key16>>();
          }

          if (platingColors.ContainsKey(platingYcColorKey))
          {
            platingColors[platingYcColorKey].Add(platingYC.YcColor4Key);
          }
          else
          {
            IList<Key16> colors = new List<Key16>();
            colors.Add(platingYC.YcColor4Key);
            platingColors.Add(platingYcColorKey, colors);
          }
        }

        if (false /* other version: platingYC.WeftYarnFlags5 == WeftYarnFlags.UnitedFC */)
        {
          if (platingColors == null)
          {
            platingColors = new Dictionary<Key16, IList<Key16>>();
          }

          if (platingColors.ContainsKey(platingYcColorKey))
          {
            platingColors[platingYcColorKey].Add(platingYC.YcColor5Key);
          }
          else
          {
            IList<Key16> colors = new List<Key16>();
            colors.Add(platingYC.YcColor5Key);
            platingColors.Add(platingYcColorKey, colors);
          }
        }

        if (false /* other version: platingYC.WeftYarnFlags6 == WeftYarnFlags.UnitedFC */)
        {
          if (platingColors == null)
          {
            platingColors = new Dictionary<Key16, IList<Key16>>();
          }

          if (platingColors.ContainsKey(platingYcColorKey))
          {
            platingColors[platingYcColorKey].Add(platingYC.YcColor6Key);
          }
          else
          {
            IList<Key16> colors = new List<Key16>();
            colors.Add(platingYC.YcColor6Key);
            platingColors.Add(platingYcColorKey, colors);
          }
        }

        if (false /* other version: platingYC.WeftYarnFlags7 == WeftYarnFlags.UnitedFC */)
        {
          if (platingColors == null)
          {
            platingColors = new Dictionary<Key16, IList<Key16>>();
          }

          if (platingColors.ContainsKey(platingYcColorKey))
          {
            platingColors[platingYcColorKey].Add(platingYC.YcColor7Key);
          }
          else
          {
            IList<Key16> colors = new List<Key16>();
            colors.Add(platingYC.YcColor7Key);
            platingColors.Add(platingYcColorKey, colors);
          }
        }

        if (false /* other version: platingYC.WeftYarnFlags8 == WeftYarnFlags.UnitedFC */)
        {
          if (platingColors == null)
          {
            platingColors = new Dictionary<Key16, IList<Key16>>();
          }

          if (platingColors.ContainsKey(platingYcColorKey))
          {
            platingColors[platingYcColorKey].Add(platingYC.YcColor8Key);
          }
          else
          {
            IList<Key16> colors = new List<Key16>();
            colors.Add(platingYC.YcColor8Key);
            platingColors.Add(platingYcColorKey, colors);
          }
        }
      }

      return platingColors;
    }

    internal Dictionary<Key16, bool>
      GetStitchLengthExceedingValueForDevidedCam(StrokeGenGlobAccessor globAccessor)
    {
      // The used information must be refreshed before IsTableKeyUsed is queried below. Otherwise,
      // keys added since the last refresh would be missed.
      globAccessor.State.UpdateUsedInformation();
      bool isStitchLengthInMM = globAccessor.TechnicConfigData.IsStitchLengthInMM;

      var stitchLengthExceedingValueForCrossedColumnRange = new Dictionary<Key16, bool>();
      var stitchLengthValueExceedingValueForCam = this.GetMaxStitchLengthForDevidedCam(globAccessor);
      foreach (ITableItemRefStitchLength stitchLength in globAccessor.TableStitchLength)
      {
        // Stitch lengths the pattern does not use get no entry at all, so lookups must handle a
        // missing key.
        if (globAccessor.State.UsedInformation.IsTableKeyUsed(
          TableKind.StitchLength,
          stitchLength.Key))
        {
          ushort stitchLengthValueInNadel;
          if (isStitchLengthInMM)
          {
            // The millimetre value is converted to needle units through the machine's stitch
            // length table, so both branches compare in the same unit.
            ushort stitchLengthValueInMillimeter =
              stitchLength.GetMmValue(globAccessor.State.SinglePattern);
            stitchLengthValueInNadel = globAccessor
              .McConfigData.MachineData.Attrib.StitchLength
              .SearchWithMillimeter(stitchLengthValueInMillimeter)
              .NP;
          }
          else
          {
            stitchLengthValueInNadel = stitchLength.GetNpValue(globAccessor.State.SinglePattern);
          }

          // Only a value strictly above the cam limit counts as exceeding. A value equal to the
          // limit maps to false.
          if (stitchLengthValueInNadel > stitchLengthValueExceedingValueForCam)
          {
            stitchLengthExceedingValueForCrossedColumnRange.Add(stitchLength.Key, true);
          }
          else
          {
            stitchLengthExceedingValueForCrossedColumnRange.Add(stitchLength.Key, false);
          }
        }
      }

      return stitchLengthExceedingValueForCrossedColumnRange;
    }

    internal ushort GetMaxStitchLengthForDevidedCam(StrokeGenGlobAccessor globAccessor)
    {
      // Gauges outside 1 to 41 use 1500 as the limit.
      var maxStitchLengthForDevidedCam = (ushort)1500;
      if (globAccessor.McConfigData.MachineData.Attrib.Gauges.GaugeId > 0
          && globAccessor.McConfigData.MachineData.Attrib.Gauges.GaugeId <= 41)
      {
        maxStitchLengthForDevidedCam =
          MaxMlStitchCam[globAccessor.McConfigData.MachineData.Attrib.Gauges.GaugeId];
      }

      return maxStitchLengthForDevidedCam;
    }
  }
}
