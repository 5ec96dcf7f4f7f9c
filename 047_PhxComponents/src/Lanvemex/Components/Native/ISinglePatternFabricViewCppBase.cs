/*
 * Extends the fabric view base for one single-pattern state. Init binds a state and display
 * parameters, UpdateState swaps in another state, and the Update and Reload methods refresh single
 * aspects such as colors, yarn assignment, stitch density or stitch length. Stitches are centered
 * or highlighted by row and column, and GetProgressbarValues writes progress back through two ref
 * arguments.
 */
using System;
using System.Windows;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native.Types;

namespace Phx.Components.Native
{
    public interface ISinglePatternFabricViewCppBase : IFabricViewCppBase, IDisposable
    {
        // ReSharper disable once IdentifierTypo
        void HighlightStitch(int rowIndex, int columnIndex);

        // ReSharper disable once IdentifierTypo
        void CenterView(int rowIndex, int columnIndex);

        void Init(ISinglePatternStateDataBase singlePatternStateDataBase, DisplayParameterCpp displayParameter);

        void ReloadStateData();

        void UpdateStitchDensity();

        void UpdateStitchLength();

        void UpdateState(ISinglePatternStateDataBase singlePatternStateDataBase);

        void UpdateColorItem(ITableItemRefColor changeColor);

        void UpdateYarnToColorAssignment();

        void UpdateYarnStitchGeometryModel();

        bool GetIsPatternDropped();
        bool GetHasPatternToManyNeedles();

        void GetProgressbarValues(ref double currentProgress, ref int totalProgress);
    }
}
