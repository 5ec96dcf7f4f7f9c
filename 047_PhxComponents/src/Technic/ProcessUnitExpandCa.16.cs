using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
{


    /// <summary>
    /// Holds one computed colour replacement for a row and piece. All fields are readonly and set
    /// only by the constructor, so an instance never changes after it is built.
    /// </summary>
    public class CalculatedColorData
    {
        public readonly uint RowId;

        /// <summary>
        /// A byte limits piece numbers to the range 0 to 255.
        /// </summary>
        public readonly byte MultiPieceNumber;

        public readonly byte KwPieceNumber;

        public readonly int ShapeAreaIndexInFabricPiece;

        public readonly Key16 UsedColor;

        /// <summary>
        /// When true, UsedColor is of the placeholder colour type and ReplacementColor is the
        /// colour meant to take its place.
        /// </summary>
        public readonly bool IsPlaceholderColorType;

        public readonly Key16 ReplacementColor;

        public CalculatedColorData(uint rowId, byte multiPieceNumber, byte kwPieceNumber, int shapeAreaIndexInFabricPiece, Key16 usedColor, bool isPlaceholderColorType, Key16 replacementColor)
        {
            RowId = rowId;
            MultiPieceNumber = multiPieceNumber;
            KwPieceNumber = kwPieceNumber;
            ShapeAreaIndexInFabricPiece = shapeAreaIndexInFabricPiece;
            UsedColor = usedColor;
            IsPlaceholderColorType = isPlaceholderColorType;
            ReplacementColor = replacementColor;
        }
    }

    /// <summary>
    /// Types of Bind off Error
    /// </summary>
    [Flags]
    public enum ErrorCodeBindOff
    {
        /// <summary>
        /// Zero means no error. With [Flags], HasFlag(Undefined) is always true, so test for it by
        /// equality rather than HasFlag.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// No shaping horizontal rapport
        /// Conversion: PatternDefinedWidthInNeedles % bindOffChange.NeedleCntSimpleRepetition != 0.
        /// The pattern was not cut properly and also not defined as deviceFile record.
        /// The box to the right of the bind off is too small or too big
        /// The width of the bind off pattern cannot be subdivided into equal pieces
        /// </summary>
        PatternWidthMinSimpleRepetitionCnt = 1,
        /// <summary>
        /// Starting column missing on the left side of the pattern.
        /// This can happen if the right edge was cut off the knit area without a valid reason.
        /// Conversion: !CaColumnsManager.BindOff_AddAdditionalColummPIxelToWidth.
        /// The pattern was cut to narrow and no additional width (0 or 4 stitches) was defined at deviceFile record.    
        /// </summary>
        PatternWidthMinStartRangeCnt = 2,
        /// <summary>
        /// The pattern width depends on the horizontal offset.
        /// The begin of a part around a partcombination (Figure A1L) pattern, which will be knitted left or right in the knit area,
        /// depends on the horizontal offset.
        /// The pattern is not valid, due to the fact that the starting position is relative to the middle value when subdividing the pattern into machine patterns.
        /// The pattern would therefore look different at every position on the needle bed.
        /// </summary>
        WidthDependsOnXOffset = 3,
        NoRepeatColumnsFound = 4
    }

    /// <summary>
    /// If the border position is not defined properly in pattern deviceFile file, 
    /// the defined border position can;t be subdivided into defined piece borders.
    /// This can happen after an exten or cloning of the bind off pattern without setting 
    /// the new border positions in the patterns deviceFile file.
    /// </summary>
    [Flags]
    public enum ErrorCodeBorderPosition
    {
        /// <summary>
        /// Zero means no border position error. Compare against it by equality, since
        /// HasFlag(Undefined) is always true.
        /// </summary>
        Undefined = 0,
        InvalidKnitArea = 1,
        DifferentLayer = 2,
        PossibleSameRow = 3,
        PossibleNextRow = 4,
        NoChance = 5,
        OkSearchLeft = 6,
        OkSearchRight = 7
    }

    /// <summary>
    /// This is a mutable struct, so it is copied on assignment and when passed by value. A change
    /// made to a copy does not reach the original.
    /// </summary>
    private struct ReferenzPositions
    {
        public int pieceStart;
        public int pieceEnd;
    }

    /// <summary>
    /// Pairs a row with its custom metadata item. Both properties are get-only and are set once in
    /// the constructor.
    /// </summary>
    private class MetaDataPerRow
    {
        public IRowData Row { get; }
        public CustomMetaDataItem Data { get; }

        public MetaDataPerRow(IRowData row, CustomMetaDataItem data)
        {
            Row = row;
            Data = data;
        }
    }
}
