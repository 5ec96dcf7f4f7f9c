/*
 * Declares a shape collection's meta data. Name, description, fabric type, thumbnail and file path
 * are settable, while the loaded schema version and modification history are read-only.
 * DataChanged reports changes typed by ShapeCollectionMetaDataProperties.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

using System;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

public interface IShapeCollectionMetaDataViewModel : IRepositoryBindingBase
{
    /// <summary>
    /// Name of the corresponding shape collection.
    /// </summary>
    string Name { get; set; }

    event EventHandler<EventArgs<ShapeCollectionMetaDataProperties>> DataChanged;

    string Description { get; set; }

    FabricType FabricType { get; set; }

    byte[] ThumbnailData { get; set; }

    string FilePath { get; set; }

    string LoadedSchemaVersion { get; }

    IModificationHistoryItem[] ModificationHistory { get; }

    IShapeCollectionMetaData ShapeCollectionMetaData { get; }
}
