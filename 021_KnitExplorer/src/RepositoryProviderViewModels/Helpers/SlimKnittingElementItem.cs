/*
 * Converts a knitting element (module) repository item to and from a Telegram, carrying the module
 * data as an XML string. CreateAsync reads a live module, serializes its module data with the
 * latest storage schema and chooses a translated name for firmware modules. GetTelegram writes the
 * type, id, parent id, name and XML, and the telegram constructor reads them back. ModuleData
 * parses the XML into a module object when it is read. Instances come only from the telegram
 * constructor or CreateAsync, because the parameterless constructor is private.
 */
using System;
using System.Threading.Tasks;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;
using Phx.Translation;

namespace KnitExplorer.RepositoryProviderViewModels.Helpers;

/// <summary>
/// Server item representation of a knitting element
/// </summary>
internal class SlimKnittingElementItem : SlimBaseItem
{
    #region Construction/Destruction

    /// <summary>
    /// Creates a slim knitting element item
    /// </summary>
    /// <param name="telegram">The telegram</param>
    public SlimKnittingElementItem(Telegram telegram)
    {
        // Set before the type check, so a rejected telegram still yields an item of type
        // KnittingElement.
        RepositoryItemType = RepositoryItemType.KnittingElement;

        //make sure the item is a KnittingModule
        if (!Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType itemType) ||
            itemType != RepositoryItemType.KnittingElement)
        {
            // A missing, unparsable or non-KnittingElement type leaves Id, ParentId, Name and the
            // data at their defaults and skips ReadAdditional.
            return;
        }

        // Each RepositoryModuleProperties value is visited once; RepositoryType has no case and is
        // ignored here.
        foreach (RepositoryModuleProperties prop in Enum.GetValues(typeof(RepositoryModuleProperties)))
        {
            switch (prop)
            {
                case RepositoryModuleProperties.ItemId:
                    // An invalid Guid text leaves Id unchanged; ParentId is handled the same way.
                    if (Guid.TryParse(telegram[RepositoryModuleProperties.ItemId], out Guid id))
                    {
                        Id = id;
                    }
                    break;
                case RepositoryModuleProperties.ParentId:
                    if (Guid.TryParse(telegram[RepositoryModuleProperties.ParentId], out Guid parentId))
                    {
                        ParentId = parentId;
                    }
                    break;
                case RepositoryModuleProperties.Name:
                    Name = telegram[RepositoryModuleProperties.Name];
                    break;
            }
        }

        //handling serialized knitting element data
        SerializedKnittingElementData = telegram[TagKnittingElementData];

        // Reads the base class's extra values after the item's own fields, matching the order in
        // GetTelegram.
        ReadAdditional(telegram);
    }

    /// <summary>
    /// Asynchronously creates a new instance of the <see cref="SlimKnittingElementItem"/> class.
    /// </summary>
    /// <param name="module">The module repository item <see cref="IRepositoryModule"/> on which the slim item bases</param>
    /// <returns>The created slim item</returns>
    public static async Task<SlimKnittingElementItem> CreateAsync(IRepositoryModule module)
    {
        SlimKnittingElementItem slimKnittingElementItem = new SlimKnittingElementItem();
        IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        // Loads the latest schema before moduleData.Save uses it to write the XML.
        schema.LoadLatestSchema();

        // With no module data, SerializedKnittingElementData stays null, so ModuleData later
        // returns null.
        IModuleData moduleData = await module.GetModuleDataAsync();
        if (moduleData != null)
        {
            slimKnittingElementItem.SerializedKnittingElementData = moduleData.Save(schema, new System.Xml.Linq.YElement("ModuleData")).ToString();
        }

        slimKnittingElementItem.RepositoryItemType = RepositoryItemType.KnittingElement;
        slimKnittingElementItem.Id = module.ItemId;
        // The module's Directory must not be null, because its ItemId becomes the parent id.
        slimKnittingElementItem.ParentId = module.Directory.ItemId;
        // Firmware modules get their display name from TranslationManager, looked up by the item
        // id; all other modules keep their stored Name.
        if (module.IsFirmware)
        {
            slimKnittingElementItem.Name = TranslationManager.GetTextByKDB(module.ItemId);
        }
        else
        {
            slimKnittingElementItem.Name = module.Name;
        }

        return slimKnittingElementItem;
    }

    /// <summary>
    /// Private, so outside code can only build an item through CreateAsync or from a telegram.
    /// </summary>
    private SlimKnittingElementItem() { }

    #endregion // Construction/Destruction

    /// <inheritdoc/>
    internal override Telegram GetTelegram()
    {
        // The module XML goes under TagKnittingElementData, the key the telegram constructor reads
        // back.
        Telegram telegram = new()
        {
            [RepositoryModuleProperties.RepositoryType] = RepositoryItemType.ToString(),
            [RepositoryModuleProperties.ItemId] = Id.ToString(),
            [RepositoryModuleProperties.ParentId] = ParentId.ToString(),
            [RepositoryModuleProperties.Name] = Name,

            [TagKnittingElementData] = SerializedKnittingElementData
        };

        AddAdditional(telegram);

        return telegram;
    }

    #region KnittingElement Data

    /// <summary>
    /// Gets or sets the serialized knitting module data
    /// </summary>
    public string SerializedKnittingElementData { get; set; }

    /// <summary>
    /// Gets the module data <see cref="IModuleData"/>
    /// </summary>
    public Phx.Components.Data.PatternData.KnittingElements.IModuleData ModuleData
    {
        get
        {
            // Parses the stored XML on every read; an empty or null string returns null without
            // parsing.
            if (!string.IsNullOrEmpty(SerializedKnittingElementData))
            {
                var xElement = System.Xml.Linq.YElement.Parse(SerializedKnittingElementData);
                var data = DependencyInjectionFactory.GetInstance<Phx.Components.Data.PatternData.KnittingElements.IModuleData>();
                // A false result from Load yields null rather than a partly loaded object.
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
    /// Telegram key for the module XML; the writer and the reader must agree on this text.
    /// </summary>
    private static string TagKnittingElementData = "_Tag_KnittingElementData_";

    #endregion // Attributes
}
