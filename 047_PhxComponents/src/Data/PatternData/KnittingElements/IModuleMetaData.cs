using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Module metadata; ModuleMetaDataProperties lists the base properties plus the module-specific
/// ones.
/// </summary>
public interface IModuleMetaData : IKnittingElementMetaBaseData
{
    event EventHandler<EventArgs<ModuleMetaDataProperties>> Changed;

    void CopyTo([NotNull] IModuleMetaData target);

    /// <summary>
    /// Das Modul dem die MetaData angehören
    /// </summary>
    [NotNull]
    IModuleData Module { get; }
    
    /// <summary>
    /// Chooses which module region the region host treats as active.
    /// </summary>
    ModuleRegionKind ActiveRegionKind { get; set; }

    FormFlags ActiveFormFlags { get; set; }

    /// <summary>
    /// May be null when no fabric image is stored.
    /// </summary>
    [CanBeNull]
    byte[] FabricImageData { get; set; }

    /// <summary>
    /// Speichert, ob es sich um ein "Abgeleitetes Muster" handelt.
    /// Info, wird im CDS verwendet
    /// </summary>
    bool IsRepetition { get; set; }

    /// <summary>
    /// Has its own HasConnections entry in ModuleMetaDataProperties.
    /// </summary>
    bool HasConnections { get; set; }

    /// <summary>
    /// isAttribTransfer1x1
    /// </summary>
    bool IsAttribTransfer1x1 { get; set; }

    /// <summary>
    /// isAttribTransferSurrounding
    /// </summary>
    bool IsAttribTransferSurrounding { get; set; }

    /// <summary>
    /// isAttribCombineCastOffAndTransfer
    /// Nach Änderung der Maschinendaten sind in der Datei "ModulVariants.Stx" bei allen Transfermodulen die Attribute falsch 
    /// => Zusammenfasser Abketten + Maschentransfer wird nur dann angesteuert, wenn dieser Schalter aktiviert ist. Aus Kom-
    /// patibilitätsgründen bei den Altmustern ausgeschaltet, alle neuen Muster enthalten die "IsAttribCombineCastOffAndTransfer" 
    /// inside. (TFS - ID 65716).
    /// </summary>
    bool IsAttribCombineCastOffAndTransfer { get; set; }

    /// <summary>
    /// isAttribKwTransferLayerSeparation
    /// </summary>
    bool IsAttribKwTransferLayerSeparation { get; set; }

    /// <summary>
    /// isAttribKwNoMoveOverLayers
    /// </summary>
    bool IsAttribKwNoMoveOverLayers { get; set; }

    /// <summary>
    /// isConnectionPointsHandledTogether
    /// </summary>
    bool IsConnectionPointsHandledTogether { get; set; }
    
    /// <summary>
    /// isCheckLayers
    /// </summary>
    bool IsCheckLayers { get; set; }
}
