using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.PatternProject
{
    /// <summary>
    /// Metadaten zum Pattern-Projekt
    // ! Eigenschaftswerte dieses Interface sind lese- und schreibgeschützt, die Werte sind auf der IPatternCollection verfügbar !
    /// </summary>
    #region Metadaten-Version (PatternCollection)
    /// |METADATA-VERSION (PatternCollection)
    /// Zum ändern der Metadaten-Version siehe \Core\Metastore\Architecture\Documentation\MetaDataVersionFileUpdate.txt
    /// VERSION-START 24
    /// BEGIN Version 9
    /// Ver:2009-08-10 00.11         Erstellung
    /// END
    /// 
    /// ---------------------------------------------------------------------------------------------------------
    /// Anmerkungen/Erläuterungen zum Interface und den Eigenschaften bzw. Methoden des Interfaces IPatternCollection
    /// ---------------------
    #endregion
    public interface IPatternProjectMetaData : IDataContractRef
    {
        /// <summary>
        /// Raised with the name of the changed property, so handlers can react to single properties
        /// instead of reloading everything.
        /// </summary>
        event EventHandler<EventArgs<PatternProjectMetaDataProperties>> Changed;

        /// <summary>
        /// Copies this object's values into an existing target. The target must not be null, and
        /// the source is left as it is.
        /// </summary>
        void CopyTo([NotNull]IPatternProjectMetaData target);

        /// Effective pattern project's id
        Guid Id
        {
            // This is read-only, so the identity can't be changed through this interface.
            get;
        }
        /// Schema Version
        [NotNull]
        string LoadedSchemaVersion
        {
            // This is the schema version the data was loaded with. It is never null, so a caller
            // can compare it without a null check.
            get;
        }
        /// StoreNumber
        uint MachineNumber
        {
            get;
            set;
        }
        /// HostName
        string HostName
        {
            get;
            set;
        }

        /// <summary>
        /// This is a short value, so it only holds numbers from -32768 to 32767.
        /// </summary>
        short OnlineId { get; set; }
    }

    /// <summary>
    /// These names are used in the Changed event. Renaming or removing one breaks any handler that
    /// switches on it.
    /// </summary>
    public enum PatternProjectMetaDataProperties
    {
        Id,
        FabricType,
        LoadedSchemaVersion,
        MachineNumber,
        HostName,
        OnlineId,
    }
    /// <summary>
    /// Die Reihenfolge der Aufzählung ist zwingen und darf nicht geändert werden. 
    /// Neu hinzugekommene dürfen nur am Ende hinzugefügt werden. Entfernen ist möglich wenn der Wert nirgends wiederverwendet wurde.
    /// </summary>
    public enum OrdersCollectionChangeType
    {
        /// <summary>
        /// Per the summary above, keep this order and add new values only at the end, because the
        /// numbers behind the names may already be stored.
        /// </summary>
        Added,
        Removed
    }
}
