/*
 * Declares the transfer of shape part data into the pattern elements of a state, plus queries for
 * the fabric piece count and for form piece positions.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Interface which provide functionality to set the data from the shape parts to the corresponding pattern elements
/// </summary>
[Guid("774333a5-3a3c-4135-ad07-e842f8624ded")]
public interface ISetShapePartData
{
    void SetData(IStateDataBase stateDataBase); 


    /// <summary>
    /// A Kw variant works on one single pattern and a target pattern element state instead of a
    /// whole state.
    /// </summary>
    void SetDataForPatternElementKw(
        ISinglePatternData singlePattern,
        IPatternElementStateData targetPatternElementStateData);

    int GetFabricPieceCount(IStateDataBase stateDataBase);

    /// <summary>
    /// The form piece origin comes back through the out parameter beside the returned pattern
    /// element.
    /// </summary>
    IPatternElementData GetShapepartAreaFromShapepartAtPosition(
        IStateDataBase stateDataBase, Position<int> position, out Position<int> originOfFormpiece, bool recogniseSelection);

    IList<FormPiecePositionInfo> GetAllFormPiecePositionInfos(IStateDataBase stateDataBase);
}
