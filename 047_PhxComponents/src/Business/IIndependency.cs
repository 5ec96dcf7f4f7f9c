using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Service methods for splitting sub documents from master
/// </summary>
[Guid( "785E2412-AFEA-43E6-8F4A-E2D1F6A43891" )]
public interface IIndependency
{
    /// <summary>
    /// Makes sure that only the used elements are stored in the current <see cref="IPatternProjectData"/>.
    /// </summary>
    /// <param name="patternProject">The pattern project. Must not be <c>null</c></param>
    void MakeIndependent( [NotNull] IPatternProjectData patternProject );
}
