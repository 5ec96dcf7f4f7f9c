using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Saves pattern projects to disk, either under the existing name or under a newly chosen one.
/// </summary>
public interface IProjectService
{
    /// <summary>
    /// Speichert das Projekt, bei dem noch keine Datei hinterlegt ist unter dem normalen Namen.
    /// </summary>
    /// <param name="patternProjectDataViewModel"></param>
    public void SaveFile(IPatternProjectDataViewModel patternProjectDataViewModel);

    /// <summary>
    /// Speichert das Projekt unter einem neuen Namen.
    /// </summary>
    /// <param name="patternProjectDataViewModel"></param>
    public void SaveFileAs(IPatternProjectDataViewModel patternProjectDataViewModel);
}
