using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Pattern;

/// <summary>
/// Pattern collection of a design pattern project (contract of <see cref="PatternCollectionDesign"/>).
/// </summary>
[Guid("9AD7A434-5C57-4BD9-9F08-04896FDA5A17")]
public interface IPatternCollectionDesign : IPatternCollection
{
}

/// <summary>
/// Pattern collection of a Kw pattern project (contract of <see cref="PatternCollectionKw"/>).
/// </summary>
[Guid("85866B08-B803-41D2-B927-753CE9998B3B")]
public interface IPatternCollectionKw : IPatternCollection
{
}
