/*
 * Converts a module arrangement repository item to and from a Telegram of string values, keeping
 * the arrangement's data as an XML string. CreateAsync builds an item from a live repository
 * arrangement and serializes its arrangement data with the latest storage schema. GetTelegram
 * writes the type, id, parent id, name and that XML, and the telegram constructor reads them back.
 * ModuleArrangeElementData rebuilds an arrangement object from the stored XML whenever it is read.
 * On both sides the base class's additional values are handled after the item's own values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;

namespace KnitExplorer.RepositoryProviderViewModels.Helpers;

/// <summary>
/// Server item representation of a module arrangement element
/// </summary>
internal class SlimKnittingArrangeElementItem : SlimBaseItem
{
    #region Construction/Destruction

    /// <summary>
    /// Creates a slim knitting arrangement element item
    /// </summary>
    /// <param name="telegram">The telegram</param>
    public SlimKnittingArrangeElementItem(Telegram telegram)
    {
        // The type is set before the check, so even a rejected telegram yields an item marked as a
        // module arrangement.
        RepositoryItemType = RepositoryItemType.ModuleArrangement;

        //make sure the item is a module arrangement element
        if (!Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType itemType) ||
            itemType != RepositoryItemType.ModuleArrangement)
        {
            // If the type text is missing, cannot be parsed or names another item type, Id,
            // ParentId, Name and the serialized data keep their defaults and ReadAdditional is not
            // called.
            return;
        }

        // Each enum value is visited once, and values with no case here, such as RepositoryType,
        // are skipped.
        foreach (RepositoryModuleArrangeElementProperties prop in Enum.GetValues(typeof(RepositoryModuleArrangeElementProperties)))
        {
            switch (prop)
            {
                case RepositoryModuleArrangeElementProperties.ItemId:
                    // Text that is not a valid Guid leaves Id unchanged instead of throwing;
                    // ParentId below follows the same rule.
                    if (Guid.TryParse(telegram[RepositoryModuleArrangeElementProperties.ItemId], out Guid id))
                    {
                        Id = id;
                    }
                    break;
                case RepositoryModuleArrangeElementProperties.ParentId:
                    if (Guid.TryParse(telegram[RepositoryModuleArrangeElementProperties.ParentId], out Guid parentId))
                    {
                        ParentId = parentId;
                    }
                    break;
                case RepositoryModuleArrangeElementProperties.Name:
                    // Name is taken as it stands, with no parsing or check.
                    Name = telegram[RepositoryModuleArrangeElementProperties.Name];
                    break;
            }
        }

        //handling serialized knitting element data
        SerializedKnittingArrangeElementData = telegram[TagKnittingArrangeElementData];

        // Runs after the item's own fields, in the same order GetTelegram uses when it calls
        // AddAdditional.
        ReadAdditional(telegram);
    }

    /// <summary>
    /// Asynchronously creates a new instance of the <see cref="SlimKnittingArrangeElementItem"/> class.
    /// </summary>
    /// <param name="moduleArrangement">The module arrangement repository item <see cref="IRepositoryModuleArrangement"/> on which the slim item bases</param>
    /// <returns>The created slim item</returns>
    public static async Task<SlimKnittingArrangeElementItem> CreateAsync(IRepositoryModuleArrangement moduleArrangement)
    {
        SlimKnittingArrangeElementItem slimKnittingArrangeElementItem = new SlimKnittingArrangeElementItem();
        IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        // The latest schema is loaded before Save, which takes it as its first argument.
        schema.LoadLatestSchema();

        // When the arrangement returns no data, SerializedKnittingArrangeElementData stays null
        // and ModuleArrangeElementData later returns null.
        IModuleArrangementData moduleArrangementData = await moduleArrangement.GetModuleArrangementDataAsync();
        if (moduleArrangementData != null)
        {
            slimKnittingArrangeElementItem.SerializedKnittingArrangeElementData = moduleArrangementData.Save(schema, new System.Xml.Linq.YElement("ModuleArrangementData")).ToString();
        }

        slimKnittingArrangeElementItem.RepositoryItemType = RepositoryItemType.ModuleArrangement;
        slimKnittingArrangeElementItem.Id = moduleArrangement.ItemId;
        // The arrangement's Directory must be set, because it supplies the parent id.
        slimKnittingArrangeElementItem.ParentId = moduleArrangement.Directory.ItemId;
        slimKnittingArrangeElementItem.Name = moduleArrangement.Name;

        return slimKnittingArrangeElementItem;
    }

    /// <summary>
    /// Leaves every property at its default; CreateAsync fills them in after building the item this
    /// way.
    /// </summary>
    public SlimKnittingArrangeElementItem() { }

    #endregion // Construction/Destruction

    /// <inheritdoc/>
    internal override Telegram GetTelegram()
    {
        // The arrangement XML is written under TagKnittingArrangeElementData, the key the telegram
        // constructor reads it from.
        Telegram telegram = new()
        {
            [RepositoryModuleArrangeElementProperties.RepositoryType] = RepositoryItemType.ToString(),
            [RepositoryModuleArrangeElementProperties.ItemId] = Id.ToString(),
            [RepositoryModuleArrangeElementProperties.ParentId] = ParentId.ToString(),
            [RepositoryModuleArrangeElementProperties.Name] = Name,

            [TagKnittingArrangeElementData] = SerializedKnittingArrangeElementData
        };

        AddAdditional(telegram);

        return telegram;
    }

    #region KnittingElement Data

    /// <summary>
    /// Gets or sets the serialized knitting module arrange element data
    /// </summary>
    public string SerializedKnittingArrangeElementData { get; set; }

    /// <summary>
    /// Gets the module arrange element data <see cref="IModuleArrangementData"/>
    /// </summary>
    public Phx.Components.Data.PatternData.KnittingElements.IModuleArrangementData ModuleArrangeElementData
    {
        get
        {
            // The XML is parsed again on every read, so each access builds a fresh object from the
            // string; with no XML stored, the getter returns null.
            if (!string.IsNullOrEmpty(SerializedKnittingArrangeElementData))
            {
                var xElement = System.Xml.Linq.YElement.Parse(SerializedKnittingArrangeElementData);
                var data = DependencyInjectionFactory.GetInstance<Phx.Components.Data.PatternData.KnittingElements.IModuleArrangementData>();
                // If Load reports failure, the object is dropped and the getter returns null, the
                // same result as for empty XML.
                if (data.Load(xElement))
                {
                    return data;
                }
            }
            return null;
        }
    }

    #endregion // KnittingElement Data

    #region Attributes

    /// <summary>
    /// Telegram key for the serialized data, shared by GetTelegram and the telegram constructor;
    /// both must use the same text.
    /// </summary>
    private static string TagKnittingArrangeElementData = "_Tag_KnittingArrangeElementData_";

    #endregion // Attributes
}
