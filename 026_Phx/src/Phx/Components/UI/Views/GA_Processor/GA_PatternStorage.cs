/*
 * Holds a pattern's sizes, distances, flags, fdf infos and per-row infos in protected fields that
 * subclasses fill. Read-only accessors expose these fields to the access classes. HighestValidRow
 * tells readers how far the rows are filled. The two virtual methods return fixed defaults unless
 * a subclass overrides them.
 */
using System.Linq;

namespace Phx.Components.UI.Views.GA_Processor
{
    // in order to seperate read via a pattern provider from representative read we use this pattern storage:
    // storages content classes that are readable via pattern access classes ...
    public class GA_PatternStorage : IGA_PatternStorage
    {
        // accessors:
        public int NumRows { get { return numRows; } }
        public int NumCols { get { return numCols; } }
        public int NumBeds { get { return numBeds; } }
        public int NumFdfs { get { return numFdfs; } }
        public float NeedleDistance { get { return needleDist; } }
        public float BedDistance { get { return bedDist; } }
        public bool IsVisualRowsPresent { get { return visualRowsPresent; } }
        public bool IsTechnicPattern { get { return isTechnicPattern; } }
        public GA_Types.FdfInfo[] FdfInfos { get {  return fdfInfos; } }
        /// <summary>
        /// Plain array indexing, so it throws while rowInfos is null or for an index outside it;
        /// readers must stay within the valid rows.
        /// </summary>
        public GA_Types.RowInfo RowInfos(int index) { return rowInfos[index]; }
        /// <summary>
        /// Polled by the access class to decide whether a row can be read yet.
        /// </summary>
        public int HighestValidRow { get { return highestValidRow; } }
        public virtual int TransformRowIdToRowNumber(uint rowId) { return -1; }
        public virtual uint GetRgbColorForColorIndex(int ColorIndex) { return 0xffffff; }

        // some members:
        protected int numRows;
        protected int numCols;
        protected int numBeds;
        protected int numFdfs;
        protected float needleDist;
        protected float bedDist;
        protected int highestValidRow;
        protected bool visualRowsPresent;
        protected bool isTechnicPattern;
        protected GA_Types.FdfInfo[] fdfInfos;
        protected GA_Types.RowInfo[] rowInfos;
   }
}
