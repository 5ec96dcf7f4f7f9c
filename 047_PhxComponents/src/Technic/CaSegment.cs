using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
  /// <summary>
  /// Contains all CA-data that is needed for a special repetition.
  /// </summary>
  public class CaSegment
  {
    #region Fields

    /// <summary>
    /// Jac definition of this CA-segment.
    /// </summary>
    public JKey16 JacKey;

    /// <summary>
    /// Colors that have to be searched in current CA-segment.
    /// </summary>
    public HashSet<Key16> SearchColors;

    public CaSegmentKind CaSegmentKind { get; }


    /// <summary>
    /// Columns of the CA-segment in knit-picture.
    /// </summary>
    public PhxSpan<int> CaSegmentColumns;

    /// <summary>
    /// Column of choosed CA-reference column (depends from comparison direction from left/right to right/left).
    /// </summary>
    public int CaReferenceColumn;

    /// <summary>
    /// Total CA-columns of CA-data definition (not all defined columns have to be occupied with CA).
    /// </summary>
    public PhxSpan<int> CaColorColumns;

    /// <summary>
    /// Columns between knife and begin of CA-data (depends of KnitIn mode).
    /// </summary>
    public HashSet<ColorColumnRange> CaAdditionalColumnsLeft;

    /// <summary>
    /// Columns between end of CA-data and reference column.
    /// </summary>
    public HashSet<ColorColumnRange> CaAdditionalColumnsRight;

    /// <summary>
    /// Columns between knife and begin of CA-data (depends of KnitIn mode).
    /// </summary>
    public HashSet<ColorColumnRange> CaBorderColumnsLeft;

    /// <summary>
    /// Columns between end of CA-data and reference column.
    /// </summary>
    public HashSet<ColorColumnRange> CaBorderColumnsRight;

    /// <summary>
    /// Simple repetition columns left.
    /// </summary>
    public HashSet<ColorColumnRange> CaSimpleRepetitionColumnsLeft;

    /// <summary>
    /// Simple repetition columns right.
    /// </summary>
    public HashSet<ColorColumnRange> CaSimpleRepetitionColumnsRight;

    /// <summary>
    /// Multi repetition columns.
    /// </summary>
    public HashSet<ColorColumnRange> CaMultiRepetitionColumns;

    /// <summary>
    /// Pattern border columns left.
    /// </summary>
    public HashSet<ColorColumnRange> CaPatternBorderColumnsLeft;

    /// <summary>
    /// Pattern border columns right.
    /// </summary>
    public HashSet<ColorColumnRange> CaPatternBorderColumnsRight;

    public byte CaFormPieceNumber;
    public byte CaMultiPieceNumber;

    public int CaShapeAreaIndexInFabricPieceL0;
    public int CaShapeAreaIndexInFabricPieceL1;

    public int CaShapeAreaIndexL0;
    public int CaShapeAreaIndexL1;

    public bool IsCaSegmentEndOfFabricPiece;
    public bool IsOutsideForm;
    public bool IsJacAndStitchLengthUseFromKe;

    public List<RepeatRange> RepeatRanges;

    #endregion

    #region Constructors

    /// <summary>
    /// Initialize structure with default values.
    /// </summary>
    /// <param name="sourceSegment"></param>
    public CaSegment(ICASegment sourceSegment)
    {
      // Columns cover Count positions starting at StartPosition of the source segment;
      // CaSegmentKind is also taken from it and cannot change afterwards.
      this.CaSegmentColumns = new PhxSpan<int>(sourceSegment.StartPosition, sourceSegment.Count);
      this.CaSegmentKind = sourceSegment.CaSegmentKind;
      this.JacKey = JKey16.Empty;
      this.SearchColors = new HashSet<Key16>();
      // -1 marks that no reference column has been chosen yet; the shape area indexes below use
      // the same convention.
      this.CaReferenceColumn = -1;
      this.CaColorColumns = PhxSpan<int>.Empty;
      this.CaAdditionalColumnsLeft = new HashSet<ColorColumnRange>();
      this.CaAdditionalColumnsRight = new HashSet<ColorColumnRange>();
      this.CaBorderColumnsLeft = new HashSet<ColorColumnRange>();
      this.CaBorderColumnsRight = new HashSet<ColorColumnRange>();
      this.CaSimpleRepetitionColumnsLeft = new HashSet<ColorColumnRange>();
      this.CaSimpleRepetitionColumnsRight = new HashSet<ColorColumnRange>();
      this.CaMultiRepetitionColumns = new HashSet<ColorColumnRange>();
      this.CaPatternBorderColumnsLeft = new HashSet<ColorColumnRange>();
      this.CaPatternBorderColumnsRight = new HashSet<ColorColumnRange>();
      this.CaShapeAreaIndexInFabricPieceL0 = -1;
      this.CaShapeAreaIndexInFabricPieceL1 = -1;
      this.CaShapeAreaIndexL0 = -1;
      this.CaShapeAreaIndexL1 = -1;
      this.IsOutsideForm = false;
      this.IsJacAndStitchLengthUseFromKe = false;
      this.RepeatRanges = new List<RepeatRange>();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Get number of CA columns of desired column kind for desired color.
    /// </summary>
    /// <param name="singleSearchColor">The color.</param>
    /// <param name="columnKind">The kind.</param>
    /// <returns>Number of CA columns.</returns>
    public int GetCntColorColumns(Key16 singleSearchColor, ColorColumnKind columnKind, ushort conditionalNumber = 0, SymbolId[] caConditionalNumbers = null)
    {
      // Undefined has no flag bits set, so no kind could match and the count is zero.
      if (columnKind == ColorColumnKind.Undefined)
      {
        return 0;
      }

      // Shortcut only when no color and no condition filter apply; All combined with a color or a
      // condition falls through, and since All (512) matches none of the kind checks below, such a
      // call counts nothing.
      if ((columnKind == ColorColumnKind.All) && (singleSearchColor.Key == 0) && (conditionalNumber == 0))
      {
        return this.CaColorColumns.Count;
      }

      var count = 0;
      // Additional and border ranges are collected here and counted at the end, because only they
      // can be filtered by conditional number; repetition and pattern border ranges are added to
      // count directly.
      IEnumerable<ColorColumnRange> listByKind = new HashSet<ColorColumnRange>();
      if ((columnKind & ColorColumnKind.AdditionalLeft) > 0)
      {
        // A color key of 0 means no color filter, so the whole set is taken.
        listByKind = listByKind.Union((singleSearchColor.Key != 0) ? CaAdditionalColumnsLeft.Where(c => c.SingleSearchColor.Key == singleSearchColor.Key) : this.CaAdditionalColumnsLeft);
      }

      if ((columnKind & ColorColumnKind.AdditionalRight) > 0)
      {
        listByKind = listByKind.Union((singleSearchColor.Key != 0) ? CaAdditionalColumnsRight.Where(c => c.SingleSearchColor.Key == singleSearchColor.Key) : this.CaAdditionalColumnsRight);
      }

      if ((columnKind & ColorColumnKind.BorderLeft) > 0)
      {
        listByKind = listByKind.Union((singleSearchColor.Key != 0) ? CaBorderColumnsLeft.Where(c => c.SingleSearchColor.Key == singleSearchColor.Key) : this.CaBorderColumnsLeft);
      }

      if ((columnKind & ColorColumnKind.BorderRight) > 0)
      {
        listByKind = listByKind.Union((singleSearchColor.Key != 0) ? CaBorderColumnsRight.Where(c => c.SingleSearchColor.Key == singleSearchColor.Key) : this.CaBorderColumnsRight);
      }

      if (((columnKind & ColorColumnKind.SimpleRepetitionLeft) > 0) && (this.CaSimpleRepetitionColumnsLeft.Count > 0))
      {
        // Only the first range is checked for conditional data; the sum is divided by its
        // ConditionalDataCnt, assuming all ranges of the set share it. For example ranges of 6 and
        // 4 columns with a count of 2 give (6 + 4) / 2 = 5. Integer division drops any remainder.
        var cndCnt = this.CaSimpleRepetitionColumnsLeft.First().HasConditionalData ? this.CaSimpleRepetitionColumnsLeft.First().ConditionalDataCnt : 1;
        count += (singleSearchColor.Key == 0)
          ? this.CaSimpleRepetitionColumnsLeft.Select(c => c.CaColumnCnt).Sum() / cndCnt
          : this.CaSimpleRepetitionColumnsLeft.Where(c => c.SingleSearchColor.Key == singleSearchColor.Key).Select(c => c.CaColumnCnt).Sum() / cndCnt;
      }

      if (((columnKind & ColorColumnKind.SimpleRepetitionRight) > 0) && (this.CaSimpleRepetitionColumnsRight.Count > 0))
      {
        var cndCnt = this.CaSimpleRepetitionColumnsRight.First().HasConditionalData ? this.CaSimpleRepetitionColumnsRight.First().ConditionalDataCnt : 1;
        count += (singleSearchColor.Key == 0)
          ? this.CaSimpleRepetitionColumnsRight.Select(c => c.CaColumnCnt).Sum() / cndCnt
          : this.CaSimpleRepetitionColumnsRight.Where(c => c.SingleSearchColor.Key == singleSearchColor.Key).Select(c => c.CaColumnCnt).Sum() / cndCnt;
      }

      // Multi repetition columns are never divided by a conditional data count.
      if ((columnKind & ColorColumnKind.MultiRepetition) > 0)
      {
        count += (singleSearchColor.Key == 0)
          ? this.CaMultiRepetitionColumns.Select(c => c.CaColumnCnt).Sum()
          : this.CaMultiRepetitionColumns.Where(c => c.SingleSearchColor.Key == singleSearchColor.Key).Select(c => c.CaColumnCnt).Sum();
      }

      // Pattern border columns ignore the color filter and are always summed over the whole set.
      if (((columnKind & ColorColumnKind.PatternBorderLeft) > 0) && (this.CaPatternBorderColumnsLeft.Count > 0))
      {
        var cndCnt = this.CaPatternBorderColumnsLeft.First().HasConditionalData ? this.CaPatternBorderColumnsLeft.First().ConditionalDataCnt : 1;
        count += this.CaPatternBorderColumnsLeft.Select(c => c.CaColumnCnt).Sum() / cndCnt;
      }

      if (((columnKind & ColorColumnKind.PatternBorderRight) > 0) && (this.CaPatternBorderColumnsRight.Count > 0))
      {
        var cndCnt = this.CaPatternBorderColumnsRight.First().HasConditionalData ? this.CaPatternBorderColumnsRight.First().ConditionalDataCnt : 1;
        count += this.CaPatternBorderColumnsRight.Select(c => c.CaColumnCnt).Sum() / cndCnt;
      }

      // Without a conditional number every collected column counts once.
      if (conditionalNumber == 0)
      {
        count += listByKind.Select(c => c.CaColumnCnt).Sum();
        return count;
      }

      // A conditional number cannot be checked without the per-column table, so the additional and
      // border columns contribute nothing and the repetition and pattern border totals already
      // added are discarded too.
      if (caConditionalNumbers == null)
      {
        return 0;
      }

      foreach (var caRange in listByKind)
      {
        // Column indexes from CaColumnStart up to but excluding CaColumnStart + CaColumnCnt must
        // lie inside caConditionalNumbers, otherwise the index throws.
        for (var columnIndex = caRange.CaColumnStart; columnIndex < caRange.CaColumnStart + caRange.CaColumnCnt; columnIndex++)
        {
          // A symbol id is compared as its value minus 2700, computed in ushort; symbol values
          // below 2700 wrap around and so match no small conditional number.
          if (conditionalNumber == (ushort)((ushort)caConditionalNumbers[columnIndex] - 2700))
          {
            count++;
          }
        }
      }

      return count;
    }

    #endregion

    #region Inner types

    /// <summary>
    /// Contain information about repeat ranges.
    /// </summary>
    public class RepeatRange
    {
      #region Fields

      public NeedleRangeMark RepeatRangeKind;
      public PhxSpan<int> HorizontalSpan;
      public PhxSpan<int> VerticalSpan;
      public int XOffset;
      public int CounterId;

      public RepeatRangesCourse Course;

      public int VerticalLoopId;

      public BindOffKind BindOffKind;

      public sbyte AmountOfRelativRacking;

      #endregion
    }

    /// <summary>
    /// Represents one range of columns with same color.
    /// </summary>
    public class ColorColumnRange
    {
      #region Fields

      public int CaColumnStart;

      public int CaColumnCnt;

      public SymbolId CaRepetitionSymbol;

      public Key16 SingleSearchColor;

      public bool HasConditionalData;

      public int ConditionalDataCnt;

      #endregion

      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="ColorColumnRange"/> class.
      /// </summary>
      public ColorColumnRange()
      {
        // -1 marks a range without a start column; with a count of 0 it adds nothing to any sum.
        this.CaColumnStart = -1;
        this.CaColumnCnt = 0;
        this.CaRepetitionSymbol = 0;
        this.SingleSearchColor = Key16.Empty;
        this.HasConditionalData = false;
        this.ConditionalDataCnt = 0;
      }

      #endregion
    }

    /// <summary>
    /// Contains all CA-flags in which columns ColorColumnRanges should be searched.
    /// </summary>
    [Flags]
    public enum ColorColumnKind
    {
      /// <summary>
      /// Undefined ColorColumnKind.
      /// </summary>
      Undefined = 0,

      /// <summary>
      /// Additional columns before reference column.
      /// </summary>
      AdditionalLeft = 1,

      /// <summary>
      /// Additional columns after reference column.
      /// </summary>
      AdditionalRight = 2,

      /// <summary>
      /// Border columns before reference column.
      /// </summary>
      BorderLeft = 4,

      /// <summary>
      /// Border columns after reference column.
      /// </summary>
      BorderRight = 8,

      /// <summary>
      /// Simple repetition columns left.
      /// </summary>
      SimpleRepetitionLeft = 16,

      /// <summary>
      /// Simple repetition columns right.
      /// </summary>
      SimpleRepetitionRight = 32,

      /// <summary>
      /// Multi repetition columns.
      /// </summary>
      MultiRepetition = 64,

      /// <summary>
      /// Pattern border columns left.
      /// </summary>
      PatternBorderLeft = 128,

      /// <summary>
      /// Pattern border columns right.
      /// </summary>
      PatternBorderRight = 256,

      /// <summary>
      /// All CA columns.
      /// </summary>
      All = 512,
    }

    /// <summary>
    /// Contains all flags of repeat range courses.
    /// </summary>
    [Flags]
    public enum RepeatRangesCourse
    {
      /// <summary>
      /// Undefinied course.
      /// </summary>
      Undefined = 0,

      /// <summary>
      /// Range course is from left to right.
      /// </summary>
      LeftToRight = 1,

      /// <summary>
      /// Range course is from right to left.
      /// </summary>
      RightToLeft = 2,
    }

    /// <summary>
    /// Contains all flags of bind off courses.
    /// </summary>
    [Flags]
    public enum BindOffKind
    {
      /// <summary>
      /// Undefined bind off.
      /// </summary>
      Undefined = 0,

      /// <summary>
      /// Normal bind off.
      /// </summary>
      BindOffNormal = 1,

      /// <summary>
      /// Fast bind off Level1.
      /// </summary>
      FastBindOffL1 = 2,

      /// <summary>
      /// Fast bind off Level0.
      /// </summary>
      FastBindOffL0 = 3,
    }

    #endregion
  }

  /// <summary>
  /// Describes one copy of bind-off columns from the CA data into a pattern row; -1 start and row
  /// values mean not set yet.
  /// </summary>
  class BindOffChangeOrder
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BindOffChangeOrder"/> class.
    /// </summary>
    public BindOffChangeOrder()
    {
      this.DoChange = true;
      this.StartColumnInCa = -1;
      this.ColumnCntInCa = 0;
      this.DestColumnCntInPattern = 0;
      this.DestRowIndexInPattern = -1;
      this.DestRowIdInPattern = 0;
      this.DestStartColumnInPattern = -1;
      this.ErrorCodes = new List<ProcessUnitExpandCa.ErrorCodeBindOff>();
      this.ChangeColumnCntOfSegment = 0;
    }

    #endregion
    #region Fields

    public bool DoChange { get; set; }

    public int StartColumnInCa { get; set; }

    public int ColumnCntInCa { get; set; }

    public PhxSpan<int> RepeatSymbolSpan { get; set; }

    public int DestRowIndexInPattern { get; set; }

    public uint DestRowIdInPattern { get; set; }

    public int DestStartColumnInPattern { get; set; }

    public int DestColumnCntInPattern { get; set; }

    public bool DoCopyLeftToRight { get; set; }

    public List<ProcessUnitExpandCa.ErrorCodeBindOff> ErrorCodes;

    public int ChangeColumnCntOfSegment { get; set; }

    #endregion
  }

  class BindOffInformation
  {
    public int RefColumn;
    public int LoopId;
    public int CntRepetitions;
    public sbyte AmountOfRelativRacking;
    public int TotalRackingAmount;
    public sbyte RackingAmountToUseInLastRowOfStartRange;
    public sbyte TmpRackingAmountForShifting;
  }
}
