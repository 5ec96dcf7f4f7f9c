/*
 * Converts a needle action repository item to and from a Telegram. Unlike items that carry XML, it
 * stores the front and rear needle actions directly as enum names. One constructor copies a live
 * needle action and uses a translated name for firmware items. GetTelegram writes the type, id,
 * parent id, name and both actions, and the telegram constructor parses them back. The base
 * class's additional values come after the item's own values on both sides.
 */
using System;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Repository;
using Phx.Translation;

namespace KnitExplorer.RepositoryProviderViewModels.Helpers;

/// <summary>
/// Server item representation of a needle action
/// </summary>
internal class SlimNeedleActionItem : SlimBaseItem
{
    #region Construction/Destruction

    /// <summary>
    /// Creates a slim server item
    /// </summary>
    /// <param name="telegram">The telegram</param>
    public SlimNeedleActionItem(Telegram telegram)
    {
        // Set before the type check, so a rejected telegram still yields a NeedleAction item.
        RepositoryItemType = RepositoryItemType.NeedleAction;

        //make sure the item is a needle action
        if (!Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType itemType) ||
            itemType != RepositoryItemType.NeedleAction)
        {
            // On a missing, unparsable or other type, Id, ParentId, Name and both actions keep
            // their defaults and ReadAdditional is skipped.
            return;
        }

        // Each enum value is checked once; RepositoryType has no case and is ignored.
        foreach (RepositoryNeedleActionProperties prop in Enum.GetValues(typeof(RepositoryNeedleActionProperties)))
        {
            switch (prop)
            {
                case RepositoryNeedleActionProperties.ItemId:
                    // Invalid Guid text leaves Id as it was; ParentId works the same way.
                    if (Guid.TryParse(telegram[RepositoryNeedleActionProperties.ItemId], out Guid id))
                    {
                        Id = id;
                    }
                    break;
                case RepositoryNeedleActionProperties.ParentId:
                    if (Guid.TryParse(telegram[RepositoryNeedleActionProperties.ParentId], out Guid parentId))
                    {
                        ParentId = parentId;
                    }
                    break;
                case RepositoryNeedleActionProperties.Name:
                    Name = telegram[RepositoryNeedleActionProperties.Name];
                    break;
                case RepositoryNeedleActionProperties.FrontNeedleAction:
                    // Enum.TryParse accepts the member name written by ToString and also plain
                    // numeric text; on failure FrontNeedleAction keeps its default.
                    if (Enum.TryParse(telegram[RepositoryNeedleActionProperties.FrontNeedleAction], out NeedleActionId frontNeedleAction))
                    {
                        FrontNeedleAction = frontNeedleAction;
                    }
                    break;
                case RepositoryNeedleActionProperties.RearNeedleAction:
                    // Same parsing rule as the front action; failed text leaves RearNeedleAction
                    // at its default.
                    if (Enum.TryParse(telegram[RepositoryNeedleActionProperties.RearNeedleAction], out NeedleActionId rearNeedleAction))
                    {
                        RearNeedleAction = rearNeedleAction;
                    }
                    break;
            }
        }

        // Read after the item's own fields, matching the order in GetTelegram.
        ReadAdditional(telegram);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="SlimNeedleActionItem"/> class.
    /// </summary>
    /// <param name="needleAction">The repository needle action on which the slim item bases</param>
    public SlimNeedleActionItem(IRepositoryNeedleAction needleAction)
    {
        RepositoryItemType = RepositoryItemType.NeedleAction;
        Id = needleAction.ItemId;
        // The needle action's Directory must be set, because it gives the parent id.
        ParentId = needleAction.Directory.ItemId;
        // Firmware needle actions take their name from TranslationManager, keyed by the item id;
        // others use their stored Name.
        if (needleAction.IsFirmware)
        {
            Name = TranslationManager.GetTextByKDB(needleAction.ItemId);
        }
        else
        {
            Name = needleAction.Name;
        }
        FrontNeedleAction = needleAction.FrontNeedleAction;
        RearNeedleAction = needleAction.RearNeedleAction;
    }

    #endregion // Construction/Destruction

    /// <inheritdoc/>
    internal override Telegram GetTelegram()
    {
        // Both actions are written with ToString, which gives the member name that Enum.TryParse
        // in the telegram constructor reads back.
        Telegram telegram = new()
        {
            [RepositoryNeedleActionProperties.RepositoryType] = RepositoryItemType.ToString(),
            [RepositoryNeedleActionProperties.ItemId] = Id.ToString(),
            [RepositoryNeedleActionProperties.ParentId] = ParentId.ToString(),
            [RepositoryNeedleActionProperties.Name] = Name,
            [RepositoryNeedleActionProperties.FrontNeedleAction] = FrontNeedleAction.ToString(),
            [RepositoryNeedleActionProperties.RearNeedleAction] = RearNeedleAction.ToString()
        };

        AddAdditional(telegram);

        return telegram;
    }

    #region NeedleAction data

    /// <summary>
    /// Gets or sets the front needle action <see cref="NeedleActionId"/>
    /// </summary>
    public NeedleActionId FrontNeedleAction { get; set; }

    /// <summary>
    /// Gets or sets the rear needle action <see cref="NeedleActionId"/>
    /// </summary>
    public NeedleActionId RearNeedleAction { get; set; }

    #endregion // NeedleAction data
}
