using Phx.Components.UI.Views.GA_Processor;

namespace Phx.Components.UI.Views.GA_Processor
{
    /// <summary>
    /// Row-by-row reader of a knitting pattern; the bool results report success.
    /// </summary>
    public interface IGA_PatternAccess
    {
        /// <summary> Retrieve the size parameter at once </summary>
        bool GetSizes(out int numRows, out int numCols, out int numBeds, out int numFdfs);

        int NumRows();

        /// <summary> Retrieve values for needle and bed distances </summary>
        /// <param name="needleDist"> distance between needles </param>
        /// <param name="bedDist"> distance between beds </param>
        bool GetDimentsions(out float needleDist, out float bedDist);

        bool GetFdfInfos(out GA_Types.FdfInfo[] fdfInfos);

        /// <summary>
        /// Fills rowInfo with the next row and advances; RestartFromFirstRow or StartFromGivenRow
        /// reset the position.
        /// </summary>
        bool GetNextRow(ref GA_Types.RowInfo rowInfo);

        void RestartFromFirstRow();

        void StartFromGivenRow(int row);

        int GetFdfSchine(int fdfIndex);

        bool VisualRowsPresent();

        int TransformRowIdToRowNumber(uint rowId);

        bool IsTechnicPattern();

        uint GetRgbColorForColorIndex(int colorIndex);
    }
}
