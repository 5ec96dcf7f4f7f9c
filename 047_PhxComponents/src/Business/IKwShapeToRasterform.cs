using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// This service convert a shape into knitting data ("Rasterform sensitive").
/// </summary>
[Guid( "49DCD5D7-B6C9-412D-97E1-2F30BDFADBE6" )]
public interface IKwShapeToRasterform
{
    /// <summary>
    /// Converts the <see cref="ISingleShapeData"/> and <see cref="IPatternElementData"/> instances to <see cref="PatternFormData"/> instance.
    /// </summary>
    /// <param name="singleShape">The single shape to convert.</param>
    /// <param name="singlePattern">The single pattern.</param> 
    /// <param name="is1X1">if set to true use for pattern repeat 1x1; otherwise false</param>
    /// <param name="layerToPlaceShape">The kw layer to place shape on</param>
    /// <param name="foldForLeftSide">Use for calculation to left thread</param>
    /// <returns><see cref="AddSingleShapeToSinglePatternResult"/></returns>
    AddSingleShapeToSinglePatternResult ConvertShapeToFormAndPlaceOnPattern( ISingleShapeData singleShape, ISinglePatternData singlePattern, bool is1X1, KwLayer? layerToPlaceShape, bool? foldForLeftSide );

    /// <summary>
    /// makes all calculated techniques for folding the pattern
    /// </summary>
    /// <param name="sourceState">the state of the pattern to fold</param>
    /// <param name="createLeftKwShapePart">if a new PatternElement with the left part should be created (e.g. Intarsia)</param>
    /// <param name="lastColumnLeftSide">The last left edge column.</param>
    /// <param name="tableFormBorderColor">Color of the table form border.</param>
    /// <param name="tableShapeMarks">The table shape marks.</param>
    /// <param name="newFormPiece">The new form piece key.</param>
    void FoldPatterElement( IStateDataBase sourceState, bool createLeftKwShapePart, int lastColumnLeftSide, ITableRefFormBorderColor tableFormBorderColor, ITableRefFormMarks tableShapeMarks, Key16 newFormPiece );
}
