/*
 * Converts a machine repository item to and from a Telegram, with the machine data held as an XML
 * string. Create synchronously reads the machine's MachineData and serializes it with the latest
 * storage schema. GetTelegram writes the type, id, parent id, name and XML, and the telegram
 * constructor reads them back. The MachineData property parses the XML into a machine object on
 * demand.
 */
using System;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.Repository;

namespace KnitExplorer.RepositoryProviderViewModels.Helpers;

/// <summary>
/// Server item representation of a machine
/// </summary>
internal class SlimMachineItem : SlimBaseItem
{
    #region Construction/Destruction

    /// <summary>
    /// Creates a slim server item
    /// </summary>
    /// <param name="telegram">The telegram</param>
    public SlimMachineItem(Telegram telegram)
    {
        // Assigned before the check, so an item built from a rejected telegram is still typed as
        // Machine.
        RepositoryItemType = RepositoryItemType.Machine;

        //make sure the item is a machine
        if (!Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType itemType) ||
            itemType != RepositoryItemType.Machine)
        {
            // On a missing, unparsable or non-Machine type, every other property stays at its
            // default and ReadAdditional is skipped.
            return;
        }

        // Only ItemId, ParentId and Name have cases; any other enum value, such as RepositoryType,
        // passes through the switch untouched.
        foreach (RepositoryMachineProperties prop in Enum.GetValues(typeof(RepositoryMachineProperties)))
        {
            switch (prop)
            {
                case RepositoryMachineProperties.ItemId:
                    // Invalid Guid text keeps the current Id; ParentId follows the same rule.
                    if (Guid.TryParse(telegram[RepositoryMachineProperties.ItemId], out Guid id))
                    {
                        Id = id;
                    }
                    break;
                case RepositoryMachineProperties.ParentId:
                    if (Guid.TryParse(telegram[RepositoryMachineProperties.ParentId], out Guid parentId))
                    {
                        ParentId = parentId;
                    }
                    break;
                case RepositoryMachineProperties.Name:
                    Name = telegram[RepositoryMachineProperties.Name];
                    break;
            }
        }

        //handling serialized machine data
        SerializedMachineData = telegram[TagMachineData];

        // Base-class extras are read after the item's own fields, as GetTelegram writes them
        // after.
        ReadAdditional(telegram);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="SlimMachineItem"/> class.
    /// </summary>
    /// <param name="machine">The repository machine on which the slim item bases</param>
    /// <returns>The Slim machine item</returns>
    public static SlimMachineItem Create(IRepositoryMachine machine)
    {
        var slimMachineItem = new SlimMachineItem();
        var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        // The latest schema must be loaded before machineData.Save uses it.
        schema.LoadLatestSchema();

        // A null MachineData leaves SerializedMachineData null, and the MachineData getter of this
        // item then returns null.
        var machineData = machine.MachineData;
        if (machineData != null)
        {
            slimMachineItem.SerializedMachineData = machineData.Save(schema, new System.Xml.Linq.YElement("MachineData")).ToString();
        }

        slimMachineItem.RepositoryItemType = RepositoryItemType.Machine;
        slimMachineItem.Id = machine.ItemId;
        // Requires the machine's Directory to be set, since it provides the parent id.
        slimMachineItem.ParentId = machine.Directory.ItemId;
        slimMachineItem.Name = machine.Name;

        return slimMachineItem;
    }

    /// <summary>
    /// Leaves all properties at their defaults; Create assigns them afterwards.
    /// </summary>
    public SlimMachineItem() { }

    #endregion // Construction/Destruction

    /// <inheritdoc/>
    internal override Telegram GetTelegram()
    {
        // The machine XML is stored under TagMachineData, the key the telegram constructor reads.
        Telegram telegram = new Telegram
        {
            [RepositoryMachineProperties.RepositoryType] = RepositoryItemType.ToString(),
            [RepositoryMachineProperties.ItemId] = Id.ToString(),
            [RepositoryMachineProperties.ParentId] = ParentId.ToString(),
            [RepositoryMachineProperties.Name] = Name,
            [TagMachineData] = SerializedMachineData
        };

        AddAdditional(telegram);

        return telegram;
    }

    #region Machine Data

    /// <summary>
    /// Gets or sets the serialized machine data
    /// </summary>
    public string SerializedMachineData { get; set; }

    /// <summary>
    /// Gets the machine data <see cref="IMachineData"/>
    /// </summary>
    public IMachineData MachineData
    {
        get
        {
            // Each read parses the XML anew; an empty or null string gives null.
            if (!string.IsNullOrEmpty(SerializedMachineData))
            {
                var xElement = System.Xml.Linq.YElement.Parse(SerializedMachineData);
                var data = DependencyInjectionFactory.GetInstance<IMachineData>();
                // If Load fails, the getter returns null instead of the partly loaded object.
                if (data.Load(xElement))
                {
                    return data;
                }
            }
            return null;
        }
    }

    #endregion // Machine Data

    #region Attributes

    /// <summary>
    /// Telegram key for the machine XML, used for both writing and reading.
    /// </summary>
    private static string TagMachineData = "_Tag_MachineData_";

    #endregion // Attributes
}
