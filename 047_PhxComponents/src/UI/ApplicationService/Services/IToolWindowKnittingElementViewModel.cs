using System.ComponentModel;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Tool window listing knitting elements grouped by module type.
/// </summary>
public interface IToolWindowKnittingElementViewModel : IToolWindowViewModel, INotifyPropertyChanged
{
    /// <summary>
    /// Displays the active content of group <see cref="ModuleTypes"/>
    /// </summary>
    /// <param name="moduleType"></param>
    void SwitchToGroup(ModuleTypes moduleType);
}
