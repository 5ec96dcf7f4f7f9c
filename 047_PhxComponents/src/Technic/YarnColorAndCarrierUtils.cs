using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    using Position = Phx.Components.Data.Position<uint>;

    /// <summary>
    /// This is a new version of old checker "Yarn color and carrier do not match" from "old FilmDataBuilder",
    /// The new version works with Spans - instead of columns.
    /// It could be extended to display as Spans instead of text.
    /// This class is used by CTA, FDFTrackAssignmentChecker and also by FilmDataBuilder (dessig-data).
    /// </summary>
    internal static partial class YarnColorAndCarrierUtils
    {
        /// <param name="loadRowsAtOnce">-1 means all rows at once; 0 shouldn't be used</param>
        internal static SpansOfSinglePattern FindSpans(IControlDataTableAcess input,
ioFREEntireNeedleSystemPositionList<int> rowIndices,
int? loadRowsAtOnce,
ColorFactory colorFactory,
ErrorListRaw orderErrors,
FindSpansInputRule findRule)
        {
            // Zero would never advance the batch loop, so it is rejected by returning null.
            if (loadRowsAtOnce == 0)
            {
                Debug.WriteLine("loadRowsAtOnce = 0 in {0}! Should be used -1.", (System.Reflection.MethodBase.GetCurrentMethod()!).Name);
                return null;
            }

            SpansOfSinglePattern result;

            ioFREEntireNeedleSystemPositionList<int> indexes;

            var pr = rowIndices;

            if (loadRowsAtOnce == -1)
            {
                indexes = rowIndices;

                result = FindSpansSingleCall(input, indexes, colorFactory, orderErrors, findRule);
            }
            else
            {
                // The +2 lets the final batch read one row past the last index, so a carrier
                // instruction on that row can still be checked.
                int maxIndex = rowIndices.GetMaximumValue() + 2; // We need last += +2 to check if the last +1 has YCI;

                indexes = new ioFREEntireNeedleSystemPositionList<int>(
                    pr.mRightSide, pr.mRightPart, pr.mName, pr.mNeedleSystemMinNr, pr.mNeedleSystemMaxNr, pr.mKnittingNeedlesPerSystem,
                    pr.mNonKnittingNeedlesLeftPerSystem, pr.mNonKnittingNeedlesRightPerSystem, pr.mSectionListId);

                int numerator = 0;

                int endIndex;

                uint globalOffsetUsedForSubTables = 0;
                // Processes the rows in batches of loadRowsAtOnce, each batch overlapping the next
                // by two rows; for example, 10 rows at a time gives ranges 0..11, 12..23 and so
                // on, each range inclusive.
                do
                {
                    indexes.Clear();

                    endIndex = System.Math.Min(numerator + loadRowsAtOnce.Value + 2, maxIndex);

                    FindIndexesWithinInterval(rowIndices, indexes, numerator, endIndex - 1);

                    using (var subInput = input.BuildSubTable(indexes, null, globalOffsetUsedForSubTables))
                    {
                        // The offset keeps row numbers of later sub-tables continuous with those
                        // of earlier ones.
                        globalOffsetUsedForSubTables += (uint)indexes.Count;

                        // Only the last batch's result is returned; earlier results are freed
                        // here.
                        result = FindSpansSingleCall(subInput, indexes, colorFactory, orderErrors, findRule);

                        result.FreeUpUnused();
                    }

                    numerator = endIndex;
                } while (endIndex < maxIndex);
            }

            return result;
        }

        /// <summary>
        /// Copies the values in the range from startInt to endInt, both inclusive; it relies on the
        /// enumerator yielding ascending values so it can break early.
        /// </summary>
        private static void FindIndexesWithinInterval(ioFREEntireNeedleSystemPositionList<int> src, ioFREEntireNeedleSystemPositionList<int> dest, int startInt, int endInt)
        {
            IEnumerator<int> e1 = src.MainNSList.NeedleSystemPositionEnumerator();

            while (e1.MoveNext())
            {
                int currentValue = e1.Current;

                if (currentValue < startInt)
                    continue;

                if (currentValue > endInt)
                    break;

                dest.SetViaMainNSPosition(e1.Current, currentValue);
            }
        }
    }
}
