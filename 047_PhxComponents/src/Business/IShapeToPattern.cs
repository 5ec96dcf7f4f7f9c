using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using JetBrains.Annotations;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Provides access on shape to pattern conversions (complete or single fabric parts)
/// </summary>
[Guid("9DD42146-B6AF-4250-A3DA-B88FC65B894D")]
public interface IShapeToPattern
{
    /// <summary>
    /// Set ShapeData before calling any Create method.
    /// </summary>
    IShapeCollection ShapeData { get; set; }

    /// <summary>
	/// Returns comb and clamp data.
    /// </summary>
    [NotNull] ICombAndClampData CombAndClampData { get; }

	/// <summary>
	/// CombUsage, UseOrdersForSizes and UseGroupsForShapeKinds are settable options to fix before a
	/// conversion.
	/// </summary>
	CombUsage CombUsage { get; set; }
    bool UseOrdersForSizes { get; set; }
    bool UseGroupsForShapeKinds { get; set; }

    /// <summary>
    /// Conversion and creation on a complete pattern collection.
    /// </summary>
    IPatternCollection CreatePatternFromShape(Key16[] createFabricPieceKeyList, IMachineData machineData);
	/// <summary>
	/// Only the Kw variant takes a pattern width and height; the other variants have no size
	/// parameters.
	/// </summary>
	IPatternCollectionKw CreateKwPatternFromShape(Key16[] createFabricPieceKeyList, IMachineData machineData,
		int patternWidth, int patternHeight);
    IPatternCollectionDesign CreateDesignPatternFromShape(Key16[] createFabricPieceKeyList, IMachineData machineData);

    /// <summary>
    /// Conversion and creation on a <see cref="ISingleShapeData"/>
    /// </summary>
	IPatternCollection CreatePatternFromSingleShape(ISingleShapeData singleShape, IMachineData machineData,
		KnittingTechnology knittingTechnology);
}
