using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data;

/// <summary>
/// Nachricht, die über den Event-Aggregator bei Änderung der Basisdaten einer Ressource kommuniziert wird.
/// </summary>
[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance",
    Justification = "Hängt mit der Rekonstruktion aller Events zusammen, es wird keine weitere Ebene entstehen. Verwendung WeakEvents !")]
public class RepositoryItemBaseDataChangedMessage : IEventAggregatorMessage
{
    /// <summary>
    /// Each id stays Guid.Empty unless a constructor or Parse assigns it. An empty id here
    /// therefore means "not given", for example no old parent outside a move.
    /// </summary>
    private Guid itemId = Guid.Empty;
    private Guid parentId = Guid.Empty;
    private Guid oldParentId = Guid.Empty;
    private Guid linkTargetId = Guid.Empty;

    /// <summary>
    /// Konstruktor.
    /// </summary>
    private RepositoryItemBaseDataChangedMessage()
    {
    }

    /// <summary>
    /// Konstruktor.
    /// </summary>
    /// <param name="changedItem">
    /// Die geänderte Ressource.
    /// </param>
    /// <param name="kind">
    /// Die Art der Änderung.
    /// </param>
    public RepositoryItemBaseDataChangedMessage(IRepositoryItemBase changedItem, ChangeKind kind)
    {
        // This constructor leaves oldParentId and linkTargetId at Guid.Empty. changedItem must not
        // be null, because its members are read without a check.
        RepositoryItemType = changedItem.RepositoryItemType;
        Kind = kind;
        itemId = changedItem.ItemId;
        // An item without a directory gets Guid.Empty as its parent id instead of causing an
        // exception.
        parentId = changedItem.Directory?.ItemId ?? Guid.Empty;
    }

    /// <summary>
    /// Konstruktor.
    /// </summary>
    /// <param name="changedItem">
    /// Die geänderte Ressource.
    /// </param>
    /// <param name="kind">
    /// Die Art der Änderung.
    /// </param>
    /// <param name="oldParentId">
    /// Die Id der Altverzeichnis
    /// </param>
    /// <param name="linkTargetId">
    /// Die Id des Link-Target 
    /// </param>
    public RepositoryItemBaseDataChangedMessage(IRepositoryItemBase changedItem, ChangeKind kind, Guid oldParentId, Guid linkTargetId)
    {
        // Same as the short constructor, but it also records the previous parent and the link
        // target that the caller passes in.
        RepositoryItemType = changedItem.RepositoryItemType;
        Kind = kind;
        itemId = changedItem.ItemId;
        parentId = changedItem.Directory?.ItemId ?? Guid.Empty;
        this.oldParentId = oldParentId;
        this.linkTargetId = linkTargetId;
    }

    /// <summary>
    /// Die Art der Änderung.
    /// </summary>
    public ChangeKind Kind { get; private set; }

    /// <summary>
    /// Art der Ressource.
    /// </summary>
    public RepositoryItemType RepositoryItemType { get; private set; }

    /// <summary>
    /// Gibt die Ids passender Ressource zurück
    /// </summary>
    public (Guid ItemId, Guid ParentId, Guid OldParentId, Guid LinkTargetId) RepositoryIds => (itemId, parentId, oldParentId, linkTargetId);


    /// <summary>
    /// Wandelt die Nachricht in eine Zeichenkette um.
    /// </summary>
    /// <returns>
    /// Eine Zeichenkette, welche die Instanz repräsentiert.
    /// </returns>
    public override string ToString()
    {
        // The element and attribute names are the names of the XTagNames members. Renaming a
        // member changes the stored format, and Parse would then no longer find messages written
        // before the rename.
        XElement element = new(XTagNames.dcm.ToString());
        // Enums are written by name, for example ck="Moved". This means that reordering ChangeKind
        // members keeps round trips working.
        element.SetAttributeValue(XTagNames.ck.ToString(), Kind);
        element.SetAttributeValue(XTagNames.rt.ToString(), RepositoryItemType);
        // All four ids are always written, even when they are Guid.Empty. Parse can therefore
        // restore every field, including the empty ones.
        element.SetAttributeValue(XTagNames.ii.ToString(), itemId);
        element.SetAttributeValue(XTagNames.pi.ToString(), parentId);
        element.SetAttributeValue(XTagNames.opi.ToString(), oldParentId);
        element.SetAttributeValue(XTagNames.lti.ToString(), linkTargetId);

        // DisableFormatting keeps the result on one line with no indentation, which makes the
        // message compact to send or store.
        return element.ToString(SaveOptions.DisableFormatting);
    }

    /// <summary>
    /// Interpretiert die Nachricht in der übergebenen Zeichenkette.
    /// </summary>
    /// <param name="stream">
    /// Die Zeichenkette, die eine Nachricht enthält.
    /// </param>
    /// <returns>
    /// Die Nachricht.
    /// </returns>
    [CanBeNull]
    public static RepositoryItemBaseDataChangedMessage Parse(string stream)
    {
        // A null or empty string returns null without trying to parse. Text that is not
        // well-formed XML makes XElement.Parse throw; it is not reported as null.
        if (!string.IsNullOrEmpty(stream))
        {
            XElement element = XElement.Parse(stream);

            // Any other root name returns null. Because only the local name is compared, a
            // namespace on the root is ignored.
            if (element.Name.LocalName == XTagNames.dcm.ToString())
            {
                // Fields whose attribute is missing or unreadable keep their defaults. For Kind
                // that default is the first member, Added, so a message without ck reads as an
                // addition.
                RepositoryItemBaseDataChangedMessage? result = new RepositoryItemBaseDataChangedMessage( );

                // Änderungsart
                XAttribute? kindAttribute = element.Attribute(XTagNames.ck.ToString());
                // Enum.TryParse also accepts numeric text such as "2", and it accepts numbers that
                // match no defined member.
                if (kindAttribute != null && Enum.TryParse(kindAttribute.Value, out ChangeKind changeKind))
                {
                    result.Kind = changeKind;
                }

                // Ressourcentype
                kindAttribute = element.Attribute(XTagNames.rt.ToString());
                if (kindAttribute != null && Enum.TryParse(kindAttribute.Value, out RepositoryItemType itemType))
                {
                    result.RepositoryItemType = itemType;
                }

                // Ressource-Id
                kindAttribute = element.Attribute(XTagNames.ii.ToString());
                // An unreadable id is silently skipped and stays Guid.Empty; it does not make the
                // whole message fail.
                if (kindAttribute != null && Guid.TryParse(kindAttribute.Value, out Guid itemId))
                {
                    result.itemId = itemId;
                }

                // Verzeichnisressource-Id
                kindAttribute = element.Attribute(XTagNames.pi.ToString());
                if (kindAttribute != null && Guid.TryParse(kindAttribute.Value, out Guid parentId))
                {
                    result.parentId = parentId;
                }
                // Altverzeichnisressource-Id
                kindAttribute = element.Attribute(XTagNames.opi.ToString());
                if (kindAttribute != null && Guid.TryParse(kindAttribute.Value, out Guid oldParentId))
                {
                    result.oldParentId = oldParentId;
                }
                // linkTargetId-Id
                kindAttribute = element.Attribute(XTagNames.lti.ToString());
                if (kindAttribute != null && Guid.TryParse(kindAttribute.Value, out Guid linkTargetId))
                {
                    result.linkTargetId = linkTargetId;
                }

                // A message is returned even when no attributes were read. Callers cannot tell a
                // default value from a value that was actually stored.
                return result;
            }
        }
        return null;
    }

    #region Hilfsklassen

    /// <summary>
    /// Änderungsart der Ressource.
    /// </summary>
    public enum ChangeKind
    {
        /// <summary>
        /// Ressource angelegt.
        /// </summary>
        Added,

        /// <summary>
        /// Ressource entfernt.
        /// </summary>
        Removed,

        /// <summary>
        /// Ressource verschoben.
        /// </summary>
        Moved,

        /// <summary>
        /// Ressource geändert.
        /// </summary>
        Changed
    }

    /// <summary>
    /// The short member names are the literal XML tags, which keeps the text small. Changing these
    /// names breaks compatibility with messages already written.
    /// </summary>
    private enum XTagNames
    {
        dcm,
        ck,
        rt,
        ii,
        pi,
        opi,
        lti
    }

    #endregion
}
