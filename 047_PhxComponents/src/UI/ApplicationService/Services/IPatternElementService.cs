using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Creates, opens, updates, localizes and imports pattern elements, either unbound or tied to a
/// project's repository.
/// </summary>
public interface IPatternElementService
{
    /// <summary>
    /// Will create a new, unused pattern element that is not related to a specific project.
    /// </summary>
    /// <param name="fabricType">Given fabric type determines the grid dimensions of the created pattern element.</param>
    /// <param name="knittingTechnology">Given knitting technology determines the color rule of the pattern element.</param>
    /// <returns>It will return an <see cref="IPatternElementData"/> if the operation is successful.</returns>
    [CanBeNull]
    public IPatternElementData? CreateNewPatternElement( FabricType fabricType, KnittingTechnology knittingTechnology );

    /// <summary>
    /// Will create a new, unused pattern element that is related to a specific project.
    /// </summary>
    /// <param name="patternProject"></param>
    /// <param name="fabricType">Given fabric type determines the grid dimensions of the created pattern element.</param>
    /// <param name="knittingTechnology">Given knitting technology determines the color rule of the pattern element.</param>
    /// <returns></returns>
    public IPatternElementData CreateNewLocalPatternElement([NotNull] IPatternProjectData patternProject, FabricType fabricType, KnittingTechnology knittingTechnology);

    /// <summary>
    /// Will create a new, unused pattern element that is not related to a specific project.
    /// </summary>
    ///  <returns>It will return an <see cref="IMcJacquardPatternElementData"/> if the operation is successful.</returns>
    [CanBeNull]
    public IMcJacquardPatternElementData? CreateNewMcJacquardPatternElement();

    /// <summary>
    /// Will create a new, unused pattern element that is related to a specific project.
    /// </summary>
    /// <param name="patternProject"></param>
    /// <returns></returns>
    public IMcJacquardPatternElementData CreateNewLocalMcJacquardPatternElement([NotNull] IPatternProjectData patternProject);

    /// <summary>
    /// Will open the pattern element GridView with the given pattern element id and move it to the proper position in the repository. (based on its type).
    /// </summary>
    /// <param name="patternProjectData"></param>
    /// <param name="key"></param>
    /// <param name="offset"></param>
    /// <returns>It will return the opened/created <see cref="IDocumentWindowViewModelBase"/> if the operation is successful.</returns>
    public IDocumentWindowViewModelBase? OpenViewForPatternElement([NotNull] IPatternProjectData patternProjectData, Key16 key, Position<ushort>? offset = null);

    /// <summary>
    /// Will update the provided pattern element data by syncing its ViewModel wrapper.
    /// </summary>
    /// <param name="pe"></param>
    /// <param name="patternProjectDataViewModel"></param>
    /// <returns></returns>
    public bool UpdatePatternElement([NotNull] IPatternElementData pe, [NotNull] IPatternProjectDataViewModel patternProjectDataViewModel);

    /// <summary>
    /// Localize is located inside a different repository. pe will be copied and its key will be updated to the one of source-repo given.
    /// </summary>
    /// <param name="patternElement"></param>
    /// <param name="patternElementCollection"></param>
    /// <returns></returns>
    [CanBeNull]
    public IPatternElementData? LocalizePatternElement([NotNull] IPatternElementData patternElement, [NotNull] IPatternElementCollection patternElementCollection);

    /// <summary>
    /// Reads a pattern element from the given file path into the given collection; the result is
    /// nullable, so callers must handle a failed import.
    /// </summary>
    [CanBeNull]
    public IPatternElementData? ImportPatternElementFile([NotNull] string file, [NotNull] IPatternElementCollection patternElementCollection);
}
