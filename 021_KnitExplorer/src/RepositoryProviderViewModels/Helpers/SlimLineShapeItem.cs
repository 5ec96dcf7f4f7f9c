using System;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.Repository;

namespace KnitExplorer.RepositoryProviderViewModels.Helpers;

/// <summary>
/// Server item representation of a line shape (i.e. linear function / scale graph)
/// </summary>
internal class SlimLineShapeItem : SlimBaseItem
{
    #region Construction/Destruction

    /// <summary>
    /// Creates a slim server item
    /// </summary>
    /// <param name="telegram">The telegram</param>
    public SlimLineShapeItem(Telegram telegram)
    {
        // The type is preset so that a rejected telegram still reports LineShape, with the other
        // values left at their defaults.
        RepositoryItemType = RepositoryItemType.LineShape;

        //make sure the item is a line shape
        if (!Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out RepositoryItemType itemType) ||
            itemType != RepositoryItemType.LineShape)
        {
            // For a non-LineShape telegram, the shape data and the additional entries are never
            // read.
            return;
        }

        foreach (RepositoryLineShapeProperties prop in Enum.GetValues(typeof(RepositoryLineShapeProperties)))
        {
            switch (prop)
            {
                case RepositoryLineShapeProperties.ItemId:
                    // A malformed ItemId is silently ignored and leaves Id at Guid.Empty.
                    if (Guid.TryParse(telegram[RepositoryLineShapeProperties.ItemId], out Guid id))
                    {
                        Id = id;
                    }
                    break;
                case RepositoryLineShapeProperties.ParentId:
                    if (Guid.TryParse(telegram[RepositoryLineShapeProperties.ParentId], out Guid parentId))
                    {
                        ParentId = parentId;
                    }
                    break;
                case RepositoryLineShapeProperties.Name:
                    Name = telegram[RepositoryLineShapeProperties.Name];
                    break;
            }
        }

        //handling serialized line shape data
        SerializedLineShapeData = telegram[TagShapeData];

        // The additional entries are read last, in the same order GetTelegram adds them.
        ReadAdditional(telegram);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="SlimLineShapeItem"/> class.
    /// </summary>
    /// <param name="lineShape">The shape repository item on which the slim item bases</param>
    /// <returns>The created slim item</returns>
    public static SlimLineShapeItem Create(IRepositoryLineShape lineShape)
    {
        var slimLineShapeItem = new SlimLineShapeItem();
        var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        // The latest schema is loaded before the shape data is saved, so the XML follows the
        // current layout.
        schema.LoadLatestSchema();

        // Unlike the module and element helpers, the shape data is read synchronously from the
        // property.
        var shapeData = lineShape.ShapeData;
        if (shapeData != null)
        {
            // A null ShapeData leaves SerializedLineShapeData null, and LineShapeData then returns
            // null.
            slimLineShapeItem.SerializedLineShapeData = shapeData.Save(schema, new System.Xml.Linq.YElement("lineShapeData")).ToString();
        }

        slimLineShapeItem.RepositoryItemType = RepositoryItemType.LineShape;
        slimLineShapeItem.Id = lineShape.ItemId;
        // A line shape without a directory raises a NullReferenceException here.
        slimLineShapeItem.ParentId = lineShape.Directory.ItemId;
        slimLineShapeItem.Name = lineShape.Name;

        return slimLineShapeItem;
    }

    public SlimLineShapeItem() { }

    #endregion // Construction/Destruction

    /// <inheritdoc/>
    internal override Telegram GetTelegram()
    {
        // The ItemType entry is required; without it the receiving constructor discards the whole
        // telegram.
        Telegram telegram = new Telegram
        {
            [RepositoryLineShapeProperties.RepositoryType] = RepositoryItemType.ToString(),
            [RepositoryLineShapeProperties.ItemId] = Id.ToString(),
            [RepositoryLineShapeProperties.ParentId] = ParentId.ToString(),
            [RepositoryLineShapeProperties.Name] = Name,
            [TagShapeData] = SerializedLineShapeData
        };

        AddAdditional(telegram);

        return telegram;
    }

    #region Shape data

    /// <summary>
    /// Gets or sets the serialized line shape data
    /// </summary>
    public string SerializedLineShapeData { get; set; }

    /// <summary>
    /// Gets the line shape data <see cref="IShapeCollection"/>
    /// </summary>
    public IShapeCollection LineShapeData
    {
        get
        {
            if (!string.IsNullOrEmpty(SerializedLineShapeData))
            {
                var xElement = System.Xml.Linq.YElement.Parse(SerializedLineShapeData);
                // Every access parses again and returns a new collection, so edits to a returned
                // collection are not kept.
                var data = DependencyInjectionFactory.GetInstance<IShapeCollection>();
                if (data.Load(xElement))
                {
                    return data;
                }
            }
            return null;
        }
    }

    #endregion // Shape data

    #region Attributes

    /// <summary>
    /// The writing and reading sides must use this same key.
    /// </summary>
    private static string TagShapeData = "_Tag_ShapeData_";

    #endregion // Attributes
}
