/*
 * Converts a pattern element repository item to and from a Telegram, carrying the element's data
 * as an XML string. CreateAsync awaits the element's data and serializes it with the latest
 * storage schema. GetTelegram writes the type, id, parent id, name and XML, and the telegram
 * constructor reads them back. PatternElementData turns the XML back into a pattern element object
 * each time it is read. The base class's additional values are handled after the item's own values
 * on both sides.
 */
using System;
using System.Threading.Tasks;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;

namespace KnitExplorer.RepositoryProviderViewModels.Helpers;

/// <summary>
/// Server item representation of a pattern element
/// </summary>
internal class SlimPatternElementItem : SlimBaseItem
{
    #region Construction/Destruction

    /// <summary>
    /// Creates a slim pattern element item
    /// </summary>
    /// <param name="telegram">The telegram</param>
    public SlimPatternElementItem(Telegram telegram)
    {
        // Assigned before the check, so a rejected telegram still yields an item typed as
        // PatternElement.
        RepositoryItemType = RepositoryItemType.PatternElement;

        //make sure the item is a pattern element
        if (!Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType itemType) ||
            itemType != RepositoryItemType.PatternElement)
        {
            // If the type text is missing, cannot be parsed or names another type, the remaining
            // properties stay at their defaults and ReadAdditional is not called.
            return;
        }

        // Each enum value is visited once, and only ItemId, ParentId and Name have cases here.
        foreach (RepositoryPatternElementProperties prop in Enum.GetValues(typeof(RepositoryPatternElementProperties)))
        {
            switch (prop)
            {
                case RepositoryPatternElementProperties.ItemId:
                    // A text that is not a Guid leaves Id unchanged; ParentId is handled the same
                    // way.
                    if (Guid.TryParse(telegram[RepositoryPatternElementProperties.ItemId], out Guid id))
                    {
                        Id = id;
                    }
                    break;
                case RepositoryPatternElementProperties.ParentId:
                    if (Guid.TryParse(telegram[RepositoryPatternElementProperties.ParentId], out Guid parentId))
                    {
                        ParentId = parentId;
                    }
                    break;
                case RepositoryPatternElementProperties.Name:
                    // Name is copied as it stands, with no parsing.
                    Name = telegram[RepositoryPatternElementProperties.Name];
                    break;
            }
        }

        //handling serialized pattern element data
        SerializedPatternElementData = telegram[TagPatternElementData];

        // Read after the item's own fields, in the order GetTelegram uses.
        ReadAdditional(telegram);
    }

    /// <summary>
    /// Asynchronously creates a new instance of the <see cref="SlimPatternElementItem"/> class.
    /// </summary>
    /// <param name="patternElement">The pattern element repository item <see cref="IRepositoryPatternElement"/> on which the slim item bases</param>
    /// <returns>The created slim item</returns>
    public static async Task<SlimPatternElementItem> CreateAsync(IRepositoryPatternElement patternElement)
    {
        SlimPatternElementItem slimPatternElementItem = new SlimPatternElementItem();
        IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        // The latest schema is loaded before patternElementData.Save writes the XML with it.
        schema.LoadLatestSchema();

        // If no data comes back, SerializedPatternElementData stays null and PatternElementData
        // later returns null.
        IPatternElementData patternElementData = await patternElement.GetPatternElementDataAsync();
        if (patternElementData != null)
        {
            slimPatternElementItem.SerializedPatternElementData = patternElementData.Save(schema, new System.Xml.Linq.YElement("PatternElementData")).ToString();
        }

        slimPatternElementItem.RepositoryItemType = RepositoryItemType.PatternElement;
        slimPatternElementItem.Id = patternElement.ItemId;
        // The pattern element's Directory must be set, because it supplies the parent id.
        slimPatternElementItem.ParentId = patternElement.Directory.ItemId;
        slimPatternElementItem.Name = patternElement.Name;

        return slimPatternElementItem;
    }

    /// <summary>
    /// Leaves every property at its default; CreateAsync fills them in afterwards.
    /// </summary>
    public SlimPatternElementItem() { }

    #endregion // Construction/Destruction

    /// <inheritdoc/>
    internal override Telegram GetTelegram()
    {
        // The element XML is written under TagPatternElementData, the key the telegram constructor
        // reads it from.
        Telegram telegram = new()
        {
            [RepositoryPatternElementProperties.RepositoryType] = RepositoryItemType.ToString(),
            [RepositoryPatternElementProperties.ItemId] = Id.ToString(),
            [RepositoryPatternElementProperties.ParentId] = ParentId.ToString(),
            [RepositoryPatternElementProperties.Name] = Name,

            [TagPatternElementData] = SerializedPatternElementData
        };

        AddAdditional(telegram);

        return telegram;
    }

    #region PatternElement Data

    /// <summary>
    /// Gets or sets the serialized pattern element data
    /// </summary>
    public string SerializedPatternElementData { get; set; }

    /// <summary>
    /// Gets the pattern element data <see cref="IPatternElementData"/>
    /// </summary>
    public Phx.Components.Data.PatternData.KnittingElements.IPatternElementData PatternElementData
    {
        get
        {
            // Parses the XML on every read; with no XML stored, no parsing happens and null is
            // returned.
            if (!string.IsNullOrEmpty(SerializedPatternElementData))
            {
                var xElement = System.Xml.Linq.YElement.Parse(SerializedPatternElementData);
                var data = DependencyInjectionFactory.GetInstance<Phx.Components.Data.PatternData.KnittingElements.IPatternElementData>();
                // Only a successful Load returns the object; a failure falls through to null.
                if (data.Load(xElement))
                {
                    return data;
                }
            }
            // Reached when the XML is empty or Load fails, so callers must handle null in both
            // cases.
            return null;
        }
    }

    #endregion // PatternElement Data

    #region Attributes

    /// <summary>
    /// Telegram key for the pattern element XML, shared by the writing and the reading code.
    /// </summary>
    private static string TagPatternElementData = "_Tag_PatternElementData_";

    #endregion // Attributes
}
