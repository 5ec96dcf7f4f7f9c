using Phx;
using Phx.Components.Data;
using Phx.Components.Data.Repository;
using Phx.Translation;
using System;

namespace KnitExplorer.RepositoryProviderViewModels.Helpers;

/// <summary>
/// Server item representation of a link
/// </summary>
internal class SlimLinkItem : SlimBaseItem
{
    #region Construction/Destruction

    /// <summary>
    /// Creates a slim server item
    /// </summary>
    /// <param name="telegram">The telegram</param>
    public SlimLinkItem(Telegram telegram)
    {
        // The type is preset, so a rejected telegram still produces a Link item with an empty
        // TargetId and IsFolderLink false.
        RepositoryItemType = RepositoryItemType.Link;

        //make sure the item is a directory link
        if (!Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType itemType) ||
            itemType != RepositoryItemType.Link)
        {
            return;
        }

        foreach (RepositoryLinkProperties prop in Enum.GetValues(typeof(RepositoryLinkProperties)))
        {
            switch (prop)
            {
                case RepositoryLinkProperties.ItemId:
                    if (Guid.TryParse(telegram[RepositoryLinkProperties.ItemId], out Guid id))
                    {
                        Id = id;
                    }
                    break;
                case RepositoryLinkProperties.ParentId:
                    if (Guid.TryParse(telegram[RepositoryLinkProperties.ParentId], out Guid parentId))
                    {
                        ParentId = parentId;
                    }
                    break;
                case RepositoryLinkProperties.Name:
                    Name = telegram[RepositoryLinkProperties.Name];
                    break;
                case RepositoryLinkProperties.TargetId:
                    // An unparsable TargetId leaves it at Guid.Empty, which points to no item.
                    if (Guid.TryParse(telegram[RepositoryLinkProperties.TargetId], out Guid targetId))
                    {
                        TargetId = targetId;
                    }
                    break;
                case RepositoryLinkProperties.IsFolderLink:
                    // IsFolderLink is parsed from the text bool.ToString writes, "True" or "False";
                    // any other text leaves IsFolderLink false.
                    if (bool.TryParse(telegram[RepositoryLinkProperties.IsFolderLink], out bool boolean))
                    {
                        IsFolderLink = boolean;
                    }
                    break;
            }
        }

        // Additional entries are read only for accepted Link telegrams.
        ReadAdditional(telegram);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="SlimLinkItem"/> class.
    /// </summary>
    /// <param name="link">The repository link on which the slim item bases</param>
    public SlimLinkItem(IRepositoryLink link)
    {
        RepositoryItemType = RepositoryItemType.Link;
        Id = link.ItemId;
        // Directory and TargetItem are dereferenced without checks, so a link missing either
        // raises a NullReferenceException.
        ParentId = link.Directory.ItemId;
        TargetId = link.TargetId;
        IsFolderLink = link.IsFolderLink;

        // A firmware link always shows the translated name of its target; a firmware target is
        // translated only when the link has no name of its own, so a user-named link keeps its
        // name.
        if (link.IsFirmware || (link.TargetItem.IsFirmware && string.IsNullOrEmpty(link.Name)))
        {
            Name = TranslationManager.GetTextByKDB(link.TargetItem.ItemId);
        }
        else
        {
            // An unnamed link falls back to its target's stored name.
            if (string.IsNullOrEmpty(link.Name))
            {
                Name = link.TargetItem.Name;
            }
            else
            {
                Name = link.Name;
            }
        }
    }

    #endregion // Construction/Destruction

    /// <inheritdoc/>
    internal override Telegram GetTelegram()
    {
        // The item type is keyed with RepositoryItemProperties, the same key the telegram
        // constructor reads.
        Telegram telegram = new Telegram
        {
            [RepositoryItemProperties.RepositoryType] = RepositoryItemType.ToString(),
            [RepositoryLinkProperties.ItemId] = Id.ToString(),
            [RepositoryLinkProperties.ParentId] = ParentId.ToString(),
            [RepositoryLinkProperties.TargetId] = TargetId.ToString(),
            [RepositoryLinkProperties.IsFolderLink] = IsFolderLink.ToString(),
            [RepositoryLinkProperties.Name] = Name,
        };

        AddAdditional(telegram);

        return telegram;
    }

    #region Linked item

    /// <summary>
    /// Gets or sets the target id
    /// </summary>
    public Guid TargetId { get; set; }

    /// <summary>
    /// Gets or sets a value signalizing whether the link is a folder link
    /// </summary>
    public bool IsFolderLink { get; set; }

    #endregion // Linked item
}
