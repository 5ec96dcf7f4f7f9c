/*
 * Represents a repository entry that points at another item by its Guid. It is filled either from
 * a telegram or from a bare id. The target item is resolved through the provider on first use and
 * cached until SetTargetItemId clears the cache. Renaming and retargeting both send a ChangeIndex
 * telegram through the provider and block on the returned task. Local state changes only when the
 * response is Ok, and a successful rename is also broadcast. Changes to the target id made through
 * the TargetId setter are reported through the Changed event.
 */
using System;

using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;

using System.Collections.Generic;

using System.Linq;

namespace Phx.Components.Data
{
    /// <summary>
    /// The item type passed to the base is Link in both constructors; only the kind varies.
    /// </summary>
    class RepositoryLink : RepositoryItemBase, IRepositoryLink
    {
        /// <summary>
        /// Provider is assigned first, then the telegram fields are taken over. If the telegram's
        /// repository type is not Link, nothing is taken over and targetId stays Guid.Empty.
        /// </summary>
        internal RepositoryLink(Telegram telegram, RepositoryProvider provider, RepositoryKind kind): base(RepositoryItemType.Link, kind)
        {
            Provider = provider;
            Init(telegram);
        }

        /// <summary>
        /// Only the link's own id is set here; targetId stays Guid.Empty until a telegram or a
        /// retarget supplies one.
        /// </summary>
        internal RepositoryLink(Guid linkId, RepositoryProvider provider, RepositoryKind kind): base(RepositoryItemType.Link, kind)
        {
            Provider = provider;
            itemId = linkId;
        }

        #region with data

        /// <summary>
        /// Backing store for Changed. The event accessors below add and remove handlers on it, and
        /// FireChangedEvent raises it.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        public event EventHandler<EventArgs<RepositoryLinkProperties>> Changed
        {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        private Guid targetId;
        /// <summary>
        /// Cached result of Provider.GetItem(targetId); SetTargetItemId resets it to null so the
        /// next read looks the target up again.
        /// </summary>
        private IRepositoryItemBase targetItem;

        private bool isFolderLink;

        #endregion

        #region public

        /// <inheritdoc />
        public override string Name
        {
            get
            {
                // An empty own name falls back to the target's name. If the target cannot be
                // resolved, the empty base name is returned. Example: a link with name "" whose
                // target is named "A" reports "A".
                if (string.IsNullOrEmpty(base.Name))
                {
                    // bei Firmware-Links: falls der Name des Links nicht gesetzt ist, Namen des verlinkten Objektes (ohne Versionsangabe) zurückgeben
                    if (IsFirmware && this.TargetItem != null)
                        return this.TargetItem.Name;
                    
                    // falls das verlinkte Objekt nicht (mehr) vorhanden ist: eigenen (leeren) Namen zurückgeben
                    if (this.TargetItem == null)
                        return base.Name;
                    
                    // falls das verlinkte Objekt vorhanden ist, dessen Namen zurückgeben
                    return this.TargetItem.Name;
                }

                return base.Name;
            }
        }

        /// <inheritdoc />
        public IRepositoryItemBase TargetItem
        {
            get
            {
                // A found target is stored and reused. A null lookup result is not cached, because
                // ?? assigns null again, so every read retries the lookup while the target is
                // missing.
                return targetItem ?? (targetItem = Provider.GetItem(targetId));
            }
        }

        /// <inheritdoc />
        public Guid TargetId
        {
            get => targetId;
            internal set
            {
                // Only a real change stores the value and raises Changed with TargetId, so
                // assigning the same Guid raises nothing.
                if (targetId != value)
                {
                    targetId = value;
                    FireChangedEvent(RepositoryLinkProperties.TargetId);
                }
            }
        }

      
        /// <inheritdoc />
        public RepositoryProviderResult SetTargetItemId(Guid linkSourceId)
        {
            // If the requested target equals the current one, Ok is returned without contacting
            // the provider.
            if (targetId != linkSourceId)
            {
                // The request carries the link's own id and the new target id as strings under
                // link property keys.
                var task = Provider.ExecuteSingle(RepositoryKind, new Telegram
                (
                    TelegramCommand.ChangeIndex, Guid.NewGuid()
                )
                {
                    { RepositoryLinkProperties.ItemId, itemId.ToString() },
                    { RepositoryLinkProperties.TargetId, linkSourceId.ToString() }
                });

                // Blocks the caller until the provider answers.
                task.Wait();

                var telegram = task.Result;
                // A response without a status value is reported as Error.
                if (telegram.Response.HasValue)
                {
                    if (telegram.Response.Value == TelegramResponse.Ok)
                    {
                        // Fields change only after the provider confirms. Clearing targetItem
                        // makes the next TargetItem read fetch the new target. This path assigns
                        // the field directly, so Changed is not raised here.
                        targetId = linkSourceId;
                        targetItem = null;

                        return RepositoryProviderResult.Ok;
                    }
                    else    // error
                    {
                        // A reason that parses as AccessDenied maps to AccessDenied; any other
                        // reason, or one that does not parse, maps to Error.
                        if (Enum.TryParse(telegram[ErrorParameter.Reason], out ErrorReason reason))
                            if (reason == ErrorReason.AccessDenied)
                                return RepositoryProviderResult.AccessDenied;

                        return RepositoryProviderResult.Error;
                    }
                }
                else
                    return RepositoryProviderResult.Error;
            }

            return RepositoryProviderResult.Ok;
        }

        /// <inheritdoc />
        public bool IsFolderLink
        {
            get => isFolderLink;
            internal set => isFolderLink = value;
        }

        /// <inheritdoc />
        public override RepositoryProviderResult SetName(string value)
        {
            // Firmware and read-only links are refused before any other check, so an empty name on
            // such a link yields AccessDenied rather than InvalidName.
            if (IsFirmware || IsReadOnly)
                return RepositoryProviderResult.AccessDenied;

            if (string.IsNullOrEmpty(value))
                return RepositoryProviderResult.InvalidName;

            // An unchanged name returns Ok without a round trip. The comparison is ordinal and
            // case-sensitive, so "Abc" versus "abc" counts as a change.
            if (name != value)
            {
                // Datobjekt mit gleichem Namen im Verzeichnis vorhanden ?
                if (Directory.Items.Any(item => (item.ItemId != itemId) && (item.Name == value)))
                    return RepositoryProviderResult.DuplicateName;

                // The telegram is kept in a variable because the same instance is broadcast after
                // a successful change.
                var telegram = new Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid())
                {
                    { CommandParameter.ItemId, itemId.ToString() },
                    { RepositoryItemProperties.Name, value }
                };

                var task = Provider.ExecuteSingle(RepositoryKind, telegram);
                task.Wait();

                var response = task.Result;
                if (response.Response.HasValue)
                {
                    if (response.Response.Value == TelegramResponse.Ok)
                    {
                        name = value;
                        // The local name is set first, then the request telegram is broadcast with
                        // this item's type.
                        SendBroadcast(telegram, RepositoryItemType);
                        return RepositoryProviderResult.Ok;
                    }
                    else    // error
                    {
                        if (Enum.TryParse(response[ErrorParameter.Reason], out ErrorReason reason))
                            if (reason == ErrorReason.AccessDenied)
                                return RepositoryProviderResult.AccessDenied;

                        return RepositoryProviderResult.Error;
                    }
                }
                else
                    return RepositoryProviderResult.Error;
            }

            return RepositoryProviderResult.Ok;
        }
        
        /// <inheritdoc />
        internal override sealed bool Init(Telegram telegram)
        {
            // Only telegrams whose RepositoryType parses to Link are applied; any other type
            // leaves every field unchanged.
            if (Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType type))
                if (type == RepositoryItemType.Link)
                {
                    // im Telegram vorhandene Attribute übernehmen
                    foreach (RepositoryLinkProperties prop in Enum.GetValues(typeof(RepositoryLinkProperties)))
                        if (telegram[prop] != null)
                            switch (prop)
                            {
                                // On text that is not a valid Guid, TryParse writes Guid.Empty
                                // into the field, overwriting any previous id.
                                case RepositoryLinkProperties.ItemId: Guid.TryParse(telegram[RepositoryLinkProperties.ItemId], out itemId); break;
                                case RepositoryLinkProperties.ParentId: Guid.TryParse(telegram[RepositoryLinkProperties.ParentId], out parentId); break;
                                case RepositoryLinkProperties.TargetId: Guid.TryParse(telegram[RepositoryLinkProperties.TargetId], out targetId); break;
                                case RepositoryLinkProperties.RecycleSourceId:
                                    // Empty or unparsable text leaves recycleSourceId as it was,
                                    // unlike the Guid fields above.
                                    if (!string.IsNullOrEmpty(telegram[RepositoryLinkProperties.RecycleSourceId]))
                                        if (Guid.TryParse(telegram[RepositoryLinkProperties.RecycleSourceId], out var recycleId))
                                            recycleSourceId = recycleId;
                                    break;
                                case RepositoryLinkProperties.IsFolderLink: bool.TryParse(telegram[RepositoryLinkProperties.IsFolderLink], out isFolderLink); break;
                                case RepositoryLinkProperties.Name: name = telegram[RepositoryLinkProperties.Name]; break;
                                case RepositoryLinkProperties.SortDescription:
                                    // A value that does not parse as a uint keeps the previous
                                    // sortDescription.
                                    if (uint.TryParse(telegram[RepositoryLinkProperties.SortDescription], out var newValue))
                                        sortDescription = newValue;
                                    break;
                                case RepositoryLinkProperties.IsHiddenCps:
                                    // Text that does not parse as a bool sets the flag to false.
                                    bool.TryParse(telegram[RepositoryDirectoryProperties.IsHiddenCps], out var isHiddenCps);
                                    IsHiddenCps = isHiddenCps;
                                    break;
                                case RepositoryLinkProperties.IsHiddenCpsDesign:
                                    bool.TryParse(telegram[RepositoryDirectoryProperties.IsHiddenCpsDesign], out var isHiddenCpsDesign);
                                    IsHiddenCpsDesign = isHiddenCpsDesign;
                                    break;
                                case RepositoryLinkProperties.IsHiddenCpsLite:
                                    bool.TryParse(telegram[RepositoryDirectoryProperties.IsHiddenCpsLite], out var isHiddenCpsLite);
                                    IsHiddenCpsLite = isHiddenCpsLite;
                                    break;
                            }
                }

            return false;
        }

        #endregion

        #region private

        /// <summary>
        /// Feuert das 'Changed'-Event zur Änderung einer (einzelnen) Eigenschaft
        /// </summary>
        /// <param name="property">geänderte Eigenschaft</param>
        private void FireChangedEvent(RepositoryLinkProperties property)
        {
            // Raises Changed with this link as sender and the single changed property as argument.
            this.changedEvent.FireEvent
            (
                this,
                new EventArgs<RepositoryLinkProperties>(property)
            );
        }

        #endregion
    }
}
