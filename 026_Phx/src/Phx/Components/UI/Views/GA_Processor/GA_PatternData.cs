/*
 * Builds the pattern data for the view: a storage filled by a background task, an access object
 * over that storage, and a converter that works through the access. Because the access object
 * waits for rows as they become valid, the converter can start while reading goes on. Convert runs
 * over every row. ConvertIncremental first re-reads a row range when the storage is the Phx kind
 * and then converts that range. The remaining methods pass calls to the access object.
 */
using System;
using System.Threading.Tasks;
using Dalranix.Direct3D;
using Dalranix.Cps.System;
using Dalranix.TranslationMemory;
using Dalranix.CPS.UI;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System.Resources;
using Phx.Components.Common.Resources.Text;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_PatternData
    {
        // object to convert effect's pattern:
        public GA_Converter Converter;

        // properties
        private GA_PatternStorage patternStorage;
        private IGA_PatternAccess patAccess;

        // optimize color index to color value per Frame:
        int lastColorIndexAsked = -1;
        /// <summary>
        /// Start value paired with lastColorIndexAsked = -1 for the one-entry color cache below.
        /// </summary>
        uint lastRgbColorReturned = 0xffffffff;   // that's for debugging (can't happen in real life)

        // constructors according to data's source ...
        public GA_PatternData(ISinglePatternStateDataBase stateData, GA_ProgressMonitor monitor, DXInterface directX, int flags)
        {
            GA_PatternStoragePhx patStorePhx = new GA_PatternStoragePhx(stateData, flags);
            patStorePhx.ClearHighestValidRow();
            // The reading runs on its own task and gets the monitor and flags as one tuple. The
            // constructor does not wait for it beyond the access object's own wait for the first
            // valid row.
            Task readPhxDataTask = new Task(new Action<object>(patStorePhx.ReadPhxData), (monitor, flags));
            readPhxDataTask.Start();
            patternStorage = patStorePhx;
            patAccess = new GA_PatternAccessViaPatternStorage(patternStorage);

            Converter = new GA_Converter(patAccess);
        }

        // convert effect's pattern ...
        public void Convert(GA_ProgressMonitor monitor, ref GA_DistortionParameters distParams, ref GA_DisplayParameters dispParams)
        {
            // Converts rows 0 up to int.MaxValue, that is every row, and discards the reload range
            // the converter reports.
            Converter.ConvertrowRange(monitor, dispParams, 0, int.MaxValue, out int wurscht, out int egal);
        }

        public void ConvertIncremental(GA_ProgressMonitor monitor, 
            ref GA_DistortionParameters distParams, ref GA_DisplayParameters dispParams,
            int fromRow, int toRow, 
            out int firstRowToReload, out int lastRowToReload)
        {
            // The monitor is dereferenced here, so callers must pass one.
            monitor!.ActivePhase = GA_ProgressMonitor.Phase.Read_Phönix_Data;
            if (patternStorage is GA_PatternStoragePhx patStorePhx)
                patStorePhx.ReadPhxDataIncremental(fromRow, toRow);
            Converter.ConvertrowRange(monitor, dispParams, fromRow, toRow, out firstRowToReload, out lastRowToReload);
        }

        // necessary because of inheritance (GA_PatternData <- via GA_PatternAccess)
        public int TransformRowIdToRowNumber(uint rowId)
        {
            return patAccess.TransformRowIdToRowNumber(rowId);
        }

        // necessary because of inheritance (GA_PatternData <- via GA_PatternAccess)
        public bool GetFdfInfos(out GA_Types.FdfInfo[] fdfInfos)
        {
            return patAccess.GetFdfInfos(out fdfInfos);
        }

        // necessary because of inheritance (GA_PatternData <- via GA_PatternAccess)
        public uint GetRgbColorForColorIndex(int ColorIndex)
        {
            // One-entry cache: asking for 5, 5, 7 fetches from the storage twice. A first request
            // for -1 matches the start value and returns 0xffffffff without asking.
            if (lastColorIndexAsked != ColorIndex)
            {
                lastRgbColorReturned = patAccess.GetRgbColorForColorIndex(ColorIndex);
                lastColorIndexAsked = ColorIndex;
            }

            return lastRgbColorReturned;
        }
    }
}
