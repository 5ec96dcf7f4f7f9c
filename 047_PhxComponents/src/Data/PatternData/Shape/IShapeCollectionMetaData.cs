/*
 * Descriptive data of a shape collection: editable name, file path, fabric type and description,
 * plus a read-only thumbnail and modification history. Changed reports property edits, and CopyTo
 * carries the values into another instance.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.ModificationHistory;
using System;

namespace Phx.Components.Data.PatternData.Shape
{
    public interface IShapeCollectionMetaData : ICustomMetaDataBase
    {
        event EventHandler<EventArgs<ShapeCollectionMetaDataProperties>> Changed;

        void CopyTo([NotNull]IShapeCollectionMetaData target);

        /// <summary>
        /// Name, FilePath and Description are marked NotNull, so callers use an empty string rather
        /// than null.
        /// </summary>
        [NotNull]
        string Name 
        { 
            get; set; 
        }

        [NotNull]
        string FilePath
        {
            get; set; 
        }

        FabricType FabricType
        {
            get; set;
        }

        [NotNull]
        string Description
        {
            get; set;
        }

        /// <summary>
        /// Thumbnail-Daten der Passenten-Shape-Collection
        /// </summary>
        [NotNull]
        IThumbnail Thumbnail
        {
            get;
        }

        /// <summary>
        /// Marked NotNull, so with no history entries this is an empty array, never null.
        /// </summary>
        [NotNull]
        IModificationHistoryItem[] ModificationHistory
        {
            get;
        }
    }
}
