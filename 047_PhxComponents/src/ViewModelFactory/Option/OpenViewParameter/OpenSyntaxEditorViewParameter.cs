using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the syntax editor of a single pattern.
/// </summary>
public class OpenSyntaxEditorViewParameter : OpenViewParameterBase
{
    /// <summary>
    /// The single pattern whose program the editor shows.
    /// </summary>
    public ISinglePatternData SinglePatternData { get; set; }
}
