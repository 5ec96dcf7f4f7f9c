using Phx;
using Phx.Components.Data;
using Phx.Components.Data.Repository;

using PatternData = Phx.Components.Data.PatternData;

namespace KnitExplorer.RepositoryProviderViewModels.Helpers
{
    /// <summary>
    /// Provides a slim miniature of a <see cref="PatternData.Yarn.Elements.IYarnTypeData"/>.
    /// </summary>
    internal class SlimYarnTypeItem : SlimBaseItem
    {
        /// <summary>
        /// Define the Tag label for the serialized yarn type data.
        /// </summary>
        static string TagColorArrangeElementData = "_Tag_YarnTypeData_";

        /// <summary>
        /// Gets or sets the serialized yarn type data.
        /// </summary>
        /// <value>The serialized yarn type data.</value>
        public string SerializedYarnTypeData { get; set; }

        /// <summary>
        /// Gets the deserialized yarn type data.
        /// </summary>
        /// <value>The yarn type data.</value>
        public PatternData.Yarn.Elements.IYarnTypeData ColorArrangeElementData
        {
            get
            {
                // An empty or missing payload yields null rather than a parse attempt, so an item
                // whose yarn type could not be saved reads back as null.
                if (!string.IsNullOrEmpty(SerializedYarnTypeData))
                {
                    // The getter parses the stored text again on each access and returns a fresh
                    // instance, so callers should keep the result instead of reading the property
                    // repeatedly.
                    var yxml = YElement.Parse(SerializedYarnTypeData);
                    var yarnTypeData = DependencyInjectionFactory.GetInstance<PatternData.Yarn.Elements.IYarnTypeData>();
                    // A payload that parses but fails to load also yields null, so null does not
                    // tell a missing payload from a rejected one.
                    if (yarnTypeData.Load(yxml))
                    {
                        return yarnTypeData;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SlimYarnTypeItem" /> class.
        /// </summary>
        /// <param name="telegram">The telegram.</param>
        public SlimYarnTypeItem(Telegram telegram)
        {
            // The type is set before the telegram is checked, so a telegram for another item type
            // still gives a yarn-type item, with an empty id, parent id and name.
            RepositoryItemType = RepositoryItemType.YarnType;
            if (System.Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType repositoryItemType) && repositoryItemType == RepositoryItemType.YarnType)
            {
                // Looping over every enum value and switching picks up only the three known keys;
                // other members of the enum are ignored here.
                foreach (RepositoryYarnTypeProperties prop in System.Enum.GetValues(typeof(RepositoryYarnTypeProperties)))
                {
                    switch (prop)
                    {
                        case RepositoryYarnTypeProperties.ItemId:
                            // An id that does not parse leaves Id at its previous value and no
                            // error is raised.
                            if (System.Guid.TryParse(telegram[RepositoryYarnTypeProperties.ItemId], out System.Guid id))
                            {
                                Id = id;
                            }
                            break;
                        case RepositoryYarnTypeProperties.ParentId:
                            if (System.Guid.TryParse(telegram[RepositoryYarnTypeProperties.ParentId], out System.Guid parentId))
                            {
                                ParentId = parentId;
                            }
                            break;
                        case RepositoryYarnTypeProperties.Name:
                            Name = telegram[RepositoryYarnTypeProperties.Name];
                            break;
                    }
                }

                // The payload uses its own tag rather than an enum member, so GetTelegram must
                // write the same tag for a round trip to keep the yarn type data.
                SerializedYarnTypeData = telegram[TagColorArrangeElementData];
                ReadAdditional(telegram);
            }
        }

        /// <summary>
        /// Creates a slim item for the specified yarn type.
        /// </summary>
        /// <param name="yarnType">The yarn type.</param>
        /// <returns>The <see cref="SlimYarnTypeItem"/>.</returns>
        public static SlimYarnTypeItem Create(IRepositoryYarnType yarnType)
        {
            var slimYarnType = new SlimYarnTypeItem();
            var storageSchema = DependencyInjectionFactory.GetInstance<PatternData.IStorageSchema>();
            // The latest schema is loaded before saving, so the serialized text always follows the
            // newest schema layout.
            storageSchema.LoadLatestSchema();
            // A yarn type with no data leaves SerializedYarnTypeData unset, and
            // ColorArrangeElementData then returns null.
            var yarnTypeData = yarnType.YarnType?.Save(storageSchema, new YElement("YarnTypeData"));
            if (!(yarnTypeData is null))
            {
                slimYarnType.SerializedYarnTypeData = yarnTypeData.ToString();
            }
            slimYarnType.RepositoryItemType = RepositoryItemType.YarnType;
            slimYarnType.Id = yarnType.ItemId;
            // Directory is read without a null check, so a yarn type must have a directory before
            // it can be turned into a slim item.
            slimYarnType.ParentId = yarnType.Directory.ItemId;
            slimYarnType.Name = yarnType.Name;
            return slimYarnType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SlimYarnTypeItem" /> class.
        /// </summary>
        public SlimYarnTypeItem()
        {
        }

        /// <summary>
        /// Gets the telegram.
        /// </summary>
        /// <returns>Telegram.</returns>
        internal override Telegram GetTelegram()
        {
            var telegram = new Telegram();
            // The item type is written under the yarn-type key; the constructor reads it through
            // RepositoryItemProperties, so both keys must map to the same field for a round trip.
            telegram[RepositoryYarnTypeProperties.RepositoryType] = RepositoryItemType.ToString();
            telegram[RepositoryYarnTypeProperties.ItemId] = Id.ToString();
            telegram[RepositoryYarnTypeProperties.ParentId] = ParentId.ToString();
            telegram[RepositoryYarnTypeProperties.Name] = Name;
            telegram[TagColorArrangeElementData] = SerializedYarnTypeData;
            // Additional values are added last and use the same telegram, so they can overwrite
            // the fields written above if their keys collide.
            AddAdditional(telegram);
            return telegram;
        }
    }
}
