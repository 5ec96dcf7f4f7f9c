/*
 * Inherits all of PatternCollection's behavior, adding only the IPatternCollectionKw interface to
 * it.
 */
namespace Phx.Components.Data.PatternData.Pattern;

internal class PatternCollectionKw : PatternCollection, IPatternCollectionKw;
