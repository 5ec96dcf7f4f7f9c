/*
 * Inherits all of PatternCollection's behavior, adding only the IPatternCollectionDesign interface
 * to it.
 */
namespace Phx.Components.Data.PatternData.Pattern;

internal class PatternCollectionDesign : PatternCollection, IPatternCollectionDesign;
