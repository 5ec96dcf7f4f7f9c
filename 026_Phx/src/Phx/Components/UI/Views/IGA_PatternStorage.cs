/*
 * Read-only view of a stored pattern: its row, column, bed and fdf counts, needle and bed spacing,
 * fdf infos and colors. Unlike IGA_PatternAccess, rows are read by index through RowInfos instead
 * of by advancing a cursor.
 */
using Phx.Components.UI.Views.GA_Processor;

namespace Phx.Components.UI.Views
{
    public interface IGA_PatternStorage
    {
        float BedDistance { get; }

        GA_Types.FdfInfo[] FdfInfos { get; }

        float NeedleDistance { get; }

        int NumBeds { get; }

        int NumCols { get; }

        int NumFdfs { get; }

        int NumRows { get; }

        int HighestValidRow { get; }

        bool IsVisualRowsPresent { get; }

        bool IsTechnicPattern { get; }

        int TransformRowIdToRowNumber(uint rowId);
        GA_Types.RowInfo RowInfos(int index);

        uint GetRgbColorForColorIndex(int ColorIndex);
    }
}
