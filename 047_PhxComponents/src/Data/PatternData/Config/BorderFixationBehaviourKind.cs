namespace Phx.Components.Data.PatternData.Config;

/// <summary>
/// Participates in <see cref="SchemaIds.BorderFixationBehaviour" />
/// </summary>
public enum BorderFixationBehaviourKind
{
    /// <summary>
    /// None is 0, so a default-initialized value means no border fixation.
    /// </summary>
    None,
    UsedDefinedAtYarnCarriers,
    GlobalDefinedForAllYarnCarriers
}
