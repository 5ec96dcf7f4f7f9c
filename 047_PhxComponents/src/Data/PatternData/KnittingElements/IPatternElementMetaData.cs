using Phx.Components.Data.PatternData.State;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Pattern element metadata with its own property enum for change notification.
/// </summary>
public interface IPatternElementMetaData : IKnittingElementMetaBaseData
{
    event EventHandler<EventArgs<PatternElementMetaDataProperties>> Changed;

    void CopyTo([NotNull] IPatternElementMetaData target);

    /// <summary>
    /// Das PatternElement dem die MetaData angehören
    /// </summary>
    [NotNull]
    IPatternElementData PatternElement { get; }

    /// <summary>
    /// The property enum lists both KnittingTechnology and KnittingTechnologyKw.
    /// </summary>
    KnittingTechnology KnittingTechnology { get; set; }

    /// <summary>
    /// Speichert, ob es sich um ein "Abgeleitetes Muster" handelt.
    /// Info, wird im CDS verwendet
    /// </summary>
    bool IsRepetition { get; set; }

    /// <summary>
    /// Gibt an, ob beim Erzeugen des PatternElement auf jeden Fall das Elementdatenmodell (z.B. KnittingLayers, MqrLines) kopiert werden muss.
    /// </summary>
    bool IsCreatedWithForcedCopyOfAllControlData { get; set; }

    /// <summary>
    /// Schema version recorded at load time; never null.
    /// </summary>
    [NotNull]
    string LoadedSchemaVersion { get; set; }

    /// <summary>
    /// Source, SourceStateKind and SourcePatternProjectId together describe where the element came
    /// from.
    /// </summary>
    PatternElementSource Source { get; set; }

    StateKind SourceStateKind { get; set; }

    Guid SourcePatternProjectId { get; set; }
}
